using System.Collections.Generic;
using System.IO;
using System.Linq;
using Talrono.FX.Data.Json.Dom;
using Xunit;

public class JsonDocumentTests
{
	[Fact]
	public void ADocumentIsLoadedChangedAndSavedBack()
	{
		var doc = JsonDocument.Parse("{\"a\": [1, 2] /* c */, \"b\": \"x\\ty\"}");
		var changes = new List<string>();
		doc.Changing += (sender, e) => changes.Add("changing " + e.ElementChange);
		doc.Changed += (sender, e) => changes.Add(e.ElementChange + " " + ((JsonNode)sender).NodeType);

		Assert.Equal("{\"a\":[1,2]/* c */,\"b\":\"x\\ty\"}", doc.ToString());
		Assert.Equal("x\ty", (string)doc.Root["b"]);
		Assert.Single(doc.Root.Nodes().OfType<JsonComment>());

		var array = (JsonArray)doc.Root["a"];
		array.Add(3);
		array.RemoveAt(0);
		doc.Root.SetValue("c", new JsonPrimitive((object)true));
		Assert.True(doc.Root.Remove("b"));
		((JsonPrimitive)array[0]).Content = "5";

		var saved = new StringWriter();
		doc.Save(saved);
		Assert.Equal("{\"a\":[5,3]/* c */,\"c\":true}", saved.ToString());
		Assert.Equal(new[] { 5, 3 }, array.Select(v => (int)v));
		Assert.Equal("changing Add", changes[0]);
		Assert.Contains("Remove Primitive", changes);
		Assert.Equal("Value Primitive", changes.Last());
	}

	[Fact]
	public void LoadOptionsKeepWhitespaceAndLineInformation()
	{
		const string text = "{\n  \"a\": [1, 2]\n}";
		var doc = JsonDocument.Parse(text, JsonLoadOptions.PreserveWhitespace | JsonLoadOptions.SetLineInfo);
		Assert.Equal(text, doc.ToString());

		var array = (JsonArray)doc.Root["a"];
		Assert.True(array.HasLineInfo);
		Assert.Equal(2, array.LineNumber);
		Assert.Equal(8, array.LinePosition);

		// An added value takes the separator and spacing of the values beside it.
		array.Add(3);
		Assert.Equal("{\n  \"a\": [1, 2, 3]\n}", doc.ToString());
		// So does a new property, beside the others.
		doc.Root["b"] = 4;
		Assert.Equal("{\n  \"a\": [1, 2, 3],\n  \"b\": 4\n}", doc.ToString());
		Assert.True(JsonNode.DeepEquals(JsonDocument.Parse("{\"a\":[1,2,3]}").Root["a"], array));
	}

	[Fact]
	public void RemovingTakesTheSeparatorAndSpacingAlong()
	{
		var doc = JsonDocument.Parse("{\n  \"a\": [1, 2, 3],\n  \"b\": {\"x\": 1},\n  \"c\": 3\n}", JsonLoadOptions.PreserveWhitespace);
		var copy = new JsonDocument(doc);

		((JsonArray)doc.Root["a"]).RemoveAt(0);
		doc.Root.Remove("b");
		doc.Root.Remove("c");
		Assert.Equal("{\n  \"a\": [2, 3]\n}", doc.ToString());

		// The copy is whole, and equal nodes hash alike.
		Assert.Equal(3, ((JsonArray)copy.Root["a"]).Count);
		var comparer = new JsonNodeEqualityComparer();
		Assert.False(comparer.Equals(copy, doc));
		((JsonArray)copy.Root["a"]).RemoveAt(0);
		Assert.True(comparer.Equals(copy.Root["a"], doc.Root["a"]));
		Assert.Equal(comparer.GetHashCode(copy.Root["a"]), comparer.GetHashCode(doc.Root["a"]));
	}

	[Fact]
	public void TextWithoutOneRootValueIsRefused()
	{
		Assert.Throws<Talrono.FX.Data.Json.JsonException>(() => JsonDocument.Parse("/* only a comment */"));
		Assert.Throws<Talrono.FX.Data.Json.JsonException>(() => JsonDocument.Parse("[1] [2]"));
	}
}

using System.Collections.Generic;
using System.IO;
using Talrono.FX.Data.Json;
using Xunit;

public class JsonTextTests
{
	static List<string> Tokens(string text, JsonReaderSettings settings)
	{
		var tokens = new List<string>();
		using (var reader = JsonReader.Create(new StringReader(text), settings))
		{
			while (reader.Read())
			{
				// Punctuation tokens carry no value of their own.
				bool hasValue = reader.TokenType >= JsonTokenType.Whitespace || reader.TokenType == JsonTokenType.Name;
				tokens.Add(hasValue ? reader.TokenType + " " + reader.Value : reader.TokenType.ToString());
			}
		}
		return tokens;
	}

	[Fact]
	public void TheReaderGivesEveryTokenOfTheText()
	{
		var tokens = Tokens("{\"a\": [1.5, true, null, 'x\\'y'], /* c */ \"b\": -2 // d\n}",
			new JsonReaderSettings { IgnoreWhitespace = true });

		Assert.Equal(new[]
		{
			"BeginObject", "Name \"a\"", "NameSeparator", "BeginArray", "Primitive 1.5",
			"ValueSeparator", "Primitive true", "ValueSeparator", "Primitive null", "ValueSeparator",
			"Primitive 'x\\'y'", "EndArray", "ValueSeparator", "InlineComment  c ", "Name \"b\"",
			"NameSeparator", "Primitive -2", "LineComment  d", "EndObject",
		}, tokens);
		Assert.Equal("x'y", JsonConvert.DecodeString("'x\\'y'"));
	}

	[Fact]
	public void AMalformedTextIsReportedWithItsLineAndPosition()
	{
		var error = Assert.Throws<JsonException>(() => Tokens("[1,\n  2x#]", null));
		Assert.Equal(2, error.LineNumber);
		Assert.Equal(5, error.LinePosition);

		// Comments are refused where the settings forbid them, and text after the root value too.
		Assert.Throws<JsonException>(() => Tokens("[1] // no", new JsonReaderSettings { AllowComments = false }));
		Assert.Throws<JsonException>(() => Tokens("[1] 2", null));
		Assert.Throws<JsonException>(() => Tokens("[1, 2", null));
		Assert.Throws<JsonException>(() => Tokens("[[[1]]]", new JsonReaderSettings { MaxDepth = 2 }));
	}

	[Fact]
	public void TheReaderLineInfoPointsAtTheCurrentToken()
	{
		using (var reader = JsonReader.Create(new StringReader("{\n  \"a\": 1\n}")))
		{
			reader.Read();
			reader.Read();
			reader.Read();
			var lineInfo = (IJsonLineInfo)reader;
			Assert.Equal(JsonTokenType.Name, reader.TokenType);
			Assert.Equal(2, lineInfo.LineNumber);
			Assert.Equal(3, lineInfo.LinePosition);
		}
	}

	[Fact]
	public void TheWriterWritesTheTextBackIndentedOrNot()
	{
		const string text = "{\n\t\"a\": [1, \"x\"]\n}";
		string Copy(bool ignoreWhitespace)
		{
			var output = new StringWriter();
			using (var reader = JsonReader.Create(new StringReader(text), new JsonReaderSettings { IgnoreWhitespace = ignoreWhitespace }))
			using (var writer = JsonWriter.Create(output))
				reader.CopyTo(writer);
			return output.ToString();
		}

		Assert.Equal(text, Copy(false));
		Assert.Equal("{\"a\":[1,\"x\"]}", Copy(true));

		var escaped = new StringWriter();
		using (var writer = JsonWriter.Create(escaped))
			writer.WritePrimitive(JsonConvert.EncodeString("a\tb\"c"));
		// Each escaped character gives way to its (hidden) escape text; the runs between are copied.
		Assert.Equal("\"a" + StringDecoder.LookupString(-1017169568) + "b" + StringDecoder.LookupString(-1017169650) + "c\"", escaped.ToString());
	}
}

using System.Collections.Generic;
using Talrono.FX.Data.Json;
using Talrono.FX.Data.Json.Serialization;
using Xunit;

public class JsonSerializerTests
{
	public class Item
	{
		public string Name { get; set; }
		public int Count { get; set; }
		public List<double> Values { get; set; }
	}

	[Fact]
	public void AnObjectGoesToJsonAndBack()
	{
		var serializer = new JsonSerializer();
		string text = serializer.Serialize(new Item { Name = "a\"b", Count = 3, Values = new List<double> { 1.5, -2 } });

		var item = serializer.Deserialize<Item>(text);
		Assert.Equal("a\"b", item.Name);
		Assert.Equal(3, item.Count);
		Assert.Equal(new[] { 1.5, -2 }, item.Values);

		// The text goes through the library's reader first: comments are skipped where allowed.
		Assert.Equal(4, serializer.Deserialize<Item>("{/* c */ \"Count\": 4}").Count);
		serializer.AllowComments = false;
		Assert.Throws<JsonException>(() => serializer.Deserialize<Item>("{/* c */ \"Count\": 4}"));
	}
}

// Stand-in for the obfuscator's string decoder `StringDecoder` that the JSON and JSON DOM code call
// (`Decode`, `LookupString`). Its decoder (src/StringDecoder.cs) reads an encrypted
// resource that is not in the tree; like the other string tables, each key gives the text
// "S<number>" and nothing is decoded.

static class StringDecoder
{
	internal static string Decode(int id) => StringTableStandIn.Text(id);

	internal static string LookupString(int id) => StringTableStandIn.Text(id);
}

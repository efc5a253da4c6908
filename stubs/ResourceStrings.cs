// Stand-in for the lookups of the obfuscator's string table `ResourceStrings` that the deployment
// and Lisp code call (`Get`, `GetString`). Its decoder (src/ResourceStrings.cs) reads a resource that
// is not in the tree; like the other string tables, each key gives the text "S<number>" and
// nothing is decoded.

static partial class ResourceStrings
{
	internal static string Get(int id) => StringTableStandIn.Text(id);

	internal static string GetString(int id) => StringTableStandIn.Text(id);
}

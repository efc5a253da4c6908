// Stand-in for the lookups of the obfuscator's string table `TextTable` (src/TextTable.cs
// holds only its fields): `jt` and `GetString`. Like the other string tables, each key gives the
// text "S<number>"; nothing is decoded.

static partial class TextTable
{
	internal static string jt(int id) => StringTableStandIn.Text(id);

	internal static string GetString(int id) => StringTableStandIn.Text(id);

	[System.Flags]
	enum Options
	{
		None = 0,
		Initialized = 1
	}
}

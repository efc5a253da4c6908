// Stand-in for the obfuscator's runtime string tables (StringTable, StringTable2, StringTable4),
// which are not in the tree. It decodes nothing: each key gives a stable text made from the key
// itself, so that code which compares, stores or prints these texts runs the same way each time.

static class StringTableStandIn
{
	public static string Text(int key) => "S" + key.ToString(System.Globalization.CultureInfo.InvariantCulture);
}

static class StringTable
{
	public static string Get(int key) => StringTableStandIn.Text(key);

	public static string GetString(int key) => StringTableStandIn.Text(key);
}

static class StringTable2
{
	public static string Get(int key) => StringTableStandIn.Text(key);

	public static string GetString(int key) => StringTableStandIn.Text(key);

	public static string Decrypt(int key) => StringTableStandIn.Text(key);

	public static string Lookup(int key) => StringTableStandIn.Text(key);

	public static string pzc(int key) => StringTableStandIn.Text(key);
}

static class StringTable4
{
	public static string Get(int key) => StringTableStandIn.Text(key);

	public static string GetString(int key) => StringTableStandIn.Text(key);

	public static string airm(int key) => StringTableStandIn.Text(key);
}

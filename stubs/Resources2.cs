// Stand-in for the resource strings of the license dialogs (`Resources2`), which DocumentLoadForm
// and ItemNameDialog show in their messages; the resources are not in the tree. Like the string
// tables, each gives the text "S<number>" (its number here), and nothing is decoded.

static class Resources2
{
	internal static string GetResourceString01() => StringTableStandIn.Text(1);

	internal static string GetResourceString02() => StringTableStandIn.Text(2);

	internal static string GetResourceString03() => StringTableStandIn.Text(3);

	internal static string GetResourceString04() => StringTableStandIn.Text(4);

	internal static string GetResourceString05() => StringTableStandIn.Text(5);

	internal static string GetResourceString06() => StringTableStandIn.Text(6);

	internal static string GetResourceString07() => StringTableStandIn.Text(7);

	internal static string GetResourceString08() => StringTableStandIn.Text(8);

	internal static string GetResourceString09() => StringTableStandIn.Text(9);

	internal static string GetResourceString10() => StringTableStandIn.Text(10);

	internal static string GetResourceString11() => StringTableStandIn.Text(11);

	internal static string GetResourceString12() => StringTableStandIn.Text(12);

	internal static string GetResourceString15() => StringTableStandIn.Text(15);

	internal static string GetResourceString16() => StringTableStandIn.Text(16);

	internal static string GetResourceString19() => StringTableStandIn.Text(19);

	internal static string GetResourceString20() => StringTableStandIn.Text(20);

	internal static string GetResourceString27() => StringTableStandIn.Text(27);

	internal static string GetResourceString28() => StringTableStandIn.Text(28);

	internal static string GetResourceString32() => StringTableStandIn.Text(32);

	internal static string GetResourceString33() => StringTableStandIn.Text(33);

	internal static string GetResourceString34() => StringTableStandIn.Text(34);

	internal static string GetResourceString48() => StringTableStandIn.Text(48);
}

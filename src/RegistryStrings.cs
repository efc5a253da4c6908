/// <summary>
/// Prefixes of full registry paths (RegistryHelper strips them to find the hive).
/// </summary>
static class RegistryStrings
{
	public const string HkuPathPrefix = @"HKEY_USERS\";

	public const string HkcuPathPrefix = @"HKEY_CURRENT_USER\";
}

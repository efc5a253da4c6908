/// <summary>
/// Framework versions in ascending order; Latest is 4, the same value as Version40.
/// </summary>
internal enum DotNetVersion
{
	Version10,
	Version11,
	Version20,
	Version35,
	Version40,
	Version45,
	Version4_5_1,
	Version46,
	Latest = 4
}

/// <summary>
/// Naming of binary artifacts.
/// </summary>
static class BinaryArtifacts
{
	/// <summary>
	/// Joins the parts of an artifact id, as in "linux-x64".
	/// </summary>
	public const string ArtifactIdSeparator = "-";
}

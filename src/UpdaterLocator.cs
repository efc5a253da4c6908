/// <summary>
/// Finds the product's updater program beside the product's assembly.
/// </summary>
static partial class UpdaterLocator
{
	const string UpdaterExecutableFileName = "Updater.exe";

	/// <summary>
	/// The updater beside the assembly, or null when there is none.
	/// </summary>
	public static string? GetUpdaterPath() => s_UpdaterPath;
}

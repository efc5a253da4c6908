namespace Talrono.FX.IO.Vfs
{
	/// <summary>
	/// A directory within a file system view that paths are resolved under.
	/// </summary>
	public interface IReadOnlyFileSystemViewProvisionIntent
	{
		string GetRootPath();

		/// <summary>
		/// A null directory gives the root itself.
		/// </summary>
		string GetPathWithin(string? directory);
	}
}

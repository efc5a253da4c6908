using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Talrono.FX.IO.Vfs;
using Talrono.FX.Math.Intervals;

// The rest of InstallationLocator (src/InstallationLocator.cs, .Sources.cs): turning the
// places found into SDK candidates, and the checks and path forms they use.
static partial class InstallationLocator
{
	/// <summary>
	/// One folder found through several sources becomes one candidate that carries all of them;
	/// null when the folder holds no product version within the range.
	/// </summary>
	static IViewProvisionIntent? CreateSdk(IGrouping<string, SdkInstallation> group, IReadOnlyFileSystemView view, Interval<Version> range) =>
		PackageLocator.CreatePackage(view, group.Key, group, range);

	static bool IsValidSdk(IViewProvisionIntent? sdk) => sdk != null;

	/// <summary>
	/// Null for an unset or blank value; otherwise the full path.
	/// </summary>
	static string? NormalizePath(string? path)
	{
		if (string.IsNullOrWhiteSpace(path))
			return null;
		try
		{
			return Path.GetFullPath(path!.Trim());
		}
		catch (ArgumentException)
		{
			return null;
		}
	}

	/// <summary>
	/// The folder of a file path.
	/// </summary>
	static string? NormalizeFilePath(string? path)
	{
		var fullPath = NormalizePath(path);
		return fullPath == null ? null : Path.GetDirectoryName(fullPath);
	}

	static partial class Locators
	{
		public static partial class DirectoryValidator
		{
			/// <summary>
			/// A folder counts when it exists and holds the product's executable.
			/// </summary>
			public static bool IsValidDirectory(string? directory) =>
				Directory.Exists(directory) &&
				File.Exists(Path.Combine(directory!, HostPaths.GetExecutableFileName()));
		}

		public static partial class WindowsLocator
		{
			static bool IsValidInstallDirectory(string? directory) => DirectoryValidator.IsValidDirectory(directory);
		}
	}
}

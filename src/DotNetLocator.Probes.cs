/*
 * Finds installations by probing the registry, environment variables and SDK folders, and
 * describes each one as an immutable InstallationInfo value. EnumerateInstallations is the entry
 * point. It chains only those probe sources whose catalog version range overlaps the requested
 * range, optionally adds version-directory probing, and then narrows the combined sequence to the
 * range by each result's Version. Registry probes open a base key for a hive and view, read a root
 * path and an optional name and product version, and drop any entry whose directory does not
 * exist. Folder probes read a version from the first candidate file found in a folder.
 * InstallationInfo compares by all its fields, while its nested comparer matches only kind and
 * version.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Talrono.FX.IO;
using Talrono.FX.Math.Intervals;
using Microsoft.Win32;

internal static partial class DotNetLocator
{
	private sealed partial class InstallationInfo : IEquatable<DotNetLocator.InstallationInfo>
	{
		private readonly DotNetLocator.InstallationKind kind;

		private readonly PlatformVersion version;

		private readonly string rootPath;

		private readonly string displayName;

		private readonly PlatformVersion productVersion;

		private readonly Architecture architecture;

		private readonly string runtimeId;

		/// <summary>
		/// Component-mode marker: GetDefaultSdkInstallation sets Fractional here when it had to
		/// take the root path from a component subkey.
		/// </summary>
		private readonly FractionMode flags;

		private readonly RegistryHive hive;

		private readonly RegistryView view;

		/// <summary>
		/// The subkey path the entry was read from; TryGetSdkInstallation, GetKitInstallation and
		/// GetSurrogateInstallation leave it null.
		/// </summary>
		private readonly string registryPath;

		/// <summary>
		/// Another InstallationInfo; equality and hashing recurse into it, so comparing two entries
		/// walks both base chains.
		/// </summary>
		private readonly DotNetLocator.InstallationInfo baseInstallation;

		/// <summary>
		/// Sets only the five descriptive fields; architecture, runtime id, flags, hive, view,
		/// registry path and base installation keep their defaults until they are set separately.
		/// </summary>
		public InstallationInfo(DotNetLocator.InstallationKind kind, PlatformVersion version, string rootPath, string displayName, PlatformVersion productVersion)
		{
			this.kind = kind;
			this.version = version;
			this.rootPath = rootPath;
			this.displayName = displayName;
			this.productVersion = productVersion;
		}

		/// <summary>
		/// Copies all twelve fields one for one, so the copy compares equal to its original under
		/// Equals.
		/// </summary>
		private InstallationInfo(DotNetLocator.InstallationInfo original)
		{
			kind = original.kind;
			version = original.version;
			rootPath = original.rootPath;
			displayName = original.displayName;
			productVersion = original.productVersion;
			architecture = original.architecture;
			runtimeId = original.runtimeId;
			flags = original.flags;
			hive = original.hive;
			view = original.view;
			registryPath = original.registryPath;
			baseInstallation = original.baseInstallation;
		}

		/// <summary>
		/// Appends two string-table prefixes, then whatever PrintMembers writes; a space goes
		/// before the closing brace only when PrintMembers reports that it wrote something.
		/// </summary>
		public override string ToString()
		{
			StringBuilder builder = new StringBuilder(StringTable2.Decrypt(1680954739));
			builder.Append(StringTable2.Decrypt(1680907615));
			if (this.PrintMembers(builder))
			{
				builder.Append(' ');
			}
			builder.Append('}');
			return builder.ToString();
		}

		public static bool operator !=(DotNetLocator.InstallationInfo left, DotNetLocator.InstallationInfo right)
		{
			return !(left == right);
		}

		/// <summary>
		/// The same reference, including both null, gives true; a null left operand against a
		/// non-null right gives false; otherwise Equals decides.
		/// </summary>
		public static bool operator ==(DotNetLocator.InstallationInfo left, DotNetLocator.InstallationInfo right)
		{
			if ((object)left != right)
			{
				if ((object)left != null)
				{
					return left.Equals(right);
				}
				return false;
			}
			return true;
		}

		public override int GetHashCode()
		{
			// Starts from EqualityContract and folds in every field in declaration order,
			// multiplying the running value by a fixed constant and adding the next field's hash;
			// overflow wraps in the default unchecked context. The hash uses the same fields
			// Equals compares, so the two stay consistent.
			return (((((((((((EqualityComparer<Type>.Default.GetHashCode(this.EqualityContract) * -1521134295 + EqualityComparer<DotNetLocator.InstallationKind>.Default.GetHashCode(kind)) * -1521134295 + EqualityComparer<PlatformVersion>.Default.GetHashCode(version)) * -1521134295 + EqualityComparer<string>.Default.GetHashCode(rootPath)) * -1521134295 + EqualityComparer<string>.Default.GetHashCode(displayName)) * -1521134295 + EqualityComparer<PlatformVersion>.Default.GetHashCode(productVersion)) * -1521134295 + EqualityComparer<Architecture>.Default.GetHashCode(architecture)) * -1521134295 + EqualityComparer<string>.Default.GetHashCode(runtimeId)) * -1521134295 + EqualityComparer<FractionMode>.Default.GetHashCode(flags)) * -1521134295 + EqualityComparer<RegistryHive>.Default.GetHashCode(hive)) * -1521134295 + EqualityComparer<RegistryView>.Default.GetHashCode(view)) * -1521134295 + EqualityComparer<string>.Default.GetHashCode(registryPath)) * -1521134295 + EqualityComparer<DotNetLocator.InstallationInfo>.Default.GetHashCode(baseInstallation);
		}

		public override bool Equals(object obj)
		{
			// An object of any other type becomes null through the as cast and so compares
			// unequal.
			return Equals(obj as DotNetLocator.InstallationInfo);
		}

		public bool Equals(DotNetLocator.InstallationInfo other)
		{
			if (!((object)this == other))
			{
				// Requires the same EqualityContract and equal values in all eleven fields before
				// baseInstallation, each checked with its default comparer. Strings therefore
				// compare ordinally and case-sensitively, so two root paths that differ only in
				// case are unequal.
				if ((object)other != null && this.EqualityContract == other.EqualityContract && EqualityComparer<DotNetLocator.InstallationKind>.Default.Equals(kind, other.kind) && EqualityComparer<PlatformVersion>.Default.Equals(version, other.version) && EqualityComparer<string>.Default.Equals(rootPath, other.rootPath) && EqualityComparer<string>.Default.Equals(displayName, other.displayName) && EqualityComparer<PlatformVersion>.Default.Equals(productVersion, other.productVersion) && EqualityComparer<Architecture>.Default.Equals(architecture, other.architecture) && EqualityComparer<string>.Default.Equals(runtimeId, other.runtimeId) && EqualityComparer<FractionMode>.Default.Equals(flags, other.flags) && EqualityComparer<RegistryHive>.Default.Equals(hive, other.hive) && EqualityComparer<RegistryView>.Default.Equals(view, other.view) && EqualityComparer<string>.Default.Equals(registryPath, other.registryPath))
				{
					return EqualityComparer<DotNetLocator.InstallationInfo>.Default.Equals(baseInstallation, other.baseInstallation);
				}
				return false;
			}
			return true;
		}

		/// <summary>
		/// A looser equality that ignores paths and registry origin: two entries match when
		/// GetKind() and Version agree, so the same kind and version found by different probes
		/// count as duplicates.
		/// </summary>
		internal sealed class InstallationInfoComparer : IEqualityComparer<DotNetLocator.InstallationInfo>
		{
			public bool Equals(DotNetLocator.InstallationInfo x, DotNetLocator.InstallationInfo y)
			{
				if ((object)x != y)
				{
					if ((object)x != null && (object)y != null && x.GetKind() == y.GetKind())
					{
						return x.Version.Equals(y.Version);
					}
					return false;
				}
				return true;
			}

			public int GetHashCode(DotNetLocator.InstallationInfo obj)
			{
				// Combines only the kind and version hashes, the same two inputs Equals looks at.
				return HashCode.Combine<int, int>(obj.GetKind().GetHashCode(), obj.Version.GetHashCode());
			}
		}
	}

	private static partial class Discovery
	{
		public static partial class Probes
		{
			/// <summary>
			/// Maps GUIDs parsed from string-table entries to catalog versions, four entries in
			/// all; the last two use build-specific catalog versions. An entry that is not a valid
			/// GUID string makes new Guid throw, which fails the type's static initialization.
			/// </summary>
			private static readonly Dictionary<Guid, Version> guidVersions = new Dictionary<Guid, Version>
			{
				[new Guid(StringTable2.Decrypt(1680956274))] = VersionCatalog.GetVersion51(),
				[new Guid(StringTable2.Decrypt(1680956039))] = VersionCatalog.GetVersion52(),
				[new Guid(StringTable2.Decrypt(1680956076))] = VersionCatalog.GetVersion52Build1830(),
				[new Guid(StringTable2.Decrypt(1680956145))] = VersionCatalog.GetVersion52Build2075()
			};

			/// <summary>
			/// Each source is appended with Concat only when range overlaps the catalog range built
			/// for that source's version, checked from GetVersion100 down to GetVersion30, and
			/// results come out in that order. Concat defers enumeration of each appended sequence
			/// until the caller iterates.
			/// </summary>
			public static IEnumerable<InstallationInfo> EnumerateInstallations(Interval<Version> range, LocatorFlags flags)
			{
				IEnumerable<InstallationInfo> result = Enumerable.Empty<InstallationInfo>();
				if (range.Overlaps(VersionCatalog.CreateVersionRange(VersionCatalog.GetVersion100())))
				{
					result = result.Concat(EnumerateCombinedSdks(range));
				}
				if (range.Overlaps(VersionCatalog.CreateVersionRange(VersionCatalog.GetVersion80())))
				{
					result = result.Concat(EnumerateSdkFolders(range, flags));
				}
				if (range.Overlaps(VersionCatalog.CreateVersionRange(VersionCatalog.GetVersion70())))
				{
					result = result.Concat(EnumerateRegistryHives(range, flags));
				}
				if (range.Overlaps(VersionCatalog.CreateVersionRange(VersionCatalog.GetVersion60())))
				{
					result = result.Concat(EnumerateProgramFiles(range, flags));
				}
				if (range.Overlaps(VersionCatalog.CreateVersionRange(VersionCatalog.GetVersion50())))
				{
					result = result.Concat(EnumerateRegistry(flags));
				}
				if (range.Overlaps(VersionCatalog.CreateVersionRange(VersionCatalog.GetVersion40())))
				{
					result = result.Concat(EnumerateEnvironmentOrRegistry());
				}
				if (range.Overlaps(VersionCatalog.CreateVersionRange(VersionCatalog.GetVersion30())))
				{
					result = result.Concat(EnumerateEnvironmentSdks());
				}
				// Version-directory probing is switched on by a flag and, unlike the sources
				// above, skips the overlap check.
				if ((flags & LocatorFlags.ProbeVersionDirectories) != 0)
				{
					result = result.Concat(EnumerateVersionRange(range));
				}
				// Every source's results pass through IntersectBy against range, keyed on Version,
				// so the range also applies to sources that receive no range argument.
				return result.IntersectBy(range, installation => installation.Version);
			}

			/// <summary>
			/// Returns null when the folder is missing or holds none of the three candidate files;
			/// otherwise the first candidate that exists, in array order, supplies the file
			/// version.
			/// </summary>
			private static Version GetSdkVersion(string path)
			{
				if (!Directory.Exists(path))
				{
					return null;
				}
				string filePath = new[]
				{
					StringTable2.Decrypt(1680955910),
					StringTable2.Decrypt(1680955953),
					StringTable2.Decrypt(1680955949)
				}.Select(name => Path.Combine(path, name)).FirstOrDefault(File.Exists);
				if (filePath == null)
				{
					return null;
				}
				return AdjustVersion(FileVersionHelper.GetFileVersion(FileVersionInfo.GetVersionInfo(filePath)), path);
			}

			/// <summary>
			/// Returns version unchanged; path is not consulted.
			/// </summary>
			private static Version AdjustVersion(Version version, string path)
			{
				return version;
			}

			/// <summary>
			/// On success the entry's Version is the catalog-normalized form, while productVersion
			/// keeps the raw file version; on false, installation stays null.
			/// </summary>
			private static bool TryGetSdkInstallation(string path, [NotNullWhen(true)] out InstallationInfo installation)
			{
				installation = null;
				Version version = GetSdkVersion(path);
				if (version == null)
				{
					return false;
				}
				Version normalizedVersion = VersionCatalog.NormalizeVersion(version);
				installation = new InstallationInfo(InstallationKind.Sdk, (PlatformVersion)normalizedVersion, path, null, (PlatformVersion)version);
				return true;
			}

			/// <summary>
			/// Probes CurrentUser in the default view unless ExcludeCurrentUser is set, then
			/// LocalMachine. LocalMachine uses only the 32-bit view on a 32-bit OS, and the 32-bit
			/// then the 64-bit view on a 64-bit OS. Each EnumerateRegistryViews call also appends
			/// the environment-variable entries, so these appear once per hive probed.
			/// </summary>
			private static IEnumerable<InstallationInfo> EnumerateRegistry(LocatorFlags flags)
			{
				IEnumerable<InstallationInfo> result = Enumerable.Empty<InstallationInfo>();
				if ((flags & LocatorFlags.ExcludeCurrentUser) == 0)
				{
					result = result.Concat(EnumerateRegistryViews(RegistryHive.CurrentUser, RegistryView.Default, new SingletonList<RegistryView>(RegistryView.Default)));
				}
				IEnumerable<RegistryView> views;
				if (!Environment.Is64BitOperatingSystem)
				{
					views = new SingletonList<RegistryView>(RegistryView.Registry32);
				}
				else
				{
					views = new ReadOnlyArrayWrapper2<RegistryView>(new[] { RegistryView.Registry32, RegistryView.Registry64 });
				}
				result = result.Concat(EnumerateRegistryViews(RegistryHive.LocalMachine, RegistryView.Registry32, views));
				return result;
			}

			/// <summary>
			/// Returns null when the version's subkey is missing, or when its root-path value is
			/// absent, not a string or not an existing directory. A missing product-version value
			/// reaches ParseOrNull as an empty span, because AsSpan on a null string yields an
			/// empty span.
			/// </summary>
			private static InstallationInfo GetRegisteredInstallation(RegistryHive hive, RegistryView view, PlatformVersion version, Architecture architecture)
			{
				using (RegistryKey baseKey = RegistryKey.OpenBaseKey(hive, view))
				{
					string keyPath = string.Format(StringTable2.Decrypt(1680955996), version);
					using (RegistryKey key = baseKey.OpenSubKey(keyPath))
					{
						if (key == null)
						{
							return null;
						}
						string rootPath = key.GetValue(StringTable2.Decrypt(1680954775)) as string;
						if (!Directory.Exists(rootPath))
						{
							return null;
						}
						string displayName = key.GetValue(StringTable2.Decrypt(1680954766)) as string;
						PlatformVersion productVersion = PlatformVersion.ParseOrNull((key.GetValue(StringTable2.Decrypt(1680954812)) as string).AsSpan());
						InstallationInfo installation = new InstallationInfo(InstallationKind.Sdk, version, rootPath, displayName, productVersion);
						installation.SetArchitecture(architecture);
						installation.SetHive(hive);
						installation.SetView(view);
						installation.SetRegistryPath(keyPath);
						return installation;
					}
				}
			}

			/// <summary>
			/// Only 8.0, 8.1 and 10.0 map to a value name, whatever the build; any other major and
			/// minor, for example 9.0 or 10.1, returns null before the registry is opened.
			/// </summary>
			private static InstallationInfo GetKitInstallation(Version version)
			{
				string valueName;
				switch (version.Major)
				{
					case 8 when version.Minor == 0:
						valueName = StringTable2.Decrypt(1680954839);
						break;
					case 8 when version.Minor == 1:
						valueName = StringTable2.Decrypt(1680954840);
						break;
					case 10 when version.Minor == 0:
						valueName = StringTable2.Decrypt(1680954871);
						break;
					default:
						valueName = null;
						break;
				}
				if (valueName == null)
				{
					return null;
				}
				// Kit roots are read from one fixed subkey in the 32-bit LocalMachine view, with
				// one value per supported version.
				using (RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
				using (RegistryKey key = baseKey.OpenSubKey(StringTable2.Decrypt(1680956191)))
				{
					if (key == null)
					{
						return null;
					}
					string rootPath = key.GetValue(valueName) as string;
					if (!Directory.Exists(rootPath))
					{
						return null;
					}
					// Kit entries carry the full version passed in, with no display name or
					// product version.
					return new InstallationInfo(InstallationKind.Kit, (PlatformVersion)version, rootPath, null, null);
				}
			}

			/// <summary>
			/// Results come in this order: registry installations for each view in views, then the
			/// roots for the single view argument, then the environment-variable installations.
			/// </summary>
			internal static IEnumerable<InstallationInfo> EnumerateRegistryViews(RegistryHive hive, RegistryView view, IEnumerable<RegistryView> views)
			{
				return views
					.SelectMany(registryView => EnumerateRegistryInstallations(hive, registryView))
					.Concat(EnumerateRegistryRoots(hive, view))
					.Concat(EnumerateEnvironmentInstallations());
			}

			/// <summary>
			/// Reads two environment variables. Directory.Exists drops unset (null) and
			/// non-existent values, and Distinct with the path-equivalence comparer collapses both
			/// variables into one when they name the same folder. Folders without a readable SDK
			/// version are then filtered out.
			/// </summary>
			internal static IEnumerable<InstallationInfo> EnumerateEnvironmentInstallations()
			{
				return new[]
				{
					Environment.GetEnvironmentVariable(StringTable2.Decrypt(1680954854)),
					Environment.GetEnvironmentVariable(StringTable2.Decrypt(1680954858))
				}
					.Where(Directory.Exists)
					.Distinct(FileSystem.PathEquivalenceComparer)
					.Select(path => TryGetSdkInstallation(path, out InstallationInfo installation) ? installation : null)
					.Where(installation => installation != null);
			}

			/// <summary>
			/// Looks up the fixed release version 8.0 in the 32-bit LocalMachine view; returns null
			/// when the key is missing or no existing root directory is found.
			/// </summary>
			internal static InstallationInfo GetDefaultSdkInstallation(LocatorFlags flags)
			{
				PlatformVersion version = new PlatformVersion(8, 0, VersionChannel.Release);
				using (RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
				{
					string keyPath = string.Format(StringTable2.Decrypt(1680955996), version);
					using (RegistryKey key = baseKey.OpenSubKey(keyPath))
					{
						if (key == null)
						{
							return null;
						}
						string displayName = key.GetValue(StringTable2.Decrypt(1680954766)) as string;
						PlatformVersion productVersion = PlatformVersion.ParseOrNull((key.GetValue(StringTable2.Decrypt(1680954812)) as string).AsSpan());
						FractionMode fractionMode = FractionMode.None;
						string rootPath = key.GetValue(StringTable2.Decrypt(1680954775)) as string;
						// The fallback runs only when the key has no root-path value and
						// IncludeComponents is set; the entry is then marked Fractional even if
						// the component subkey turns out to be missing.
						if (rootPath == null && (flags & LocatorFlags.IncludeComponents) != 0)
						{
							fractionMode |= FractionMode.Fractional;
							using (RegistryKey componentKey = key.OpenSubKey(StringTable2.Decrypt(1680954652)))
							{
								if (componentKey != null)
								{
									// The component's product version is used only when the main
									// key supplied none.
									if (productVersion is null)
									{
										productVersion = PlatformVersion.ParseOrNull((componentKey.GetValue(StringTable2.Decrypt(1680954812)) as string).AsSpan());
									}
									rootPath = componentKey.GetValue(StringTable2.Decrypt(1680954775)) as string;
									if (rootPath != null)
									{
										// The component value names a folder inside the root. The
										// trailing separator is trimmed first so that
										// GetDirectoryName returns the parent and not the same
										// folder: A\B\C\ becomes A\B\C and then A\B.
										rootPath = Path.GetDirectoryName(PathPolyfills.TrimEndingDirectorySeparator(rootPath));
									}
								}
							}
						}
						// Without the flag, a missing root-path value leaves rootPath null, and
						// Directory.Exists(null) is false, so null is returned.
						if (!Directory.Exists(rootPath))
						{
							return null;
						}
						InstallationInfo installation = new InstallationInfo(InstallationKind.Sdk, version, rootPath, displayName, productVersion);
						installation.SetFlags(fractionMode);
						installation.SetHive(RegistryHive.LocalMachine);
						installation.SetView(RegistryView.Registry32);
						installation.SetRegistryPath(keyPath);
						return installation;
					}
				}
			}

			/// <summary>
			/// Unlike the other probes, this one applies range itself: the version of a fixed file
			/// under the registered root must fall inside it, otherwise the result is null. The
			/// entry gets a fixed runtime id, from the same string-table entry VersionedEntry
			/// passes to its base.
			/// </summary>
			internal static InstallationInfo GetSurrogateInstallation(Interval<Version> range)
			{
				using (RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
				using (RegistryKey key = baseKey.OpenSubKey(StringTable2.Decrypt(1680954674)))
				{
					if (key == null)
					{
						return null;
					}
					string rootPath = key.GetValue(StringTable2.Decrypt(1680963969)) as string;
					if (!Directory.Exists(rootPath))
					{
						return null;
					}
					string filePath = Path.Combine(rootPath, StringTable2.Decrypt(1680954694));
					if (!File.Exists(filePath))
					{
						return null;
					}
					Version version = FileVersionHelper.GetFileVersion(FileVersionInfo.GetVersionInfo(filePath));
					if (!range.Contains(version))
					{
						return null;
					}
					InstallationInfo installation = new InstallationInfo(InstallationKind.Surrogate, (PlatformVersion)version, rootPath, null, null);
					installation.SetRuntimeId(StringTable2.Decrypt(1680955673));
					return installation;
				}
			}
		}
	}

	/// <summary>
	/// Sdk covers the registry, environment and folder SDK probes; Kit comes from
	/// GetKitInstallation and Surrogate from GetSurrogateInstallation.
	/// </summary>
	private enum InstallationKind
	{
		Sdk,
		Kit,
		Surrogate
	}
}

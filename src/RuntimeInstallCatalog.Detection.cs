partial class RuntimeInstallCatalog
{
    [Flag((byte)0)]
    private static partial class Detection
    {
        [Flag((byte)1)]
        [ByteData((byte)0)]
        public static partial class FrameworkGuidMap
        {
            /// <summary>
            /// Four fixed GUIDs, each parsed from a StringTable4 entry, are mapped to versions from
            /// VersionHelpers. The index-initializer syntax sets entries through the indexer, so a
            /// repeated GUID would overwrite rather than throw. A string that is not a valid GUID
            /// makes the Guid constructor throw FormatException, which fails initialization of
            /// FrameworkGuidMap.
            /// </summary>
            private static readonly System.Collections.Generic.Dictionary<System.Guid, System.Version> GuidVersions = new System.Collections.Generic.Dictionary<System.Guid, System.Version>
            {
                [new System.Guid(StringTable4.GetString(-661658743))] = VersionHelpers.GetFirstVersion(),
                [new System.Guid(StringTable4.GetString(-661658714))] = VersionHelpers.GetSecondVersion(),
                [new System.Guid(StringTable4.GetString(-661658541))] = VersionHelpers.GetThirdVersion(),
                [new System.Guid(StringTable4.GetString(-661658616))] = VersionHelpers.GetFourthVersion()
            };

            /// <summary>
            /// Static delegates typed string to install key, install key to bool, and install key
            /// to Version; Instance is a single eagerly created object.
            /// </summary>
            [System.Serializable]
            internal sealed class VersionSelectorCache
            {
                [ByteData((byte)0)]
                public static System.Func<RuntimeInstallCatalog.InstallKey, System.Version> SelectVersion;

                [ByteData((byte)0)]
                public static System.Func<string, RuntimeInstallCatalog.InstallKey> KeyFromString;

                [ByteData((byte)0)]
                public static System.Func<RuntimeInstallCatalog.InstallKey, bool> IsRegisteredKey;

                [ByteData((byte)0)]
                public static readonly RuntimeInstallCatalog.Detection.FrameworkGuidMap.VersionSelectorCache Instance = new RuntimeInstallCatalog.Detection.FrameworkGuidMap.VersionSelectorCache();
            }

            /// <summary>
            /// Captures a registry hive so callers pass only a registry view; EnumerateInstalls
            /// forwards both to FrameworkGuidMap.EnumerateHive and returns its sequence unchanged.
            /// </summary>
            internal sealed class HiveScanner
            {
                public Microsoft.Win32.RegistryHive Hive;

                [Flag((byte)0)]
                internal System.Collections.Generic.IEnumerable<RuntimeInstallCatalog.InstallKey> EnumerateInstalls(Microsoft.Win32.RegistryView view)
                {
                    return RuntimeInstallCatalog.Detection.FrameworkGuidMap.EnumerateHive(Hive, view);
                }
            }

            internal sealed partial class ProgramFilesLocator
            {
                [ByteData(new byte[] { (byte)0, (byte)1 })]
                public Talrono.FX.Math.Intervals.Interval<System.Version> VersionRange;

                /// <summary>
                /// Returns a new ProgramFilesEnumerator carrying this locator as Owner, and with it
                /// VersionRange, plus the requested hive, instead of a collected list; each call
                /// gets a separate object.
                /// </summary>
                internal System.Collections.Generic.IEnumerable<RuntimeInstallCatalog.InstallKey> ScanHive(Microsoft.Win32.RegistryHive hive)
                {
                    RuntimeInstallCatalog.Detection.FrameworkGuidMap.ProgramFilesLocator.ProgramFilesEnumerator enumerator = new RuntimeInstallCatalog.Detection.FrameworkGuidMap.ProgramFilesLocator.ProgramFilesEnumerator(-2);
                    enumerator.Owner = this;
                    enumerator.Hive = hive;
                    return enumerator;
                }
            }

            internal sealed class BaseDirectoryResolver
            {
                [ByteData((byte)0)]
                public string BaseDirectory;

                /// <summary>
                /// Uses Path.Combine: a BaseDirectory of C:\sdk and a name of 7.0.100 give
                /// C:\sdk\7.0.100, but a rooted name replaces the base entirely, and a null
                /// argument throws ArgumentNullException.
                /// </summary>
                [Flag((byte)0)]
                internal string CombineWithBase(string name)
                {
                    return System.IO.Path.Combine(BaseDirectory, name);
                }
            }

            internal sealed class VersionInfo
            {
                [ByteData((byte)0)]
                public System.Version InstallVersion;
            }

            internal sealed class KitLocator
            {
                [ByteData(new byte[] { (byte)0, (byte)1 })]
                public Talrono.FX.Math.Intervals.Interval<System.Version> VersionRange;
                public ScanFlags Flags;
            }

            /// <summary>
            /// Two static string predicates, one for names and one for paths, both null until
            /// assigned.
            /// </summary>
            internal static class PathFilters
            {
                [ByteData((byte)0)]
                public static System.Func<string, bool> NameFilter;

                [ByteData((byte)0)]
                public static System.Func<string, bool> PathFilter;
            }
        }
    }
}

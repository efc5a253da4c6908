/*
 * Produces readable names for Windows platform identifiers and for SDK and driver kit versions.
 * IsWindowsName tests for a fixed platform prefix that stands as a whole dot-separated segment.
 * GetWindowsDisplayName joins fixed parts with the version for names carrying that prefix. For
 * other names it normalizes the version and chooses by major version: build codenames or generic
 * labels for 10 and up, known SDK and driver kit releases for 6 to 9, specific builds for 5, and a
 * generic label for anything older.
 */
using System;
using System.Linq;

static class WindowsVersionNames
{
    #region Utilities

    /// <summary>
    /// Determines whether a string represents a Windows platform name.
    /// </summary>
    public static bool IsWindowsName(string? s)
    {
        return SrcIsNullOrEqualsTo(s, StringTable4.GetString(-661661573));
    }

    /// <summary>
    /// Returns true if a string equals to an exact specified string value or starts with it followed by a dot.
    /// </summary>
    /// <param name="s">A source string.</param>
    /// <param name="value">A string value to compare to.</param>
    /// <returns>
    /// <para>- <c>true</c> if the source string equals to the value or starts with the value followed by a dot;</para>
    /// <para>- <c>false</c> if the source string is <c>null</c> or otherwise.</para>
    /// </returns>
    static bool SrcIsNullOrEqualsTo(string? s, string value)
    {
        if (s == null)
            return false;

        if (!s.StartsWith(value, StringComparison.Ordinal))
            return false;

        // Example with value "ab": "ab" and "ab.1" match, while "abc" fails because the character
        // after the prefix is not a dot.
        int len = value.Length;
        if (s.Length == len) return true;
        if (s[len] != '.') return false;

        return true;
    }

    /// <summary>
    /// Gets a display name for the specified platform name and version.
    /// </summary>
    public static string GetWindowsDisplayName(string? s, Version? version)
    {
        if (IsWindowsName(s))
        {
            // Only two specific names get an extra component; any other matching name contributes
            // null, which the join drops.
            string? wcLegacyComponent =
                s == StringTable4.GetString(-661661675) ? StringTable4.GetString(-661661475) :
                s == StringTable4.GetString(-661659157) ? StringTable4.GetString(-661661459) :
                null;

            // Null and empty parts, such as a missing version, are filtered out before joining, so
            // no doubled separators appear.
            return string.Join(
                StringTable4.GetString(-662443683),
                new string?[]
                {
                    StringTable4.GetString(-661661452),
                    wcLegacyComponent,
                    StringTable4.GetString(-661661552),
                    version?.ToString(),
                }
                .Where(static x => !string.IsNullOrEmpty(x)));
        }

        // A name without the prefix and without a version gets the bare base name.
        if (version == null)
            return StringTable4.GetString(-661661452);

        var v = VersionHelpers.Normalize(version);

        // Maps a Windows 10 build number to a release label. Unknown builds return null and fall
        // through to the generic SDK name.
        static string? GetVersionedWindowsBuildName(int build)
        {
            return build switch
            {
                10240 => "Threshold 1",
                10586 => "Threshold 2",
                14393 => "Redstone 1",
                15063 => "Redstone 2",
                16299 => "Redstone 3",
                17134 => "Redstone 4",
                17763 => "Redstone 5",
                18362 => "Redstone 6",
                18363 => "Redstone 7",
                19041 => "Redstone 8",
                19042 => StringTable4.GetString(-661660410),
                19043 => "Version 21H1",
                19044 => "Version 21H2",
                19045 => "Version 22H2",
                20348 => "Fe",
                _ => null
            };
        }

        int major = v.Major;
        if (major >= 10)
        {
            // Any normalized version at or above 10.0.22000 is reported as Windows 11 before build
            // labels are checked; 10.0.22621, for example, lands here.
            if (v >= new Version(10, 0, 22000))
                return $"Windows SDK for Windows 11 ({VersionHelpers.FormatVersion(s, v)})";

            int build = v.Build;
            var vbName = GetVersionedWindowsBuildName(build);
            // Example: 10.0.17763 gives build 17763, so Redstone 5 sits between two table strings
            // and is followed by the formatted version and a closing parenthesis.
            if (vbName != null)
                return StringTable4.GetString(-661661371) + vbName + StringTable4.GetString(-662468289) + VersionHelpers.FormatVersion(s, v) + ")";

            string r = $"Windows Software Development Kit ({VersionHelpers.FormatVersion(s, v)})";
            // Names equal to this table string get a Windows 7 note appended to the generic label.
            if (s == StringTable4.GetString(-661657876))
                r += $" supporting Windows 7";
            return r;
        }
        else if (major >= 6)
        {
            // Parse a version of a known SDK.
            int minor = v.Minor;
            if (s == StringTable4.GetString(-661657876))
            {
                // The tuple uses the normalized v while the guard checks the raw version, so build
                // 50727 is special only when the original value is 8.0.50727.
                return (major, minor) switch
                {
                    (8, 0) when version.Major == 8 && version.Minor == 0 && version.Build == 50727 => StringTable4.GetString(-661661280),
                    (8, 0) => "Windows Driver Kit 7.1.0",
                    (8, 1) => "Windows Driver Kit 7.1.1",
                    _ => StringTable4.GetString(-661660689) + VersionHelpers.FormatVersion(s, v),
                };
            }
            else if (major == 8)
            {
                // Reached for major 8 only when the name did not match above. Minors other than 0
                // and 1 get the generic prefix plus the formatted version.
                return minor switch
                {
                    1 => "Windows Software Development Kit 8.1",
                    0 => "Windows Software Development Kit 8.0",
                    _ => StringTable4.GetString(-661660689) + VersionHelpers.FormatVersion(s, v),
                };
            }
            else if (s == StringTable4.GetString(-661658063))
            {
                // Pairs not listed, such as 6.2, fall back to the generic prefix.
                return (major, minor) switch
                {
                    (7, 1) => "Windows Driver Kit 7.0.1",
                    (7, 0) => "Windows Driver Kit 7.0.0",
                    (6, 1) => "Windows 7 SDK",
                    (6, 0) => "Windows Vista SDK",
                    _ => StringTable4.GetString(-661660689) + VersionHelpers.FormatVersion(s, v),
                };
            }
            else
            {
                return StringTable4.GetString(-661660689) + VersionHelpers.FormatVersion(s, v);
            }
        }
        else if (major == 5)
        {
            // Four exact builds have their own names; any other 5.x version gets a generic prefix
            // plus its formatted version.
            if (v == VersionHelpers.V5_2_3790_2075)
                return StringTable4.GetString(-661660790);
            if (v == VersionHelpers.V5_2_3790_1830)
                return StringTable4.GetString(-661660740);
            if (v == VersionHelpers.V5_2_3790_0)
                return StringTable4.GetString(-661660571);
            if (v == VersionHelpers.V5_1_2600_2180)
                return StringTable4.GetString(-661660630);
            return StringTable4.GetString(-661660476) + VersionHelpers.FormatVersion(s, v);
        }
        else
        {
            // Majors below 5 get a separate generic prefix followed by the formatted version.
            return StringTable4.GetString(-661660442) + VersionHelpers.FormatVersion(s, v);
        }
    }

    #endregion
}

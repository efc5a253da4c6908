/*
 * Builds a folder name from a product id and an optional version by joining up to four parts: a
 * leading part, the id or its replacement, a suffix, and the version's Windows display name. Every
 * id test is an ordinal comparison against StringTable4 entries. A null version counts as major
 * Int32.MaxValue, so it takes every "newer" branch. The major version also decides whether the
 * leading part is added and whether the suffix comes before or after the Windows name.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

static class FrameworkFolderNames
{
  public static bool IsPlatformFolder(String? productId) =>
    HasComponentPrefix(productId, StringTable4.GetString(-661653830));

  static bool IsAlternatePlatformFolder(String? productId) =>
    HasComponentPrefix(productId, StringTable4.GetString(-661653675));

  /// <summary>
  /// The prefix must be a whole dot-separated leading component: with prefix "Ab", both "Ab" and
  /// "Ab.Cd" match but "Abc" does not.
  /// </summary>
  static bool HasComponentPrefix(String? productId, String prefix)
  {
    if (productId is null)
      return false;

    if (!productId.StartsWith(prefix, StringComparison.Ordinal))
      return false;

    int prefixLength = prefix.Length;
    if (productId.Length != prefixLength && productId[prefixLength] != '.')
      return false;

    return true;
  }

  /// <summary>
  /// No version is given, so every version test takes its newest branch.
  /// </summary>
  [return: NotNullIfNotNull("productId")]
  public static String? GetFolderName(String? productId) =>
    GetFrameworkFolders(productId, null);

  [return: NotNullIfNotNull("productId")]
  [return: NotNullIfNotNull("version")]
  public static String? GetFrameworkFolders(String? productId, Version? version)
  {
    // A null id with a version still goes on, and the result then holds only the parts derived
    // from the version.
    if (productId is null && version is null)
      return null;

    String? name = Reformat(productId, version) ?? productId;
    String? suffix = ReformatSuffix(productId, version);
    String? windowsVersion = WindowsVersions.ToDisplayName(version);

    var versionMajor = version?.Major ?? Int32.MaxValue;

    String? prefix = null;
    // The leading part is added only below major 14 and only when Reformat replaced the id, so a
    // null version never gets it.
    if (versionMajor < 14 && !String.Equals(name, productId, StringComparison.Ordinal))
      prefix = StringTable4.GetString(-662210622);

    var components = new String?[4];
    components[0] = prefix;
    components[1] = name;
    // For major 12 and up, except platform-folder ids, the suffix precedes the Windows name;
    // otherwise the two swap places.
    if (versionMajor >= 12 && !IsPlatformFolder(productId))
    {
      components[2] = suffix;
      components[3] = windowsVersion;
    }
    else
    {
      components[2] = windowsVersion;
      components[3] = suffix;
    }

    // Null parts are dropped before joining, so missing parts leave no empty segments.
    return String.Join(StringTable4.GetString(-662443683), components.Where(i => i is not null));
  }

  /// <summary>
  /// Returns a replacement name, or null when no rule applies. The first match wins: one id is in
  /// both the major-11 group and the single checks below it, so it only gets its single-check
  /// result below major 11.
  /// </summary>
  static String? Reformat(String? a, Version? version)
  {
    if (a is null)
      return null;

    var versionMajor = version?.Major ?? Int32.MaxValue;

    if (versionMajor >= 11)
    {
      if (a == StringTable4.GetString(-661654569) ||
        a == StringTable4.GetString(-661654753) ||
        a == StringTable4.GetString(-661654840) ||
        a == StringTable4.GetString(-661654719))
      {
        return StringTable4.GetString(-661653757);
      }
    }

    if (a == StringTable4.GetString(-661655041))
      return StringTable4.GetString(-661653713);
    if (a == StringTable4.GetString(-661655117))
      return StringTable4.GetString(-661653697);
    if (a == StringTable4.GetString(-661654928))
      return StringTable4.GetString(-661653556);
    if (a == StringTable4.GetString(-661654840))
      return StringTable4.GetString(-661653549);
    if (a == StringTable4.GetString(-661654898))
      return StringTable4.GetString(-661653512);

    // Below major 9 these ids fall through and return null, unless the prefix rule below matches.
    if (versionMajor >= 9)
    {
      if (a == StringTable4.GetString(-661654358) ||
        a == StringTable4.GetString(-661654185) ||
        a == StringTable4.GetString(-661654080) ||
        a == StringTable4.GetString(-661654137) ||
        a == StringTable4.GetString(-661653624))
      {
        return StringTable4.GetString(-661653571);
      }
    }

    if (HasComponentPrefix(a, StringTable4.GetString(-661657507)))
    {
      if (versionMajor >= 11 && IsPlatformFolder(a))
        return StringTable4.GetString(-661653757);
      return StringTable4.GetString(-661657488);
    }

    return null;
  }

  /// <summary>
  /// Unlike Reformat, this takes a null id directly: every comparison and both prefix checks are
  /// false for null, so it returns null.
  /// </summary>
  static String? ReformatSuffix(String? a, Version? version)
  {
    var versionMajor = version?.Major ?? Int32.MaxValue;

    if (a == StringTable4.GetString(-661654006))
      return StringTable4.GetString(-661657596);
    if (a == StringTable4.GetString(-661654280))
      return StringTable4.GetString(-661657367);
    if (a == StringTable4.GetString(-661654358))
      return StringTable4.GetString(-661657350);
    if (a == StringTable4.GetString(-661654477))
    {
      if (versionMajor >= 10)
        return StringTable4.GetString(-661657132);
      return StringTable4.GetString(-661657093);
    }
    if (a == StringTable4.GetString(-661654185))
    {
      if (versionMajor >= 9)
        return StringTable4.GetString(-661657463);
      return StringTable4.GetString(-661657450);
    }
    if (a == StringTable4.GetString(-661654928))
      return StringTable4.GetString(-661657198);
    if (a == StringTable4.GetString(-661654137))
    {
      if (versionMajor >= 9)
        return StringTable4.GetString(-661657338);
      return StringTable4.GetString(-661657301);
    }
    if (a == StringTable4.GetString(-661653964))
      return StringTable4.GetString(-661657214);
    if (a == StringTable4.GetString(-661653624))
      return StringTable4.GetString(-661657149);
    if (a == StringTable4.GetString(-661655117) ||
      a == StringTable4.GetString(-661655041) ||
      a == StringTable4.GetString(-661654898))
    {
      return StringTable4.GetString(-661657198);
    }
    // Majors 11 and 14 each have their own suffix; every other major, including a null version,
    // gets the default.
    if (a == StringTable4.GetString(-661654569))
    {
      if (versionMajor == 11)
        return StringTable4.GetString(-661657087);
      if (versionMajor == 14)
        return StringTable4.GetString(-661656962);
      return StringTable4.GetString(-661657067);
    }
    if (a == StringTable4.GetString(-661654753))
      return StringTable4.GetString(-661657029);
    if (a == StringTable4.GetString(-661653938))
    {
      if (versionMajor >= 10)
        return StringTable4.GetString(-661657555);
      return StringTable4.GetString(-661657550);
    }
    if (a == StringTable4.GetString(-661654251))
      return StringTable4.GetString(-661657377);
    if (a == StringTable4.GetString(-661654080))
    {
      if (versionMajor >= 9)
        return StringTable4.GetString(-661657277);
      return StringTable4.GetString(-661657239);
    }
    if (a == StringTable4.GetString(-661654840))
    {
      if (versionMajor >= 11)
        return StringTable4.GetString(-661657180);
      return StringTable4.GetString(-661657198);
    }
    if (a == StringTable4.GetString(-661654719))
    {
      if (versionMajor >= 11)
        return StringTable4.GetString(-661657162);
      return StringTable4.GetString(-661656994);
    }

    // Only at major 10 or below, so with a null version a platform-folder id goes on to the
    // alternate-prefix check.
    if (versionMajor <= 10 && IsPlatformFolder(a))
      return StringTable4.GetString(-661657198);
    if (IsAlternatePlatformFolder(a))
      return StringTable4.GetString(-661656895);

    return null;
  }
}

/*
 * Provides two text conversions and the validation they rely on. ValidateName and ValidateAll
 * reject bad setting keys, bad value characters and reserved keys before they are written.
 * BuildRules maps each path through a RouteMap, classifies every target by its prefix and writes
 * one text block holding the settings, the unmapped paths and the mapped targets shortened by a
 * common prefix. ConvertText splits its input on the same table string that BuildRules uses to end
 * each line, reads header and body pairs through a ParseState, and rewrites them as a shared base
 * entry plus exceptions. Predicates.Instance supplies the shared predicates and selectors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Talrono.FX.Linq;

static partial class RuleFileConverter
{
    /// <summary>
    /// OR-ing 0x20 folds ASCII upper case to lower case. Subtracting 'a' in uint makes any
    /// character below 'a' wrap to a huge value, so one comparison tests a through z. For example,
    /// 'Q' folds to 'q', which passes, and '@' folds to '`', which wraps to 0xFFFFFFFF and fails.
    /// </summary>
    static bool IsIdentifierStart(char c)
    {
        return (uint)((c | 0x20) - 'a') <= 'z' - 'a' || c == '_';
    }

    static bool IsIdentifierChar(char c)
    {
        // Digits are accepted here but not in IsIdentifierStart, so a key may contain digits but
        // cannot begin with one.
        return IsIdentifierStart(c) || c >= '0' && c <= '9';
    }

    /// <summary>
    /// Stops at the first invalid pair by letting its ArgumentException propagate.
    /// </summary>
    public static void ValidateAll(IEnumerable<KeyValuePair<string, string>> settings, string paramName)
    {
        foreach (var i in settings)
        {
            string key = i.Key;
            string value = i.Value;

            ValidateName(key, value, paramName);
        }
    }

    /// <summary>
    /// The checks run in order: key syntax, then value characters, then reserved keys compared
    /// case-insensitively. A null value skips the character check, and paramName is attached to
    /// every exception.
    /// </summary>
    public static void ValidateName(string key, string value, string paramName)
    {
        // Validate the key.
        if (string.IsNullOrEmpty(key) || !IsIdentifierStart(key[0]) || !key.All(IsIdentifierChar))
            throw new ArgumentException(StringTable4.airm(-662170299) + key + StringTable4.airm(-662455331), paramName);

        // Validate the value.
        if (value != null && value.Any(Predicates.Instance.IsForbiddenValueChar))
            throw new ArgumentException(StringTable4.airm(-662170245) + key + StringTable4.airm(-662455331), paramName);

        // Check for reserved words.
        if (key.Equals(StringTable4.airm(-662170491), StringComparison.OrdinalIgnoreCase) ||
            key.Equals(StringTable4.airm(-662170344), StringComparison.OrdinalIgnoreCase) ||
            key.Equals(StringTable4.airm(-662170328), StringComparison.OrdinalIgnoreCase))
        {
            throw new ArgumentException(StringTable4.airm(-662170308) + key + StringTable4.airm(-662455331), paramName);
        }
    }

    public static string BuildRules(string source, IReadOnlyCollection<string> paths, IEnumerable<KeyValuePair<string, string>> settings,
        Action<string> messageHandler)
    {
        // An empty path set returns null before the route map is even loaded.
        if (paths.Count == 0)
            return null;

        var sb = new StringBuilder();

        // Load problems are forwarded to the optional handler, and a null map ends the build with
        // null.
        var map = RouteMap.Load(source, message => messageHandler?.Invoke(message));
        if (map == null)
            return null;

        var mappedPaths = new List<(string path, string target)>();

        var unmappedPaths = new List<string>();

        // Remains null until a target is classified. Once two classified targets disagree, it
        // takes the value from the first prefix branch, so a mixed set always reports that kind.
        string kind = null;

        foreach (var i in paths)
        {
            var target = map.Map(i);
            if (target == null)
            {
                // A path with no mapping is kept and later written as an identity line instead of
                // being dropped.
                unmappedPaths.Add(i);
                continue;
            }

            // Check the format.
            if (!Uri.IsWellFormedUriString(target, UriKind.Absolute))
            {
                // A malformed target is reported and skipped, so its path appears nowhere in the
                // output.
                messageHandler?.Invoke(StringTable4.airm(-662170159) + target + StringTable4.airm(-662455331));
                continue;
            }

            string targetKind;

            if (target.StartsWith(StringTable4.airm(-662170121), StringComparison.OrdinalIgnoreCase))
                targetKind = StringTable4.airm(-662170239);
            else if (target.StartsWith(StringTable4.airm(-662170210), StringComparison.OrdinalIgnoreCase))
                targetKind = StringTable4.airm(-662170193);
            else
            {
                messageHandler?.Invoke(StringTable4.airm(-662170181) + target + StringTable4.airm(-662455331));
                continue;
            }

            if (kind == null)
                kind = targetKind;
            else if (kind != targetKind)
                kind = StringTable4.airm(-662170239);

            // Paths are stored lowercased, and the output comparison depends on that.
            mappedPaths.Add((i.ToLower(), target));
        }

        // Null here means that no path produced a usable target, and null is returned even when
        // unmapped paths exist.
        if (kind == null)
        {
            messageHandler?.Invoke(StringTable4.airm(-662170044));
            return null;
        }

        // Computed from a projection of the mapped entries. Its length is the number of leading
        // characters cut from every target when the mapped lines are written.
        string commonPrefix = StringPrefixes.LongestCommonPrefix(mappedPaths.Select(Predicates.Instance.SelectPath));

        sb.Append(StringTable4.airm(-662169993));
        sb.Append(StringTable4.airm(-662169910));
        sb.Append(StringTable4.airm(-662169896));
        sb.Append(StringTable4.airm(-662169965));
        sb.Append(commonPrefix);
        sb.Append(StringTable4.airm(-662169939));
        sb.Append(StringTable4.airm(-662169922));
        sb.Append(kind);
        sb.Append(StringTable4.airm(-662169791));
        sb.Append(StringTable4.airm(-662169768));

        foreach (var i in settings)
        {
            sb.Append(i.Key);
            sb.Append('=');
            sb.Append(i.Value);
            sb.Append(StringTable4.airm(-662169791));
        }

        sb.Append(StringTable4.airm(-662169755));

        // Each unmapped path maps to itself with backslashes turned into slashes. For example,
        // "Src\A.cs" is written as "src\a.cs*src/a.cs".
        foreach (var i in unmappedPaths)
        {
            var path = i.ToLower();
            sb.Append(path);
            sb.Append('*');
            sb.Append(path.Replace('\\', '/'));
            sb.Append(StringTable4.airm(-662169791));
        }

        foreach (var i in mappedPaths)
        {
            sb.Append(i.path.ToLower());
            sb.Append('*');
            // With an empty common prefix the whole target is written.
            CollectionHelpers.AppendSubstring(sb, i.target, commonPrefix.Length);
            sb.Append(StringTable4.airm(-662169791));
        }

        sb.Append(StringTable4.airm(-662169800));

        return sb.ToString();
    }

    /// <summary>
    /// Makes a UTF-8 round trip and passes on null when the text conversion fails.
    /// </summary>
    public static byte[] ConvertBytes(byte[] data)
    {
        var text = ConvertText(Encoding.UTF8.GetString(data));
        if (text == null)
            return null;
        return Encoding.UTF8.GetBytes(text);
    }

    static string ConvertText(string data)
    {
        var state = new ParseState();
        // RemoveEmptyEntries drops blank lines, so the marker positions below count only non-empty
        // lines.
        state.lines = data.Split(new[] { StringTable4.airm(-662169791) }, StringSplitOptions.RemoveEmptyEntries);

        int headerIndex = state.lines.IndexOf(Predicates.Instance.IsHeaderMarker);
        int bodyIndex = state.lines.IndexOf(Predicates.Instance.IsBodyMarker);

        // Reading starts on the line after each marker. The header supplies one matching key/value
        // setting, and the body supplies all of its '*'-separated pairs.
        var setting = state.ReadPairs(headerIndex + 1, '=').FirstOrDefault(Predicates.Instance.IsPairWithKey);
        var pairs = state.ReadPairs(bodyIndex + 1, '*').ToArray();

        // A prefix exists only when the setting's value ends with the table string. In that case
        // the last six characters are dropped. Otherwise the prefix is null, which concatenates as
        // empty.
        string prefix = setting.Item2?.EndsWith(StringTable4.airm(-662169613), StringComparison.Ordinal) ?? false
            ? setting.Item2.Substring(0, setting.Item2.Length - 6)
            : null;

        state.output = new StringBuilder();
        // Starts as failed, and the output is returned only if Failed has been cleared by the time
        // writing ends.
        state.Failed = true;

        string basePath = null;
        var exceptions = new List<(string, string)>();

        // A pair is a candidate when its slash-normalized first item ends with its second. The
        // first candidate fixes basePath as the leftover front. Later candidates must share that
        // front case-insensitively and have exactly the same leftover length. For example,
        // ("c:\p\a.txt","a.txt") sets basePath to "c:\p\", and ("c:\p\sub\b.txt","sub/b.txt") then
        // leaves 5 characters, so it matches.
        foreach (var i in pairs)
        {
            if (!i.Item1.Replace('\\', '/').EndsWith(i.Item2, StringComparison.Ordinal))
                exceptions.Add(i);
            else if (basePath == null)
                basePath = i.Item1.Substring(0, i.Item1.Length - i.Item2.Length);
            else if (!i.Item1.StartsWith(basePath, StringComparison.OrdinalIgnoreCase) ||
                i.Item1.Length - i.Item2.Length != basePath.Length)
                exceptions.Add(i);
        }

        state.output.AppendLine(StringTable4.airm(-662491270));
        state.output.AppendLine(StringTable4.airm(-662169714));

        // Pairs that did not fit the base path are written individually, before the single base
        // entry.
        foreach (var i in exceptions)
            state.AppendEntry(i.Item1, prefix + i.Item2, false);

        if (basePath != null)
            state.AppendEntry(basePath, prefix ?? string.Empty, true);

        state.output.AppendLine();
        state.output.AppendLine(StringTable4.airm(-662169711));
        state.output.AppendLine(StringTable4.airm(-662491206));

        if (!state.Failed)
            return state.output.ToString();

        return null;
    }

    internal static string NormalizeSeparators(string path)
    {
        // Swaps every occurrence of one table string for another and leaves the rest of the path
        // untouched.
        var result = path.Replace(StringTable4.airm(-662692014), StringTable4.airm(-662076592));
        return result;
    }

    sealed partial class Predicates
    {
        /// <summary>
        /// A single shared instance, so the predicates and selectors above are all bound to the
        /// same object.
        /// </summary>
        public static readonly Predicates Instance = new Predicates();
    }

    sealed partial class ParseState
    {
        /// <summary>
        /// Shared by ConvertText and the ParseState helpers: the split input, the output buffer,
        /// and the Failed flag that decides whether the output is returned.
        /// </summary>
        public string[] lines;
        public bool Failed;
        public StringBuilder output;
    }
}

/// <summary>
/// Escape returns its input unchanged if it contains none of the escapedChars; otherwise it copies
/// the input through a pooled StringBuilder, putting a backslash before each such character, then
/// returns the builder to the pool.
/// </summary>
static class StringEscaper {
    static char[] escapedChars;

    internal static string Escape(string path) {
        if (path.IndexOfAny(escapedChars) == -1)
            return path;
        var result = StringBuilderPool.RentBuilder();
        for (int i = 0; i < path.Length; ++i) {
            if (CharEquals(escapedChars, path[i]))
                result.Append('\\');
            result.Append(path[i]);
        }
        string ext = result.ToString();
        StringBuilderPool.ReturnBuilder(ref result);
        return ext;
    }

    static bool CharEquals(char[] array, char c) {
        foreach (char c2 in array) {
            if (c2 == c)
                return true;
        }
        return false;
    }
}

/// <summary>
/// Reads the modes of SchemaContextFlags.
/// </summary>
internal static class SchemaContextFlagsExtensions
{
    public static bool StrictMode(this SchemaContextFlags flags) => (flags & SchemaContextFlags.Strict) != 0;
}

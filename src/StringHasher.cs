/// <summary>
/// Computes FNV-1a over each UTF-16 char, with the multiplication wrapping modulo 2^32 in the
/// default unchecked context. Null hashes to 0, and an empty string to 2166136261.
/// </summary>
internal sealed class StringHasher
{
    internal static uint ComputeHash(string s)
    {
        uint hash = 0;
        if (s != null)
        {
            hash = 2166136261u;
            for (int i = 0; i < s.Length; i++)
            {
                hash = (s[i] ^ hash) * 16777619u;
            }
        }
        return hash;
    }
}

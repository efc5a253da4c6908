/*
 * Matches names exactly: strings by ordinal equality with the key, and member blobs by comparing
 * their bytes with the name's UTF-8 encoding, which is computed once in the constructor.
 */
using System;

sealed class NameMatcher2 : MemberLocator
{
    private readonly byte[] likenameAsUtf8;

    public NameMatcher2(string likeName)
        : base(likeName)
    {
        likenameAsUtf8 = System.Text.Encoding.UTF8.GetBytes(likeName);
    }

    public sealed override bool CanHandleName(string other)
    {
        return other.Equals(GetKey(), StringComparison.Ordinal);
    }

    public sealed override bool CanHandleMember(Blob2 blob, AssemblyReader reader)
    {
        return SessionExtensions.MatchesBytes(blob, (ReadOnlySpan<byte>)likenameAsUtf8, reader);
    }
}

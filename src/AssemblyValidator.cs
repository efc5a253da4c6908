/*
 * Extension predicates that classify an assembly identity by which of its name parts are filled
 * in. Each one first throws on a null assembly. They then read the public key when the PublicKey
 * flag is set, and the public key token otherwise.
 */
using System;
using System.ComponentModel;
using Talrono.FX;

[EditorBrowsable(EditorBrowsableState.Never)]
static class AssemblyValidator
{
    public static bool HasPublicKey(this AssemblyInfo assembly)
    {
        ExceptionPolyfills.ThrowIfNull(assembly, StringTable4.GetString(-661675145));
        // This uses IsEmpty, so a key or token of length zero counts as absent.
        return !GetPublicKeyOrToken(assembly).IsEmpty;
    }

    public static bool IsPartiallySpecified(this AssemblyInfo assembly)
    {
        ExceptionPolyfills.ThrowIfNull(assembly, StringTable4.GetString(-661675145));

        // A missing name, version or culture makes the identity partial at once.
        if (assembly.Name.Length != 0 &&
            assembly.Version is not null &&
            assembly.Culture != null)
        {
            // Name, version and culture are all present here, so the result depends only on the
            // key or token span equalling default.
            return GetPublicKeyOrToken(assembly) == default(ReadOnlySpan<byte>);
        }

        return true;
    }

    public static bool IsSimplyNamed(this AssemblyInfo assembly)
    {
        ExceptionPolyfills.ThrowIfNull(assembly, StringTable4.GetString(-661675145));

        // Because && binds tighter than ||, an empty name alone is enough. Otherwise version,
        // culture, key or token, architecture and the Retargetable flag must all be unset.
        return
            assembly.Name.Length == 0 ||
            assembly.Version is null &&
            assembly.Culture == null &&
            GetPublicKeyOrToken(assembly) == default(ReadOnlySpan<byte>) &&
            assembly.ProcessorArchitecture == 0 &&
            (assembly.Flags & AssemblyFlags.Retargetable) == 0;
    }

    static ReadOnlySpan<byte> GetPublicKeyOrToken(AssemblyInfo assembly)
    {
        if ((assembly.Flags & AssemblyFlags.PublicKey) != 0)
            return assembly.PublicKey;
        else
            return assembly.PublicKeyToken;
    }
}

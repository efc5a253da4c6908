/*
 * Compares assembly names by version, simple name, public key token and culture, matching names
 * and cultures case-insensitively, and hands out one shared instance through GetInstance.
 * GetHashCode hashes the same four parts, so equal names get equal hashes.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Talrono.FX;

sealed class AssemblyNameComparer : IEqualityComparer<AssemblyName>
{
    static readonly IEqualityComparer<AssemblyName> _instance = new AssemblyNameComparer();

    public static IEqualityComparer<AssemblyName> GetInstance()
    {
        return _instance;
    }

    public bool Equals(AssemblyName x, AssemblyName y)
    {
        // The same reference counts as equal, and two nulls count as equal, before the null check.
        if ((object)x == (object)y)
            return true;
        if (x == null || y == null)
            return false;
        return
            x.Version == y.Version &&
            string.Equals(x.Name, y.Name, StringComparison.OrdinalIgnoreCase) &&
            ArrayEqualityComparer.Equals<byte>(x.GetPublicKeyToken(), y.GetPublicKeyToken()) &&
            string.Equals(x.CultureName, y.CultureName, StringComparison.OrdinalIgnoreCase);
    }

    public int GetHashCode(AssemblyName assemblyName)
    {
        if (assemblyName == null)
            return 0;
        StringComparer comparer = StringComparer.OrdinalIgnoreCase;
        // A null Name or CultureName hashes as the empty string, with the same ignore-case
        // comparer that Equals uses.
        return HashCode.Combine(
            assemblyName.Version?.GetHashCode(),
            comparer.GetHashCode(assemblyName.Name ?? string.Empty),
            ArrayEqualityComparer.GetHashCode<byte>(assemblyName.GetPublicKeyToken()),
            comparer.GetHashCode(assemblyName.CultureName ?? string.Empty));
    }
}

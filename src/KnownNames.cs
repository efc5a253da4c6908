using Talrono.FX.Linq;
using System;
using System.Collections.Generic;

static partial class KnownNames
{
    /// <summary>
    /// Built once when the type initializes. Lookups are ordinal and case-sensitive.
    /// </summary>
    public static readonly HashSet<string> NameSet = EnumerablePolyfills.ToHashSet(EnumerateNames(), StringComparer.Ordinal);
}

/*
 * Provides equality for assembly identities at five levels of strictness. Each works on both
 * AssemblyInfo and AssemblyIdentity5 values. ForKind and the named factory methods return one
 * shared instance per level, and each nested comparer has no fields. Every Equals and GetHashCode
 * call is passed to a matching family of static helpers on AssemblyIdentity5. Equals hands null
 * arguments to those helpers, while each GetHashCode overload throws ArgumentNullException on null
 * before hashing.
 */
using System;
using System.Collections.Generic;

abstract class NameComparer : IEqualityComparer<AssemblyInfo>, IEqualityComparer<AssemblyIdentity5>
{
    public abstract bool Equals(AssemblyInfo? x, AssemblyInfo? y);

    public abstract int GetHashCode(AssemblyInfo obj);

    public abstract bool Equals(AssemblyIdentity5? x, AssemblyIdentity5? y);

    public abstract int GetHashCode(AssemblyIdentity5 obj);

    /// <summary>
    /// Any value outside the five listed options throws ArgumentOutOfRangeException, including
    /// undefined numbers cast to the enum.
    /// </summary>
    public static NameComparer ForKind(ComparisonOptions options)
    {
        switch (options)
        {
            case ComparisonOptions.Strict:
                return Strict();
            case ComparisonOptions.Generic:
                return Generic();
            case ComparisonOptions.Simple:
                return Simple();
            case ComparisonOptions.Loose:
                return Loose();
            case ComparisonOptions.Culture:
                return Culture();
            default:
                throw new ArgumentOutOfRangeException(StringTable4.Get(-661677693));
        }
    }

    /// <summary>
    /// Each call returns the same instance, so callers may compare or cache comparers by reference.
    /// </summary>
    public static NameComparer Strict() => StrictComparer.Instance;

    public static NameComparer Generic() => GenericComparer.Instance;

    public static NameComparer Simple() => SimpleComparer.Instance;

    public static NameComparer Loose() => LooseComparer.Instance;

    public static NameComparer Culture() => CultureComparer.Instance;

    sealed class StrictComparer : NameComparer
    {
        /// <summary>
        /// The single shared instance used by Strict and by ForKind.
        /// </summary>
        public static readonly StrictComparer Instance = new StrictComparer();

        public override bool Equals(AssemblyInfo? x, AssemblyInfo? y) => AssemblyIdentity5.EqualsStrict(x, y);

        public override int GetHashCode(AssemblyInfo obj)
        {
            // Null is rejected here because the helper is given no null case to handle.
            if (obj is null)
                throw new ArgumentNullException(StringTable4.Get(-661677575));
            return AssemblyIdentity5.GetStrictHashCode(obj);
        }

        public override bool Equals(AssemblyIdentity5? x, AssemblyIdentity5? y) => AssemblyIdentity5.EqualsStrict(x, y);

        public override int GetHashCode(AssemblyIdentity5 obj)
        {
            if (obj is null)
                throw new ArgumentNullException(StringTable4.Get(-661677578));
            // For identities the hash comes from the instance's own ComputeHashCode, while the
            // AssemblyInfo overload uses the static GetStrictHashCode.
            return obj.ComputeHashCode();
        }
    }

    sealed class LooseComparer : NameComparer
    {
        public static readonly LooseComparer Instance = new LooseComparer();

        public override bool Equals(AssemblyInfo? x, AssemblyInfo? y) => AssemblyIdentity5.EqualsLoose(x, y);

        public override int GetHashCode(AssemblyInfo obj)
        {
            if (obj is null)
                throw new ArgumentNullException(StringTable4.Get(-661677765));
            // The explicit type argument selects the AssemblyInfo instantiation of the generic
            // loose hash helper.
            return AssemblyIdentity5.GetLooseHashCode<AssemblyInfo>(obj);
        }

        public override bool Equals(AssemblyIdentity5? x, AssemblyIdentity5? y) => AssemblyIdentity5.EqualsLoose(x, y);

        public override int GetHashCode(AssemblyIdentity5 obj)
        {
            if (obj is null)
                throw new ArgumentNullException(StringTable4.Get(-661677776));
            // Same loose helper, instantiated for AssemblyIdentity5, so identities are hashed
            // without going through the AssemblyInfo view.
            return AssemblyIdentity5.GetLooseHashCode<AssemblyIdentity5>(obj);
        }
    }

    sealed class CultureComparer : NameComparer
    {
        public static readonly CultureComparer Instance = new CultureComparer();

        public override bool Equals(AssemblyInfo? x, AssemblyInfo? y) => AssemblyIdentity5.EqualsCulture(x, y);

        public override int GetHashCode(AssemblyInfo obj)
        {
            if (obj is null)
                throw new ArgumentNullException(StringTable4.Get(-661677619));
            // The culture-aware hash helper is instantiated for AssemblyInfo here and for
            // AssemblyIdentity5 in the overload below.
            return AssemblyIdentity5.GetCultureHashCode<AssemblyInfo>(obj);
        }

        public override bool Equals(AssemblyIdentity5? x, AssemblyIdentity5? y) => AssemblyIdentity5.EqualsCulture(x, y);

        public override int GetHashCode(AssemblyIdentity5 obj)
        {
            if (obj is null)
                throw new ArgumentNullException(StringTable4.Get(-661677606));
            return AssemblyIdentity5.GetCultureHashCode<AssemblyIdentity5>(obj);
        }
    }

    sealed class SimpleComparer : NameComparer
    {
        public static readonly SimpleComparer Instance = new SimpleComparer();

        public override bool Equals(AssemblyInfo? x, AssemblyInfo? y) => AssemblyIdentity5.EqualsSimple(x, y);

        public override int GetHashCode(AssemblyInfo obj)
        {
            if (obj is null)
                throw new ArgumentNullException(StringTable4.Get(-661677807));
            return AssemblyIdentity5.GetSimpleHashCode(obj);
        }

        /// <summary>
        /// Identities are cast to AssemblyInfo, so both overloads share one pair of simple helpers.
        /// An identity therefore compares and hashes the same whichever view it is passed as.
        /// </summary>
        public override bool Equals(AssemblyIdentity5? x, AssemblyIdentity5? y) => AssemblyIdentity5.EqualsSimple((AssemblyInfo?)x, (AssemblyInfo?)y);

        public override int GetHashCode(AssemblyIdentity5 obj)
        {
            if (obj is null)
                throw new ArgumentNullException(StringTable4.Get(-661677778));
            // The cast matches the one in Equals above, so equal identities reach the same hash
            // helper.
            return AssemblyIdentity5.GetSimpleHashCode((AssemblyInfo)obj);
        }
    }

    sealed class GenericComparer : NameComparer
    {
        public static readonly GenericComparer Instance = new GenericComparer();

        /// <summary>
        /// Unlike the simple comparer, each overload runs the generic helper instantiated for its
        /// own argument type instead of converting to AssemblyInfo.
        /// </summary>
        public override bool Equals(AssemblyInfo? x, AssemblyInfo? y) => AssemblyIdentity5.EqualsGeneric<AssemblyInfo>(x, y);

        public override int GetHashCode(AssemblyInfo obj)
        {
            if (obj is null)
                throw new ArgumentNullException(StringTable4.Get(-661677609));
            return AssemblyIdentity5.GetGenericHashCode<AssemblyInfo>(obj);
        }

        public override bool Equals(AssemblyIdentity5? x, AssemblyIdentity5? y) => AssemblyIdentity5.EqualsGeneric<AssemblyIdentity5>(x, y);

        public override int GetHashCode(AssemblyIdentity5 obj)
        {
            if (obj is null)
                throw new ArgumentNullException(StringTable4.Get(-661677588));
            return AssemblyIdentity5.GetGenericHashCode<AssemblyIdentity5>(obj);
        }
    }
}

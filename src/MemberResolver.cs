/*
 * Finds and compares reflection members of one kind, chosen by the type argument. The static
 * constructor picks one concrete resolver as Instance and a numeric Kind for each supported member
 * type. Subclasses implement enumeration and matching through the abstract members. The shared
 * helpers decide whether two methods have the same signature, and they treat generic method
 * parameters as equal by position rather than by identity.
 */
#nullable enable

using System;
using System.Collections.Generic;
using System.Reflection;

/// <summary>
/// T must be exactly one of the six member types tested in the static constructor. Any other T
/// makes the static constructor throw, which .NET reports as a TypeInitializationException on first
/// use of the closed type.
/// </summary>
abstract class MemberResolver<T>
    where T : MemberInfo
{
    /// <summary>
    /// One shared resolver per closed T, assigned once in the static constructor.
    /// </summary>
    public static readonly MemberResolver<T> Instance;
    /// <summary>
    /// A distinct number from 0 to 5 for each supported T, assigned together with Instance.
    /// </summary>
    public static readonly int Kind;

    public abstract IEnumerable<T> EnumerateMembers(TypeInfo typeInfo);
    public abstract IEnumerable<T> EnumerateMatches(RuntimeTypeProxy type, MemberLocator locator, RuntimeTypeProxy context);
    public abstract void GetMethodFlags(T member, out MethodAttributes access, out bool isStatic, out bool isVirtual, out bool isNewSlot);
    public abstract bool AreEquivalent(T first, T second);
    public abstract bool IsAvailable();
    public abstract bool TryFindMatch(T member, IReadOnlyList<T> candidates, int startIndex, int count, out T? match);
    public abstract bool AreCompatible(T first, T second);

    /// <summary>
    /// Type checks use Equals, so only the exact base reflection types match. A derived type used
    /// as T falls through to the exception.
    /// </summary>
    static MemberResolver()
    {
        Type t = typeof(T);

        if (t.Equals(typeof(FieldInfo)))
        {
            Kind = 2;
            // The cast goes through object because C# cannot convert a concrete resolver straight
            // to MemberResolver<T> while T is a type parameter.
            Instance = (MemberResolver<T>)(object)new FieldCollector();
        }
        else if (t.Equals(typeof(MethodInfo)))
        {
            Kind = 3;
            Instance = (MemberResolver<T>)(object)new MethodCollector();
        }
        else if (t.Equals(typeof(ConstructorInfo)))
        {
            Kind = 0;
            Instance = (MemberResolver<T>)(object)new ConstructorFinder();
        }
        else if (t.Equals(typeof(PropertyInfo)))
        {
            Kind = 5;
            Instance = (MemberResolver<T>)(object)new PropertyCollector();
        }
        else if (t.Equals(typeof(EventInfo)))
        {
            Kind = 1;
            Instance = (MemberResolver<T>)(object)new EventInfoEnumerator();
        }
        else if (t.Equals(typeof(Type)))
        {
            Kind = 4;
            Instance = (MemberResolver<T>)(object)new NestedTypeEnumerator();
        }
        else
        {
            throw new InvalidOperationException(StringTable4.GetString(-661712978));
        }
    }

    /// <summary>
    /// By default the flags come back unchanged, and a subclass may override this to adjust them.
    /// </summary>
    public virtual BindingFlags NormalizeFlags(BindingFlags bindingFlags) => bindingFlags;

    /// <summary>
    /// Compares names with string inequality, which is case-sensitive, then parameter count and
    /// whether each method is a generic definition, and finally parameter types. Return types are
    /// not compared.
    /// </summary>
    protected static bool SignaturesMatch(MethodInfo method, MethodInfo method2)
    {
        if (method.Name != method2.Name)
            return false;

        var ps1 = ReflectionExtensions.GetParameterInfos(method);
        var ps2 = ReflectionExtensions.GetParameterInfos(method2);

        int psc = ps1.Count;
        if (psc != ps2.Count)
            return false;

        bool isGeneric = method.IsGenericMethodDefinition;
        if (isGeneric != method2.IsGenericMethodDefinition)
            return false;

        if (isGeneric)
        {
            // Both methods must declare the same number of type parameters, so Foo<T>(int) and
            // Foo<T, U>(int) do not match.
            if (method.GetGenericArguments().Length !=
                method2.GetGenericArguments().Length)
                return false;

            for (int i = 0; i < psc; ++i)
            {
                var p1 = ps1[i].ParameterType;
                var p2 = ps2[i].ParameterType;
                // Each method has its own generic parameter Type objects, so plain Equals would
                // fail. For example, Foo<T>(List<T>) in two classes matches because both
                // parameters are List of the method's parameter at position 0.
                if (!AreGenericallyEquivalent(p1, p2))
                    return false;
            }
        }
        else
        {
            for (int i = 0; i < psc; ++i)
            {
                var p1 = ps1[i].ParameterType;
                var p2 = ps2[i].ParameterType;
                // Non-generic methods need exactly equal parameter types, so by-ref and by-value
                // versions of the same type differ.
                if (!p1.Equals(p2))
                    return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Recursively compares two types, letting method generic parameters in the same position count
    /// as equal.
    /// </summary>
    static bool AreGenericallyEquivalent(Type? t1, Type? t2)
    {
        // Covers identical references, including the case where both are null.
        if (t1 == t2)
            return true;

        if (t1 == null || t2 == null)
            return false;

        if (t1.Equals(t2))
            return true;

        // Unless both types contain generic parameters, the Equals check above has already settled
        // the result.
        if (!(t1.ContainsGenericParameters && t2.ContainsGenericParameters))
            return false;

        bool isArray = t1.IsArray;
        if (isArray != t2.IsArray)
            return false;

        if (isArray)
        {
            // Both arrays must agree on the ArrayTypeInfo.IsSZArray test before rank is compared,
            // since rank alone cannot separate every pair of array shapes.
            if (ArrayTypeInfo.IsSZArray(t1) != ArrayTypeInfo.IsSZArray(t2))
                return false;

            if (t1.GetArrayRank() != t2.GetArrayRank())
                return false;

            return AreGenericallyEquivalent(t1.GetElementType(), t2.GetElementType());
        }

        bool isByRef = t1.IsByRef;
        if (isByRef != t2.IsByRef)
            return false;

        if (isByRef)
        {
            return AreGenericallyEquivalent(t1.GetElementType(), t2.GetElementType());
        }

        bool isPointer = t1.IsPointer;
        if (isPointer != t2.IsPointer)
            return false;

        if (isPointer)
        {
            return AreGenericallyEquivalent(t1.GetElementType(), t2.GetElementType());
        }

        // Both must come from the same generic definition and have pairwise-equivalent arguments,
        // so List<T> matches List<U> but not Dictionary<T, U>.
        if (t1.IsConstructedGenericType && t2.IsConstructedGenericType)
        {
            if (!t1.GetGenericTypeDefinition().Equals(t2.GetGenericTypeDefinition()))
                return false;

            var ga1 = t1.GenericTypeArguments;
            var ga2 = t2.GenericTypeArguments;
            var length = ga1.Length;
            if (length != ga2.Length)
                return false;
            for (int i = 0; i < length; ++i)
            {
                if (!AreGenericallyEquivalent(ga1[i], ga2[i]))
                    return false;
            }

            return true;
        }
        else
        {
            // Only parameters declared by a method and holding the same position match, so
            // type-level parameters fail unless Equals already matched them.
            return t1.IsGenericParameter && t2.IsGenericParameter &&
                t1.DeclaringMethod != null && t2.DeclaringMethod != null &&
                t1.GenericParameterPosition == t2.GenericParameterPosition;
        }
    }
}

/*
 * Reflection helpers for member lookup. MatchesSignature filters a candidate method by parameter
 * count and, for exact binding, by parameter types. FindBaseDefinition walks up the base-type
 * chain to find the virtual member that a given member overrides. It relies on
 * MemberResolver<M>.Instance for flags, member enumeration and equivalence.
 */
using System;
using System.Reflection;

static class MethodMatching
{
    public static bool MatchesSignature(this MethodBase a, BindingFlags bindingFlags, CallingConventions callConventions, Type?[] parameterTypes)
    {
        // Check the calling conventions.
        if ((callConventions & CallingConventions.Any) == 0)
        {
            if ((callConventions & CallingConventions.VarArgs) != 0 &&
                (a.CallingConvention & CallingConventions.VarArgs) == 0)
            {
                return false;
            }

            if ((callConventions & CallingConventions.Standard) != 0 &&
                (a.CallingConvention & CallingConventions.Standard) == 0)
            {
                return false;
            }
        }

        var aParameters = ReflectionExtensions.GetParameterInfos(a);

        // Validate arguments
        if (parameterTypes.Length != aParameters.Count)
        {
            // During a plain lookup a count mismatch only rejects the candidate; when the flags
            // request invoke, create, get-property or set-property, it throws instead.
            if ((bindingFlags & (BindingFlags.InvokeMethod | BindingFlags.CreateInstance | BindingFlags.GetProperty | BindingFlags.SetProperty)) == 0)
            {
                return false;
            }

            throw new InvalidOperationException("Specified arguments then parameters count mismatch.");
        }

        // Parameter types are compared only for ExactBinding lookups that are not InvokeMethod. A
        // null entry matches any parameter; for example, {typeof(int), null} against (int, string)
        // depends only on the first parameter.
        if (((bindingFlags & BindingFlags.ExactBinding) != 0) && ((bindingFlags & (BindingFlags.InvokeMethod)) == 0))
        {
            for (int i = 0, count = aParameters.Count; i < count; i++)
            {
                if (parameterTypes[i] is not null)
                {
                    if (!SignatureDecoder.IsParameterOfType(parameterTypes[i]!, aParameters[i]))
                    {
                        return false;
                    }
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Returns the nearest base-class member this one overrides, or null when it is a new slot,
    /// not virtual, or has no declaring type.
    /// </summary>
    public static M? FindBaseDefinition<M>(this M method) where M : MemberInfo
    {
        var type = method.DeclaringType;
        if (type is null)
            return null;

        var resolver = MemberResolver<M>.Instance;

        resolver.GetMethodFlags(method, out MethodAttributes access, out bool isStatic,
            out bool isVirtual, out bool isNewSlot);

        // A new-slot or non-virtual member cannot have a base definition to locate.
        if (isNewSlot || !isVirtual)
            return null;

        string name = method.Name;

        var typeInfo = type.GetTypeInfo();
        // Scans each base type from the direct base up to the root. Within a type, the first
        // member with the same name that is virtual and that the resolver judges equivalent is
        // returned, so the nearest level wins.
        for (; ; )
        {
            var baseType = typeInfo.BaseType;
            if (baseType is null)
                break;

            typeInfo = baseType.GetTypeInfo();

            foreach (var moduleMethodInfo in resolver.EnumerateMembers(typeInfo))
            {
                if (moduleMethodInfo.Name != name)
                    continue;

                resolver.GetMethodFlags(moduleMethodInfo, out MethodAttributes access1,
                    out bool isStatic1, out bool isVirtual1, out bool isNewSlot1);

                // Non-virtual members with the same name are skipped, so the search goes on past
                // them to higher base types.
                if (!isVirtual1)
                    continue;

                if (resolver.AreEquivalent(moduleMethodInfo, method))
                {
                    return moduleMethodInfo;
                }
            }
        }

        return null;
    }
}

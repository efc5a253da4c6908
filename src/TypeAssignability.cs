/*
 * Decides whether a value of one type can be stored in a location of another type, working on
 * System.Type objects. Well-known types such as Object, ValueType and the integer types are looked
 * up through IAssemblyResolver2 instead of typeof. IsAssignable takes the target first.
 * IsAssignableFromNoNullable and the helpers below take the source first and the target second.
 * That helper handles array, by-ref, pointer and generic-parameter sources, then falls through to
 * generic variance, interface and base-chain checks. Element types of arrays, by-refs and pointers
 * recurse through it via IsElementTypeAssignableFrom.
 */
using System;
using System.Reflection;

static class TypeAssignability
{
    public static bool IsAssignable(Type lhs, Type? rhs, IAssemblyResolver2 context)
    {
        // A null lhs raises NullReferenceException, while a null rhs is never assignable.
        if (lhs is null)
            throw new NullReferenceException();

        if (rhs is null)
            return false;

#pragma warning disable MA0097 // A class that implements IComparable<T> or derives from a base class with IComparable<T> should override comparison operators
        if (rhs.Equals(lhs))
            return true;
#pragma warning restore MA0097 // A class that implements IComparable<T> or derives from a base class with IComparable<T> should override comparison operators

        if (lhs.IsGenericTypeDefinition)
        {
            // A definitional lhs type cannot inherit anything.
            return false;
        }

        if (rhs.IsGenericTypeDefinition)
        {
            // An definitional rhs type is basically a prototype.
            // We need to make a real type out of it.
            rhs = rhs.GetGenericTypeDefinition().MakeGenericType(rhs.GetGenericArguments());
        }

        // The helper takes the source first, so rhs goes first here and the call asks whether rhs
        // fits into lhs.
        if (IsAssignableFromNoNullable(rhs, lhs, context))
            return true;

        if (!rhs.IsGenericParameter)
        {
            // Allow a wrapping generic type to be assigned from its type argument.
            if (lhs.IsConstructedGenericType)
            {
                var lhsType = lhs.GetGenericTypeDefinition();
                // The wrapper's definition is looked up by its string-table name in the context's
                // primary assembly. Its first type argument must equal rhs exactly.
                if (lhsType == GetRuntimeType(context, StringTable4.GetString(-662417303)) &&
                    lhs.GenericTypeArguments[0].Equals(rhs))
                {
                    return true;
                }
            }
        }

        return false;
    }

    static Type? GetRuntimeType(IAssemblyResolver2 context, string typeName)
    {
        // The lookup does not throw, so a name missing from the primary assembly gives null and
        // the comparison above fails.
        var assembly = context.GetPrimaryAssembly();
        return assembly.GetType(typeName, throwOnError: false, ignoreCase: false);
    }

    static bool IsAssignableFromNoNullable(this Type lhs, Type rhs, IAssemblyResolver2 context)
    {
#pragma warning disable MA0097 // A class that implements IComparable<T> or derives from a base class with IComparable<T> should override comparison operators
        // In this helper lhs is the source and rhs is the target, the reverse of IsAssignable.
        if (lhs.Equals(rhs))
            return true;
#pragma warning restore MA0097 // A class that implements IComparable<T> or derives from a base class with IComparable<T> should override comparison operators

        if (lhs.IsArray)
        {
            // An array is checked against an interface through the interfaces it implements.
            if (rhs.IsInterface)
                return IsArrayCompatibleWithReadOnlyListInterface(lhs, rhs, context);

            // Any array is implicitly inherited from Array.
            if (lhs.IsSubclassOf(rhs))
                return true;

            // Special 0-based 1-d arrays applicable only with specific array types.
            if (!rhs.IsArray)
                return false;

            var lhsRank = lhs.GetArrayRank();
            if (lhsRank != rhs.GetArrayRank())
                return false;

            bool lhsIsSzArray = ArrayTypeInfo.IsSZArray(lhs);
            bool rhsIsSzArray = ArrayTypeInfo.IsSZArray(rhs);

            // SZ-ness must match in all but one case: a vector source of rank 1 may go to a rank-1
            // array that is not a vector. The reverse, or any mismatch at a higher rank, is
            // rejected.
            if (lhsIsSzArray != rhsIsSzArray && (lhsRank != 1 || rhsIsSzArray))
                return false;

            {
                var lhsElementType = lhs.GetElementType()!;
                var rhsElementType = rhs.GetElementType()!;
                // Elements then go through the relaxed element rule; for example, uint[] to int[]
                // passes because both reduce to Int32.
                return IsElementTypeAssignableFrom(lhsElementType, rhsElementType, context);
            }
        }
        else if (lhs.IsByRef)
        {
            // A by-ref fits only another by-ref, and their element types are compared with the
            // same rule used for arrays.
            if (!rhs.IsByRef)
                return false;

            var lhsElementType = lhs.GetElementType()!;
            var rhsElementType = rhs.GetElementType()!;
            return IsElementTypeAssignableFrom(lhsElementType, rhsElementType, context);
        }
        else if (lhs.IsPointer)
        {
            // Any pointer may be considered System.Object or System.UIntPtr.
            if (rhs.Equals(context.GetTypeByReference(ArgumentKind2.Object)))
                return true;
            if (rhs.Equals(context.GetTypeByReference(ArgumentKind2.UIntPtr)))
                return true;

            if (!rhs.IsPointer)
                return false;

            // Pointer-to-pointer assignments compare pointee types with that same element rule.
            var lhsElementType = lhs.GetElementType()!;
            var rhsElementType = rhs.GetElementType()!;
            return IsElementTypeAssignableFrom(lhsElementType, rhsElementType, context);
        }
        else if (lhs.IsGenericParameter)
        {
            // Any generic parameter may be considered System.Object.
            if (rhs.Equals(context.GetTypeByReference(ArgumentKind2.Object)))
                return true;

            // Any struct constraint may be considered System.ValueType.
            if (rhs.Equals(context.GetTypeByReference(ArgumentKind2.ValueType)) &&
                (lhs.GenericParameterAttributes & GenericParameterAttributes.NotNullableValueTypeConstraint) != 0)
            {
                return true;
            }

            // Assignability via constraints.
            var constraints = lhs.GetGenericParameterConstraints();
            // Assignable if any one constraint is; for example, a T constrained to IDisposable
            // reaches an IDisposable target because the recursive call finds the two types equal.
            foreach (var constraint in constraints)
            {
                if (IsAssignableFromNoNullable(constraint, rhs, context))
                    return true;
            }

            return false;
        }

        // At this point, lhs is either a class or an interface/struct.

        if (rhs.IsArray || rhs.IsByRef || rhs.IsPointer || rhs.IsGenericParameter)
            return false;

        // Try to use straightforward IsSubclassOf.
        if (IsSubclassOfForGenericInstances(lhs, rhs, context))
            return true;

        // The source itself was already compared above, so only the interfaces it implements
        // remain, each compared with variance.
        if (rhs.IsInterface)
        {
            var interfaces = lhs.GetInterfaces();
            foreach (var iface in interfaces)
            {
                if (IsSubclassOfForGenericInstances(iface, rhs, context))
                    return true;
            }

            return false;
        }

        // Any interface may be considered System.Object.
        if (rhs.Equals(context.GetTypeByReference(ArgumentKind2.Object)) && lhs.IsInterface)
            return true;

        {
            // Walks the base chain from the immediate base upward, and a type with no base ends
            // the search with false. A struct source reaches ValueType and then Object this way.
            var parent = lhs;
            while (true)
            {
                var parentOfParent = parent.BaseType;
                if (parentOfParent is null)
                {
                    // Root type.
                    return false;
                }
                parent = parentOfParent;

                if (IsSubclassOfForGenericInstances(parent, rhs, context))
                    return true;
            }
        }
    }

    static bool IsSubclassOfForGenericInstances(this Type lhs, Type rhs, IAssemblyResolver2 context)
    {
        // True for identical types, or for two constructions of the same generic definition whose
        // arguments pass the variance rule below; any other pair, including non-generic base
        // classes, gives false.
        if (lhs.Equals(rhs))
            return true;

        if (!lhs.IsConstructedGenericType || !rhs.IsConstructedGenericType)
            return false;

        if (!lhs.GetGenericTypeDefinition().Equals(rhs.GetGenericTypeDefinition()))
            return false;

        var lhsGenericArguments = lhs.GenericTypeArguments;
        var rhsGenericArguments = rhs.GenericTypeArguments;

        var typeParameters = lhs.GetGenericTypeDefinition().GetGenericArguments();
        for (int argIndex = 0; argIndex < typeParameters.Length; argIndex++)
        {
            Type argLhs = lhsGenericArguments[argIndex];
            Type argRhs = rhsGenericArguments[argIndex];

            // Variance comes from the definition's type parameter. Covariant arguments must flow
            // from source to target, contravariant ones from target to source, and invariant ones
            // must be equal. For example, IEnumerable<string> to IEnumerable<object> passes,
            // because string is a concrete reference class that reaches Object through its base
            // chain; with int in place of string it fails, because int is not a class.
            var attr = typeParameters[argIndex].GenericParameterAttributes & GenericParameterAttributes.VarianceMask;
            switch (attr)
            {
                case GenericParameterAttributes.Covariant:
                    if (!IsArrayTypeMatch(argLhs, argRhs, context))
                        return false;
                    break;
                case GenericParameterAttributes.Contravariant:
                    if (!IsArrayTypeMatch(argRhs, argLhs, context))
                        return false;
                    break;
                case GenericParameterAttributes.None:
                    if (!argLhs.Equals(argRhs))
                        return false;
                    break;
                default:
                    // A variance value with both bits set is treated as malformed metadata.
                    throw new BadImageFormatException();
            }
        }

        return true;
    }

    static bool IsElementTypeAssignableFrom(this Type lhs, Type rhs, IAssemblyResolver2 context)
    {
        // If the reference check fails, the elements still match when they reduce to the same
        // comparison type; for example, an enum with an int underlying type and uint both reduce
        // to Int32.
        if (IsArrayTypeMatch(lhs, rhs, context))
            return true;

        var lhsElementType = GetElementComparisonType(lhs, context);
        var rhsElementType = GetElementComparisonType(rhs, context);
        if (lhsElementType.Equals(rhsElementType))
            return true;

        return false;
    }

    static Type GetElementComparisonType(this Type a, IAssemblyResolver2 context)
    {
        // Enums reduce to their underlying type, and each unsigned integer type maps to the signed
        // type of the same width (byte to sbyte, uint to int). Every other type is returned
        // unchanged.
        if (a.IsEnum)
        {
            // Special case: allow enums be identified by their underlying types.
            a = a.GetEnumUnderlyingType();
        }

        if (a.Equals(context.GetTypeByReference(ArgumentKind2.Byte)))
            return context.GetTypeByReference(ArgumentKind2.SByte);

        if (a.Equals(context.GetTypeByReference(ArgumentKind2.UInt16)))
            return context.GetTypeByReference(ArgumentKind2.Int16);

        if (a.Equals(context.GetTypeByReference(ArgumentKind2.UInt32)))
            return context.GetTypeByReference(ArgumentKind2.Int32);

        if (a.Equals(context.GetTypeByReference(ArgumentKind2.UInt64)))
            return context.GetTypeByReference(ArgumentKind2.Int64);

        return a;
    }

    static bool IsArrayTypeMatch(this Type lhs, Type rhs, IAssemblyResolver2 context)
    {
        if (lhs.Equals(rhs))
            return true;
        // Apart from identity, only a concrete reference source may use assignability, so value
        // types never convert here: int to object fails.
        if (!IsConcreteReferenceType(lhs, context))
            return false;
        return IsAssignableFromNoNullable(lhs, rhs, context);
    }

    static bool IsArrayCompatibleWithReadOnlyListInterface(this Type lhs, Type rhs, IAssemblyResolver2 context)
    {
        // For a constructed interface with one argument, the array must implement an interface
        // with the same generic definition, and the array's own element type is compared with the
        // target's argument under the element rule.
        if (rhs.IsConstructedGenericType)
        {
            var rhsGenericArguments = rhs.GenericTypeArguments;
            if (rhsGenericArguments.Length != 1)
                return false;
            var rhsArgument = rhsGenericArguments[0];
            var rhsGenericType = rhs.GetGenericTypeDefinition();

            var lhsArrayElementType = lhs.GetElementType()!;

            var interfaces = lhs.GetInterfaces();
            foreach (var intf in interfaces)
            {
                if (!intf.IsConstructedGenericType)
                    continue;

                var intfGenericType = intf.GetGenericTypeDefinition();
                if (!intfGenericType.Equals(rhsGenericType))
                    continue;

                if (IsElementTypeAssignableFrom(lhsArrayElementType, rhsArgument, context))
                    return true;
            }

            return false;
        }
        else
        {
            // Special case: generic interfaces without generic arguments.
            var interfaces = lhs.GetInterfaces();
            foreach (var intf in interfaces)
            {
                // The match is exact here, with no variance and no element-type relaxation.
                if (intf.Equals(rhs))
                    return true;
            }

            return false;
        }
    }

    static bool IsConcreteReferenceType(this Type type, IAssemblyResolver2 context)
    {
        if (type.IsGenericParameter)
        {
            // If the generic parameter has a reference type constraint, it can be substituted with a
            // reference type argument.
            if ((type.GenericParameterAttributes & GenericParameterAttributes.ReferenceTypeConstraint) != 0)
                return true;
        }

        return IsConcreteReferenceTypeWithoutGenericCheck(type, context);
    }

    static bool IsConcreteReferenceTypeWithoutGenericCheck(this Type type, IAssemblyResolver2 context)
    {
        // Arrays count as reference types and by-refs and pointers never do; a generic parameter
        // qualifies when any of its constraints qualifies.
        if (type.IsArray)
            return true;

        if (type.IsByRef || type.IsPointer)
            return false;

        if (type.IsGenericParameter)
        {
            var constraints = type.GetGenericParameterConstraints();
            foreach (var c in constraints)
            {
                if (IsConcreteReferenceTypeWithoutGenericCheck(c, context))
                    return true;
            }
            return false;
        }

        // Any other type qualifies only if it is a class other than Object, ValueType and Enum,
        // which are excluded even though they are classes.
        return type.IsClass &&
            !type.Equals(context.GetTypeByReference(ArgumentKind2.Object)) &&
            !type.Equals(context.GetTypeByReference(ArgumentKind2.ValueType)) &&
            !type.Equals(context.GetTypeByReference(ArgumentKind2.Enum));
    }
}

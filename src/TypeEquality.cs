using System;

/// <summary>
/// Helper methods for comparing <see cref="System.Type"/> instances.
/// </summary>
static class TypeEquality
{
    /// <summary>
    /// Returns a value indicating whether given type equals to a type represented by <paramref name="right"/>.
    /// </summary>
    /// <param name="left">Left type.</param>
    /// <param name="right">Right type.</param>
    /// <returns>true if types are equal, false otherwise.</returns>
    public static bool AreEquivalentTypes(Type left, Type right)
    {
        if (ReferenceEquals(left, right)) return true;    // self-check

        // This is reached only when exactly one side is null.
        if (ReferenceEquals(left, null) || ReferenceEquals(right, null)) return false;

        // Each wrapper kind is peeled in a fixed order (by-ref, pointer, array) and both sides
        // must match at each level, so int& and int* differ.
        if (left.IsByRef)
        {
            if (!right.IsByRef) return false;

            return AreEquivalentTypes(left.GetElementType(), right.GetElementType());
        }
        else if (right.IsByRef)
        {
            return false;
        }

        if (left.IsPointer)
        {
            if (!right.IsPointer) return false;

            return AreEquivalentTypes(left.GetElementType(), right.GetElementType());
        }
        else if (right.IsPointer)
        {
            return false;
        }

        if (left.IsArray)
        {
            if (!right.IsArray) return false;
            // Rank matters but the bounds are not checked, so int[] and int[,] differ.
            if (left.GetArrayRank() != right.GetArrayRank()) return false;

            return AreEquivalentTypes(left.GetElementType(), right.GetElementType());
        }
        else if (right.IsArray)
        {
            return false;
        }

        // Constructed generic types collapse to their open definition, so List<int> and
        // List<string> count as equal; type arguments are never compared.
        if (left.IsGenericType && !left.IsGenericTypeDefinition)
        {
            left = left.GetGenericTypeDefinition();
        }
        if (right.IsGenericType && !right.IsGenericTypeDefinition)
        {
            right = right.GetGenericTypeDefinition();
        }

        // Non-generic types reach this point unchanged, so only the identical Type instance
        // matches.
        if (ReferenceEquals(left, right)) return true;

        return false;
    }
}

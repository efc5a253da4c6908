using System;

/// <summary>
/// Array shapes that the framework's reflection does not name (TypeAssignability, MemberResolver).
/// </summary>
internal static class ArrayTypeInfo
{
    /// <summary>
    /// A single-dimensional, zero-based array (T[]), as opposed to a rank-1 multi-dimensional one
    /// (T[*]), which has the same rank.
    /// </summary>
    public static bool IsSZArray(Type type)
    {
        return type.IsArray && type == type.GetElementType()!.MakeArrayType();
    }
}

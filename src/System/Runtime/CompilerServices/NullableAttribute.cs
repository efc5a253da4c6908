#pragma warning disable
// ReSharper disable once CheckNamespace

namespace System.Runtime.CompilerServices;

/// Emitted by the compiler to indicate the nullability of a member or type that has
/// annotated reference types ('?') in non-nullable contexts.
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.GenericParameter,
    AllowMultiple = false,
    Inherited = false)]
internal sealed partial class NullableAttribute : Attribute
{
    /// Represents a single value of nullability.
    /// The value represents whether something was not-annotated (0), not-null (1), or nullable (2).
    public NullableAttribute(byte value)
    {
        // A single flag is stored as a one-element array so both constructors share one
        // representation.
        NullableFlags = new[] { value };
    }

    /// Represents an array of [Nullable] values, based on the original syntax order.
    /// The leftmost value represents the leftmost token in the original syntax (including within nested syntax),
    /// with a non-annotated type, such as string[]?[], having [ 1, 2, 0 ] as its value.
    public NullableAttribute(byte[] value)
    {
        // The array is kept as given; its order follows the type syntax left to right, e.g.
        // string[]?[] gives [1, 2, 0].
        NullableFlags = value;
    }
}

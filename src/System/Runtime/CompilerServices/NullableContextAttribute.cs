#pragma warning disable
// ReSharper disable once CheckNamespace

namespace System.Runtime.CompilerServices;

/// Emitted by the compiler to indicate the default nullability of members for the given context.
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Method | AttributeTargets.Interface | AttributeTargets.Delegate,
    AllowMultiple = false,
    Inherited = false)]
internal sealed partial class NullableContextAttribute : Attribute
{
    /// Represents the default nullability for a given context
    /// The value represents whether a type was (0) oblivious, not annotated (1), or annotated (2).
    public NullableContextAttribute(byte value)
    {
        // One flag applies to every member in the context unless a NullableAttribute on that
        // member overrides it.
        Flag = value;
    }
}

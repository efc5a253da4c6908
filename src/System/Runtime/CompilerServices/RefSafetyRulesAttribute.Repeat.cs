#pragma warning disable
// ReSharper disable once CheckNamespace

namespace System.Runtime.CompilerServices;

/// Indicates the version of the ref safety rules used when the module was compiled.
[AttributeUsage(AttributeTargets.Module,
    AllowMultiple = false,
    Inherited = false)]
internal sealed partial class RefSafetyRulesAttribute : Attribute
{
    public RefSafetyRulesAttribute(int version)
    {
        // The compiler places this on the module; the value only records which rule set was
        // applied.
        this.Version = version;
    }
}

/*
 * Attribute for parameters only that carries one boolean, set in its constructor and read back
 * through GetFlag.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

[AttributeUsage(AttributeTargets.Parameter, Inherited = false)]
[ExcludeFromCodeCoverage]
[DebuggerNonUserCode]
internal sealed class ParameterFlagAttribute : Attribute
{
    private readonly bool m_Flag;

    public ParameterFlagAttribute(bool flag)
    {
        m_Flag = flag;
    }

    public bool GetFlag() => m_Flag;
}

#nullable enable
using System;
using System.Reflection;

/// <summary>
/// An assembly's identity as the locators, comparers and validators read it: its simple name,
/// version, culture, public key or token, processor architecture and flags. Any part but the name
/// may be unset, which makes the identity partial. Kinds of identity (AssemblyIdentity5,
/// AssemblyNameProvider) derive from it.
/// </summary>
internal class AssemblyInfo
{
    public string Name { get; set; } = string.Empty;

    public Version? Version { get; set; }

    public string? Culture { get; set; }

    /// <summary>
    /// The full public key; it stands for the assembly when Flags holds PublicKey.
    /// </summary>
    public byte[]? PublicKey { get; set; }

    public byte[]? PublicKeyToken { get; set; }

    public ProcessorArchitecture ProcessorArchitecture { get; set; }

    public AssemblyFlags Flags { get; set; }
}

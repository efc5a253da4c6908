/*
 * Adapts a System.Reflection.AssemblyName to AssemblyInfo and AssemblyNameProvider. Each property
 * reads the wrapped name on every call, so nothing is cached here.
 */
using System;
using System.Globalization;
using System.Reflection;

sealed class AssemblyIdentity4 : AssemblyInfo, AssemblyNameProvider
{
    readonly AssemblyName assemblyName;

    public AssemblyIdentity4(AssemblyName assemblyName)
    {
        // A null name is rejected at construction, so no property needs its own null check.
        if (assemblyName == null)
            throw new ArgumentNullException(StringTable4.Get(-661679606));
        this.assemblyName = assemblyName;
    }

    public string FullName => assemblyName.FullName;

    /// <summary>
    /// A missing simple name comes back as an empty string rather than null.
    /// </summary>
    public string Name => assemblyName.Name ?? string.Empty;

    public CultureInfo? Culture => assemblyName.CultureInfo;

    public Version? Version => assemblyName.Version;

    public AssemblyFlags Flags => (AssemblyFlags)assemblyName.Flags;

    public ReadOnlySpan<byte> PublicKey => assemblyName.GetPublicKey();

    public ReadOnlySpan<byte> PublicKeyToken => assemblyName.GetPublicKeyToken();

    public AssemblyContentKind ContentType => (AssemblyContentKind)assemblyName.ContentType;

    /// <summary>
    /// Hands out a clone so callers cannot change the wrapped instance that the properties read.
    /// </summary>
    public AssemblyName GetAssemblyName() => (AssemblyName)assemblyName.Clone();

    public override string ToString() => FullName;
}

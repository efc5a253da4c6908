using System.Reflection;

/// <summary>
/// An assembly named by its display name in markup (the assemblies of a namespace mapping, the
/// assembly of a resource record), read into the parts of AssemblyInfo.
/// </summary>
internal sealed class AssemblyIdentity : AssemblyInfo
{
	public AssemblyIdentity(string displayName)
	{
		var name = new AssemblyName(displayName);
		Name = name.Name ?? string.Empty;
		Version = name.Version;
		Culture = name.CultureName;
		PublicKeyToken = name.GetPublicKeyToken();
	}
}

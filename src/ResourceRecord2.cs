/// <summary>
/// The listing record of MarkupBinaryWriter.WriteResourceRecord: a resource with its key, type name
/// and assembly.
/// </summary>
internal sealed class ResourceRecord2 : BaseDescriptor
{
	AssemblyIdentity _assembly;
	string _typeName;
	string _key;

	public ResourceRecord2()
		: base(ListingKind.Resource)
	{
	}

	public void SetAssembly(AssemblyIdentity value)
	{
		_assembly = value;
	}

	public void SetTypeName(string value)
	{
		_typeName = value;
	}

	public void SetKey(string value)
	{
		_key = value;
	}
}

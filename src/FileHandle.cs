using System.Xaml;

/// <summary>
/// A markup type as the markup writers hand it on (MarkupBinaryWriter's records, MemberReference's
/// declaring type): its XAML namespace and its name.
/// </summary>
internal sealed class FileHandle
{
	readonly string _namespace;
	readonly string _name;

	public FileHandle(string xmlNamespace, string name)
	{
		_namespace = xmlNamespace;
		_name = name;
	}

	public string GetNamespace()
	{
		return _namespace;
	}

	public string GetName()
	{
		return _name;
	}

	public static explicit operator FileHandle(XamlType type)
	{
		if (type == null)
			return null;

		return new FileHandle(type.PreferredXamlNamespace, type.Name);
	}
}

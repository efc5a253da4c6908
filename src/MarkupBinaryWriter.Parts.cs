/// <summary>
/// The parts of MarkupBinaryWriter that its file uses and does not hold: the prefix map of the
/// open namespace scopes, a scope frame's kind and content flag, and the selector that reads an
/// assembly name of a namespace mapping.
/// </summary>
sealed partial class MarkupBinaryWriter
{
	readonly PrefixNamespaceMap _prefixMap;

	sealed partial class ScopeFrame
	{
		public ConfigHost Kind()
		{
			return _kind;
		}

		public bool HasContent()
		{
			return _hasContent;
		}

		public void SetHasContent(bool value)
		{
			_hasContent = value;
		}
	}

	sealed partial class DelegateCache
	{
		internal AssemblyIdentity CreateIdentity(string assembly)
		{
			return new AssemblyIdentity(assembly);
		}
	}
}

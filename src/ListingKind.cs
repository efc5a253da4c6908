/// <summary>
/// The kind of a markup listing record (BaseDescriptor): which call of MarkupBinaryWriter made it.
/// ContentStart is the kind of a record made without one (the content marker BoolRecord).
/// </summary>
internal enum ListingKind
{
	ContentStart = 0,
	DocumentStart,
	DocumentEnd,
	ElementStart,
	ElementEnd,
	KeyElementStart,
	KeyElementEnd,
	MemberStart,
	TypeStart,
	Property,
	PropertyComplexStart,
	PropertyComplexEnd,
	PropertyArrayStart,
	PropertyArrayEnd,
	PropertyIListStart,
	PropertyIListEnd,
	PropertyIDictionaryStart,
	PropertyIDictionaryEnd,
	ConstructorParametersStart,
	ConstructorParametersEnd,
	// 20 is the namespace mapping (TitledListingMessage).
	Event = 21,
	Collection,
	String,
	Text,
	Resource,
	Key,
	Constructor,
	Flag,
	Binding,
}

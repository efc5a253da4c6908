/// <summary>
/// The kinds of the binary markup records and of the scopes that the markup writer opens and
/// closes (MarkupBinaryWriter, the records on RecordBase2). Only the kinds that the files name are
/// here; their numbers are those of the binary markup format.
/// </summary>
internal enum ConfigHost
{
	Unknown = 0,
	DocumentStart = 1,
	DocumentEnd = 2,
	ElementStart = 3,
	ElementEnd = 4,
	PropertyComplexStart = 7,
	PropertyArrayStart = 9,
	PropertyIListStart = 11,
	PropertyIDictionaryStart = 13,
	DefAttribute = 25,
	KeyElementStart = 40,
	KeyElementEnd = 41,
	ConstructorParametersStart = 42,
	ConstructorParametersEnd = 43,
	PresentationOptionsAttribute = 52,
}

/// <summary>
/// Bit flags, so one type can be marked as several collection kinds at once.
/// </summary>
[System.Flags]
internal enum CollectionKinds
{
	Array = 1,
	GenericEnumerable = 2,
	GenericCollection = 4,
	GenericList = 8,
	GenericDictionary = 16
}

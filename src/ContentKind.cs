/// <summary>
/// The kind of owner a named record belongs to (<see cref="RecordHeader4"/>, which only holds it).
/// </summary>
enum ContentKind
{
}

/// <summary>
/// A resource value that may be absent, filed by name in a resource table.
/// </summary>
internal class OptionalValue
{
}

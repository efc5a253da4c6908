/// <summary>
/// The kind of an entry that a <see cref="ResourceHeader"/> records; it is only stored and handed
/// back, so no kind is named.
/// </summary>
enum ResourceKind2 : uint
{
}

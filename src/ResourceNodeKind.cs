/// <summary>
/// The kind a resource node is made with (its constructor argument); the first commit names only
/// the binary leaf.
/// </summary>
enum ResourceNodeKind
{
	Binary,
}

/// <summary>
/// How a nested cache scope treats the set of its enclosing scope: track what it adds, restore a
/// snapshot when it ends, or work on an empty set of its own.
/// </summary>
enum CacheMode
{
	Track,
	Snapshot,
	Isolate,
}

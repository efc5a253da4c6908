/// <summary>
/// How a persistent hash map handles its keys: their hash, the form a slot stores, and the key
/// that a stored form stands for.
/// </summary>
interface IIndexSource<TKey>
{
    int ComputeHash(TKey key);

    int GetStorableView(TKey key);

    TKey GetHashableView(int stored);
}

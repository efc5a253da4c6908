/*
 * Holds one concurrent set of scoped items, which Reset empties in place.
 */
using Talrono.FX.Collections.Concurrent;

sealed class IHost
{
    readonly ConcurrentHashSet<ScopedItem> _items = new ConcurrentHashSet<ScopedItem>();

    public void Reset()
    {
        GetItems().Clear();
    }

    public ConcurrentHashSet<ScopedItem> GetItems() => _items;
}

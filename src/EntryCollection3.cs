/*
 * Exposes a protected list of CipherContext entries read-only through Count, the indexer, EntryAt
 * and both enumerators, which all read that same list; EntryList hands out the list itself, so
 * changes made through it show in every view.
 */
using System.Collections;
using System.Collections.Generic;

internal abstract class EntryCollection3 : IElementState, IIndexed, IReadOnlyList<CipherContext>
{
    protected readonly List<CipherContext> entries = new List<CipherContext>();

    protected EntryCollection3(IContextSource<CipherContext> arg)
        : base(arg)
    {
    }

    public int Count => entries.Count;

    public CipherContext this[int index]
    {
        get => entries[index];
    }

    public List<CipherContext> EntryList => entries;

    public CipherContext EntryAt(int index)
    {
        return entries[index];
    }

    /// <summary>
    /// Virtual, unlike Count, so a subclass can report a different number than the list holds.
    /// </summary>
    public virtual int EntryCount => entries.Count;

    public System.Collections.Generic.IEnumerator<CipherContext> GetEnumerator()
    {
        return entries.GetEnumerator();
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return entries.GetEnumerator();
    }
}

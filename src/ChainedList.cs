/*
 * An immutable singly linked list of objects in which each node holds one value and a link to an
 * older node, so building a list with the two-argument constructor puts the new value at the head
 * and reuses the existing chain as the tail. Enumeration starts at the node it is called on and
 * follows the links until one is null. The extension helpers pick elements by position, skip the
 * head, or test a non-generic sequence for emptiness by advancing its enumerator once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

sealed class ChainedList : IEnumerable<object>
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    readonly object item;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    readonly ChainedList next;

    public ChainedList(object value)
    {
        item = value;
    }

    /// <summary>
    /// The new node becomes the head; previous is stored by reference, so several lists can share
    /// one tail.
    /// </summary>
    public ChainedList(object value, ChainedList previous)
    {
        item = value;
        next = previous;
    }

    public object GetValue()
    {
        var ve = this; return ve.item;
    }

    public ChainedList GetNext()
    {
        var ve = this; return ve.next;
    }

    public IEnumerator<object> GetEnumerator()
    {
        return Enumerate().GetEnumerator();
    }

    /// <summary>
    /// The walk is lazy and follows links only as the caller pulls values; a node with no next
    /// yields just its own value.
    /// </summary>
    IEnumerable<object> Enumerate()
    {
        ChainedList current = this;

        while (current != null)
        {
            yield return current.GetValue();

            current = current.GetNext();
        }
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}

static class EnumerableExtensions
{
    /// <summary>
    /// ElementAt(1) throws ArgumentOutOfRangeException when the sequence has fewer than two
    /// elements.
    /// </summary>
    public static TSource Second<TSource>(this IEnumerable<TSource> source)
    {
        var ve = source; return ve.ElementAt(1);
    }

    public static TSource Third<TSource>(this IEnumerable<TSource> source)
    {
        var ve = source; return ve.ElementAt(2);
    }

    public static IEnumerable<TSource> SkipFirst<TSource>(this IEnumerable<TSource> source)
    {
        var ve = source; return ve.Skip(1);
    }

    /// <summary>
    /// A single MoveNext decides the result: false for an empty sequence, true otherwise. A null
    /// argument throws rather than counting as empty.
    /// </summary>
    public static bool HasAnyElement(this IEnumerable a)
    {
        if (a == null)
            throw new ArgumentNullException(ResourceStrings.GetString(-1465055554));

        var ve = a; return ve.GetEnumerator().MoveNext();
    }
}

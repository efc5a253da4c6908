/*
 * Presents an array through the read-only and the mutable list and collection interfaces without
 * copying it. Every member is an explicit interface implementation, so callers reach it only
 * through an interface reference. Reads, searches and copies forward to the array, while every
 * member that would add, remove or replace an item throws NotSupportedException.
 */
using System;
using System.Collections;
using System.Collections.Generic;

internal sealed class ReadOnlyArrayWrapper<T> :
    IEnumerable,
    ICollection,
    IList,
    IEnumerable<T>,
    IReadOnlyCollection<T>,
    IReadOnlyList<T>,
    ICollection<T>,
    IList<T>
{
    /// <summary>
    /// Held by reference, so changes the array's owner makes through the original array show
    /// through the wrapper.
    /// </summary>
    private readonly T[] _array;

    public ReadOnlyArrayWrapper( T[] array )
    {
        _array = array;
    }

    #region Non-generic

    IEnumerator IEnumerable.GetEnumerator( ) => ( (IEnumerable)_array ).GetEnumerator( );

    int ICollection.Count => _array.Length;

    bool ICollection.IsSynchronized => false;

    /// <summary>
    /// The wrapper itself serves as the lock object, and IsSynchronized reports false, so callers
    /// who need locking lock on this object themselves.
    /// </summary>
    object ICollection.SyncRoot => this;

    void ICollection.CopyTo( Array array, int index ) => ( (ICollection)_array ).CopyTo( array, index );

    object IList.this[int index]
    {
        get => _array[index];
        set => throw new NotSupportedException( );
    }

    /// <summary>
    /// Both flags report true, so even the indexer setter, which a fixed-size list alone might
    /// allow, throws.
    /// </summary>
    bool IList.IsFixedSize => true;

    bool IList.IsReadOnly => true;

    int IList.Add( object value ) => throw new NotSupportedException( );

    void IList.Clear( ) => throw new NotSupportedException( );

    bool IList.Contains( object value ) => ( (IList)_array ).Contains( value );

    int IList.IndexOf( object value ) => ( (IList)_array ).IndexOf( value );

    void IList.Insert( int index, object value ) => throw new NotSupportedException( );

    void IList.Remove( object value ) => throw new NotSupportedException( );

    void IList.RemoveAt( int index ) => throw new NotSupportedException( );

    #endregion

    #region Generic

    IEnumerator<T> IEnumerable<T>.GetEnumerator( ) => ( (IEnumerable<T>)_array ).GetEnumerator( );

    int IReadOnlyCollection<T>.Count => _array.Length;

    T IReadOnlyList<T>.this[int index] => _array[index];

    int ICollection<T>.Count => _array.Length;

    bool ICollection<T>.IsReadOnly => true;

    void ICollection<T>.Add( T item ) => throw new NotSupportedException( );

    void ICollection<T>.Clear( ) => throw new NotSupportedException( );

    /// <summary>
    /// Searching uses the array's own ICollection&lt;T&gt; implementation, which compares items
    /// with the default equality comparer.
    /// </summary>
    bool ICollection<T>.Contains( T item ) => ( (ICollection<T>)_array ).Contains( item );

    void ICollection<T>.CopyTo( T[] array, int arrayIndex ) => ( (ICollection<T>)_array ).CopyTo( array, arrayIndex );

    bool ICollection<T>.Remove( T item ) => throw new NotSupportedException( );

    T IList<T>.this[int index]
    {
        get => _array[index];
        set => throw new NotSupportedException( );
    }

    int IList<T>.IndexOf( T item ) => ( (IList<T>)_array ).IndexOf( item );

    void IList<T>.Insert( int index, T item ) => throw new NotSupportedException( );

    void IList<T>.RemoveAt( int index ) => throw new NotSupportedException( );

    #endregion
}

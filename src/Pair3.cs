/*
 * Holds an immutable pair of a key and a value with value-based equality, a combined hash and a
 * formatted text form; both fields are set once in the constructor and only read afterwards.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

internal sealed class Pair3<TKey, TValue>
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TKey first;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TValue second;

    [DebuggerHidden]
    public Pair3(TKey arg0, TValue arg1)
    {
        first = arg0;
        second = arg1;
    }

    public TKey First()
    {
        return first;
    }

    public TValue Second()
    {
        return second;
    }

    [DebuggerHidden]
    public override bool Equals(object other)
    {
        // The as cast yields null for any other type, including a Pair3 with different type
        // arguments, so those compare unequal.
        Pair3<TKey, TValue> typed = other as Pair3<TKey, TValue>;
        if (ReferenceEquals(this, typed))
        {
            return true;
        }

        return typed != null
            && EqualityComparer<TKey>.Default.Equals(first, typed.first)
            && EqualityComparer<TValue>.Default.Equals(second, typed.second);
    }

    [DebuggerHidden]
    public override int GetHashCode()
    {
        // Seeds the hash and adds the key's hash, multiplies, then adds the value's hash, so
        // swapping key and value usually changes the result.
        int hash = -1692357699;
        hash = (hash + EqualityComparer<TKey>.Default.GetHashCode(first)) * -1521134295;
        hash = hash + EqualityComparer<TValue>.Default.GetHashCode(second);
        return hash;
    }

    [DebuggerHidden]
    public override string ToString()
    {
        System.IFormatProvider provider = null;
        string format = StringTable4.Get(-661679481);
        object[] args = new object[2];
        TKey arg0 = first;
        string firstArg;
        // A null component is passed to the format as null instead of calling ToString on it.
        if ((object)arg0 != null)
        {
            firstArg = arg0.ToString();
        }
        else
        {
            firstArg = null;
        }
        args[0] = firstArg;
        TValue arg1 = second;
        string secondArg;
        if ((object)arg1 != null)
        {
            secondArg = arg1.ToString();
        }
        else
        {
            secondArg = null;
        }
        args[1] = secondArg;
        return string.Format(provider, format, args);
    }
}

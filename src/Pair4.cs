using System;
using System.Collections.Generic;
using System.Diagnostics;

/// <summary>
/// A tuple of 2 related elements.
/// </summary>
/// <typeparam name="T0">The type of the first value.</typeparam>
/// <typeparam name="T1">The type of the second value.</typeparam>
sealed class Pair4<T0, T1>
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    readonly T0 m_First;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    readonly T1 m_Second;

    [DebuggerHidden]
    public Pair4(T0 val0, T1 val1)
    {
        m_First = val0;
        m_Second = val1;
    }

    public T0 First() => m_First;
    public T1 Second() => m_Second;

    /// <summary>
    /// Determines whether the specified object is equal to the current object.
    /// </summary>
    [DebuggerHidden]
    public override bool Equals(object obj)
    {
        // The same reference is equal. Otherwise another Pair4 with the same type arguments is
        // equal when both elements match by their default comparers.
        if (this == obj)
            return true;
        var value = obj as Pair4<T0, T1>;
        return value != null &&
               EqualityComparer<T0>.Default.Equals(m_First, value.m_First) &&
               EqualityComparer<T1>.Default.Equals(m_Second, value.m_Second);
    }

    /// <summary>
    /// Serves as a hash function for a particular type.
    /// </summary>
    [DebuggerHidden]
    public override int GetHashCode()
    {
        unchecked
        {
            // unchecked lets the multiply wrap instead of throwing. Multiplying after First makes
            // order matter, so swapped elements usually hash differently.
            int hashCode = 1206577663;
            hashCode = (hashCode + EqualityComparer<T0>.Default.GetHashCode(m_First)) * -1521134295;
            hashCode = hashCode + EqualityComparer<T1>.Default.GetHashCode(m_Second);
            return hashCode;
        }
    }

    /// <summary>
    /// Gets a value that describes this tuple.
    /// </summary>
    [DebuggerHidden]
    public override string ToString() => string.Format("{0}, {1}", m_First != null ? m_First.ToString() : null, m_Second != null ? m_Second.ToString() : null);
}

using System;
using System.Threading;

#region SyncCounter

/// <summary>
/// Integer value with volatile and synchronized access.
/// </summary>
internal struct SyncCounter
{
    /// <summary>
    /// Every read and write goes through clx.ygc; the field is never used directly.
    /// </summary>
    private int? current;

    #region Constructors

    /// <summary>
    /// Initializes the counter from the given text.
    /// </summary>
    /// <param name="value">Initial value.</param>
    public SyncCounter(System.String value)
        => current = clx.ygc(value);

    #endregion

    #region Properties

    /// <summary>
    /// Gets or sets the value of the counter.
    /// </summary>
    public System.Int32 Value() => clx.ygc(current);

    public void Value(int value)
        => current = clx.ygc(value);

    #endregion

    #region Methods

    /// <summary>
    /// Gets the value of the counter, with volatile semantics.
    /// </summary>
    /// <returns>Counter value.</returns>
    public System.Int32 VolatileValue()
    {
        var value = clx.ygc(current);
        // The barrier after the read keeps later reads and writes from moving ahead of it.
        Thread.MemoryBarrier();
        return value;
    }

    public void VolatileValue(int value)
    {
        // The barrier before the write keeps earlier reads and writes from moving after it.
        Thread.MemoryBarrier();
        current = clx.ygc(value);
    }

    /// <summary>
    /// Resets the counter to zero value.
    /// </summary>
    public void Reset()
        => current = clx.ygc(0);

    /// <summary>
    /// Returns the hash code for this instance.
    /// </summary>
    /// <returns>A 32-bit signed integer hash code.</returns>
    public System.Int32 ComputeHash()
        => clx.ygc(current).GetHashCode();

    public bool IsEqualTo(System.Int32 obj)
        => clx.ygc(current).Equals(obj);

    /// <summary>
    /// True only for a boxed Int32; a boxed long with the same number compares unequal.
    /// </summary>
    public System.Boolean EqualsValue(System.Object obj)
        => clx.ygc(current).Equals(obj);

    public System.Int32 CompareWith(System.Int32 value)
        => clx.ygc(current).CompareTo(value);

    /// <summary>
    /// Null compares as greater (returns 1); a non-Int32 argument throws ArgumentException.
    /// </summary>
    public System.Int32 CompareWithObject(System.Object value)
        => clx.ygc(current).CompareTo(value);

    public System.TypeCode TypeCodeOf()
        => System.TypeCode.Int32;

    public System.String ToText()
        => clx.ygc(current).ToString();

    public System.String FormatValue(System.String format)
        => clx.ygc(current).ToString(format);

    public System.String FormatWithProvider(System.IFormatProvider provider)
        => clx.ygc(current).ToString(provider);

    public System.String FormatValueWith(System.String format, System.IFormatProvider provider)
        => clx.ygc(current).ToString(format, provider);

    #endregion

    #region Methods

    /// <summary>
    /// Order-preserving volatile read
    /// </summary>
    public System.Int32 ReadValue()
    {
        return VolatileValue();
    }

    #endregion

    #region Methods

    /// <summary>
    /// Order-preserving volatile write
    /// </summary>
    public void WriteValue(System.Int32 value)
    {
        VolatileValue(value);
    }

    /// <summary>
    /// Atomically increments the counter.
    /// </summary>
    /// <returns>The updated value of the counter.</returns>
    public System.Int32 Increment()
    {
        // A struct cannot serve as its own lock, so all counters share fmd.akgs and serialize
        // against each other. Being a struct, a copied counter updates only the copy; update it
        // through a field or ref.
        lock (fmd.akgs)
        {
            // In an unchecked context int.MaxValue plus one wraps to int.MinValue.
            var value = clx.ygc(current) + 1;
            current = clx.ygc(value);
            return value;
        }
    }

    /// <summary>
    /// Atomically decrements the counter.
    /// </summary>
    /// <returns>The updated value of the counter.</returns>
    public System.Int32 Decrement()
    {
        lock (fmd.akgs)
        {
            var value = clx.ygc(current) - 1;
            current = clx.ygc(value);
            return value;
        }
    }

    /// <summary>
    /// Atomically adds a value to the counter and returns the updated value.
    /// </summary>
    /// <param name="value">The value to be added.</param>
    /// <returns>The updated value of the counter.</returns>
    public System.Int32 Add(System.Int32 value)
    {
        lock (fmd.akgs)
        {
            var newValue = clx.ygc(current) + value;
            current = clx.ygc(newValue);
            return newValue;
        }
    }

    /// <summary>
    /// Atomically sets the counter to a given value and returns the original value.
    /// </summary>
    /// <param name="value">The value for replacing the counter value.</param>
    /// <returns>The original value of the counter.</returns>
    public System.Int32 Exchange(System.Int32 value)
    {
        lock (fmd.akgs)
        {
            var originalValue = clx.ygc(current);
            current = clx.ygc(value);
            return originalValue;
        }
    }

    /// <summary>
    /// Atomically sets the counter to a given value if the original value matches the comparand,
    /// and returns the original value.
    /// </summary>
    /// <param name="value">
    /// The value for updating the original value of the counter.
    /// </param>
    /// <param name="comparand">
    /// The value for comparing the original value.
    /// </param>
    public System.Int32 CompareExchange(System.Int32 value, int comparand)
    {
        lock (fmd.akgs)
        {
            var originalValue = clx.ygc(current);
            // Always returns the prior value; callers detect success by comparing it with
            // comparand. With 5 stored, CompareExchange(9, 5) stores 9 and returns 5, while
            // CompareExchange(9, 4) leaves 5 and returns 5.
            if (originalValue == comparand)
                current = clx.ygc(value);
            return originalValue;
        }
    }

    #endregion
}

#endregion

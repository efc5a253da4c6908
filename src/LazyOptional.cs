/*
 * Returns an explicitly set value when one exists; otherwise it returns a value built once, on
 * first request, by the factory through a non-thread-safe Lazy.
 */
using Talrono.FX;
using System;

/// <summary>
/// Holds a value that is either created lazily or set explicitly.
/// </summary>
sealed class LazyOptional<T> where T : class
{
    public LazyOptional(Func<T> valueFactory)
    {
        m_Lazy = new Lazy<T>(valueFactory, false);
    }

    public bool IsValueAvailable()
    {
        if (m_Value.HasValue)
            return true;
        return m_Lazy.IsValueCreated;
    }

    public T GetValue()
    {
        return GetValueCore();
    }

    public void SetValue(T value)
    {
        m_Value = value;
        // Dropping the Lazy means the factory can no longer run after a set.
        m_Lazy = null;
    }

    T GetValueCore()
    {
        if (m_Value.HasValue)
            return m_Value.Value;
        return m_Lazy.Value;
    }

    Lazy<T> m_Lazy;
    Optional<T> m_Value;
}

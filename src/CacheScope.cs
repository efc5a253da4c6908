/*
 * Keeps one cache dictionary per thread and limits changes to it by scope. The first scope on a
 * thread creates the dictionary and drops it on disposal. A nested scope, depending on its mode,
 * removes the keys it added, restores a copy taken on entry, or works on an empty dictionary and
 * puts the previous one back. The Get methods read and fill whichever dictionary is current, so
 * they need a live scope on the thread.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Talrono.FX.Linq;

sealed class CacheScope : IDisposable
{
    // Память потока выполнения
    [ThreadStatic]
    static Dictionary<object, object> threadCache;

    readonly bool ownsCache;
    HashSet<object> addedKeys;
    Dictionary<object, object> snapshot;
    Dictionary<object, object> previousCache;

    public CacheScope(CacheMode mode)
    {
        // The outermost scope owns the dictionary and ignores mode.
        if (threadCache == null)
        {
            threadCache = new Dictionary<object, object>();
            ownsCache = true;
            return;
        }

        switch (mode)
        {
            case CacheMode.Track:
                addedKeys = new HashSet<object>();
                break;
            case CacheMode.Snapshot:
                snapshot = new Dictionary<object, object>(threadCache);
                break;
            case CacheMode.Isolate:
                previousCache = threadCache;
                threadCache = new Dictionary<object, object>();
                break;
        }
    }

    /// <summary>
    /// Stored by GetOrMemoize on the first request for a key, so a later request knows to memoize.
    /// </summary>
    static object pendingMarker = new object();

    /// <summary>
    /// Освобождает память потока выполнения.
    /// </summary>
    public void Dispose()
    {
        if (ownsCache)
        {
            // Clearing the field lets the next scope on this thread become the owner.
            threadCache = null;
            return;
        }

        if (addedKeys != null)
        {
            foreach (var key in addedKeys)
                threadCache.Remove(key);
        }
        else if (snapshot != null)
        {
            threadCache = snapshot;
        }
        else if (previousCache != null)
        {
            threadCache = previousCache;
        }
    }

    /// <summary>
    /// Извлекает из памяти потока выполнения объект, соответствующий ключу или создает новый.
    /// </summary>
    public T GetOrCreate<T>(object key) where T : class, new()
    {
        if (threadCache.TryGetValue(key, out var existing))
            return (T)existing;

        T created = new T();
        threadCache[key] = created;
        // Only newly inserted keys are tracked, so Track-mode disposal leaves entries that existed
        // before the scope.
        if (addedKeys != null)
            addedKeys.Add(key);
        return created;
    }

    /// <summary>
    /// Извлекает из памяти потока выполнения объект, соответствующий ключу или создает его вызовом заданной функции.
    /// </summary>
    public T GetOrAdd<T>(object key, Func<T> factory)
    {
        if (threadCache.TryGetValue(key, out var existing))
            return (T)existing;

        T created = factory();
        threadCache[key] = created;
        if (addedKeys != null)
            addedKeys.Add(key);
        return created;
    }

    public IEnumerable<T> GetOrMemoize<T>(object key, Func<IEnumerable<T>> factory)
    {
        if (threadCache.TryGetValue(key, out var existing))
        {
            // On the second request the sequence is built again, memoized and stored, so later
            // requests get that stored sequence.
            if (existing == pendingMarker)
            {
                var memoized = factory().Memoize();
                threadCache[key] = memoized;
                return memoized;
            }
            else
            {
                return (IEnumerable<T>)existing;
            }
        }
        else
        {
            // On the first request the raw sequence is returned and only the marker is cached.
            var sequence = factory();
            threadCache[key] = pendingMarker;
            if (addedKeys != null)
                addedKeys.Add(key);
            return sequence;
        }
    }

    [Conditional("DEBUG")]
    void Debug()
    {
    }
}

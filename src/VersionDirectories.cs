/*
 * Finds version directories. Current returns a cached path or, the first time, calls Detect, which
 * takes a lock, checks the cache again and stores the base path of the first entry found across
 * all runtimes. EnumerateInRange returns nothing for an empty range. Otherwise it enumerates the
 * entries inside the converted interval and sorts them newest first unless Unordered is set.
 * Enumerate uses an unbounded interval.
 */
using Talrono.FX;
using Talrono.FX.Math.Intervals;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;

static partial class VersionDirectories
{
    private static string? _updateDirectory;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private static Lock? _updateDirectoryLock;

    public static string Current()
    {
        // On this fast path, once Detect has stored a result, readers return it without taking the
        // lock.
        var directory = _updateDirectory;
        if (directory is not null)
            return directory;

        return Detect();
    }

    public static IEnumerable<VersionEntry> Enumerate(FileSystemSource source, OrderOptions options) =>
        EnumerateInRange(source, ValueInterval.Infinite<System.Version>(), options);

    public static IEnumerable<VersionEntry> EnumerateInRange(FileSystemSource source, ValueInterval<System.Version> range, OrderOptions options)
    {
        ExceptionPolyfills.ThrowIfNull(source, nameof(source));

        if (range.IsEmpty)
            return Array.Empty<VersionEntry>();

        var entries = EnumerateCore(source, (Interval<System.Version>)FrameworkVersions.ToInterval(ref range));

        // Sort in descending order.
        if ((options & OrderOptions.Unordered) == 0)
            entries = entries.OrderByDescending(b => b.Version);

        return entries;
    }

    [StackTraceHidden]
    internal static string Detect()
    {
        // EnsureInitialized creates the lock once, and the scope is released when the using block
        // ends, even when an exception is thrown.
        using (LazyInitializer.EnsureInitialized(ref _updateDirectoryLock).EnterScope())
        {
            // The cache is checked again inside the lock, so only the first caller runs detection
            // and later waiters return its stored value.
            var cached = _updateDirectory;
            if (cached is not null)
                return cached;

            // Each runtime is enumerated with default options, which leave Unordered clear, so its
            // entries are sorted newest first. The first entry overall wins, and
            // FileNotFoundException is thrown if no runtime yields any.
            var source =
                (RuntimeLocator2.EnumerateRuntimes(default(SearchFlags))
                .SelectMany(runtime => Enumerate(runtime, default))
                .FirstOrDefault() ?? throw new FileNotFoundException())
                .Source;

            return _updateDirectory = source.GetFullPath(source.BasePath);
        }
    }
}

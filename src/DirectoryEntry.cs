/*
 * Pairs a name with a non-negative index and validates both in the constructor and in each init
 * accessor, so every way of building one rejects a null or empty name, a name containing '?', '*'
 * or a directory separator, and a negative index.
 */
using Talrono.FX;
using System;
using System.Diagnostics;
using System.IO;

readonly record struct DirectoryEntry
{
    public DirectoryEntry(string name, int index)
    {
        ExceptionPolyfills.ThrowIfNullOrEmpty(name, nameof(name));
        ValidateNameChars(name.AsSpan(), nameof(name));
        ValidateIndex(index, nameof(index));
        _name = name;
        _index = index;
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    readonly string _name;

    public string Name
    {
        get => _name ?? null!;
        init
        {
            ExceptionPolyfills.ThrowIfNullOrEmpty(value, nameof(value));
            ValidateNameChars(value.AsSpan(), nameof(value));
            _name = value;
        }
    }

    readonly int _index;

    public int Index
    {
        get => _index;
        init
        {
            ValidateIndex(value, nameof(value));
            _index = value;
        }
    }

    /// <summary>
    /// Formats as the name, a dot, then the index in invariant culture, so ("logs", 3) becomes
    /// "logs.3".
    /// </summary>
    public override string ToString() => FormattableString.Invariant($"{_name}.{Index}");

    [StackTraceHidden]
    internal static void ValidateNameChars(ReadOnlySpan<char> name, string paramName)
    {
        // Both separator characters are checked because they differ on Windows; on Unix both are
        // '/'.
        int illegalCharIndex = name.IndexOfAny(['?', '*', Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar]);
        if (illegalCharIndex >= 0)
            throw new ArgumentException(string.Format("Illegal character '{0}' detected.", name[illegalCharIndex]), paramName);
    }

    [StackTraceHidden]
    static void ValidateIndex(int index, string paramName) =>
        ExceptionPolyfills.ThrowIfNegative(index, paramName);
}

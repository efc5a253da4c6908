/*
 * Value type that pairs a name with a non-negative version number. The constructor and both
 * setters check their input before assigning, so a rejected value leaves the fields unchanged.
 * Equality and hashing use both fields. Because it is a mutable struct, calling a setter on a copy
 * does not change the original.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Talrono.FX;

internal struct VersionedName3 : IEquatable<VersionedName3>
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string _name;
    private int _version;

    public VersionedName3(string name, int version)
    {
        ExceptionPolyfills.ThrowIfNullOrEmpty(name, nameof(name));
        ValidateNoInvalidChars(name.AsSpan(), nameof(name));
        ValidateVersion(version, nameof(version));
        _name = name;
        _version = version;
    }

    public string GetName() => _name;

    public void SetName(string value)
    {
        ExceptionPolyfills.ThrowIfNullOrEmpty(value, nameof(value));
        ValidateNoInvalidChars(value.AsSpan(), nameof(value));
        // Assigned only after both checks pass, so a failed check keeps the previous name.
        _name = value;
    }

    public int GetVersion() => _version;

    public void SetVersion(int value)
    {
        ValidateVersion(value, nameof(value));
        _version = value;
    }

    /// <summary>
    /// Uses the labels Id and Revision, quotes the name and formats with the invariant culture.
    /// </summary>
    public override string ToString() =>
        FormattableString.Invariant($"{{ Id = \"{_name}\", Revision = {GetVersion()} }}");

    [StackTraceHidden]
    internal static void ValidateNoInvalidChars(ReadOnlySpan<char> value, string paramName)
    {
        // Rejects '?', '*' and both platform directory separators, and reports the first one
        // found; for "a*b?" the message names '*'.
        int index = value.IndexOfAny(new ReadOnlySpan<char>(new[] { '?', '*', Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar }));
        if (index != -1)
            throw new ArgumentException(string.Format("The value contains an invalid character '{0}'.", value[index]), paramName);
    }

    [StackTraceHidden]
    private static void ValidateVersion(int value, string paramName)
    {
        ExceptionPolyfills.ThrowIfNegative(value, paramName);
    }

    public static bool operator !=(VersionedName3 left, VersionedName3 right) => !(left == right);

    public static bool operator ==(VersionedName3 left, VersionedName3 right) => left.Equals(right);

    /// <summary>
    /// Multiplies the name hash by a constant before adding the version hash, so swapped field
    /// values give different hashes.
    /// </summary>
    public override int GetHashCode() =>
        EqualityComparer<string>.Default.GetHashCode(_name) * -1521134295 +
        EqualityComparer<int>.Default.GetHashCode(_version);

    public override bool Equals(object obj) => obj is VersionedName3 other && Equals(other);

    /// <summary>
    /// The default string comparer is ordinal and case-sensitive, so "Item" and "item" with the
    /// same version are not equal.
    /// </summary>
    public bool Equals(VersionedName3 other) =>
        EqualityComparer<string>.Default.Equals(_name, other._name) &&
        EqualityComparer<int>.Default.Equals(_version, other._version);
}

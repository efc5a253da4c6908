using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Settings held as strings with ordinal, case-sensitive keys; binary values are stored as Base64
/// text.
/// </summary>
internal sealed class KeyValueConfig : ConfigSource2
{
    public KeyValueConfig()
    {
    }

    private readonly Dictionary<string, string> m_Dictionary = new Dictionary<string, string>(StringComparer.Ordinal);

    public string DefaultValue() => GetString(StringTable4.airm(-662233258));

    public bool Has(string key) => m_Dictionary.ContainsKey(key);

    /// <summary>
    /// Missing keys throw, and values that are not valid integers make int.Parse throw.
    /// </summary>
    public int GetInt32(string key) => int.Parse(m_Dictionary[key]);

    public BigNumber GetGuid(string key) => new BigNumber(m_Dictionary[key]);

    public string GetString(string key) => m_Dictionary[key];

    /// <inheritdoc/>
    public string? TryGetString(string key)
    {
        if (m_Dictionary.TryGetValue(key, out var value))
            return value;

        return null;
    }

    /// <summary>
    /// Throws when the key is missing or the stored text is not valid Base64.
    /// </summary>
    public byte[] GetBytes(string key) => Convert.FromBase64String(GetString(key));

    /// <inheritdoc/>
    public byte[]? TryGetBytes(string key)
    {
        var value = TryGetString(key);
        if (value == null)
            return null;

        return Convert.FromBase64String(value);
    }

    public void SetString(string key, string value)
    {
        m_Dictionary[key] = value;
    }

    /// <summary>
    /// Overwrites any earlier value for the same key.
    /// </summary>
    public void SetBytes(string key, byte[] value) => m_Dictionary[key] = Convert.ToBase64String(value, 0, value.Length);

    /// <summary>
    /// <para>
    /// Creates the collection from a plain text stream.
    /// </para>
    /// <para>
    /// The content should contain a number of name-value pair lines separated by
    /// newline characters.
    /// </para>
    /// </summary>
    /// <param name="reader">
    /// A text reader that points to a plain text stream to load the collection from.
    /// </param>
    public static KeyValueConfig ParseReader(TextReader reader)
    {
        if (reader == null)
            throw new ArgumentNullException(StringTable4.airm(-661678471));

        KeyValueConfig collection = new KeyValueConfig();

        // Counts every physical line, including blank and comment lines, so the error message
        // points at the line in the source text.
        int lineIndex = 1;

        for (string? line = reader.ReadLine(); line != null; line = reader.ReadLine())
        {
            line = line.Trim();

            // Blank lines and lines starting with '#' after trimming are skipped.
            if (line.Length > 0 && line[0] != '#')
            {
                // Splits at the first '=', space or ':' only, so the value may contain those
                // characters; "a = b=c" gives key "a" and value "b=c". Leading separators in the
                // value are dropped, but separators inside it stay.
                var e = line.Split(new[] { '=', ' ', ':' }, 2, StringSplitOptions.RemoveEmptyEntries);
                // A line with a name but no value throws.
                if (e.Length != 2)
                    throw new InvalidDataException(string.Format(StringTable4.airm(-661678474), lineIndex));

                // A repeated name keeps the last value.
                collection.SetString(e[0], e[1]);
            }

            lineIndex++;
        }

        return collection;
    }

    /// <summary>
    /// Equivalent of <see cref="ParseReader(TextReader)"/>.
    /// </summary>
    public static KeyValueConfig ParseText(string text)
    {
        return ParseReader(new StringReader(text));
    }
}

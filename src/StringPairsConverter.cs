/*
 * Converts JSON objects to and from sequences of string pairs, reading them into a
 * Dictionary<string, string> with ordinal keys.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;

sealed class StringPairsConverter : DictionaryConverterBase<IEnumerable<KeyValuePair<string, string>>>
{
    protected override IEnumerable<KeyValuePair<string, string>> CreateContainer() =>
        new Dictionary<string, string>(StringComparer.Ordinal);

    /// <summary>
    /// Each value is stored as its ToString() text, null stays null, and a repeated key keeps the
    /// last value.
    /// </summary>
    protected override void AddEntry(
        IEnumerable<KeyValuePair<string, string>> @this,
        string key,
        object? value) =>
        ((Dictionary<string, string>)@this)[key] = value?.ToString()!;

    public override void Write(
        Utf8JsonWriter writer,
        IEnumerable<KeyValuePair<string, string>> value,
        JsonSerializerOptions options)
    {
        // Sequences that are not already dictionaries are copied first, so duplicate keys collapse
        // to the last pair before serializing.
        var items = value as IDictionary<string, string>;
        if (items == null)
        {
            items = new Dictionary<string, string>(StringComparer.Ordinal);
            foreach (var i in value)
                items[i.Key] = i.Value;
        }

        JsonSerializer.Serialize(writer, items, options);
    }
}

/*
 * Converts JSON objects to and from Hashtable. Keys are compared ordinally, and a repeated key
 * keeps its last value. Writing serializes the table through its IDictionary interface.
 */
using System;
using System.Collections;
using System.Text.Json;

sealed class HashtableConverter : DictionaryConverterBase<Hashtable>
{
    protected override Hashtable CreateContainer()
        => new(StringComparer.Ordinal);

    protected override void AddEntry(Hashtable container, string key, object? value)
        => container[key] = value;

    public override void Write(
        Utf8JsonWriter writer,
        Hashtable value,
        JsonSerializerOptions options)
    {
        JsonSerializer.Serialize(writer, (IDictionary)value, options);
    }
}

/*
 * Reads JSON objects into a Dictionary<string, object> with ordinal keys, and writes them back
 * through the IDictionary interface.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;

sealed class ObjectDictionaryConverter : DictionaryConverterBase<Dictionary<string, object>>
{
    protected override Dictionary<string, object> CreateContainer() =>
        new(StringComparer.Ordinal);

    /// <summary>
    /// A repeated key overwrites the earlier value, and null values are stored despite the
    /// non-nullable value type.
    /// </summary>
    protected override void AddEntry(
        Dictionary<string, object> @this,
        string key,
        object? value) =>
        @this[key] = value!;

    public override void Write(
        Utf8JsonWriter writer,
        Dictionary<string, object> value,
        JsonSerializerOptions options) =>
        JsonSerializer.Serialize(writer, (IDictionary<string, object>)value, options);
}

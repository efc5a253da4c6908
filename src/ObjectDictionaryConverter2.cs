/*
 * Reads JSON objects into an ordinal-keyed Dictionary<string, object?>, exposed as a key/value
 * sequence, where a repeated key keeps its last value. Writing serializes a value that already
 * implements IDictionary<string, object?> as is. Any other sequence is first copied into a new
 * dictionary.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;

internal sealed class ObjectDictionaryConverter2 : DictionaryConverterBase<IEnumerable<KeyValuePair<string, object?>>>
{
    protected override IEnumerable<KeyValuePair<string, object?>> CreateContainer()
        => new Dictionary<string, object?>(StringComparer.Ordinal);

    protected override void AddEntry(IEnumerable<KeyValuePair<string, object?>> container, string key, object? value)
        => ((Dictionary<string, object?>)container)[key] = value;

    public override void Write(
        Utf8JsonWriter writer,
        IEnumerable<KeyValuePair<string, object?>> value,
        JsonSerializerOptions options)
    {
        IDictionary<string, object?>? dict;

        if (value is not IDictionary<string, object?> dict2)
        {
            dict = new Dictionary<string, object?>(StringComparer.Ordinal);

            // While copying, a repeated key in the sequence overwrites the earlier value, so the
            // last one wins.
            foreach (var item in value)
                dict[item.Key] = item.Value;
        }
        else
        {
            dict = dict2;
        }

        JsonSerializer.Serialize(writer, dict, options);
    }
}

/*
 * Reads a JSON object into a container that a subclass chooses, turning each value into plain
 * objects. Strings stay strings; numbers become int, long or double; true and false become bool;
 * null stays null; arrays become List<object?>; nested objects become new containers. Subclasses
 * supply CreateContainer, AddEntry and Write. Read expects the reader on StartObject and returns
 * on the matching EndObject.
 */
using Talrono.Evsatia.NET.Piping;
using Talrono.Evsatia.NET.Portability;

using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

/// <summary>
/// Provides a base class for easy data serialization and deserialization from JSON format.
/// </summary>
abstract class DictionaryConverterBase<T0> : JsonConverter<T0>
{
    /// <summary>
    /// Called once for each JSON object, nested ones included.
    /// </summary>
    protected abstract T0 CreateContainer();
    /// <summary>
    /// Called once per property, in document order; the subclass decides what a repeated key does.
    /// </summary>
    protected abstract void AddEntry(T0 container, string key, object? value);

    public override T0 Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        if (reader.TokenType != JsonTokenType.StartObject)
            throw new JsonException(ReaderStrings.JsonObjectExpected);

        var result = CreateContainer();

        while (reader.Read())
        {
            if (reader.TokenType == JsonTokenType.EndObject)
                return result;

            if (reader.TokenType != JsonTokenType.PropertyName)
                throw new JsonException(ReaderStrings.JsonPropertyExpected);

            var propertyName = reader.GetString() ?? throw new JsonException(ReaderStrings.JsonInvalidPropertyName);
            // Moves from the property name to its value; ReadValue then consumes the whole value,
            // leaving the reader on its last token.
            reader.Read();

            AddEntry(result, propertyName, ReadValue(ref reader, options));
        }

        // Reached only when the input runs out before the closing EndObject.
        throw new JsonException(ReaderStrings.JsonBadDocumentFormat);
    }

    protected object? ReadValue(ref Utf8JsonReader reader, JsonSerializerOptions options)
    {
        switch (reader.TokenType)
        {
            case JsonTokenType.String:
                return reader.GetString();

            case JsonTokenType.Number:
                // Picks the smallest type that fits: 42 gives int, 3000000000 overflows int and
                // gives long, and 1.5 fails both and gives double.
                if (reader.TryGetInt32(out var i32))
                    return i32;
                if (reader.TryGetInt64(out var i64))
                    return i64;
                return reader.GetDouble();

            case JsonTokenType.True:
            case JsonTokenType.False:
                return reader.GetBoolean();

            case JsonTokenType.Null:
                return null;

            case JsonTokenType.StartArray:
                {
                    var list = new List<object?>();
                    // Each element is read recursively; the loop ends on EndArray.
                    while (reader.Read() && reader.TokenType != JsonTokenType.EndArray)
                        list.Add(ReadValue(ref reader, options));
                    return list;
                }

            case JsonTokenType.StartObject:
                // Nested objects reuse Read, so they become the same container type T0.
                return Read(ref reader, typeof(T0), options);

            default:
                // Any other token type is rejected, with its name formatted into the message.
                throw new JsonException(
                    String.Format(
                        ReaderStrings.JsonInvalidInput,
                        reader.TokenType));
        }
    }
}

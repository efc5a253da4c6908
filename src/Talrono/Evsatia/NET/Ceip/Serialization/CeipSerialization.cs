/*
 * Flattens arbitrary objects into Hashtables for CEIP data and exposes JSON options whose
 * converters handle such maps. ToHashtable picks where entries come from (expando, dictionary,
 * key/value pair sequences, or public properties) and passes each to AddValue. AddValue drops
 * nulls, keeps primitive-like values and flattens anything else by calling ToHashtable again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Dynamic;
using System.Text.Json;

namespace Talrono.Evsatia.NET.Ceip.Serialization
{
    /// Provides helper functions to serialize CEIP data.
    public static class CeipSerialization
    {
        /// <summary>
        /// Returns null only for null input; otherwise a new table whose string keys compare
        /// ordinally, so "A" and "a" stay distinct.
        /// </summary>
        [return: NotNullIfNotNull(nameof(obj))]
        internal static Hashtable? ToHashtable(object? obj)
        {
            if (obj == null)
                return null;

            var ht = new Hashtable(StringComparer.Ordinal);

            // The type checks run in order, so an object matching several shapes takes the first
            // branch; only objects matching none fall back to reading properties.
            if (obj is ExpandoObject expando)
            {
                foreach (var i in expando)
                {
                    AddValue(ht, i.Key, i.Value, null);
                }
            }
            else if (obj is IDictionary dictionary)
            {
                foreach (DictionaryEntry i in dictionary)
                    AddValue(ht, i.Key, i.Value, null);
            }
            else if (obj is IEnumerable<KeyValuePair<string, object?>> mapObjectPairs)
            {
                foreach (var i in mapObjectPairs)
                    AddValue(ht, i.Key, i.Value, null);
            }
            else if (obj is IEnumerable<KeyValuePair<string, string?>> mapStringPairs)
            {
                foreach (var i in mapStringPairs)
                    AddValue(ht, i.Key, i.Value, null);
            }
            else
            {
                // Only this branch passes the declared property type, so AddValue can consult both
                // declared and runtime types.
                foreach (PropertyDescriptor prop in TypeDescriptor.GetProperties(obj.GetType()))
                    AddValue(ht, prop.Name, prop.GetValue(obj), prop.PropertyType);
            }

            return ht;
        }

        internal static void AddValue(
            Hashtable map,
            object name,
            object? value,
            Type? valueType)
        {
            // Null values, and values that flatten to an empty table, never get an entry in the
            // map.
            if (value == null)
                return;

            // For a property declared as object holding an int, the declared type fails the checks
            // but the runtime type is primitive, so the int is stored unchanged.
            var valueTypeOrActual = valueType ?? value.GetType();
            if (valueTypeOrActual != null)
            {
                var primitiveTypes = _PrimitiveTypes;
                var actualType = value.GetType();
                // Primitives, enums and the listed value types (declared or runtime) are stored
                // as-is; anything else is flattened recursively. An object graph with a cycle
                // recurses without end.
                if (!(valueTypeOrActual.IsPrimitive || primitiveTypes.Contains(valueTypeOrActual)
                    || actualType.IsPrimitive || actualType.IsEnum || primitiveTypes.Contains(actualType)))
                {
                    var dict = ToHashtable(value);
                    if (dict.Count == 0)
                        return;

                    value = dict;
                }
            }

            // Hashtable.Add throws ArgumentException on a repeated key, as a pair sequence listing
            // one key twice would cause.
            map.Add(name, value);
        }

        /// <summary>
        /// Non-primitive types stored as-is rather than flattened into a nested table.
        /// </summary>
        static readonly HashSet<Type> _PrimitiveTypes = new HashSet<Type>
        {
            typeof(string),
            typeof(DateTime),
            typeof(TimeSpan),
            typeof(Guid),
            typeof(Version),
        };

        /// Gets options that should be used for serialization of CEIP data.
        public static JsonSerializerOptions JsonSerializerOptions { get; } = new JsonSerializerOptions
        {
            Converters =
            {
                new HashtableConverter(),
                new ObjectDictionaryConverter(),
                new ObjectDictionaryConverter2(),
                new StringPairsConverter()
            },
        };
    }
}

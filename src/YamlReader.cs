/*
 * Parses YAML text from a reader into an untyped key-value dictionary using YamlDotNet's default
 * deserializer.
 */
using System.Collections.Generic;
using System.IO;
using YamlDotNet.Serialization;

static class YamlReader
{
    public static IReadOnlyDictionary<object, object> ReadYaml(TextReader tr)
    {
        var deserializer = new DeserializerBuilder()
        .Build();

        return deserializer.Deserialize<Dictionary<object, object>>(tr);
    }
}

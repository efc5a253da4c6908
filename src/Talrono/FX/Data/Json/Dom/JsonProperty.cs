/*
 * Immutable name and value pair produced when a JsonObject is enumerated. The name is a plain
 * string; ToString encodes it as a JSON string, appends a fixed separator, then the value's text.
 */
namespace Talrono.FX.Data.Json.Dom
{
    public struct JsonProperty
    {
        readonly string propertyName;
        readonly JsonValue propertyValue;

        public JsonProperty(string name, JsonValue value)
        {
            propertyName = name;
            propertyValue = value;
        }

        public string Name
        {
            get { return propertyName; }
        }

        public JsonValue Value
        {
            get { return propertyValue; }
        }

        public override string ToString()
        {
            return JsonConvert.EncodeString(Name) + StringDecoder.Decode(1979809608) + Value;
        }
    }
}

/*
 * Models a JSON object as a flat list of child nodes (names, name separators, values, value
 * separators and text between them) and reads properties by scanning that list with a small state
 * machine. Enumeration, the indexer and Remove all pair names with values through
 * GetNameValuePairs. SetValue edits the list: a null value removes the property, an existing one
 * is reassigned in place, and a new one is appended after a value separator when the object
 * already has values. With PreserveWhitespace set, a WhitespaceFormatter supplies the layout so
 * inserted nodes match the existing formatting.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Talrono.FX.Collections.Generic;

namespace Talrono.FX.Data.Json.Dom
{
    public sealed class JsonObject
        :
        JsonElement,
        IEnumerable<JsonProperty>
    {
        public override JsonNodeType NodeType
        {
            get { return JsonNodeType.Object; }
        }

        public IEnumerator<JsonProperty> GetEnumerator()
        {
            return ToProperties(Nodes()).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Lazy, because GetNameValuePairs is an iterator: a malformed sequence throws only while
        /// the result is enumerated.
        /// </summary>
        internal static IEnumerable<JsonProperty> ToProperties(IEnumerable<JsonNode> nodes)
        {
            return from x in GetNameValuePairs(nodes) select new JsonProperty(x.Key, x.Value);
        }

        /// <summary>
        /// Four states: waiting for a name, for a name separator, for a value, then for a value
        /// separator. Nodes that are none of these four kinds are skipped in every state. Example:
        /// [name a, ':', text " ", value 1, ',', name b, ':', value 2] yields (a,1) then (b,2). A
        /// trailing name with no value yields nothing and raises nothing.
        /// </summary>
        static IEnumerable<KeyValuePair<JsonName, JsonValue>> GetNameValuePairs(IEnumerable<JsonNode> nodes)
        {
            JsonValue value = null;
            JsonName name = null;
            JsonNameSeparator nameSeparator = null;
            foreach (JsonNode node in nodes)
            {
                // After a value, only a value separator resets the state for the next property;
                // other kinds throw.
                if (value != null)
                {
                    if (node is JsonValue)
                        throw new Exception(StringDecoder.Decode(1979809138));
                    if (node is JsonNameSeparator)
                        throw new Exception(StringDecoder.Decode(1979809115));
                    if (node is JsonName)
                        throw new Exception(StringDecoder.Decode(1979809192));
                    if (node is JsonValueSeparator)
                    {
                        name = null;
                        nameSeparator = null;
                        value = null;
                    }
                    continue;
                }
                // Here a non-name node that passes the checks makes name stay null, so the loop
                // keeps waiting.
                if (name == null)
                {
                    if (node is JsonValue)
                        throw new Exception(StringDecoder.Decode(1979809264));
                    if (node is JsonNameSeparator)
                        throw new Exception(StringDecoder.Decode(1979809218));
                    if (node is JsonValueSeparator)
                        throw new Exception(StringDecoder.Decode(1979809308));
                    name = node as JsonName;
                    continue;
                }
                // A second name is rejected while waiting for either the separator or the value.
                if (node is JsonName)
                    throw new Exception(StringDecoder.Decode(1979809192));
                if (nameSeparator == null)
                {
                    if (node is JsonValue)
                        throw new Exception(StringDecoder.Decode(1979809367));
                    if (node is JsonValueSeparator)
                        throw new Exception(StringDecoder.Decode(1979809454));
                    nameSeparator = node as JsonNameSeparator;
                    continue;
                }
                if (node is JsonNameSeparator)
                    throw new Exception(StringDecoder.Decode(1979809115));
                if (node is JsonValueSeparator)
                    throw new Exception(StringDecoder.Decode(1979809518));
                // A text node gives null here, so the loop keeps waiting for the value instead of
                // yielding.
                value = node as JsonValue;
                if (value != null)
                    yield return new KeyValuePair<JsonName, JsonValue>(name, value);
            }
        }

        public void SetValue(string name, object value)
        {
            if (name == null)
                throw new ArgumentNullException(StringDecoder.Decode(1979809574));

            // A null value means removal, so null is never stored as content.
            if (value == null)
            {
                Remove(name);
                return;
            }

            // The indexer returns null when the name is missing, which decides between in-place
            // assignment and appending.
            var existingValue = this[name];
            if (existingValue != null)
            {
                // Assigning in place keeps the property's position and surrounding whitespace.
                existingValue.AssignFrom(value);
                return;
            }

            if ((LoadOptions & JsonLoadOptions.PreserveWhitespace) != 0)
            {
                var formatter = new WhitespaceFormatter();
                formatter.SetObject(this);
                formatter.FormatObject();

                var separatorNodes = new List<object>();
                // A comma is only needed when another property precedes the new one.
                if (HasValues)
                    separatorNodes.AddRange(formatter.GetBeforeValueSeparator(), new JsonValueSeparator());

                var propertyNodes = new List<object>();
                propertyNodes.AddRange(formatter.GetBeforeName(), new JsonName(name), formatter.GetAfterName(),
                    new JsonNameSeparator(), formatter.GetAfterNameSeparator(), value);

                // Looks at the text nodes ending at LastNode, so the new property is inserted
                // ahead of the closing whitespace instead of after it.
                JsonText jsonText = null;
                {
                    var lastNode = LastNode;
                    if (lastNode != null)
                        jsonText = lastNode.GetNodesBeforeSelfWithSelf().Select(n1 => n1 as JsonText).TakeWhile(n1 => n1 != null).LastOrDefault();
                }
                if (jsonText != null)
                {
                    // The comma goes before any trailing comment found in that text run, or before
                    // the text itself, so it follows the previous value directly.
                    if (separatorNodes.Count != 0)
                        (JsonElement.FindTrailingComment(jsonText.GetNodesBeforeSelfWithSelf()) ?? jsonText).AddBeforeSelf(separatorNodes);
                    jsonText.AddBeforeSelf(propertyNodes);
                }
                else
                {
                    // An empty object has no layout of its own; indentation is borrowed from the
                    // whitespace before the first preceding name and added after the new property
                    // with collapsed line endings.
                    if (FirstNode == null)
                    {
                        if (formatter.GetBeforeName() != null)
                        {
                            var firstName = GetPrecedingNodes().OfType<JsonName>().FirstOrDefault();
                            if (firstName != null)
                            {
                                var whitespaceNodes = firstName.GetPrecedingNodes().TakeWhile(n1 => n1 is JsonText);
                                var indent = JsonElement.ReadWhitespace(whitespaceNodes);
                                if (indent != null)
                                    propertyNodes.Add(LineEndingNormalizer.CollapseLineEndings(indent));
                            }
                        }
                    }

                    if (separatorNodes.Count != 0)
                    {
                        // Without an anchor node the separator is simply appended to the end.
                        var anchorNode = JsonElement.FindTrailingComment(Nodes().Reverse());
                        if (anchorNode != null)
                            anchorNode.AddBeforeSelf(separatorNodes);
                        else
                            Add(separatorNodes);
                    }
                    Add(propertyNodes);
                }
                return;
            }

            // Compact path, e.g. children for a:1 plus SetValue("b", 2) become a : 1 , b : 2.
            if (HasValues)
                Add(new JsonValueSeparator());
            Add(new object[] { new JsonName(name), new JsonNameSeparator(), value });
        }

        public JsonValue this[string name]
        {
            get
            {
                if (name == null)
                    throw new ArgumentNullException(StringDecoder.Decode(1979809581));
                // Linear, ordinal, case-sensitive scan; the first matching name wins, consistent
                // with Remove.
                foreach (JsonProperty p in this)
                {
                    if (p.Name.Equals(name, StringComparison.Ordinal))
                        return p.Value;
                }
                return null;
            }
            set
            {
                if (name == null)
                    throw new ArgumentNullException(StringDecoder.Decode(1979809552));
                // The setter routes through SetValue, so the same remove, assign or append rules
                // apply.
                SetValue(name, JsonValue.ValueOrNullNode(value));
            }
        }

        /// <summary>
        /// Returns false if no property has this name. Otherwise removes the name, everything
        /// between it and the value, the value, and the nodes found by NodeRange, so the remaining
        /// properties stay well-formed.
        /// </summary>
        public bool Remove(string name)
        {
            if (name == null)
                throw new ArgumentNullException(StringDecoder.Decode(1979809543));
            JsonName jsonName = null;
            JsonValue v = null;
            // Scans the raw pairs directly to keep the JsonName and JsonValue nodes themselves,
            // not just the strings.
            foreach (var p in GetNameValuePairs(Nodes()))
            {
                if (name.Equals((string)p.Key, StringComparison.Ordinal))
                {
                    jsonName = p.Key;
                    v = p.Value;
                    break;
                }
            }
            if (v == null)
                return false;
            var nn = new List<JsonNode>()
            {
                jsonName
            };
            // Captures the name separator and any whitespace between name and value.
            nn.AddRange(jsonName.NodesAfterSelf().TakeWhile(n => n != v));
            nn.Add(v);
            nn.AddRange(JsonElement.NodeRange(jsonName, v));
            // All nodes are collected before any is removed, so removal never alters the sibling
            // chain that was being walked.
            foreach (JsonNode n in nn)
                RemoveNode(n);
            return true;
        }

        public override void WriteTo(JsonWriter writer)
        {
            if (writer == null)
                throw new ArgumentNullException(StringDecoder.Decode(1979809546));
            // Children are written as stored, so separators and whitespace come out in their
            // original order.
            writer.WriteBeginObject();
            WriteChildren(writer);
            writer.WriteEndObject();
        }

        public JsonObject Object(string name)
        {
            // Returns null when the name is missing or its value is not an object.
            return this[name] as JsonObject;
        }
    }
}

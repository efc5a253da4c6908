using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Talrono.FX.Collections.Generic;
using Talrono.FX.Linq;

namespace Talrono.FX.Data.Json.Dom
{
    /// <summary>
    /// Represents a JSON array.
	/// <para>Specification: <see href="http://www.ecma-international.org/publications/standards/Ecma-404.htm">Standard ECMA-404: The JSON Data Interchange Format</see>.</para>
    /// </summary>
    public sealed class JsonArray :
        JsonElement,
        IList<JsonValue>
    {
        /// <summary>
        /// Gets the type of the current JSON node.
        /// </summary>
        public override JsonNodeType NodeType => JsonNodeType.Array;

        /// <summary>
        /// Arrays are equal when both hold the same JSON values in the same order, compared deeply.
        /// Whitespace, comments and separators between the values are ignored.
        /// </summary>
        internal override bool DeepEquals(JsonNode node)
        {
            var a = node as JsonArray;
            return
                a != null &&
                this.SequenceEqual(a, JsonNodeEqualityComparer.Instance);
        }

        /// <summary>
        /// The child list also holds separators, whitespace text and comments. Only the JsonValue
        /// children count as array elements, so every index is measured over this filtered
        /// sequence.
        /// </summary>
        IEnumerable<JsonValue> Content() => Nodes().OfType<JsonValue>();

        #region List<JsonValue>

        /// <summary>
        /// Gets the number of JSON values contained in the <see cref="JsonArray"/>.
        /// </summary>
        public int Count => Content().Count();

        /// <summary>
        /// Gets a value indicating whether the <see cref="JsonArray"/> is read-only.
        /// </summary>
        public bool IsReadOnly => false;

        /// <summary>
        /// Gets or sets the JSON array element at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index of the array element to get or set.</param>
        /// <returns>The JSON array element at the specified index.</returns>
        /// <exception cref="IndexOutOfRangeException"><paramref name="index"/> is less than zero or not less than <see cref="Count"/>.</exception>
        public JsonValue this[int index]
        {
            // This walks the child list on each call, so indexed access costs O(n). A loop over
            // indexes costs O(n²).
            get
            {
                // Enumerable.ElementAt raises ArgumentOutOfRangeException for a negative or
                // too-large index. It is turned into IndexOutOfRangeException to match the
                // documented contract of the indexer.
                try
                {
                    return Content().ElementAt(index);
                }
                catch (ArgumentOutOfRangeException)
                {
                    throw new IndexOutOfRangeException();
                }
            }
            // A null value is mapped to a null node first, so assigning null stores a JSON null
            // rather than failing.
            set { SetValue(index, JsonValue.ValueOrNullNode(value)); }
        }

        /// <summary>
        /// Replaces the JSON array element at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index of the array element to replace.</param>
        /// <param name="value">The value to replace the JSON array element with.</param>
        /// <exception cref="IndexOutOfRangeException"><paramref name="index"/> is less than zero or not less than <see cref="Count"/>.</exception>
        public void SetValue(int index, object value)
        {
            // The element at the index is changed in place through AssignFrom rather than swapped
            // for a new node. The element keeps its position and the whitespace around it.
            this[index].AssignFrom(value);
        }

        /// <summary>
        /// Returns an enumerator that iterates through the JSON array elements.
        /// </summary>
        /// <returns>An enumerator that can be used to iterate through the JSON array elements.</returns>
        public IEnumerator<JsonValue> GetEnumerator()
        {
            return Content().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Writes this <see cref="JsonArray"/> to a <see cref="JsonWriter"/>.
        /// </summary>
        /// <param name="writer">A <see cref="JsonWriter"/> into which this method will write.</param>
        public override void WriteTo(JsonWriter writer)
        {
            if (writer == null)
                throw new ArgumentNullException(nameof(writer));

            writer.WriteBeginArray();
            WriteChildren(writer);
            writer.WriteEndArray();
        }

        /// <summary>
        /// Determines the index of a specific JSON array element.
        /// </summary>
        /// <param name="item">The value whose index within the <see cref="JsonArray"/> should be found.</param>
        /// <returns>The zero-based index of <paramref name="item"/> within the <see cref="JsonArray"/>, if found; otherwise -1.</returns>
        public int IndexOf(JsonValue item)
        {
            // A null argument is mapped to a null node so that a null search finds a JSON null
            // element. Matching is deep, so a structurally equal copy also matches.
            item = JsonValue.ValueOrNullNode(item);
            int i = 0;
            foreach (var child in this)
            {
                if (child.DeepEquals(item))
                    return i;
                ++i;
            }
            return -1;
        }

        /// <summary>
        /// Inserts a JSON value at a specified location within the <see cref="JsonArray"/>.
        /// </summary>
        /// <param name="index">The index at which <paramref name="item"/> should be inserted.</param>
        /// <param name="item">The value to be inserted into the <see cref="JsonArray"/>.</param>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="index"/> is less than zero or greater than the number of JSON elements contained in the <see cref="JsonArray"/>.</exception>
        public void Insert(int index, JsonValue item)
        {
            // A negative index is rejected here because the index == 0 shortcut below does no
            // range check.
            if (index < 0)
                throw new ArgumentOutOfRangeException(nameof(index));

            JsonNode n;
            // Index 0 inserts before the first child node of any kind, so the new value also goes
            // in front of leading whitespace or comments.
            if (index == 0)
            {
                n = FirstNode;
            }
            else
            {
                // The filtered sequence is memoized so the count check and the element lookup walk
                // the child list only once.
                var elements = Content().Memoize();
                // An index equal to Count is allowed. ElementAtOrDefault then yields null, and a
                // null position means the value is appended at the end.
                if (!elements.CountIsAtLeast(index))
                    throw new ArgumentOutOfRangeException(nameof(index));
                n = elements.ElementAtOrDefault(index);
            }

            Insert(n, item);
        }

        /// <summary>
        /// Removes the element at the specified index of the <see cref="JsonArray"/>.
        /// </summary>
        /// <param name="index">The zero-based index of the member to remove.</param>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="index"/> is less than zero or not less than <see cref="Count"/>.</exception>
        public void RemoveAt(int index)
        {
            // ElementAt throws ArgumentOutOfRangeException for an index that is out of range,
            // which matches the documented exception.
            Delete(Content().ElementAt(index));
        }

        void Delete(JsonValue item)
        {
            if (item == null)
                throw new ArgumentNullException(nameof(item));

            // Remove whitespace
            var nodes = new List<JsonNode> { item };
            // The whitespace next to the value is removed together with it, so no stray blank text
            // is left behind. The list is built before any removal happens, so the adjacent nodes
            // are found while the value is still linked in.
            nodes.AddRange(NodeRange(item, item));
            foreach (var n in nodes)
                RemoveNode(n);
        }

        /// <summary>
        /// Adds a JSON value to the <see cref="JsonArray"/>.
        /// </summary>
        /// <param name="item">The value to be added to the <see cref="JsonArray"/>.</param>
        public void Add(JsonValue item)
        {
            // A null position means the value is appended after the last child.
            Insert(null, item);
        }

        /// <summary>
        /// The value is placed before the node `before`, or at the end when `before` is null. The
        /// JSON separators are kept valid: each value except the last is followed by a separator.
        /// </summary>
        void Insert(JsonNode before, JsonValue item)
        {
            item = JsonValue.ValueOrNullNode(item);

            // When whitespace is preserved, the array's existing layout is reused so the new
            // element gets the same separator and indentation as its neighbours.
            if ((LoadOptions & JsonLoadOptions.PreserveWhitespace) != 0)
            {
                var adjecentWhitespace = GetNodesBefore(before);

                var formatter = new ArrayFormatter();
                formatter.SetArray(this);
                formatter.FormatArray();
                if (formatter.GetLastSeparator() != null)
                {
                    // A trailing separator is added only when there is no whitespace next to the
                    // insertion point.
                    if (!adjecentWhitespace.Any())
                        base.Add(formatter.GetLastSeparator());
                }

                List<object> beforeNodes = new List<object>();
                // A separator is needed only when the array already holds children. Inserting into
                // an empty array adds the value alone.
                if (HasValues)
                    beforeNodes.AddRange(formatter.GetFirstSeparator(), new JsonValueSeparator());
                List<object> afterNodes = new List<object>();
                afterNodes.AddRange(formatter.GetLastSeparator(), item);

                JsonText textNode = null;
                // For an append, the search anchors on the last child. For an insert, it anchors
                // on the target node.
                var next = before ?? LastNode;
                if (next != null)
                    textNode =
                        next
                        .GetNodesBeforeSelfWithSelf()
                            .Select(n => n as JsonText)
                            .TakeWhile(n => n != null)
                            .LastOrDefault();

                // When whitespace precedes the anchor, the new nodes go before that whitespace so
                // the existing indentation stays attached to what follows.
                if (textNode != null) // insert before last whitespace before item
                {
                    // The order of the AddBeforeSelf calls differs between insert and append. When
                    // inserting, the value goes before the separator. When appending, the
                    // separator goes first so it sits between the old last value and the new one.
                    if (before != null)
                        textNode.AddBeforeSelf(afterNodes);
                    if (beforeNodes.Count > 0)
                        ((FindTrailingComment(textNode.GetNodesBeforeSelfWithSelf()) ?? textNode)).AddBeforeSelf(beforeNodes);
                    if (before == null)
                        textNode.AddBeforeSelf(afterNodes);
                }
                else
                {
                    // In an empty array the indentation of the first nearby value, with line
                    // endings collapsed, is copied so the new element starts on its own indented
                    // line.
                    if (FirstNode == null && formatter.GetLastSeparator() != null)
                    {
                        var first = adjecentWhitespace.OfType<JsonValue>().FirstOrDefault();
                        if (first != null)
                        {
                            string indentation = ReadWhitespace(first.GetPrecedingNodes().TakeWhile(n => n is JsonPrimitive));
                            if (indentation != null)
                                afterNodes.Add(LineEndingNormalizer.CollapseLineEndings(indentation));
                        }
                    }

                    if (before != null)
                        before.AddBeforeSelf(afterNodes);
                    if (beforeNodes.Count > 0)
                    {
                        var container = FindTrailingComment(adjecentWhitespace);
                        if (container != null)
                            container.AddBeforeSelf(beforeNodes);
                        else
                        {
                            if (before != null)
                                before.AddBeforeSelf(beforeNodes);
                            else
                                base.Add(beforeNodes);
                        }
                    }
                    if (before == null)
                        base.Add(afterNodes);
                }
            }
            else
            {
                // Without preserved whitespace only the value and one separator are added. When
                // inserting, the separator follows the new value. When appending, it goes before
                // the value, and only if values already exist.
                if (before != null)
                {
                    before.AddBeforeSelf(item, new JsonValueSeparator());
                }
                else
                {
                    if (HasValues)
                        base.Add(new JsonValueSeparator());
                    base.Add(item);
                }
            }
        }

        /// <summary>
        /// Removes all items from the <see cref="JsonArray"/>.
        /// </summary>
        public void Clear()
        {
            // The elements are copied to a list first because Delete unlinks children, which would
            // break a live enumeration of the child list.
            foreach (var i in this.ToList())
                Delete(i);
        }

        /// <summary>
        /// Determines whether the <see cref="JsonArray"/> contains a specific value.
        /// </summary>
        /// <param name="item">The value to locate in the <see cref="JsonArray"/>.</param>
        /// <returns><c>true</c> if <paramref name="item"/> is found in the <see cref="JsonArray"/>; otherwise, <c>false</c>.</returns>
        public bool Contains(JsonValue item)
        {
            return IndexOf(item) != -1;
        }

        /// <summary>
        /// Copies the elements of the <see cref="JsonArray"/> to an array, starting at a particular array index.
        /// </summary>
        /// <param name="array">The one-dimensional <see cref="Array"/> that is the destination of the elements copied from <see cref="JsonArray"/>. The <see cref="Array"/> must have zero-based indexing.</param>
        /// <param name="arrayIndex">The zero-based index in <paramref name="array"/> at which copying begins.</param>
        public void CopyTo(JsonValue[] array, int arrayIndex)
        {
            // No bounds are checked here. A destination that is too short throws
            // IndexOutOfRangeException partway through, after some elements have already been
            // copied.
            int i = arrayIndex;
            foreach (var e in this)
                array[i++] = e;
        }

        /// <summary>
        /// Removes the first occurrence of a specific JSON value from the <see cref="JsonArray"/>.
        /// </summary>
        /// <param name="item">The value to remove from the <see cref="JsonArray"/>.</param>
        /// <returns>
        /// <c>true</c> if <paramref name="item"/> was successfully removed from the <see cref="JsonArray"/>; otherwise <c>false</c>. The method also returns <c>false</c> if item is not found in the <see cref="JsonArray"/>.
        /// </returns>
        public bool Remove(JsonValue item)
        {
            // Only the first element that is deeply equal is removed. Returning right after Delete
            // also avoids going on with an enumeration that Delete has just changed.
            item = JsonValue.ValueOrNullNode(item);

            foreach (var it in this)
            {
                if (!it.DeepEquals(item))
                    continue;
                Delete(it);
                return true;
            }
            return false;
        }

        #endregion List<JsonValue>
    }
}

/*
 * Keeps child nodes in a circular singly linked list in which lastChild points at the last node
 * and that node's m_NextNode points at the first. Add sorts content by type, flattening arrays and
 * enumerables and wrapping strings in JsonText; AddAndNotify validates each node and clones it
 * when needed, then InsertNodeChecked wraps AppendNode in change notifications. ReadChildren
 * builds the subtree from reader tokens by tracking a current container, and RemoveNode unlinks a
 * child by walking the ring to its predecessor.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;

namespace Talrono.FX.Data.Json.Dom
{
    /// <summary>
    /// Represents a JSON container.
	/// <para>Specification: <see href="http://www.ecma-international.org/publications/standards/Ecma-404.htm">Standard ECMA-404: The JSON Data Interchange Format</see>.</para>
    /// </summary>
    public abstract partial class JsonContainer :
        JsonNode
    {
        /// <summary>
        /// The container's only link to its children: null means empty, and lastChild.m_NextNode is
        /// the first child, which is where FirstNode and Nodes start.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal JsonNode lastChild;

        /// <summary>
        /// Deep-clones each child of other in order and appends it directly, so no change
        /// notifications are raised.
        /// </summary>
        internal JsonContainer(JsonContainer other)
        {
            if (other == null)
                throw new ArgumentNullException(nameof(other));

            foreach (var node in other.Nodes())
                AppendNode(node.DeepClone());
        }

        /// <summary>
        /// Gets the last child node of this <see cref="JsonContainer"/>.
        /// </summary>
        public JsonNode LastNode => lastChild;
        /// <summary>
        /// Gets the first child node of this <see cref="JsonContainer"/>.
        /// </summary>
        public JsonNode FirstNode => LastNode?.m_NextNode;

        /// <summary>
        /// Adds the specified content as children of this <see cref="JsonContainer"/>.
        /// </summary>
        /// <param name="content">The content to be added.</param>
        public void Add(object content)
        {
            // Null content is ignored, so Add(null) changes nothing.
            if (content == null)
                return;

            if (content is JsonNode)
            {
                var n = (JsonNode)content;
                AddAndNotify(n, true);
                return;
            }

            // Strings become whitespace-style JsonText nodes, not primitives. This test must come
            // before the IEnumerable branch, because a string is enumerable and would otherwise be
            // split into chars, which then fall through to the exception.
            if (content is string)
            {
                string text = (string)content;
                AddAndNotify(new JsonText(text), true);
                return;
            }

            if (content is object[])
            {
                foreach (object o in (object[])content)
                    Add(o);
                return;
            }

            // Enumerables are flattened recursively, so Add(new object[] { a, new[] { b, c } })
            // appends the three nodes a, b, c in that order.
            if (content is System.Collections.IEnumerable)
            {
                foreach (object o in (System.Collections.IEnumerable)content)
                    Add(o);
                return;
            }

            // Any other content type is rejected with ArgumentException.
            throw new ArgumentException(StringDecoder.Decode(1979808818), StringDecoder.Decode(1979808916));
        }

        /// <summary>
        /// Adds the specified content as children of this <see cref="JsonContainer"/>.
        /// </summary>
        /// <param name="content">The content to be added.</param>
        public void Add(params object[] content)
        {
            // The cast makes this call bind to Add(object); passing the array uncast would pick
            // this params overload again and recurse forever.
            Add((object)content);
        }

        /// <summary>
        /// Hook for subclasses to reject a node; the base accepts anything. It runs before any
        /// cloning, so it sees the caller's node.
        /// </summary>
        internal virtual void ValidateContent(JsonNode node, JsonNode container)
        {
        }

        void AddAndNotify(JsonNode node, bool notify)
        {
            ValidateContent(node, this);

            // A node that already has a parent is deep-cloned rather than moved, so it stays in
            // its original tree.
            if (node.Parent != null)
                node = node.DeepClone();
            else
            {
                // Walks up to the top container; adding that root under one of its own descendants
                // would close a cycle, so it is cloned instead.
                JsonContainer root = this;
                while (root.Parent != null)
                    root = root.Parent;
                if (node == root)
                    node = node.DeepClone();
            }

            InsertNodeChecked(node, notify);
        }

        internal void InsertNodeChecked(JsonNode node, bool notify)
        {
            // Changed fires only if Changing reported listeners. The parent is checked again after
            // Changing, so a node that has gained a parent by then is rejected.
            bool notifyChanged = notify && NotifyChanging(node, JsonNodeChangeEventArgs.Add);
            if (notifyChanged && node.Parent != null)
                throw new InvalidOperationException(DomResourceStrings.GetMessage2());

            AppendNode(node);

            if (notifyChanged)
                NotifyChanged(node, JsonNodeChangeEventArgs.Add);
        }

        /// <summary>
        /// Example: appending A to an empty container gives A.next = A and lastChild = A; appending
        /// B then sets B.next = A and A.next = B, making the ring A→B→A with lastChild = B.
        /// </summary>
        internal void AppendNode(JsonNode node)
        {
            node.Parent = this;
            if (lastChild == null)
                node.m_NextNode = node;
            else
            {
                var last = lastChild;
                node.m_NextNode = last.m_NextNode;
                last.m_NextNode = node;
            }
            lastChild = node;
        }

        /// <summary>
        /// Gets the child nodes of this <see cref="JsonContainer"/>.
        /// </summary>
        /// <returns>An <see cref="IEnumerable{JsonNode}"/> of <see cref="JsonNode"/> containing the child nodes of this <see cref="JsonContainer"/>.</returns>
        public IEnumerable<JsonNode> Nodes()
        {
            // Starts at the node after last, which is the first child, and stops once last itself
            // has been yielded.
            var last = LastNode;
            if (last != null)
            {
                JsonNode n = last;
                do
                {
                    n = n.m_NextNode;
                    yield return n;
                }
                while (n != last);
            }
        }

        internal void ReadChildren(JsonReader reader, JsonLoadOptions options)
        {
            // The reader must already be positioned on a token, which JsonDocument.Load ensures by
            // reading once from the initial state.
            if (reader.ReadState != JsonReadState.Interactive)
                throw new InvalidOperationException(DomResourceStrings.GetMessage4());

            // c is the container receiving nodes: begin tokens create a child container and
            // descend into it, and end tokens complete c and climb to its parent.
            JsonContainer c = this;
            JsonNode n = null;
            // Line info is recorded only when SetLineInfo is requested and the reader implements
            // IJsonLineInfo.
            IJsonLineInfo li = (options & JsonLoadOptions.SetLineInfo) != 0 ? reader as IJsonLineInfo : null;

            do
            {
                switch (reader.TokenType)
                {
                    case JsonTokenType.BeginObject:
                        {
                            var o = new JsonObject();
                            o.OnAddedToContainer(li);
                            // Passing false means that loading raises no change events.
                            c.AddAndNotify(o, false);
                            c = o;
                        }
                        break;

                    case JsonTokenType.BeginArray:
                        {
                            var a = new JsonArray();
                            a.OnAddedToContainer(li);
                            c.AddAndNotify(a, false);
                            c = a;
                        }
                        break;

                    case JsonTokenType.EndObject:
                    case JsonTokenType.EndArray:
                        {
                            var e = c as JsonElement;
                            if (e != null)
                                e.OnObjectCompleted(li);
                            // The closing token of this container ends the read early, leaving the
                            // reader on that token.
                            if (c == this)
                                return;
                            c = c.Parent;
                        }
                        break;

                    case JsonTokenType.InlineComment:
                        n = new JsonComment(reader.Value, JsonCommentKind.Inline);
                        break;

                    case JsonTokenType.LineComment:
                        n = new JsonComment(reader.Value, JsonCommentKind.Line);
                        break;

                    case JsonTokenType.Whitespace:
                        n = new JsonText(reader.Value);
                        break;

                    case JsonTokenType.Primitive:
                        n = JsonPrimitive.CreateRaw(reader.Value);
                        break;

                    case JsonTokenType.ValueSeparator:
                        n = new JsonValueSeparator();
                        break;

                    case JsonTokenType.Name:
                        n = JsonName.FromRawValue(reader.Value);
                        break;

                    case JsonTokenType.NameSeparator:
                        n = new JsonNameSeparator();
                        break;

                    case JsonTokenType.None:
                        throw new InvalidOperationException();

                    default:
                        throw new NotImplementedException(reader.TokenType.ToString());
                }

                // Containers are added inside their own branches and leave n null; resetting n
                // afterwards keeps the next token from re-adding the same node.
                if (n != null)
                {
                    n.OnAddedToContainer(li);
                    c.AddAndNotify(n, false);
                    n = null;
                }
            }
            while (reader.Read());
        }

        internal void WriteChildren(JsonWriter writer)
        {
            foreach (var node in Nodes())
                node.WriteTo(writer);
        }

        internal void RemoveNode(JsonNode node)
        {
            // Changing is raised before the ownership check, so listeners are notified even for a
            // node that is then rejected.
            bool notify = NotifyChanging(node, JsonNodeChangeEventArgs.Remove);

            if (node.Parent != this)
                throw new InvalidOperationException(DomResourceStrings.GetMessage2());

            JsonNode last = lastChild;

            // find the node before node in the circular linked list
            while (last.m_NextNode != node)
                last = last.m_NextNode;

            // The predecessor is the node itself only when it is the sole child, so the container
            // becomes empty.
            if (last == node)
            {
                lastChild = null;
            }
            else
            {
                // Example: for the ring A→B→C→A with lastChild = C, removing C finds B as
                // predecessor, sets lastChild = B and B.next = A.
                if (lastChild == node)
                    lastChild = last;
                last.m_NextNode = node.m_NextNode;
            }

            // Clearing both links detaches the node, so a later Add attaches it directly instead
            // of cloning it.
            node.Parent = null;
            node.m_NextNode = null;
            if (notify)
                NotifyChanged(node, JsonNodeChangeEventArgs.Remove);
        }
    }
}

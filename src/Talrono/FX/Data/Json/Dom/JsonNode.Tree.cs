using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Talrono.FX.Data.Json.Dom
{
    /// <summary>
    /// The node's place in the tree, its annotations, change events, line information and
    /// navigation.
    /// </summary>
    public abstract partial class JsonNode
    {
        #region Tree

        /// <summary>
        /// The container that holds this node, or null for a node outside any container.
        /// </summary>
        internal JsonContainer m_Parent;

        /// <summary>
        /// The next node in the parent's circular list of children; the last child points at the
        /// first. Null outside a container.
        /// </summary>
        internal JsonNode m_NextNode;

        /// <summary>
        /// The annotations: null, a single object, or an object array whose first null slot ends
        /// the used entries.
        /// </summary>
        internal object m_content;

        /// <summary>
        /// Gets the parent container of this node.
        /// </summary>
        public JsonContainer Parent
        {
            get { return m_Parent; }
            internal set { m_Parent = value; }
        }

        /// <summary>
        /// Gets the type of the current JSON node.
        /// </summary>
        public abstract JsonNodeType NodeType { get; }

        /// <summary>
        /// Writes this node to a <see cref="JsonWriter"/>.
        /// </summary>
        /// <param name="writer">A <see cref="JsonWriter"/> into which this method will write.</param>
        public abstract void WriteTo(JsonWriter writer);

        internal abstract JsonNode DeepClone();

        internal abstract bool DeepEquals(JsonNode node);

        /// <summary>
        /// Nodes without content of their own hash by their type alone.
        /// </summary>
        internal virtual int GetDeepHashCode()
        {
            return (int)NodeType;
        }

        internal virtual int ChildCount()
        {
            return 0;
        }

        /// <summary>
        /// Compares two nodes by content and structure; two nulls are equal.
        /// </summary>
        public static bool DeepEquals(JsonNode n1, JsonNode n2)
        {
            if (n1 == n2)
                return true;
            if (n1 == null || n2 == null)
                return false;
            return n1.DeepEquals(n2);
        }

        /// <summary>
        /// Returns the JSON text of this node as it would be saved.
        /// </summary>
        public override string ToString()
        {
            var text = new StringWriter(CultureInfo.InvariantCulture);
            using (JsonWriter writer = JsonWriter.Create(text))
                WriteTo(writer);
            return text.ToString();
        }

        #endregion

        #region Annotations

        internal void AddAnnotation(object annotation)
        {
            if (annotation == null)
                throw new ArgumentNullException(nameof(annotation));

            if (m_content == null)
            {
                m_content = annotation is object[] ? new object[] { annotation } : annotation;
                return;
            }

            object[] array = m_content as object[];
            if (array == null)
            {
                m_content = new object[] { m_content, annotation };
                return;
            }

            int i = 0;
            while (i < array.Length && array[i] != null)
                i++;
            if (i == array.Length)
            {
                Array.Resize(ref array, i * 2);
                m_content = array;
            }
            array[i] = annotation;
        }

        internal T Annotation<T>() where T : class
        {
            return Annotations<T>().FirstOrDefault();
        }

        internal IEnumerable<T> Annotations<T>() where T : class
        {
            return new NodeEnumerator<T>(this);
        }

        internal void RemoveAnnotation(object annotation)
        {
            if (m_content == annotation)
            {
                m_content = null;
                return;
            }

            object[] array = m_content as object[];
            if (array == null)
                return;
            int i = Array.IndexOf(array, annotation);
            if (i < 0)
                return;
            // The used entries stay together, ahead of the spare slots.
            Array.Copy(array, i + 1, array, i, array.Length - i - 1);
            array[array.Length - 1] = null;
        }

        /// <summary>
        /// Gets the options that the document holding this node was loaded with.
        /// </summary>
        internal JsonLoadOptions LoadOptions
        {
            get
            {
                JsonNode root = this;
                while (root.Parent != null)
                    root = root.Parent;

                object[] array = root.m_content as object[] ?? new object[] { root.m_content };
                foreach (object annotation in array)
                {
                    if (annotation is JsonLoadOptions)
                        return (JsonLoadOptions)annotation;
                }
                return JsonLoadOptions.None;
            }
        }

        #endregion

        #region Change events

        /// <summary>
        /// Raised before this node or any node below it changes.
        /// </summary>
        public event EventHandler<JsonNodeChangeEventArgs> Changing
        {
            add
            {
                if (value == null)
                    return;
                var events = GetOrAddChangeEvents();
                events.Changing += value;
            }
            remove
            {
                var events = Annotation<NodeChangeEvents>();
                if (events == null)
                    return;
                events.Changing -= value;
                if (events.HasNoListeners())
                    RemoveAnnotation(events);
            }
        }

        /// <summary>
        /// Raised after this node or any node below it has changed.
        /// </summary>
        public event EventHandler<JsonNodeChangeEventArgs> Changed
        {
            add
            {
                if (value == null)
                    return;
                var events = GetOrAddChangeEvents();
                events.Changed += value;
            }
            remove
            {
                var events = Annotation<NodeChangeEvents>();
                if (events == null)
                    return;
                events.Changed -= value;
                if (events.HasNoListeners())
                    RemoveAnnotation(events);
            }
        }

        NodeChangeEvents GetOrAddChangeEvents()
        {
            var events = Annotation<NodeChangeEvents>();
            if (events == null)
            {
                events = new NodeChangeEvents();
                AddAnnotation(events);
            }
            return events;
        }

        /// <summary>
        /// Raises Changing on this node and on each of its ancestors. Returns whether any of them
        /// has listeners, so that the caller raises Changed after the change.
        /// </summary>
        internal bool NotifyChanging(object sender, JsonNodeChangeEventArgs e)
        {
            bool notify = false;
            for (JsonNode n = this; n != null; n = n.Parent)
            {
                var events = n.Annotation<NodeChangeEvents>();
                if (events == null)
                    continue;
                notify = true;
                events.Changing?.Invoke(sender, e);
            }
            return notify;
        }

        /// <summary>
        /// Raises Changed on this node and on each of its ancestors.
        /// </summary>
        internal void NotifyChanged(object sender, JsonNodeChangeEventArgs e)
        {
            for (JsonNode n = this; n != null; n = n.Parent)
            {
                var events = n.Annotation<NodeChangeEvents>();
                if (events != null)
                    events.Changed?.Invoke(sender, e);
            }
        }

        #endregion

        #region Line information

        internal sealed class LineInfoAnnotation
        {
            internal readonly int m_LineNumber;
            internal readonly int m_LinePosition;

            public LineInfoAnnotation(int lineNumber, int linePosition)
            {
                m_LineNumber = lineNumber;
                m_LinePosition = linePosition;
            }
        }

        /// <summary>
        /// Records where the reader found this node, when the load keeps line information.
        /// </summary>
        internal void OnAddedToContainer(IJsonLineInfo lineInfo)
        {
            if (lineInfo != null && lineInfo.HasLineInfo)
                AddAnnotation(new LineInfoAnnotation(lineInfo.LineNumber, lineInfo.LinePosition));
        }

        /// <summary>
        /// Gets whether the node knows the line and position where it was read.
        /// </summary>
        public bool HasLineInfo => Annotation<LineInfoAnnotation>() != null;

        /// <summary>
        /// Gets the line where the node was read, or 0.
        /// </summary>
        public int LineNumber => Annotation<LineInfoAnnotation>()?.m_LineNumber ?? 0;

        /// <summary>
        /// Gets the position in the line where the node was read, or 0.
        /// </summary>
        public int LinePosition => Annotation<LineInfoAnnotation>()?.m_LinePosition ?? 0;

        #endregion

        #region Navigation

        /// <summary>
        /// Gets the sibling before this node, or null for the first child or a node outside a
        /// container.
        /// </summary>
        internal JsonNode PreviousNode
        {
            get
            {
                if (Parent == null)
                    return null;
                JsonNode n = Parent.lastChild.m_NextNode;
                if (n == this)
                    return null;
                while (n.m_NextNode != this)
                    n = n.m_NextNode;
                return n;
            }
        }

        /// <summary>
        /// Returns the ancestor elements of this node, nearest first.
        /// </summary>
        public IEnumerable<JsonElement> Ancestors()
        {
            for (JsonContainer c = Parent; c != null; c = c.Parent)
            {
                var element = c as JsonElement;
                if (element != null)
                    yield return element;
            }
        }

        /// <summary>
        /// Returns the siblings after this node in document order.
        /// </summary>
        public IEnumerable<JsonNode> NodesAfterSelf()
        {
            if (Parent == null)
                yield break;
            JsonNode n = this;
            while (n != Parent.lastChild)
            {
                n = n.m_NextNode;
                yield return n;
            }
        }

        /// <summary>
        /// Returns the siblings before this node in document order.
        /// </summary>
        public IEnumerable<JsonNode> NodesBeforeSelf()
        {
            if (Parent == null)
                yield break;
            JsonNode n = Parent.lastChild;
            while (true)
            {
                n = n.m_NextNode;
                if (n == this)
                    yield break;
                yield return n;
            }
        }

        /// <summary>
        /// Returns the siblings before this node, nearest first.
        /// </summary>
        internal IEnumerable<JsonNode> GetNodesBeforeSelf()
        {
            return NodesBeforeSelf().Reverse();
        }

        /// <summary>
        /// Returns this node and then its siblings before it, nearest first.
        /// </summary>
        internal IEnumerable<JsonNode> GetNodesBeforeSelfWithSelf()
        {
            yield return this;
            foreach (var n in GetNodesBeforeSelf())
                yield return n;
        }

        /// <summary>
        /// Returns the siblings before this node, nearest first, then those before its parent,
        /// and so on up to the root.
        /// </summary>
        internal IEnumerable<JsonNode> GetPrecedingNodes()
        {
            for (JsonNode n = this; n != null; n = n.Parent)
            {
                foreach (var sibling in n.GetNodesBeforeSelf())
                    yield return sibling;
            }
        }

        /// <summary>
        /// Returns the children of this node when it is a container; nothing otherwise.
        /// </summary>
        internal IEnumerable<JsonNode> NodesOfFirstContainer()
        {
            var container = this as JsonContainer;
            return container != null ? container.Nodes() : Enumerable.Empty<JsonNode>();
        }

        #endregion

        #region Editing

        /// <summary>
        /// Adds the content as siblings right before this node.
        /// </summary>
        /// <param name="content">Nodes, or sequences of them.</param>
        public void AddBeforeSelf(params object[] content)
        {
            if (Parent == null)
                throw new InvalidOperationException(DomResourceStrings.GetMessage5());
            new JsonNodeInserter(Parent, PreviousNode).Add(content);
        }

        /// <summary>
        /// Puts the content in the place of this node, which leaves its container.
        /// </summary>
        /// <param name="content">Nodes, or sequences of them.</param>
        public void ReplaceWith(object content)
        {
            JsonContainer parent = Parent;
            if (parent == null)
                throw new InvalidOperationException(DomResourceStrings.GetMessage5());
            JsonNode previous = PreviousNode;
            parent.RemoveNode(this);
            new JsonNodeInserter(parent, previous).Add(content);
        }

        #endregion
    }
}

using System;
using System.Collections;
using Talrono.FX.Data.Json.Dom;

/// <summary>
/// Inserts nodes into a container's circular child list after m_Previous, or first when m_Previous
/// is null. Being a struct, copies do not share the advancing insertion point.
/// </summary>
struct JsonNodeInserter
{
    public JsonNodeInserter(JsonContainer container, JsonNode previous)
    {
        m_Container = container;
        m_Previous = previous;
    }

    JsonContainer m_Container;
    JsonNode m_Previous;

    public void Add(object node)
    {
        // Accepts a single node, an object array or any enumerable, flattened recursively in
        // order.
        InternalEnumerate(node);
    }

    void InternalEnumerate(object node)
    {
        // Null items are skipped silently, including nulls nested inside sequences.
        if (node == null)
            return;

        // Fast track for JSON nodes (avoids double type check).
        if (node is JsonNode jsonNode)
        {
            InternalAdd(jsonNode);
            return;
        }

        // Fast track for arrays.
        if (node is object[] array)
        {
            // Each element advances m_Previous, so array order is kept in the child list.
            foreach (var i in array)
                InternalEnumerate(i);
            return;
        }

        // Generic enumerable handling.
        if (node is IEnumerable enumerable)
        {
            foreach (var i in enumerable)
                InternalEnumerate(i);
            return;
        }

        // Anything that is neither a node nor enumerable is rejected. Strings implement
        // IEnumerable, so they are enumerated char by char and each char ends up here.
        throw new ArgumentException(StringDecoder.Decode(1979808818), StringDecoder.Decode(1979808799));
    }

    void InternalAdd(JsonNode node)
    {
        // The container's check runs before any copying below, so it sees the node the caller
        // passed.
        m_Container.ValidateContent(node, m_Container);

        if (node.Parent != null)
        {
            // A node with a parent is copied, and the copy is inserted.
            node = node.DeepClone();
        }
        else
        {
            // A parentless node that is the tree's own root is also copied.
            // Adding the root under one of its descendants would otherwise make a cycle.
            JsonContainer root = m_Container;
            while (root.Parent != null)
                root = root.Parent;
            if (ReferenceEquals(node, root))
                node = node.DeepClone();
        }

        InternalAdd2(node);
    }

    void InternalAdd2(JsonNode node)
    {
        // The return value decides whether the matching Changed event fires after the list is
        // updated.
        bool notify = m_Container.NotifyChanging(node, JsonNodeChangeEventArgs.Add);

        // A node must be detached before linking. A listener that reattached it during Changing
        // ends up here.
        if (node.Parent != null)
            throw new InvalidOperationException(DomResourceStrings.GetMessage2());
        node.Parent = m_Container;

        // lastChild.m_NextNode is always the first child, so only lastChild needs to be stored.
        if (m_Container.lastChild == null)
        {
            // 1st child
            node.m_NextNode = node;
            m_Container.lastChild = node;
        }
        else if (m_Previous == null)
        {
            // We're the 1st child, and have at least one existing child.
            JsonNode last = m_Container.lastChild;
            // The new node becomes the first child: lastChild's successor. lastChild itself stays
            // unchanged.
            node.m_NextNode = last.m_NextNode;
            last.m_NextNode = node;
        }
        else
        {
            // We're appending after existing child m_Previous
            node.m_NextNode = m_Previous.m_NextNode;
            m_Previous.m_NextNode = node;
            // Appending after the tail moves the tail, so the ring still closes at lastChild.
            if (ReferenceEquals(m_Container.lastChild, m_Previous))
                m_Container.lastChild = node;
        }

        // Later nodes in the same Add go after this one, preserving sequence order.
        m_Previous = node;

        if (notify)
            m_Container.NotifyChanged(node, JsonNodeChangeEventArgs.Add);
    }
}

using System;
using System.Collections;
using System.Collections.Generic;

internal sealed partial class ChildNode2
{
    /// <summary>
    /// The lazy sequence of a node's children that GetChildren gives: it reads the node's list
    /// (m_Node) as it goes, so children added meanwhile show up; a node without a list has none.
    /// Built in the iterator's state -2, it hands itself out for the first enumeration and a fresh
    /// copy for each further one.
    /// </summary>
    sealed class ChildNodeEnumerator : IEnumerable<ResourceNode>, IEnumerator<ResourceNode>
    {
        int m_State;
        int m_Index;
        ResourceNode m_Current;
        internal ChildNode2 m_Node;

        public ChildNodeEnumerator(int state)
        {
            m_State = state;
        }

        public ResourceNode Current => m_Current;

        object IEnumerator.Current => m_Current;

        public IEnumerator<ResourceNode> GetEnumerator()
        {
            ChildNodeEnumerator enumerator = m_State == -2 ? this : new ChildNodeEnumerator(-2) { m_Node = m_Node };
            enumerator.m_State = 0;
            enumerator.m_Index = 0;
            return enumerator;
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public bool MoveNext()
        {
            IList<ChildNode2> children = m_Node.children;
            if (m_State != 0 || children == null || m_Index >= children.Count)
            {
                m_State = -1;
                m_Current = null;
                return false;
            }
            m_Current = children[m_Index++];
            return true;
        }

        public void Reset() => throw new NotSupportedException();

        public void Dispose()
        {
            m_State = -1;
        }
    }
}

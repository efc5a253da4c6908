/*
 * Lets callers walk a node's stored content lazily, filtered to one element type, without copying
 * it. The nested enumerator reads the owning node's m_content, which holds either a single object
 * or an object array, and yields each entry that is a T.
 */
using System.Collections;
using System.Collections.Generic;

namespace Talrono.FX.Data.Json.Dom
{
    /// <summary>
    /// Represents a node in a JSON node tree. This is an abstract base class for all JSON nodes.
    /// </summary>
    public abstract partial class JsonNode : IJsonLineInfo
    {
        private sealed class NodeEnumerator<T> : IEnumerable<T> where T : class
        {
            public NodeEnumerator(JsonNode node)
            {
                m_Node = node;
            }

            readonly JsonNode m_Node;

            public IEnumerator<T> GetEnumerator()
            {
                if (m_Node.m_content != null)
                {
                    // The cast tells the two storage shapes apart: a non-array content is treated
                    // as one item.
                    object[] array = m_Node.m_content as object[];
                    if (array == null)
                    {
                        T t = m_Node.m_content as T;
                        if (t != null)
                        {
                            yield return t;
                        }
                    }
                    else
                    {
                        for (int i = 0; i < array.Length; i++)
                        {
                            object item = array[i];
                            if (item == null)
                            {
                                // The first null slot ends enumeration, so any entries placed
                                // after it are never yielded.
                                break;
                            }
                            // Entries of other types are skipped silently; for example, content
                            // {JsonText, JsonComment, null} with T = JsonText yields only the text
                            // node.
                            T t2 = item as T;
                            if (t2 != null)
                            {
                                yield return t2;
                            }
                        }
                    }
                }
                yield break;
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return ((IEnumerable<T>)this).GetEnumerator();
            }
        }
    }
}

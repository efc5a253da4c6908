using System;
using System.Collections.Generic;

#pragma warning disable IDE0046 // Convert to conditional expression

sealed partial class SequenceFlattener : IDisposable
{
    public sealed partial class FlattenScope : IDisposable
    {
        /// <summary>
        /// Post-order walk: descendants come before their parent, and a parent is yielded only when
        /// included, independently of its children.
        /// </summary>
        static IEnumerable<FlatItem> Flatten(FlatItem item)
        {
            // A null item or child contributes nothing instead of throwing.
            if (item == null)
                yield break;

            if (item.HasChildren())
            {
                foreach (var child in item.GetChildren())
                {
                    foreach (var descendant in Flatten(child))
                        yield return descendant;
                }
            }

            if (item.IsIncluded())
                yield return item;
        }
    }
}

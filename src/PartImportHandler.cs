/*
 * Flattens a tree's export items depth-first, yielding each node's key before its children's keys
 * and skipping nodes whose key is null.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;

internal sealed partial class PartImportHandler : IPartImportsSatisfiedNotification
{
    static IEnumerable<ExportItem> EnumerateExports(TreeNode3 node)
    {
        if (node.Key() != null)
            yield return node.Key();

        foreach (TreeNode3 child in node.Children())
        {
            foreach (ExportItem item in EnumerateExports(child))
                yield return item;
        }
    }
}

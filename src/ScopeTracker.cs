/*
 * Walks the layout tree under a root CompileResult and keeps a scoped prefix-to-namespace map up
 * to date as it goes. Element, object-element and property-element nodes call bhna on the map
 * before their children are visited and actc afterwards. Namespace declarations store a
 * label-to-tag entry in the current map. BeginScope and EndScope set an active flag and then
 * re-walk the whole tree, and attribute nodes are inspected against that flag. SetRoot must come
 * first, because the walk dereferences the root.
 */
using System.Reflection.Emit;

internal sealed partial class ScopeTracker
{
    public ScopeTracker()
    {
        this.adqd = new PrefixNamespaceMap();
    }

    public CompileResult GetRoot()
    {
        return this.root;
    }

    public void SetRoot(CompileResult value)
    {
        this.root = value;
    }

    /// <summary>
    /// The flag is set before walking, so every attribute inspected during this pass sees it as
    /// active.
    /// </summary>
    public void BeginScope()
    {
        this.isActive = true;
        this.Refresh();
    }

    public void EndScope()
    {
        this.isActive = false;
        this.Refresh();
    }

    private void Refresh()
    {
        // A direct cast: a root whose bdqn is not a LayoutNode throws here.
        this.Visit((LayoutNode)this.GetRoot().bdqn);
    }

    private void Visit(LayoutNode node)
    {
        // Records whether this node called bhna, so that only those nodes call actc after their
        // children.
        bool pushed = false;
        switch (node.Source())
        {
            case EntryKind.Element:
            case EntryKind.ObjectElement:
            case EntryKind.PropertyElement:
                this.adqd.bhna();
                pushed = true;
                break;
            case EntryKind.NamespaceDeclaration:
                {
                    // The node is read as a LabeledItem. If it is not one, item is null and
                    // GetLabel throws.
                    LabeledItem item = node as LabeledItem;
                    this.adqd[item.GetLabel()] = item.GetTag();
                    break;
                }
        }
        // An attribute only sees declarations that were visited before it, meaning those of its
        // ancestors and earlier siblings.
        this.CheckAttribute(node);
        foreach (LayoutNode child in node.Children())
        {
            this.Visit(child);
        }
        if (pushed)
        {
            this.adqd.actc();
        }
    }

    private void CheckAttribute(LayoutNode node)
    {
        if (node.Source() == EntryKind.Attribute)
        {
            this.Inspect((StateBag)node);
        }
    }

    private void Inspect(StateBag bag)
    {
        ResourceEntry2 descriptor = bag.GetDescriptor();
        // The descriptor's title, its brush name and the brush kind's bgup name must all match
        // before the payload is considered.
        if (descriptor.GetTitle() == StringTable4.airm(-662046335))
        {
            if (descriptor.GetBrush().Name() == StringTable4.airm(-662080542))
            {
                if (descriptor.GetBrush().Kind().bgup().Name == StringTable4.airm(-662211100))
                {
                    if (this.isActive)
                    {
                        string text = bag.GetPayload() as string;
                        if (text == null)
                        {
                            return;
                        }
                        // The payload must be a string containing a colon. For example, "x:Name"
                        // produces the lookup key "x".
                        int num = text.IndexOf(':');
                        if (num == -1)
                        {
                            return;
                        }
                        string key = text.Substring(0, num);
                        text.Substring(num + 1);
                        string text2 = this.adqd[key];
                    }
                }
            }
        }
    }

    private CompileResult root;

    private bool isActive;
}

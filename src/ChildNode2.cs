/*
 * Holds a tree node's plain properties: name, children list, tag, depth, index, visibility,
 * priority, flags and a 64-bit id. Each sits behind a getter and setter that store the given value
 * or reference without checks.
 */
using System.Collections.Generic;

internal sealed partial class ChildNode2 : ResourceNode
{
    private string name;
    private IList<ChildNode2> children;
    private string tag;
    private int depth;
    private int index;
    private bool isVisible;
    private int priority;
    private int flags;
    private ulong id;

    public string Name() => name;
    public void SetName(string a) => name = a;

    public IList<ChildNode2> Children() => children;
    public void SetChildren(IList<ChildNode2> a) => children = a;

    public string Tag() => tag;
    public void SetTag(string a) => tag = a;

    public int Depth() => depth;
    public void SetDepth(int a) => depth = a;

    public int Index() => index;
    public void SetIndex(int a) => index = a;

    public bool IsVisible() => isVisible;
    public void SetIsVisible(bool a) => isVisible = a;

    public int Priority() => priority;
    public void SetPriority(int a) => priority = a;

    public int Flags() => flags;
    public void SetFlags(int a) => flags = a;

    public ulong Id() => id;
    public void SetId(ulong a) => id = a;

    protected override IEnumerable<ResourceNode> GetChildren()
    {
        // Children are produced by a ChildNodeEnumerator bound to this node, not read directly
        // from the stored list here.
        return new ChildNodeEnumerator(-2)
        {
            m_Node = this,
        };
    }
}

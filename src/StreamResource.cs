/*
 * Abstract base for resource nodes whose content comes from a stream that subclasses open. It also
 * carries a name and two internal flags set by other code.
 */
using System.IO;

internal abstract class StreamResource : ResourceNode
{
    private string name;
    private bool isHidden;
    private bool isProcessed;

    public abstract Stream OpenStream();

    public string Name() => name;
    public void SetName(string a) => name = a;

    internal bool IsHidden() => isHidden;
    internal void SetIsHidden(bool a) => isHidden = a;

    internal bool IsProcessed() => isProcessed;
    internal void SetIsProcessed(bool a) => isProcessed = a;
}

/// <summary>
/// The base of the signature nodes that the metadata writer lays out, known by their element
/// type.
/// </summary>
internal abstract class SignatureNode
{
    protected SignatureNode(ConstantType kind)
    {
        this.kind = kind;
    }

    protected readonly ConstantType kind;
}

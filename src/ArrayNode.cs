/// <summary>
/// Signature node built with constant type 16, holding slots and an element node.
/// </summary>
internal sealed class ArrayNode : SignatureNode
{
  public Slot2[] slots;
  public SignatureNode element;

  public ArrayNode()
    : base((ConstantType) 16)
  {
  }
}

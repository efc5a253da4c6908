internal sealed class ArrayNode : baf
{
  public Slot2[] slots;
  public baf element;

  public ArrayNode()
    : base((ConstantType) 16)
  {
  }
}

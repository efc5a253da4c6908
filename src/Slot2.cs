internal sealed partial class Slot2
{
  /// <summary>
  /// Shared zero-length array for cases that hold no slots.
  /// </summary>
  public static Slot2[] Empty = System.Array.Empty<Slot2>();
  public Slot2.Entry entry;
  public ItemQuery query;
}

internal sealed partial class TextLabel : oz
{
  private string text;
  private yb source;
  private int offset;

  public TextLabel(EntryHandle pair)
  {
    // Three ooa calls take in the pair's parts; the middle part first passes through ooa and is
    // then given to it again.
    this.ooa(pair.aaff());
    this.ooa(ooa(pair.aafi()));
    this.ooa(pair.__n0cabae15ea00edcff9d254a0());
  }
}

/// <summary>
/// Stores a Header, either given directly or read from a bdk through mhv().aacj().
/// </summary>
internal sealed class ContextAdapter : CacheBase
{
  private Header header;

  public ContextAdapter(bdk signature)
  {
    this.header = signature.mhv().aacj();
  }

  public ContextAdapter(Header signature)
  {
    this.header = signature;
  }
}

using System.Collections.Generic;

/// <summary>
/// Blob item holding a token, a read-only long handle and an event list.
/// </summary>
internal sealed class DataEntry : BlobBase, IBlobItem
{
  private Token2 token;
  private readonly LongToken handle;
  private List<EventDef> events;

  public DataEntry()
  {
  }
}

using Talrono.FX.Linq;

/// <summary>
/// Keeps a read-only module host; a second host field, current, starts null.
/// </summary>
internal sealed class FilterCache : MetadataWriterBase
{
  private HostBase current;
  private readonly HostBase module;

  public FilterCache(HostBase module)
  {
    this.module = module;
  }
}

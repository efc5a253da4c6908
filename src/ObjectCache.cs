using System;
using System.Collections.Concurrent;

/// <summary>
/// Keeps the host and binder, the byte data from the host's ohk() entry (or an empty array when
/// that entry is null), and a thread-safe dictionary keyed by uint for cached objects.
/// </summary>
internal sealed class ObjectCache : AbstractHandler
{
  private readonly HostContext host;
  private readonly BaseBinder binder;
  private readonly byte[] data;
  private readonly ConcurrentDictionary<uint, object> cache;

  public ObjectCache(HostContext manifestModule, BaseBinder assembly)
  {
    this.host = manifestModule;
    this.binder = assembly;
    this.data = this.host.ygu().ohk() != null ? this.host.ygu().ohk().aamb() : Array.Empty<byte>();
    this.cache = new ConcurrentDictionary<uint, object>();
  }
}

/*
 * Holds the six collaborators passed to its constructor, all read-only, plus a mutable list of
 * Step records, each pairing a uint offset, an Address and a kind value.
 */
using Talrono.FX.Collections;
using System.Collections.Generic;

internal sealed partial class Builder3
{
  private readonly HostBase host;
  private readonly PlatformLayout layout;
  private readonly ImageOptions options;
  private readonly ImageLayoutBuilder layoutBuilder;
  private readonly MetadataRoot metadataRoot;
  private readonly HeapInfo heapInfo;
  private List<Builder3.Step> steps = new List<Builder3.Step>();

  public Builder3(HostBase moduleDefinition, PlatformLayout moduleReference, ImageOptions typeReferenceProvider, ImageLayoutBuilder moduleIdAllocator, MetadataRoot cliTokenImporter, HeapInfo cliMetadataLayout)
  {
    this.host = moduleDefinition;
    this.layout = moduleReference;
    this.options = typeReferenceProvider;
    this.layoutBuilder = moduleIdAllocator;
    this.metadataRoot = cliTokenImporter;
    this.heapInfo = cliMetadataLayout;
  }

  /// <summary>
  /// Private record grouping an offset, an Address and a bqg kind.
  /// </summary>
  private sealed class Step
  {
    private uint offset;
    private Address address;
    private Builder3.bqg kind;

    public Step()
    {
    }
  }
}

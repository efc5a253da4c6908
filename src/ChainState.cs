using System.Collections;

/// <summary>
/// Holds the host, layout and options passed in, two empty ArrayLists for entries and fixups, and a
/// position that starts at zero.
/// </summary>
internal sealed class ChainState
{
  private HostBase host;
  private PlatformLayout layout;
  private ImageOptions options;
  private ArrayList entries;
  private ArrayList fixups;
  private long position;

  public ChainState(HostBase moduleDefinition, PlatformLayout moduleReference, ImageOptions typeReferenceProvider)
  {
    this.host = moduleDefinition;
    this.layout = moduleReference;
    this.options = typeReferenceProvider;
    this.entries = new ArrayList();
    this.fixups = new ArrayList();
  }
}

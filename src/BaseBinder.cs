/// <summary>
/// Abstract binder base. Its constructor reads a reader context, a host context and a header from
/// the given AssemblyInfo, takes one flag bit from that header, and creates a ContextBinder and an
/// ObjectCache that both receive this instance. The many protected arrays are not assigned by this
/// constructor.
/// </summary>
internal abstract class BaseBinder : RecordBase
{
  /// <summary>
  /// Shared static defaults, built once per type, whose names come from string table lookups.
  /// </summary>
  private static readonly TypeSymbol defaultType = new TypeSymbol((string) null, StringTable2.pzc(1681031512), (ILabeled) null);
  private static readonly SiblingNode defaultSibling = (SiblingNode) new TypeSymbol((string) null, StringTable2.pzc(1681031544), (ILabeled) null);
  private static readonly SymbolOwner defaultOwner = new SymbolOwner(new Expression(StringTable2.pzc(1681031297)));
  private AssemblyInfo imageInfo;
  private ReaderContext readerContext;
  private Builder2 builder;
  protected SectionReader sectionReader;
  protected HostContext host;
  protected aag header;
  protected bool hasFlag;
  protected DesignNode[] designNodes;
  protected TypeSymbol[] primaryTypes;
  protected TypeSymbol[] secondaryTypes;
  protected Item[] items;
  protected ConditionItem[] conditions;
  protected ModuleNode[] modules;
  protected TypeBinding[] bindings;
  protected NodeCollection[] collections;
  protected SiblingNode[] siblings;
  protected ValueSite[] sites;
  protected ObjectReference[] references;
  protected SymbolOwner[] owners;
  protected ObjectCache cache;
  protected ContextBinder contextBinder;
  protected IRecordReader recordReader;

  public BaseBinder(AssemblyInfo imageInfo)
  {
    this.imageInfo = imageInfo;
    this.readerContext = this.imageInfo.yhp();
    this.host = this.imageInfo.yhq().aacj();
    this.header = this.host.ygu().zje();
    // Tests bit 7 (mask 128) of header.hyh, e.g. 0x80 or 0xC1 set hasFlag and 0x7F does not.
    this.hasFlag = ((int) this.header.hyh & 128) != 0;
    // The reader context may be null, and in that case sectionReader stays null.
    if (this.readerContext != null)
      this.sectionReader = this.readerContext.sjt().hxv();
    // Both helpers receive this before the constructor has finished, and ContextBinder calls zjs()
    // on it at once; ObjectCache also takes this.host, so host must already be set above.
    this.contextBinder = new ContextBinder(this);
    this.cache = new ObjectCache(this.host, this);
  }

  /// <summary>
  /// Reference-type box around one bool, so every holder of the same instance sees one shared
  /// value.
  /// </summary>
  internal sealed class FlagHolder
  {
    public bool value;

    public FlagHolder()
    {
    }
  }
}

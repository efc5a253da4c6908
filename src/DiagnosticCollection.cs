using System.Collections.ObjectModel;

/// <summary>
/// ResourceRoot collection that also carries header, string table and name fields, which its empty
/// constructor leaves unset.
/// </summary>
internal sealed class DiagnosticCollection : Collection<ResourceRoot>, IDispatchable
{
  private NamedEntry entry;
  private zy source;
  private StringTable strings;
  private bav view;
  private aag header;
  private NamedEntry2 name;

  public DiagnosticCollection()
  {
  }
}

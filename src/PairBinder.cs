using System;

/// <summary>
/// Requires both a SignedFileReader and an AssemblyContext and throws ArgumentNullException if
/// either is null; the reader is stored before the context is checked.
/// </summary>
internal sealed class PairBinder : ProxyRoot
{
  private readonly SignedFileReader reader;
  private readonly AssemblyContext context;

  public PairBinder(SignedFileReader tokenizer, AssemblyContext provider)
  {
    if (tokenizer == null)
      throw new ArgumentNullException(StringTable2.pzc(1680871854));
    this.reader = tokenizer;
    if (provider == null)
      throw new ArgumentNullException(StringTable2.pzc(1680871891));
    this.context = provider;
  }
}

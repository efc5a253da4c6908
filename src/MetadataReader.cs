using Talrono.FX.IO;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Keeps a stream and a bhr reader from its constructor; the parser, name map and lookup start
/// null.
/// </summary>
internal sealed class MetadataReader
{
  private readonly Stream stream;
  private readonly bhr reader;
  private bug parser;
  private IDictionary<uint, string> names;
  private aeo lookup;

  public MetadataReader(Stream stream, bhr reader)
  {
    this.stream = stream;
    this.reader = reader;
  }
}

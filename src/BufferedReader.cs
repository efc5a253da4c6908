/*
 * Wraps a clo source, rejecting a null source or one where rmp() is true, then allocates a buffer
 * sized from the source and records an offset and a length.
 */
using Talrono.FX.Linq;
using System;

internal sealed partial class BufferedReader : el, IDisposable
{
  private clo source;
  private byte[] buffer;
  private readonly int offset;
  private readonly int length;

  public BufferedReader(clo instruction)
  {
    if (instruction == null)
      throw new ArgumentNullException();
    if (instruction.rmp())
      throw new NotSupportedException();
    this.source = instruction;
    this.buffer = new byte[(int) instruction.__nb463d772b10c6fce4c293804()];
    this.offset = this.omb();
    this.length = omc();
  }

  public void Dispose()
  {
    // After the first Dispose the source is null, so later calls return at once.
    if (this.source == null)
      return;
    this.source.Dispose();
    this.source = (clo) null;
  }
}

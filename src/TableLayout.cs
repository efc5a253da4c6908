internal readonly partial struct TableLayout
{
  internal readonly int dimension;
  private readonly bool hasBefore;
  private readonly bool hasAfter;
  private readonly int baseOffset;
  private readonly int middleOffset;
  internal readonly int totalWidth;
  internal readonly ByteSegment data;

  internal TableLayout(int anteriorDimension, bool deterministic, int overlapBefore, int overlapAfter, ByteSegment reference, int translationDimension)
  {
    this.dimension = anteriorDimension;
    // Each overlap side counts as present only when its width is exactly 2.
    this.hasBefore = overlapBefore == 2;
    this.hasAfter = overlapAfter == 2;
    this.baseOffset = 0;
    // Example: overlapBefore 2 and overlapAfter 1 give middleOffset 2 and totalWidth 3, and with
    // dimension 4 the slice spans 12 units starting at translationDimension.
    this.middleOffset = this.baseOffset + overlapBefore;
    this.totalWidth = this.middleOffset + overlapAfter;
    this.data = reference.Slice(translationDimension, this.totalWidth * anteriorDimension);
    // When deterministic is false, oov() must return true, otherwise a row-out-of-range error is
    // raised.
    if (deterministic || oov())
      return;
    ThrowHelper.ThrowRowOutOfRange((ElementKind) (byte) 9);
  }
}

[FlagAttribute(1)]
[ByteDataAttribute(0)]
internal sealed partial class BinaryRecordReader : System.IDisposable, System.Collections.Generic.IEnumerator<RecordBase2>, System.Collections.IEnumerator
{
    /// <summary>
    /// Source of the record bytes; this instance owns it, since Dispose disposes it.
    /// </summary>
    private readonly ExtendedBinaryReader reader;
    /// <summary>
    /// Single enumerator taken once in the constructor; MoveNext, Current and Reset all forward to
    /// it, so this object is itself one pass over the records.
    /// </summary>
    private readonly System.Collections.Generic.IEnumerator<RecordBase2> records;
    public BinaryRecordReader(ExtendedBinaryReader source)
    {
        // Assigned before the enumerator is created, because that enumerator keeps this instance
        // as its owner and can reach the reader through it.
        reader = source;
        records = ReadRecords().GetEnumerator();
    }
    /// <summary>
    /// Returns a RecordEnumerator linked back to this reader through its owner field, so the nested
    /// type can use the reader and the private helpers of this class.
    /// </summary>
    private System.Collections.Generic.IEnumerable<RecordBase2> ReadRecords()
    {
        BinaryRecordReader.RecordEnumerator enumerator = new BinaryRecordReader.RecordEnumerator(-2);
        enumerator.owner = this;
        return enumerator;
    }
    /// <summary>
    /// Maps a kind value to a new, empty record of the matching class; nothing is read from the
    /// stream here. For instance ConfigHost.Text4 yields a TextRecord4, whose own constructor
    /// passes ConfigHost.Text4 back to its base, so the tag and the class agree.
    /// </summary>
    private static RecordBase2 CreateRecord(ConfigHost kind)
    {
        RecordBase2 record;
        switch (kind)
        {
            case ConfigHost.Shape2:
                record = new ShapeRecord2();
                break;
            case ConfigHost.Typed:
                record = new TypedRecord();
                break;
            case ConfigHost.Index:
                record = new IndexRecord();
                break;
            case ConfigHost.Line2:
                record = new LineRecord2();
                break;
            case ConfigHost.Path:
                record = new PathRecord();
                break;
            case ConfigHost.Code:
                record = new CodeRecord();
                break;
            case ConfigHost.Short2:
                record = new ShortRecord2();
                break;
            case ConfigHost.NamedShort:
                record = new NamedShortRecord();
                break;
            case ConfigHost.Flags:
                record = new FlagsRecord();
                break;
            case ConfigHost.Counter2:
                record = new CounterState2();
                break;
            case ConfigHost.Polygon:
                record = new PolygonRecord();
                break;
            case ConfigHost.Header4:
                record = new HeaderRecord4();
                break;
            case ConfigHost.Bounds:
                record = new BoundsRecord();
                break;
            case ConfigHost.Layer:
                record = new LayerRecord();
                break;
            case ConfigHost.Value:
                record = new ValueBase();
                break;
            case ConfigHost.Symbol:
                record = new SymbolRecord();
                break;
            case ConfigHost.Clip:
                record = new ClipRecord();
                break;
            case ConfigHost.IntPair:
                record = new IntPairMessage();
                break;
            case ConfigHost.Integer:
                record = new IntegerRecord();
                break;
            case ConfigHost.Text4:
                record = new TextRecord4();
                break;
            case ConfigHost.Named:
                record = new NamedRecord();
                break;
            case ConfigHost.Key:
                record = new KeyStorage();
                break;
            case ConfigHost.NamedShortAlt:
                record = new NamedShortRecordAlt();
                break;
            case ConfigHost.Index3:
                record = new IndexRecord3();
                break;
            case ConfigHost.Font:
                record = new FontRecord();
                break;
            case ConfigHost.Glyph:
                record = new GlyphRecord();
                break;
            case ConfigHost.Kerning:
                record = new KerningRecord();
                break;
            case ConfigHost.Short3:
                record = new ShortRecord3();
                break;
            case ConfigHost.ExtendedProperty:
                record = new ExtendedPropertyRecord();
                break;
            case ConfigHost.Marker:
                record = new MarkerRecord();
                break;
            case ConfigHost.Swatch:
                record = new SwatchRecord();
                break;
            case ConfigHost.Offset:
                record = new OffsetRecord();
                break;
            case ConfigHost.Scale:
                record = new ScaleRecord();
                break;
            case ConfigHost.Skew:
                record = new SkewRecord();
                break;
            case ConfigHost.Pair2:
                record = new PairRecord2();
                break;
            case ConfigHost.Reflection:
                record = new ReflectionRecord();
                break;
            case ConfigHost.BitPacked:
                record = new BitPackedRecord();
                break;
            case ConfigHost.ShortField:
                record = new ShortFieldPacket();
                break;
            case ConfigHost.Message:
                record = new MessageRecord();
                break;
            case ConfigHost.String:
                record = new StringRecord();
                break;
            case ConfigHost.ClipPath:
                record = new ClipPathRecord();
                break;
            case ConfigHost.ShortValue:
                record = new ShortValueRecord();
                break;
            case ConfigHost.Filter:
                record = new FilterRecord();
                break;
            case ConfigHost.CodeLabel:
                record = new CodeLabelMessage();
                break;
            case ConfigHost.Text:
                record = new TextRecord();
                break;
            case ConfigHost.Shadow:
                record = new ShadowRecord();
                break;
            case ConfigHost.Short:
                record = new ShortRecord();
                break;
            case ConfigHost.Profile:
                record = new ProfileSettings();
                break;
            case ConfigHost.ExtendedShort:
                record = new ExtendedShortRecord();
                break;
            case ConfigHost.NamedList:
                record = new NamedList();
                break;
            // A kind with no case is rejected with an exception whose message includes the kind's
            // numeric value cast to a byte, so a new record class needs its own case here before
            // it can be created.
            default:
                throw new System.Exception(string.Format(StringTable4.Get(-661755285), (System.Byte)kind));
        }
        return record;
    }
    public void Dispose()
    {
        // The enumerator is disposed first, while the reader it may still reference is open, and
        // the reader after it.
        records.Dispose();
        reader.Dispose();
    }
    /// <summary>
    /// Byte offset of the underlying stream; a stream that does not support seeking throws when
    /// Position is read.
    /// </summary>
    public long GetPosition()
    {
        return reader.BaseStream.Position;
    }
    /// <summary>
    /// Record produced by the last successful MoveNext; its value before the first call or after
    /// the end is whatever RecordEnumerator returns.
    /// </summary>
    public RecordBase2 Current
    {
        get
        {
            return records.Current;
        }
    }
    /// <summary>
    /// Non-generic view required by System.Collections.IEnumerator; returns the same record as the
    /// typed property.
    /// </summary>
    object System.Collections.IEnumerator.Current
    {
        get
        {
            return Current;
        }
    }
    /// <summary>
    /// Advances the shared enumerator and returns false once it has no more records.
    /// </summary>
    public bool MoveNext()
    {
        return records.MoveNext();
    }
    /// <summary>
    /// Explicit, so it is only reachable through the interface; whether rewinding works is decided
    /// by the enumerator's own Reset.
    /// </summary>
    void System.Collections.IEnumerator.Reset()
    {
        records.Reset();
    }
}

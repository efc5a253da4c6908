/*
 * Holds one entry record with seven numeric fields, an origin location, a one-byte kind, a tag and
 * a UTF-8 label, and converts it to and from a length-prefixed binary layout. Write emits a header
 * of two shorts (Size minus two, then the record kind), then the fields in declaration order, the
 * label with a zero terminator, and padding. Read parses the fields in the same order, optionally
 * after the caller has already consumed the header, and uses Size to skip the trailing padding.
 * Equality, hashing, cloning and deconstruction all cover the same eleven fields, so changing the
 * field set means updating each of them together with Read and Write.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

[Flag(1)]
[ByteData(0)]
internal sealed class EntryRecord : RecordBase3, IEquatable<EntryRecord>
{
    uint key;

    int width;

    uint offset;

    int height;

    uint stride;

    uint length;

    int depth;

    BlockLocation origin;

    dsu kind;

    ushort tag;

    string label;

    public EntryRecord(uint key, int width, uint offset, int height, uint stride, uint length, int depth, BlockLocation origin, dsu kind, ushort tag, string label)
    {
        this.key = key;
        this.width = width;
        this.offset = offset;
        this.height = height;
        this.stride = stride;
        this.length = length;
        this.depth = depth;
        this.origin = origin;
        this.kind = kind;
        this.tag = tag;
        this.label = label;
    }

    EntryRecord(EntryRecord original)
    {
        key = original.key;
        width = original.width;
        offset = original.offset;
        height = original.height;
        stride = original.stride;
        length = original.length;
        depth = original.depth;
        origin = original.origin;
        kind = original.kind;
        tag = original.tag;
        label = original.label;
    }

    Type EqualityContract => typeof(EntryRecord);

    public uint Key
    {
        get => key;
        set => key = value;
    }

    public int Width
    {
        get => width;
        set => width = value;
    }

    public uint Offset
    {
        get => offset;
        set => offset = value;
    }

    public int Height
    {
        get => height;
        set => height = value;
    }

    public uint Stride
    {
        get => stride;
        set => stride = value;
    }

    public uint Length
    {
        get => length;
        set => length = value;
    }

    public int Depth
    {
        get => depth;
        set => depth = value;
    }

    public BlockLocation Origin
    {
        get => origin;
        set => origin = value;
    }

    public dsu Kind
    {
        get => kind;
        set => kind = value;
    }

    public ushort Tag
    {
        get => tag;
        set => tag = value;
    }

    public string Label
    {
        get => label;
        set => label = value;
    }

    /// <summary>
    /// Counts 41 fixed bytes (the 4-byte header plus every field before the label), the label's
    /// UTF-8 byte count and its one-byte terminator, then passes the total through
    /// RoundingMath.RoundUp with 4. If that gives the next multiple of 4, a label of "abc" makes 41
    /// + 3 + 1 = 45, which becomes 48. Label must not be null, because Encoding.UTF8.GetByteCount
    /// throws on null, and Write and ToString both use Size.
    /// </summary>
    public int Size => RoundingMath.RoundUp(41 + Encoding.UTF8.GetByteCount(Label) + 1, 4, 0);

    public RecordKind3 RecordType => RecordKind3.Entry;

    public void Write(BinaryWriter writer)
    {
        // The length prefix excludes its own two bytes, so a 48-byte record stores 46 here.
        writer.Write((short)(Size - 2));
        writer.Write((short)(ushort)RecordType);

        writer.Write(Key);
        writer.Write(Width);
        writer.Write(Offset);
        writer.Write(Height);
        writer.Write(Stride);
        writer.Write(Length);
        writer.Write(Depth);
        // Origin writes itself in between the numeric fields and the kind, so Read must call
        // BlockLocation.Read at this same position.
        Origin.Write(writer);
        // Kind is written as one byte, so it only round-trips when its value fits in a byte.
        writer.Write((byte)Kind);
        writer.Write(Tag);

        // The label has no length prefix; the zero byte after it marks its end for
        // ReadNullTerminatedString.
        writer.Write(Encoding.UTF8.GetBytes(Label));
        writer.Write(default(byte));

        // Padding is based on the stream's absolute position, so the bytes written match Size only
        // when the record starts on a 4-byte boundary.
        BinaryExtensions.PadTo(writer.BaseStream, 4);
    }

    public static EntryRecord Read(BinaryReader reader, bool headerRead)
    {
        // When headerRead is true, the caller has already consumed the size and kind shorts, for
        // example to decide which record type to read, and they must not be read again.
        if (!headerRead)
        {
            reader.ReadInt16();  // total size
            var recordKind = (RecordKind3)(ushort)reader.ReadInt16(); // tag
            // Both the Entry and the EntryExtended kinds are accepted here, and both are parsed
            // with the same field layout below.
            if (!(recordKind == RecordKind3.Entry || recordKind == RecordKind3.EntryExtended))
                throw new InvalidOperationException(string.Format(StringTable4.airm(-662164502), recordKind));
        }

        // Named arguments are evaluated in the order they are written, so the fields are read in
        // the same order Write emits them.
        var record = new EntryRecord(
            key: reader.ReadUInt32(),
            width: reader.ReadInt32(),
            offset: reader.ReadUInt32(),
            height: reader.ReadInt32(),
            stride: reader.ReadUInt32(),
            length: reader.ReadUInt32(),
            depth: reader.ReadInt32(),
            origin: BlockLocation.Read(reader),
            kind: (dsu)reader.ReadByte(),
            tag: reader.ReadUInt16(),
            label: BinaryExtensions.ReadNullTerminatedString(reader));
        // Skips the padding left after the label's terminator by taking Size and subtracting the
        // bytes already consumed; for label "abc" that is 48 - 41 - 3 - 1 = 3 bytes.
        reader.ReadBytes(record.Size - 41 - Encoding.UTF8.GetByteCount(record.Label) - 1);
        return record;
    }

    public override string ToString()
    {
        var builder = new StringBuilder(StringTable4.airm(-662164264));

        builder.Append(StringTable4.airm(-662413970));
        // PrintMembers always returns true, so a space always comes before the closing brace.
        if (PrintMembers(builder))
            builder.Append(' ');
        builder.Append('}');

        return builder.ToString();
    }

    bool PrintMembers(StringBuilder builder)
    {
        // Throws InsufficientExecutionStackException instead of overflowing when the stack is
        // nearly exhausted, since member ToString calls such as Origin's may recurse.
        System.Runtime.CompilerServices.RuntimeHelpers.EnsureSufficientExecutionStack();

        builder.Append(StringTable4.airm(-662164241))
            .Append(Key.ToString());
        builder.Append(StringTable4.airm(-662164576))
            .Append(Width.ToString());
        builder.Append(StringTable4.airm(-662164225))
            .Append(Offset.ToString());
        builder.Append(StringTable4.airm(-662164337))
            .Append(Height.ToString());
        builder.Append(StringTable4.airm(-662164328))
            .Append(Stride.ToString());
        builder.Append(StringTable4.airm(-662164308))
            .Append(Length.ToString());
        builder.Append(StringTable4.airm(-662164302))
            .Append(Depth.ToString());
        builder.Append(StringTable4.airm(-662164411))
            .Append(Origin.ToString());
        builder.Append(StringTable4.airm(-662494620))
            .Append(Kind.ToString());
        builder.Append(StringTable4.airm(-662164159))
            .Append(Tag.ToString());
        builder.Append(StringTable4.airm(-662164137))
            .Append((object)Label);
        builder.Append(StringTable4.airm(-662164374))
            .Append(Size.ToString());
        builder.Append(StringTable4.airm(-662164704))
            .Append(RecordType.ToString());
        return true;
    }

    [Flag(2)]
    public static bool operator ==(EntryRecord left, EntryRecord right)
    {
        // Reference equality handles two nulls and the same instance; otherwise a null left
        // operand is unequal, and a null right operand is rejected inside Equals.
        if (ReferenceEquals(left, right))
            return true;
        if (left is null)
            return false;

        return left.Equals(right);
    }

    [Flag(2)]
    public static bool operator !=(EntryRecord left, EntryRecord right) => !(left == right);

    /// <summary>
    /// Folds the type and each field, in declaration order, into one hash by multiplying by
    /// -1521134295 and adding the next field's hash, with wrap-around on overflow. It uses the same
    /// fields as Equals, so equal records hash alike.
    /// </summary>
    public override int GetHashCode() => ((((((((((EqualityComparer<Type>.Default.GetHashCode(EqualityContract) * -1521134295 + EqualityComparer<uint>.Default.GetHashCode(key)) * -1521134295 + EqualityComparer<int>.Default.GetHashCode(width)) * -1521134295 + EqualityComparer<uint>.Default.GetHashCode(offset)) * -1521134295 + EqualityComparer<int>.Default.GetHashCode(height)) * -1521134295 + EqualityComparer<uint>.Default.GetHashCode(stride)) * -1521134295 + EqualityComparer<uint>.Default.GetHashCode(length)) * -1521134295 + EqualityComparer<int>.Default.GetHashCode(depth)) * -1521134295 + EqualityComparer<BlockLocation>.Default.GetHashCode(origin)) * -1521134295 + EqualityComparer<dsu>.Default.GetHashCode(kind)) * -1521134295 + EqualityComparer<ushort>.Default.GetHashCode(tag)) * -1521134295 + EqualityComparer<string>.Default.GetHashCode(label);

    [Flag(2)]
    public override bool Equals(object obj) => Equals(obj as EntryRecord);

    [Flag(2)]
    public bool Equals(EntryRecord other) => ReferenceEquals(this, other) ||
                                     !ReferenceEquals(other, null) &&
                                     EqualityContract == other.EqualityContract &&
                                     EqualityComparer<uint>.Default.Equals(key, other.key) &&
                                     EqualityComparer<int>.Default.Equals(width, other.width) &&
                                     EqualityComparer<uint>.Default.Equals(offset, other.offset) &&
                                     EqualityComparer<int>.Default.Equals(height, other.height) &&
                                     EqualityComparer<uint>.Default.Equals(stride, other.stride) &&
                                     EqualityComparer<uint>.Default.Equals(length, other.length) &&
                                     EqualityComparer<int>.Default.Equals(depth, other.depth) &&
                                     EqualityComparer<BlockLocation>.Default.Equals(origin, other.origin) &&
                                     EqualityComparer<dsu>.Default.Equals(kind, other.kind) &&
                                     EqualityComparer<ushort>.Default.Equals(tag, other.tag) &&
                                     EqualityComparer<string>.Default.Equals(label, other.label);

    /// <summary>
    /// Copies each field through the private copy constructor; the label string is shared, which is
    /// harmless because strings are immutable.
    /// </summary>
    public EntryRecord Clone() => new EntryRecord(this);

    public void Deconstruct(out uint key, out int width, out uint offset, out int height, out uint stride, out uint length, out int depth, out BlockLocation origin, out dsu kind, out ushort tag, out string label)
    {
        key = Key;
        width = Width;
        offset = Offset;
        height = Height;
        stride = Stride;
        length = Length;
        depth = Depth;
        origin = Origin;
        kind = Kind;
        tag = Tag;
        label = Label;
    }
}

/*
 * Holds a single string and converts it to and from a binary record made of two header shorts
 * (Size minus two, then the Text kind), the UTF-8 bytes with a zero terminator, and padding up to
 * Size. Read checks the kind unless the caller has already consumed the header, and uses Size to
 * skip the padding. Equality and hashing depend only on the text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

[Flag(1)]
[ByteData(0)]
internal sealed class TextRecord3 : RecordBase3, IEquatable<TextRecord3>
{
    string text;

    public TextRecord3(string text)
    {
        this.text = text;
    }

    TextRecord3(TextRecord3 original)
    {
        text = original.text;
    }

    Type EqualityContract => typeof(TextRecord3);

    public string Text => text;

    public void SetText(string value)
    {
        text = value;
    }

    /// <summary>
    /// Counts the 4 header bytes, the text's UTF-8 bytes and one terminator, rounded with
    /// RoundingMath.RoundUp by 4; for "hi" that is 4 + 2 + 1 = 7, which becomes 8 when rounded to
    /// the next multiple. Text must not be null.
    /// </summary>
    public int Size => RoundingMath.RoundUp(4 + Encoding.UTF8.GetByteCount(Text) + 1, 4, 0);

    public RecordKind3 RecordType => RecordKind3.Text;

    public void Write(BinaryWriter writer)
    {
        writer.Write((short)(Size - 2));
        writer.Write((short)(ushort)RecordType);

        writer.Write(Encoding.UTF8.GetBytes(Text));
        writer.Write(default(byte));

        // Aligns to the stream's position rather than the record's, so the record should start on
        // a 4-byte boundary for the padding to match Size.
        BinaryExtensions.PadTo(writer.BaseStream, 4);
    }

    public static TextRecord3 Read(BinaryReader reader, bool headerRead)
    {
        if (!headerRead)
        {
            reader.ReadInt16();  // total size
            var kind = (RecordKind3)(ushort)reader.ReadInt16(); // tag
            // Only the Text kind is accepted, unlike the entry reader, which accepts two kinds.
            if (kind != RecordKind3.Text)
                throw new InvalidOperationException(string.Format(StringTable4.airm(-662164502), kind));
        }

        var record = new TextRecord3(BinaryExtensions.ReadNullTerminatedString(reader));
        // Skips the padding after the terminator: for "hi", 8 - 4 - 2 - 1 = 1 byte.
        reader.ReadBytes(record.Size - 4 - Encoding.UTF8.GetByteCount(record.Text) - 1);
        return record;
    }

    public override string ToString()
    {
        var builder = new StringBuilder(StringTable4.airm(-662163944));

        builder.Append(StringTable4.airm(-662413970));
        if (PrintMembers(builder))
            builder.Append(' ');
        builder.Append('}');

        return builder.ToString();
    }

    bool PrintMembers(StringBuilder builder)
    {
        System.Runtime.CompilerServices.RuntimeHelpers.EnsureSufficientExecutionStack();

        builder.Append(StringTable4.airm(-662413980))
            .Append((object)Text);
        builder.Append(StringTable4.airm(-662164374))
            .Append(Size.ToString());
        builder.Append(StringTable4.airm(-662164704))
            .Append(RecordType.ToString());
        return true;
    }

    [Flag(2)]
    public static bool operator ==(TextRecord3 left, TextRecord3 right)
    {
        if (ReferenceEquals(left, right))
            return true;
        if (left is null)
            return false;

        return left.Equals(right);
    }

    [Flag(2)]
    public static bool operator !=(TextRecord3 left, TextRecord3 right) => !(left == right);

    /// <summary>
    /// Combines the type's hash with the text's hash using the same multiplier as the entry record.
    /// </summary>
    public override int GetHashCode() => EqualityComparer<Type>.Default.GetHashCode(EqualityContract) * -1521134295 + EqualityComparer<string>.Default.GetHashCode(text);

    [Flag(2)]
    public override bool Equals(object obj) => Equals(obj as TextRecord3);

    [Flag(2)]
    public bool Equals(TextRecord3 other) => ReferenceEquals(this, other) ||
                                     !ReferenceEquals(other, null) &&
                                     EqualityContract == other.EqualityContract &&
                                     EqualityComparer<string>.Default.Equals(text, other.text);

    public TextRecord3 Clone() => new TextRecord3(this);

    /// <summary>
    /// Returns the same value as Text through an out parameter.
    /// </summary>
    public void GetText(out string value)
    {
        value = Text;
    }
}

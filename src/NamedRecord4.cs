using Talrono.FX.Linq;
using Talrono.FX.Text;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

/// <summary>
/// Fixed-layout item header: a 2-byte size, a 2-byte marker, 4-byte flags, the payload location,
/// then a null-terminated UTF-8 name, padded to a multiple of 4 bytes.
/// </summary>
sealed class NamedRecord4 : RecordBase3, IEquatable<NamedRecord4>
{
    public NamedRecord4(string name, RecordFlags flags, BlockLocation payload)
    {
        this.name = name;
        this.flags = flags;
        this.payload = payload;
    }

    NamedRecord4(NamedRecord4 other)
    {
        name = other.name;
        flags = other.flags;
        payload = other.payload;
    }

    string name;
    RecordFlags flags;
    BlockLocation payload;

    /// <summary>
    /// Gets a name of the item.
    /// </summary>
    public string Name => name;

    /// <summary>
    /// Sets a name of the item.
    /// </summary>
    public void SetName(string name)
    {
        this.name = name;
    }

    /// <summary>
    /// Gets the flags of the item.
    /// </summary>
    public RecordFlags GetFlags() => flags;

    /// <summary>
    /// Sets the flags of the item.
    /// </summary>
    public void SetFlags(RecordFlags flags)
    {
        this.flags = flags;
    }

    /// <summary>
    /// Gets the payload location of the item.
    /// </summary>
    public BlockLocation GetPayload() => payload;

    /// <summary>
    /// Sets the payload location of the item.
    /// </summary>
    public void SetPayload(BlockLocation payload)
    {
        this.payload = payload;
    }

    /// <summary>
    /// Item header marker.
    /// </summary>
    const RecordKind3 ItemMarker = (RecordKind3)0x110E;

    /// <summary>
    /// Gets the item header marker.
    /// </summary>
    public RecordKind3 Marker => ItemMarker;

    /// <summary>
    /// Gets the size of the item header, in bytes.
    /// </summary>
    public int Size =>
        RoundingMath.RoundUp(
            14 +
            Encoding.UTF8.GetByteCount(Name) +
            1 /* null-terminated string */,
            4,
            0);

    /// <summary>
    /// Reads an item header from a given binary reader.
    /// </summary>
    public static NamedRecord4 Read(BinaryReader reader, bool noEof)
    {
        // When noEof is true the caller has already consumed the size and marker fields, so
        // reading starts at the flags.
        if (!noEof)
        {
            // The stored size is not checked; the name terminator, not this value, ends the
            // record.
            reader.ReadInt16(); // skip item size
            var marker = (RecordKind3)(ushort)reader.ReadInt16();
            if (marker != ItemMarker)
                throw new InvalidOperationException(string.Format(Strings.NotSupportedFileFormatException_Text, marker));
        }

        var flags = (RecordFlags)reader.ReadUInt32();
        var payload = BlockLocation.Read(reader);
        string name = BinaryExtensions.ReadNullTerminatedString(reader);
        var record = new NamedRecord4(name, flags, payload);
        reader.ReadBytes(record.Size - 14 - Encoding.UTF8.GetByteCount(name) - 1);
        return record;
    }

    /// <summary>
    /// Writes the item header to a given binary writer.
    /// </summary>
    public void Write(BinaryWriter writer)
    {
        // The size field excludes its own two bytes, so a 20-byte header stores 18.
        writer.Write((short)(Size - 2));
        writer.Write((short)(ushort)Marker);
        writer.Write((uint)GetFlags());
        GetPayload().Write(writer);
        writer.Write(Encoding.UTF8.GetBytes(Name));
        writer.Write((byte)0);
        // Padding keeps the next record 4-byte aligned and makes the written length match Size.
        BinaryExtensions.PadTo(writer.BaseStream, 4);
    }

    /// <summary>
    /// Returns a string that represents the current object.
    /// </summary>
    public override string ToString()
    {
        var sb = new StringBuilder("ccrp.ItemHeader" ?? "");

        sb.Append(" {");

        // PrintMembers always returns true, so a space is always added before the closing brace.
        if (PrintMembers(sb))
            sb.Append(' ');

        sb.Append('}');

        return sb.ToString();
    }

    bool PrintMembers(StringBuilder sb)
    {
        RuntimeHelpers.EnsureSufficientExecutionStack();

        sb.Append("Name=" ?? "");
        sb.Append(Name);

        sb.Append(", " + "Code" + " = ");
        sb.Append(GetFlags().ToString());

        sb.Append(", " + "TimeStamp" + " = ");
        sb.Append(GetPayload().ToString());

        sb.Append(", " + "ItemMarker" + " = ");
        sb.Append(Marker.ToString());

        sb.Append(", " + "ItemSize" + " = ");
        sb.Append(Size.ToString());

        return true;
    }

    /// <summary>
    /// Determines whether the specified object instances are considered unequal.
    /// </summary>
    public static bool operator !=(NamedRecord4 left, NamedRecord4 right) => !(left == right);

    /// <summary>
    /// Determines whether the specified object instances are considered equal.
    /// </summary>
    public static bool operator ==(NamedRecord4 left, NamedRecord4 right)
    {
        if (ReferenceEquals(left, right))
            return true;

        // A null left operand equals only a null right operand, which the reference check above
        // already covers.
        if (left is object)
            return left.Equals(right);

        return false;
    }

    /// <summary>
    /// Returns a hash code for this object.
    /// </summary>
    public override int GetHashCode()
    {
        // Hash mixes the exact type with every field, matching the fields compared in Equals.
        return unchecked(
            (((EqualityComparer<Type>.Default.GetHashCode(typeof(NamedRecord4)) * -1521134295) +
                EqualityComparer<string>.Default.GetHashCode(name)) * -1521134295 +
                EqualityComparer<RecordFlags>.Default.GetHashCode(flags)) * -1521134295 +
                EqualityComparer<BlockLocation>.Default.GetHashCode(payload));
    }

    /// <summary>
    /// Returns a value indicating whether this object is equal to a given object.
    /// </summary>
    public override bool Equals(object obj) => Equals(obj as NamedRecord4);

    /// <summary>
    /// Returns a value indicating whether this object is equal to a given object.
    /// </summary>
    public bool Equals(NamedRecord4 other)
    {
        // Requiring the same runtime type keeps equality symmetric.
        return ReferenceEquals(this, other) || (other is object)
            && EqualityComparer<Type>.Default.Equals(this.GetType(), other.GetType())
                && EqualityComparer<string>.Default.Equals(name, other.name)
                && EqualityComparer<RecordFlags>.Default.Equals(flags, other.flags)
                && EqualityComparer<BlockLocation>.Default.Equals(payload, other.payload);
    }

    /// <summary>
    /// Creates a shallow clone of this object
    /// </summary>
    public NamedRecord4 Clone()
    {
        // Shallow: the copy shares the same payload location instance.
        return new NamedRecord4(this);
    }

    /// <summary>
    /// Deconstructs an object.
    /// </summary>
    public void Deconstruct(out string name, out RecordFlags flags, out BlockLocation payload)
    {
        name = Name;
        flags = GetFlags();
        payload = GetPayload();
    }
}

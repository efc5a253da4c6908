/*
 * Holds one binary section: a type code, a list of ResourceRecord3 entries, payload bytes, a
 * SignatureBlock and trailer bytes. Read parses a section from a BinaryReader, using the
 * RecordHeader sizes to walk the records, locate the signature and find the trailer. Equality,
 * hashing, ToString, Clone and Deconstruct all cover the same five fields. The list and arrays are
 * compared with default comparers, so two records are equal only when they share the same list and
 * array instances.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;

sealed class SectionRecord2 :
    IEquatable<SectionRecord2>
{
    uint typeCode;
    IReadOnlyList<ResourceRecord3> entries;
    byte[] payload;
    SignatureBlock signature;
    byte[] trailer;

    public SectionRecord2(uint typeCode, IReadOnlyList<ResourceRecord3> entries, byte[] payload, SignatureBlock signature, byte[] trailer)
    {
        this.typeCode = typeCode;
        this.entries = entries;
        this.payload = payload;
        this.signature = signature;
        this.trailer = trailer;
    }

    /// <summary>
    /// Copies references only, so a clone shares its entry list and byte arrays with the source.
    /// </summary>
    SectionRecord2(SectionRecord2 other)
    {
        typeCode = other.typeCode;
        entries = other.entries;
        payload = other.payload;
        signature = other.signature;
        trailer = other.trailer;
    }

    /// <summary>
    /// Included in Equals and GetHashCode so that only objects of this exact type compare equal.
    /// </summary>
    Type EqualityContract()
    {
        return typeof(SectionRecord2);
    }

    public uint TypeCode()
    {
        return typeCode;
    }

    public void SetTypeCode(uint value)
    {
        typeCode = value;
    }

    public IReadOnlyList<ResourceRecord3> Entries()
    {
        return entries;
    }

    public void SetEntries(IReadOnlyList<ResourceRecord3> value)
    {
        entries = value;
    }

    public byte[] Payload()
    {
        return payload;
    }

    public void SetPayload(byte[] value)
    {
        payload = value;
    }

    /// <summary>
    /// Init-only, unlike the other fields, which have setters. It can only be assigned during
    /// construction or in an object initializer.
    /// </summary>
    public SignatureBlock Signature
    {
        get
        {
            return signature;
        }
        init
        {
            signature = value;
        }
    }

    public byte[] Trailer()
    {
        return trailer;
    }

    public void SetTrailer(byte[] value)
    {
        trailer = value;
    }

    public static SectionRecord2 Read(BinaryReader reader, RecordHeader header)
    {
        var stream = reader.BaseStream;
        var anchor = stream.Position;

        /*
         * Read the header.
         */

        var typeCode = reader.ReadUInt32();
        // Any other type code is rejected before record parsing begins.
        if (typeCode != 4)
            throw new FormatException(StringTable4.airm(-662165799));

        var entries = new List<ResourceRecord3>();

        // header.totalSize is measured from the anchor, which includes the four type-code bytes
        // just read.
        while (stream.Position - anchor < header.totalSize)
        {
            ushort length = reader.ReadUInt16();
            // The length covers the two-byte kind field plus the body, so anything shorter is
            // malformed.
            if (length < sizeof(short))
                throw new FormatException();

            // The next record starts right after this length field plus length bytes. For example,
            // a length of 10 read ending at offset 102 puts the next record at 112 and leaves 8
            // bytes for the body after the kind.
            var position = stream.Position + length;
            length -= sizeof(short);

            var kind = (RecordKind3)reader.ReadUInt16();
            switch (kind)
            {
                case RecordKind3.GlobalManagedProcedure:
                case RecordKind3.LocalManagedProcedure:
                    // `continue` skips the reposition below, so the loop relies on ReadRecord
                    // leaving the stream exactly at the record's end.
                    entries.Add(ResourceRecord3.ReadRecord(reader, length));
                    continue;

                // `break` leaves only the switch. End, Compile3 and any other kind are skipped by
                // seeking to the next record, and the loop continues until the size is consumed.
                case RecordKind3.End:
                    break;

                case RecordKind3.Compile3:
                    break;
            }

            stream.Position = position;
        }

        SignatureBlock signature = null;

        if (header.dataLength > 0)
        {
            // The signature lies dataOffset bytes past the record area and is read only when
            // dataLength is positive.
            stream.Position = anchor + header.totalSize + header.dataOffset;
            signature = SignatureBlock.Read(reader, header.dataLength);
        }

        // Seeks past the signature region whether or not a signature was read, landing on the
        // trailer's length field.
        stream.Position = anchor + header.totalSize + header.dataOffset + header.dataLength;

        int trailerLength = reader.ReadInt32();
        if (trailerLength < 0)
            throw new FormatException();

        // The trailer is clamped to the bytes actually left. For example, a declared length of 100
        // with 40 bytes remaining reads 40. The payload is always empty.
        long available = Math.Max(0L, stream.Length - stream.Position);
        byte[] trailer = reader.ReadBytes((int)Math.Min(trailerLength, available));

        return new SectionRecord2(typeCode, entries, Array.Empty<byte>(), signature, trailer);
    }

    public override string ToString()
    {
        var sb = new StringBuilder(StringTable4.airm(-662165775));

        sb.Append(StringTable4.airm(-662413970));
        bool membersAdded = PrintMembers(sb);
        if (membersAdded)
            sb.Append(' ');
        sb.Append('}');

        return sb.ToString();
    }

    /// <summary>
    /// Guards against stack overflow when a member's ToString recurses deeply.
    /// </summary>
    bool PrintMembers(StringBuilder sb)
    {
        RuntimeHelpers.EnsureSufficientExecutionStack();

        sb.Append(StringTable4.airm(-662165862));

        sb.Append(TypeCode().ToString());

        sb.Append(StringTable4.airm(-662165841));
        // Goes through Append(object), so the list and byte arrays print their ToString text, not
        // their contents.
        sb.Append(Entries());
        sb.Append(StringTable4.airm(-662165828));
        sb.Append(Payload());
        sb.Append(StringTable4.airm(-662165691));
        sb.Append(Signature);
        sb.Append(StringTable4.airm(-662165650));
        sb.Append(Trailer());

        return true;
    }

    public static bool operator !=(SectionRecord2 a, SectionRecord2 b)
    {
        return !(a == b);
    }

    public static bool operator ==(SectionRecord2 a, SectionRecord2 b)
    {
        // Null-safe: two nulls are equal, and a null left side never calls Equals.
        if (a is null)
            return b is null;

        return a.Equals(b);
    }

    public override int GetHashCode()
    {
        // Each step multiplies by a constant and adds the next field's hash, wrapping on overflow.
        // The list and arrays contribute reference-based hashes, which matches Equals.
        return ((((EqualityComparer<Type>.Default.GetHashCode(EqualityContract()) * -1521134295 +
            EqualityComparer<uint>.Default.GetHashCode(typeCode)) * -1521134295 +
            EqualityComparer<IReadOnlyList<ResourceRecord3>>.Default.GetHashCode(entries)) * -1521134295 +
            EqualityComparer<byte[]>.Default.GetHashCode(payload)) * -1521134295 +
            EqualityComparer<SignatureBlock>.Default.GetHashCode(signature)) * -1521134295 +
            EqualityComparer<byte[]>.Default.GetHashCode(trailer);
    }

    public override bool Equals(object obj)
    {
        return Equals(obj as SectionRecord2);
    }

    public bool Equals(SectionRecord2 other)
    {
        if (ReferenceEquals(this, other))
            return true;

        return other is not null &&
            EqualityContract() == other.EqualityContract() &&
            EqualityComparer<uint>.Default.Equals(typeCode, other.typeCode) &&
            EqualityComparer<IReadOnlyList<ResourceRecord3>>.Default.Equals(entries, other.entries) &&
            EqualityComparer<byte[]>.Default.Equals(payload, other.payload) &&
            EqualityComparer<SignatureBlock>.Default.Equals(signature, other.signature) &&
            EqualityComparer<byte[]>.Default.Equals(trailer, other.trailer);
    }

    /// <summary>
    /// Shallow: the copy shares the same list, arrays and signature.
    /// </summary>
    public SectionRecord2 Clone()
    {
        return new SectionRecord2(this);
    }

    public void Deconstruct(out uint typeCode, out IReadOnlyList<ResourceRecord3> entries, out byte[] payload, out SignatureBlock signature, out byte[] trailer)
    {
        typeCode = TypeCode();
        entries = Entries();
        payload = Payload();
        signature = Signature;
        trailer = Trailer();
    }
}

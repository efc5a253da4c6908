/*
 * Reads a small table of a start value, a size and a list of twelve-byte point records, taking
 * each field only when enough bytes remain. It exposes the records through IRecordSource, with
 * record-style accessors, value equality, shallow cloning and deconstruction.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;

sealed class SizedRecordTable : IRecordSource, IEquatable<SizedRecordTable>
{
    int start;

    int size;

    IReadOnlyList<PointRecord> records;

    public SizedRecordTable(int start, int size, IReadOnlyList<PointRecord> records)
    {
        this.start = start;
        this.size = size;
        this.records = records;
    }

    SizedRecordTable(SizedRecordTable clone)
    {
        start = clone.start;
        size = clone.size;
        records = clone.records;
    }

    Type EqualityContract() => typeof(SizedRecordTable);

    public int Start() => start;

    public void SetStart(int value) => start = value;

    public int Size() => size;

    public void SetSize(int value) => size = value;

    public IReadOnlyList<PointRecord> GetRecords() => records;

    public void SetRecords(IReadOnlyList<PointRecord> value) => records = value;

    /// <summary>
    /// Hands out the same list as GetRecords, typed as IRecord items for IRecordSource consumers.
    /// </summary>
    IEnumerable<IRecord> IRecordSource.GetItems() => GetRecords();

    /// <summary>
    /// Missing data falls back to defaults of start 0, size -1 and an empty record list, so a short
    /// stream yields a table and does not throw.
    /// </summary>
    public static SizedRecordTable Read(BinaryReader reader)
    {
        var start = 0;
        var size = -1;

        var records = Array.Empty<PointRecord>();

        // Every length check below compares against this single count taken before any read.
        var cb = BinaryExtensions.RemainingBytes(reader);

        if (cb >= 4)
        {
            start = reader.ReadInt32();

            if (cb >= 8)
            {
                size = reader.ReadInt32();

                if (cb >= 12)
                {
                    // The count is consumed even when the records are then skipped.
                    var recordCount = reader.ReadUInt32();

                    // Checks that the header plus twelve bytes per record fit. The product is
                    // taken as a long so that a count near uint.MaxValue cannot overflow. For
                    // example, cb = 40 with count 2 needs 36 bytes, so both records are read; with
                    // count 3 it needs 48, so records stays empty.
                    if (cb >= 12 + (long)recordCount * 12)
                    {
                        records = new PointRecord[recordCount];

                        // A long index matches the uint count, whose values can exceed
                        // int.MaxValue.
                        for (long i = 0; i < recordCount; i++)
                        {
                            records[i] = PointRecord.ReadFrom(reader);
                        }
                    }
                }
            }
        }

        return new SizedRecordTable(start, size, records);
    }

    public override string ToString()
    {
        var s = new System.Text.StringBuilder(StringTable4.GetString(-662168425));
        s.Append(StringTable4.GetString(-662413970));
        if (PrintMembers(s))
            s.Append(' ');
        s.Append('}');
        return s.ToString();
    }

    bool PrintMembers(System.Text.StringBuilder builder)
    {
        RuntimeHelpers.EnsureSufficientExecutionStack();

        builder.Append(StringTable4.GetString(-662168386));
        builder.Append(Start());
        builder.Append(StringTable4.GetString(-662168249));

        builder.Append(Size());
        builder.Append(StringTable4.GetString(-662168217));

        // Appending the list as an object shows its ToString result and not its elements.
        builder.Append((object)GetRecords());
        return true;
    }

    public static bool operator !=(SizedRecordTable left, SizedRecordTable right) => !(left == right);

    public static bool operator ==(SizedRecordTable left, SizedRecordTable right) => (object)left == right || (left?.Equals(right) ?? false);

    /// <summary>
    /// The records list adds its default hash, which is reference-based unless the list type
    /// overrides it.
    /// </summary>
    public override int GetHashCode() => ((EqualityComparer<Type>.Default.GetHashCode(EqualityContract()) * -1521134295 + EqualityComparer<int>.Default.GetHashCode(start)) * -1521134295 + EqualityComparer<int>.Default.GetHashCode(size)) * -1521134295 + EqualityComparer<IReadOnlyList<PointRecord>>.Default.GetHashCode(records);

    public override bool Equals(object obj) => Equals(obj as SizedRecordTable);

    /// <summary>
    /// Records are compared with their default equality, so for arrays and lists two tables read
    /// separately differ unless they share one list instance.
    /// </summary>
    public bool Equals(SizedRecordTable other) => (object)this == other || (object)other != null && EqualityContract() == other.EqualityContract() && EqualityComparer<int>.Default.Equals(start, other.start) && EqualityComparer<int>.Default.Equals(size, other.size) && EqualityComparer<IReadOnlyList<PointRecord>>.Default.Equals(records, other.records);

    /// <summary>
    /// The clone shares the same records list, so changes to a mutable list show through both
    /// tables.
    /// </summary>
    public SizedRecordTable Clone() => new SizedRecordTable(this);

    public void Deconstruct(out int start, out int size, out IReadOnlyList<PointRecord> records)
    {
        start = Start();
        size = Size();
        records = GetRecords();
    }
}

/*
 * Stores values in an open-addressing hash table with linear probing, keyed by integer ids that an
 * IKeyHasher maps to and from TKey. Two bitmaps record which slots hold live entries and which are
 * tombstones. Lookups and inserts share TryFindSlot, and each insert may trigger Resize, which
 * rehashes every live entry into a larger table. Read and Write use a binary layout: a
 * count/capacity header, the occupied bitmap, the deleted bitmap, then a key id and value for each
 * occupied slot in slot order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;

// https://en.wikipedia.org/wiki/Open_addressing
sealed class HashSlotTable<TKey, TValue> where TKey : IEquatable<TKey>
{
    /// <summary>
    /// Per-slot flags; Read rejects a bit set in both, and an insert clears the deleted bit of the
    /// slot it fills.
    /// </summary>
    BitArray occupied, deleted;
    /// <summary>
    /// One element per slot, so its length is the capacity; entries in unoccupied slots are
    /// ignored.
    /// </summary>
    List<(int Key, TValue Value)> entries;
    readonly IKeyHasher<TKey> keyHasher;
    /// <summary>
    /// Byte size of one serialized value, used only by SerializedSize.
    /// </summary>
    readonly int valueSize;

    HashSlotTable(BitArray occupied, BitArray deleted, List<(int Key, TValue Value)> entries, IKeyHasher<TKey> keyHasher, int valueSize)
    {
        this.occupied = occupied;
        this.deleted = deleted;
        this.entries = entries;
        this.keyHasher = keyHasher;
        this.valueSize = valueSize;
    }

    public HashSlotTable(IKeyHasher<TKey> keyHasher, int capacity, int valueSize)
    {
        this.keyHasher = keyHasher;
        this.valueSize = valueSize;
        occupied = new BitArray(capacity);
        deleted = new BitArray(capacity);
        entries = new();
        for (int i = 0; i < capacity; i++)
            entries.Add(default);
    }

    static int GrowthThreshold(int capacity)
    {
        // Integer math, so capacity 9 gives 18/3+1 = 7 and capacity 3 gives 3.
        return capacity * 2 / 3 + 1;
    }

    static BitArray ReadBitArray(BinaryReader reader)
    {
        int wordCount = reader.ReadInt32();
        // The upper bound rejects counts whose bit total would overflow int.
        if (wordCount < 0 || wordCount > int.MaxValue / 32)
            throw new InvalidDataException("Invalid bit array word count.");
        var words = new List<int>();
        for (int i = 0; i < wordCount; i++)
            words.Add(reader.ReadInt32());
        return new(words.ToArray());
    }

    static void WriteBitArray(BinaryWriter writer, BitArray bits)
    {
        int bitIndex, bit, word, value;
        int wordCount = RoundingMath.RoundUp(bits.Count, 32, 0) / 32;
        writer.Write(wordCount);
        // Packs bits little-end first within each 32-bit word; the inner break leaves unused high
        // bits of the last word as zero.
        for (bitIndex = 0, word = 0; word != wordCount; word++)
        {
            value = 0;
            for (bit = 0; bit < 32; bit++)
            {
                if (bitIndex >= bits.Count)
                    break;

                if (bits[bitIndex])
                    value |= 1 << bit;
                bitIndex++;
            }
            writer.Write(value);
        }
    }

    public bool IsEmpty() => Count() == 0;

    public int Capacity()
    {
        return entries.Count;
    }

    public int Count() => BitArrayHelpers.CountSetBits(occupied);

    bool IsOccupied(int index)
    {
        // Slots beyond the bitmap count as free, since a bitmap read from a stream may differ in
        // length from the entry list.
        if (index >= occupied.Length)
            return false;
        return occupied[index];
    }

    bool IsDeleted(int index)
    {
        if (index >= deleted.Length)
            return false;
        return deleted[index];
    }

    public bool TryFindSlot(TKey key, [NotNullWhen(true)] out TValue value, out int slot)
    {
        // The hash is cut to its low 16 bits before taking the modulo.
        int start = (ushort)keyHasher.ComputeHash(key) % Capacity(), index = start;
        int? freeSlot = null;
        do
        {
            if (IsOccupied(index))
            {
                if (keyHasher.GetKey(entries[index].Key).Equals(key))
                {
                    value = entries[index].Value;
                    slot = index;
                    return true;
                }
            }
            else
            {
                // Keeps the first free or tombstoned slot as the insertion point, but probing goes
                // on past tombstones because the key may sit further along.
                freeSlot ??= index;

                // A never-used slot ends the probe chain, so the key cannot be stored beyond it.
                if (!IsDeleted(index))
                    break;
            }
            index = (index + 1) % Capacity();
        }
        while (index != start);
        value = default;
        // On a miss the out slot is where Insert will place the key.
        slot = freeSlot.GetValueOrDefault();
        return false;
    }

    public bool Add(TKey key, TValue value)
    {
        return Insert(key, value, null);
    }

    public TValue Get(TKey key)
    {
        // The key is also passed to the message format.
        return TryFindSlot(key, out TValue value, out _) ? value : throw new Exception(string.Format(StringTable4.GetString(-662166382), key));
    }

    /// <summary>
    /// Returns true when a new key was added and false when an existing value was replaced; keyId
    /// lets Resize reuse stored ids instead of asking the hasher again.
    /// </summary>
    bool Insert(TKey key, TValue value, int? keyId)
    {
        bool found = TryFindSlot(key, out _, out int slot);
        var existing = entries[slot];
        if (found)
        {
            entries[slot] = (existing.Key, value);
            return false;
        }

        entries[slot] = (keyId ?? keyHasher.GetKeyId(key), value);
        occupied[slot] = true;
        deleted[slot] = false;

        // Runs after the new entry is counted, so reaching the threshold grows the table right
        // away.
        Resize();
        return true;
    }

    void Resize()
    {
        int count = Count();
        int threshold = GrowthThreshold(Capacity());
        if (count < threshold)
            return;
        if (Capacity() == int.MaxValue)
        {
            throw new InvalidOperationException(StringTable4.GetString(-662166347));
        }
        // Example: capacity 3 has threshold 3, so the third insert grows it to 6; capacity 6 then
        // grows to 10 at its fifth entry.
        int newCapacity = Capacity() <= 1073741823 ? threshold * 2 : int.MaxValue;
        HashSlotTable<TKey, TValue> table = new(keyHasher, newCapacity, valueSize);
        for (int i = 0; i < occupied.Count; i++)
            if (occupied[i])
            {
                (int keyId, TValue value) = entries[i];
                TKey key = keyHasher.GetKey(keyId);
                // Reinserting into a fresh table drops all tombstones.
                table.Insert(key, value, keyId);
            }

        entries = table.entries;
        occupied = table.occupied;
        deleted = table.deleted;
    }

    public static HashSlotTable<TKey, TValue> Read(BinaryReader reader, IKeyHasher<TKey> keyHasher, Func<BinaryReader, TValue> readValue, int valueSize)
    {
        SlotHeader header = SlotHeader.Read(reader);
        if (header.Capacity <= 0)
        {
            throw new Exception(StringTable4.GetString(-662166192));
        }
        // The count must not go above the growth threshold, matching what inserts allow.
        if (header.Count > GrowthThreshold(header.Capacity))
        {
            throw new Exception(StringTable4.GetString(-662166155));
        }
        var occupied = ReadBitArray(reader);
        if (header.Capacity > occupied.Count)
        {
            throw new InvalidDataException("Slot table capacity exceeds occupancy bitmap size.");
        }
        if (BitArrayHelpers.CountSetBits(occupied) != header.Count)
        {
            throw new Exception(StringTable4.GetString(-662166250));
        }
        var entries = new List<(int Key, TValue Value)>(header.Capacity);
        for (int i = 0; i < header.Capacity; i++)
            entries.Add(default);
        var deleted = ReadBitArray(reader);
        // Pads or trims the deleted bitmap to the occupied length, so an empty one written as a
        // zero word count becomes all false.
        deleted.Length = occupied.Length;
        if (BitArrayHelpers.CountSetBits(new BitArray(occupied).And(deleted)) != 0)
        {
            throw new Exception(StringTable4.GetString(-662166080));
        }
        int limit = Math.Min(header.Capacity, occupied.Count);
        for (int i = 0; i < limit; i++)
            if (occupied[i])
            {
                // Entries follow in slot order, one per set occupied bit, which is the order
                // Entries and Write produce.
                int keyId = reader.ReadInt32();
                TValue value = readValue(reader);
                entries[i] = (keyId, value);
            }

        return new(occupied, deleted, entries, keyHasher, valueSize);
    }

    public IEnumerable<(int Key, TValue Value)> Entries()
    {
        for (int i = 0; i < occupied.Count; i++)
            if (occupied[i])
                yield return entries[i];
    }

    public void Write(BinaryWriter writer, Action<BinaryWriter, TValue> writeValue)
    {
        new SlotHeader { Count = Count(), Capacity = Capacity() }.Write(writer);
        WriteBitArray(writer, occupied);
        // With no tombstones only a zero word count is written; Read restores the bitmap as all
        // false.
        if (BitArrayHelpers.CountSetBits(deleted) == 0)
            writer.Write(0);
        else
            WriteBitArray(writer, deleted);
        foreach ((int Key, TValue Value) in Entries())
        {
            writer.Write(Key);
            writeValue(writer, Value);
        }
    }

    public int SerializedSize()
    {
        // The first 8 bytes are the two header ints, followed by the occupied word count and its
        // words, then the deleted word count.
        int size = 8, bitsPerWord = 32;
        size += 4;
        int words = RoundingMath.RoundUp(occupied.Count, bitsPerWord, 0) / bitsPerWord;
        size += words * 4;
        size += 4;
        if (BitArrayHelpers.CountSetBits(deleted) > 0)
        {
            int deletedWords = RoundingMath.RoundUp(deleted.Count, bitsPerWord, 0) / bitsPerWord;
            size += deletedWords * 4;
        }
        // Each entry adds a 4-byte key id plus valueSize, so the total matches Write only if
        // writeValue emits exactly valueSize bytes.
        size += (4 + valueSize) * Count();
        return size;
    }

    struct SlotHeader
    {
        public int Count, Capacity;

        public static SlotHeader Read(BinaryReader reader) => new() { Count = reader.ReadInt32(), Capacity = reader.ReadInt32() };

        public void Write(BinaryWriter writer)
        {
            writer.Write(Count);
            writer.Write(Capacity);
        }
    }
}

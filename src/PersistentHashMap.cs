/*
 * An open-addressing hash table with linear probing, whose slots can be written to a binary stream
 * and rebuilt from one. Each slot holds a value and an int made by the key handler's
 * GetStorableView. Lookups turn that int back into a key with GetHashableView to compare. Two bit
 * arrays mark used slots and removed ones; removed slots act as tombstones that probing walks
 * past. Every insert checks the load and rebuilds into a larger table once the count reaches about
 * two thirds of capacity.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;

sealed class PersistentHashMap<TKey, TValue> where TKey : IEquatable<TKey>
{
    BitArray m_UsedBits;
    BitArray m_RemovedBits;
    /// <summary>
    /// One entry per slot, pre-filled with defaults so that Count equals the capacity and any slot
    /// index can be written directly.
    /// </summary>
    List<(int Hash, TValue Value)> m_Records;
    readonly IIndexSource<TKey> m_KeyHandler;
    readonly int m_KeySize;

    PersistentHashMap(BitArray usedBits, BitArray removedBits, List<(int Hash, TValue Value)> records, IIndexSource<TKey> keyHandler, int keySize)
    {
        m_UsedBits = usedBits;
        m_RemovedBits = removedBits;
        m_Records = records;
        m_KeyHandler = keyHandler;
        m_KeySize = keySize;
    }

    /// <summary>
    /// Capacity must be positive, because probing takes the hash modulo capacity.
    /// </summary>
    public PersistentHashMap(IIndexSource<TKey> keyHandler, int capacity, int keySize)
    {
        m_KeyHandler = keyHandler;
        m_KeySize = keySize;
        m_UsedBits = new BitArray(capacity);
        m_RemovedBits = new BitArray(capacity);
        m_Records = new List<(int Hash, TValue Value)>();
        for (int i = 0; i < capacity; ++i)
            m_Records.Add(default);
    }

    /// <summary>
    /// Example: a capacity of 16 gives 32 / 3 + 1 = 11.
    /// </summary>
    static int UsageThreshold(int capacity) => capacity * 2 / 3 + 1;

    /// <summary>
    /// The length counts 32-bit words, so the result holds length * 32 bits and can be longer than
    /// the capacity. IsUsed, IsRemoved and Deserialize guard for that.
    /// </summary>
    static BitArray ReadBitArray(BinaryReader reader)
    {
        int length = reader.ReadInt32();
        return new BitArray(reader.ReadBytes(length * sizeof(int)));
    }

    /// <summary>
    /// Bits are packed low bit first, so bit 33 lands in word 1 at position 1, and the last word is
    /// padded with zeros. BinaryWriter writes little-endian, which is the byte order the BitArray
    /// byte constructor in ReadBitArray reads back.
    /// </summary>
    static void Write(BinaryWriter writer, BitArray array)
    {
        int length = BitMath.AlignUp(array.Count, 32, 0) / 32;
        writer.Write(length);
        for (int index = 0, i = 0; i != length; ++i)
        {
            int value = 0;
            for (int j = 0; j < 32; ++j)
            {
                if (index >= array.Count)
                    break;

                if (array[index])
                    value |= 1 << j;

                ++index;
            }
            writer.Write(value);
        }
    }

    public bool IsEmpty() => GetCount() == 0;

    public int GetCapacity() => m_Records.Count;

    /// <summary>
    /// Counts set bits on every call, so the cost grows with capacity rather than with the number
    /// of entries.
    /// </summary>
    public int GetCount() => BitArrayUtil.GetTrueCount(m_UsedBits);

    bool IsUsed(int index) => m_UsedBits.Length > index && m_UsedBits[index];

    bool IsRemoved(int index) => m_RemovedBits.Length > index && m_RemovedBits[index];

    /// <summary>
    /// The hash is cut to 16 bits, so it is never negative, and probing starts at hash modulo
    /// capacity. A used slot is matched by turning its stored int back into a key. The first free
    /// slot met, tombstone or empty, is remembered. Probing stops at an empty slot that was never
    /// removed, or after one full wrap. Example: with capacity 8, hash 13 starts at slot 5. If 5
    /// holds another key, 6 is removed and 7 is empty, the result is a miss with recordIndex 6.
    /// With no free slot seen, recordIndex is 0.
    /// </summary>
    public bool TryFind(TKey key, [NotNullWhen(true)] out TValue value, out int recordIndex)
    {
        int hash = (ushort)m_KeyHandler.ComputeHash(key);

        int index = hash % GetCapacity();
        int? firstEmptyPlace = null;
        var originalIndex = index;

        do
        {
            if (IsUsed(index))
            {
                if (m_KeyHandler.GetHashableView(m_Records[index].Hash).Equals(key))
                {
                    value = m_Records[index].Value;
                    recordIndex = index;
                    return true;
                }
                else
                {
                    // Found the record, but it does not correspond to the input key.
                    // Continue searching.
                }
            }
            else
            {
                if (firstEmptyPlace == null)
                    firstEmptyPlace = index;

                if (!IsRemoved(index))
                {
                    // Found the first open empty place.
                    // The record is not present.
                    break;
                }
            }

            // Linear probing to resolve hash conflicts.
            index = (index + 1) % GetCapacity();

        } while (index != originalIndex);

        value = default;
        recordIndex = firstEmptyPlace.GetValueOrDefault();

        return false;
    }

    /// <summary>
    /// Returns true when the key was inserted and false when an existing key only had its value
    /// replaced.
    /// </summary>
    public bool Set(TKey key, TValue value)
    {
        return Add(key, value, null);
    }

    public TValue Get(TKey key)
    {
        if (!TryFind(key, out var value, out _))
            throw new Exception($"Item with key {key} is not found.");
        return value;
    }

    /// <summary>
    /// On a miss, the free slot found by TryFind is filled and its tombstone cleared. A given hash
    /// is stored in place of a fresh storable view, which lets rebuilding keep the existing ints.
    /// On a hit only the value changes. Growth is checked after every insert.
    /// </summary>
    bool Add(TKey key, TValue value, int? hash)
    {
        if (!TryFind(key, out _, out int index))
        {
            m_Records[index] = ((hash is not null ? hash.Value : m_KeyHandler.GetStorableView(key)), value);
            m_UsedBits[index] = true;
            m_RemovedBits[index] = false;
            ev_Grow();
            return true;
        }
        else
        {
            m_Records[index] = (m_Records[index].Hash, value);
            return false;
        }
    }

    /// <summary>
    /// Example: with capacity 16, an 11th entry gives a new capacity of 22. Its threshold of 15
    /// stops the copied entries from triggering growth again. The copy leaves tombstones behind.
    /// Only the slot arrays are swapped, so the key handler and key size carry over.
    /// </summary>
    void ev_Grow()
    {
        int usageCount = GetCount();
        int threshold = UsageThreshold(GetCapacity());
        if (usageCount < UsageThreshold(GetCapacity()))
            return;

        if (GetCapacity() == int.MaxValue)
            throw new InvalidOperationException("The allocation capacity of the structure is exceeded.");

        // Above 2^30 - 1, capacity goes straight to int.MaxValue instead of twice the threshold.
        int newCapacity = GetCapacity() > 1073741823 /* 2^30 - 1 */ ? int.MaxValue : threshold * 2;
        var newMap = new PersistentHashMap<TKey, TValue>(m_KeyHandler, newCapacity, m_KeySize);
        for (int i = 0; i < m_UsedBits.Count; ++i)
        {
            if (m_UsedBits[i])
            {
                var left = m_Records[i];
                int hash = left.Hash;
                var key = m_KeyHandler.GetHashableView(hash);
                var value = left.Value;
                newMap.Add(key, value, hash);
            }
        }

        // Replace the current map with the new one.
        m_Records = newMap.m_Records;
        m_UsedBits = newMap.m_UsedBits;
        m_RemovedBits = newMap.m_RemovedBits;
    }

    /// <summary>
    /// The reader must be positioned at a header written by Serialize, and valueRead must consume
    /// exactly what valueWrite wrote. Input is rejected for zero capacity, a count above the load
    /// threshold, a count that differs from the set used bits, or any slot flagged both used and
    /// removed.
    /// </summary>
    public static PersistentHashMap<TKey, TValue> Deserialize(BinaryReader reader, IIndexSource<TKey> keyHandler, Func<BinaryReader, TValue> valueRead, int keySize)
    {
        var header = HashMapHeader.Read(reader);

        var records = new List<(int Hash, TValue Value)>();
        for (int i = 0; i < header.Capacity; ++i)
            records.Add(default);

        if (header.Capacity == 0)
            throw new Exception("Invalid map table structure (zero capacity).");
        if (header.ItemCount > UsageThreshold(header.Capacity))
            throw new Exception("Invalid map table structure (map overloaded).");

        var usedBits = ReadBitArray(reader);
        if (BitArrayUtil.GetTrueCount(usedBits) != header.ItemCount)
            throw new Exception("Invalid map table structure (invalid usage count).");

        var removedBits = ReadBitArray(reader);
        // Resizing pads a zero-length array, which is what gets written when no slots were
        // removed, with false bits up to the length of the used array.
        removedBits.Length = usedBits.Length;
        if (BitArrayUtil.GetTrueCount(new BitArray(usedBits).And(removedBits)) != 0) // UsedBits ∩ RemovedBits must be empty.
            throw new Exception("Invalid map table structure (inconsistency detected).");

        // Restore records.
        int limit = Math.Min(header.Capacity, usedBits.Count);
        // Bits past the capacity, left over from word padding, are ignored.
        for (int i = 0; i < limit; ++i)
        {
            if (usedBits[i])
            {
                int key = reader.ReadInt32();
                var value = valueRead(reader);
                records[i] = (key, value);
            }
        }

        return new PersistentHashMap<TKey, TValue>(usedBits, removedBits, records, keyHandler, keySize);
    }

    /// <summary>
    /// Yields the stored int and value of each used slot in ascending slot order, which is the
    /// order Serialize writes and Deserialize reads back.
    /// </summary>
    public IEnumerable<(int Hash, TValue Value)> GetEntries()
    {
        for (int i = 0; i < m_UsedBits.Count; ++i)
        {
            if (m_UsedBits[i])
                yield return m_Records[i];
        }
    }

    public void Serialize(BinaryWriter writer, Action<BinaryWriter, TValue> valueWrite)
    {
        new HashMapHeader()
        {
            ItemCount = GetCount(),
            Capacity = GetCapacity(),
        }.Write(writer);

        Write(writer, m_UsedBits);

        // With no tombstones only a zero word count is written, which saves the whole bit array.
        if (BitArrayUtil.GetTrueCount(m_RemovedBits) == 0)
        {
            // No removed bits.
            writer.Write(0);
        }
        else
        {
            Write(writer, m_RemovedBits);
        }

        foreach (var (hash, value) in GetEntries())
        {
            writer.Write(hash);
            valueWrite(writer, value);
        }
    }

    /// <summary>
    /// Mirrors the layout that Serialize writes: two header ints, then each bit array's length word
    /// and 32-bit words, with the removed array counted only when it has set bits, then the
    /// entries. The total matches the real output only while valueWrite writes exactly m_KeySize
    /// bytes.
    /// </summary>
    public int GetSerializedSize()
    {
        int numBits;
        int result = 8 /* Header */;

        numBits = 32;
        result += sizeof(int); // Bit array length

        // Bits used bit array
        int usedBitsArrayLength = BitMath.AlignUp(m_UsedBits.Count, numBits, 0) / numBits;
        result += usedBitsArrayLength * sizeof(int);

        result += sizeof(int); // Bit array length

        if (BitArrayUtil.GetTrueCount(m_RemovedBits) > 0)
        {
            // Bits removed bit array
            int removedBitsArrayLength = BitMath.AlignUp(m_RemovedBits.Count, numBits, 0) / numBits;
            result += removedBitsArrayLength * sizeof(int);
        }

        // Each entry takes a 4-byte stored key plus keySize bytes for the value, given to the
        // constructor or to Deserialize.
        result += (sizeof(int) + m_KeySize) * GetCount();
        return result;
    }

    /// <summary>
    /// The item count and then the capacity, as two 4-byte ints; this is the 8-byte header counted
    /// in GetSerializedSize.
    /// </summary>
    struct HashMapHeader
    {
        public int ItemCount;
        public int Capacity;

        public static HashMapHeader Read(BinaryReader reader) => new HashMapHeader
        {
            ItemCount = reader.ReadInt32(),
            Capacity = reader.ReadInt32(),
        };

        public void Write(BinaryWriter writer)
        {
            writer.Write(ItemCount);
            writer.Write(Capacity);
        }
    }
}

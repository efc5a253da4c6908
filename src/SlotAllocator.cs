using Talrono.FX;
using Talrono.FX.IO;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Tracks slots as bits where true means free; slots 0 to 2 and the current index slot are always
/// taken at construction.
/// </summary>
sealed class SlotAllocator
{
    readonly bool autoExpand;
    readonly int momentum;
    readonly BitArray freeMap;
    List<int> reserved;
    int pending;

    int currentIndex = 3;
    readonly List<(int Size, List<int> Indicies)> groups = new List<(int Size, List<int> Indicies)>();
    int revision = 1;

    /// <summary>
    /// Initializes a new instance of the <see cref="SlotAllocator"/> class.
    /// </summary>
    /// <exception cref="ArgumentException">Invalid momentum.</exception>
    public SlotAllocator(int momentum, int sizeHint = 0, bool autoExpand = true)
    {
        if (!IsValidSize(momentum))
            throw new System.ArgumentException("invalid momentum (must be either 512, 1024, 2048, or 4096 bytes)", nameof(momentum));

        // At least four bits are needed because slots 0 to 3 are marked used right below.
        if (sizeHint < 4)
            sizeHint = 4;

        this.autoExpand = autoExpand;
        this.momentum = momentum;
        this.freeMap = new BitArray(sizeHint, true);

        freeMap[0] = false;
        freeMap[1] = false;
        freeMap[2] = false;
        freeMap[currentIndex] = false;
    }

    public int GetRevision() => revision;
    public void SetRevision(int value) => revision = value;

    public int GetPending() => pending;
    public void SetPending(int value) => pending = value;

    public static bool IsValidSize(int momentum)
    {
        switch (momentum)
        {
            case 512:
            case 1024:
            case 2048:
            case 4096:
                return true;
            default:
                return false;
        }
    }

    public int GetCurrentIndex() => currentIndex;

    /// <summary>
    /// Moves the current-index slot: the old one is freed, the new one claimed; growing the map
    /// first lets an index past the end be accepted when autoExpand is on.
    /// </summary>
    public void SetCurrentIndex(int freeSlotId)
    {
        if (freeSlotId == currentIndex)
            return;

        if (freeSlotId >= this.freeMap.Length)
        {
            if (!autoExpand)
                throw new Exception("The image does not provide an expected information: Free slot identifier does not exist.");

            Resize(freeMap, freeSlotId + 1, true);
        }

        if (!IsFree(freeSlotId))
            throw new Exception("The image does not provide an expected information: The value of last free slot identifier is already in use.");

        freeMap[this.currentIndex] = true;
        freeMap[freeSlotId] = false;
        currentIndex = freeSlotId;
    }

    static void Resize(BitArray source, int size, bool append)
    {
        int capacity = source.Length;
        if (capacity > size)
        {
            source.Length = size;
        }
        else if (capacity < size)
        {
            source.Length = size;
            if (append)
                for (int i = capacity; i < size; i++)
                    source[i] = true;
        }
    }

    /// <summary>
    /// Releases the previously reserved holes before claiming the new ones, so calling again
    /// replaces the set rather than adding to it.
    /// </summary>
    public void Reserve(int[] holes)
    {
        if (reserved != null)
        {
            foreach (int hole in reserved)
                freeMap[hole] = true;
        }

        foreach (int hole in holes)
        {
            if (!IsFree(hole))
                throw new Exception("An invalid hole was indicated in the image.");

            freeMap[hole] = false;
        }

        reserved = new List<int>(holes);
    }

    /// <summary>
    /// Returns exactly count slot ids in ascending order, growing the map when free slots are too
    /// few.
    /// </summary>
    public List<int> Allocate(int count)
    {
        if (count == 0)
            return new List<int>();

        int length;
        int holeCount = CountFree();

        // Check to see if we are running out of memory...
        if (holeCount < count)
        {
            if (!autoExpand)
                throw new Exception("Not enough memory to allocate.");

            // Calculate how much memory should we consume
            int freeSlotCount = count - holeCount;
            // Count is the total bit count, not the free count, so the map grows by the shortfall
            // past its current end.
            int holesNow = this.freeMap.Count;
            int neededMax = freeSlotCount + holesNow;
            length = neededMax;

            // Every momentum slots past the old end, two slots are claimed and the map grows by
            // two to make up for them; e.g. with 1000 bits and momentum 512, slots 1025 and 1026
            // are taken first.
            int nextUnitOffset = RoundingMath.RoundUp(holesNow, momentum, 0) + 1;

            Resize(freeMap, length, true);

            while (nextUnitOffset < length)
            {
                length += 2;
                Resize(freeMap, length, true);
                freeMap[nextUnitOffset] = false;
                freeMap[nextUnitOffset + 1] = false;
                nextUnitOffset += momentum;
            }
        }

        var result = new List<int>(count);

        int hole = FindFree(freeMap);
        do
        {
            result.Add(hole);
            freeMap[hole] = false;
            // Searches from the slot just taken, which is already cleared, so the scan moves
            // forward.
            hole = FindFree(freeMap, hole);
        }

        while ((--count) > 0);

        return result;
    }

    static int FindFree(BitArray source) => FindFree(source, 0);

    static int FindFree(BitArray source, int start)
    {
        for (int i = start; i < source.Length; ++i)
        {
            if (source[i])
                return i;
        }

        return -1;
    }

    public int CountUsed() => GetBitCount() - CountFree();

    public int CountFree() => BitArrayHelpers.ahok(freeMap);
    public int GetBitCount() => freeMap.Count;

    public bool IsFree(int slotId) => freeMap[slotId];

    /// <summary>
    /// Claims caller-chosen slots for a group; all are validated before any is marked, so a bad
    /// entry throws without changing the map. The count must equal size rounded up to units, e.g.
    /// 1500 bytes at 512 needs 3.
    /// </summary>
    public int AddGroup(int size, List<int> indicies)
    {
        if (AlignToUnits(size, momentum) != indicies.Count)
            throw new Exception("Memory indicies does not match the data unit size.");

        foreach (var i in indicies)
        {
            if (i >= freeMap.Length)
                Resize(freeMap, i + 1, true);

            if (!freeMap[i])
                throw new Exception("Memory indicies list contains invalid entries.");
        }

        foreach (var i in indicies)
            freeMap[i] = false;

        groups.Add((size, indicies));
        return groups.Count - 1;
    }

    public int CreateGroup(int size)
    {
        int nv = AlignToUnits(size, momentum);

        var indicies = Allocate(nv);

        groups.Add((size, indicies));
        return groups.Count - 1;
    }

    /// <summary>
    /// Group ids past the end are filled with empty groups first; shrinking frees the trailing
    /// slots, growing appends newly allocated ones.
    /// </summary>
    public void ResizeGroup(int unitId, int newSize)
    {
        // Automatically grow alloc list
        while (unitId >= groups.Count)
            CreateGroup(0);

        int oldSize = GetGroupSize(unitId);

        if (oldSize == newSize)
            return;

        int newCount = AlignToUnits(newSize, momentum);
        int oldCount = AlignToUnits(oldSize, momentum);

        if (newCount > oldCount)
        {
            int extra = newCount - oldCount;
            var indicies = Allocate(extra);
            var current = groups[unitId].Indicies;
            current.AddRange(indicies);

            groups[unitId] = (newSize, current);
            return;
        }

        if (oldCount > newCount)
        {
            int extra = oldCount - newCount;
            var indicies = groups[unitId].Indicies;
            for (int i = 0; i < extra; i++)
                freeMap[indicies[i + newCount]] = true;

            indicies.RemoveRange(newCount, extra);
            groups[unitId] = (newSize, indicies);
        }
    }

    public int GetGroupCount() => groups.Count;

    public int GetGroupSize(int unitId) => groups[unitId].Size;
    public IEnumerable<int> GetGroupSlots(int unitId) => groups[unitId].Indicies;

    /// <summary>
    /// Bytes for the group table: a 4-byte count, a 4-byte size per group, and a 4-byte slot id per
    /// unit of every group.
    /// </summary>
    int ComputeTotalSize()
    {
        // Calculate the required total size of the file
        int size = 4 + groups.Count * 4; // <-- Table size

        foreach (var item in groups)
        {
            int itemSize = item.Size;
            int itemCount = AlignToUnits(itemSize, momentum);
            size += itemCount * 4;
        }

        return size;
    }

    /// <summary>
    /// Repeats until the slots listed in the header can hold one 4-byte entry per table unit; each
    /// allocation can grow the map, so the size is recomputed each pass.
    /// </summary>
    AllocationLayout BuildLayout()
    {
        List<int> slots = new List<int>() { currentIndex };
        int unitCount, newCount;
        int totalSize;
        while (true)
        {
            totalSize = ComputeTotalSize();
            unitCount = AlignToUnits(totalSize, momentum);
            newCount = RoundingMath.CeilDivide(unitCount * 4, momentum);

            if (newCount > slots.Count)
            {
                int extra = newCount - slots.Count;
                List<int> allocated = Allocate(extra);
                slots.AddRange(allocated);
            }

            else
            {
                break;
            }
        }

        // Map everything into the output memory
        var format = new FileHeader() // Create the basic header
        {
            aufy = "WEAVE",
            auge = slots.ToArray(),
            alignment = momentum,
            dataSize = totalSize,
            auga = this.GetRevision(),
            augd = this.GetPending()
        };
        if (reserved == null)
            reserved = new List<int>();

        // Keeps the reserved list at exactly unitCount slots, freeing any surplus before the map
        // length is read below.
        if (unitCount > reserved.Count)
        {
            int extra = unitCount - reserved.Count;
            List<int> allocated = Allocate(extra);
            reserved.AddRange(allocated);
        }
        else if (unitCount < reserved.Count)
        {
            int newExtra = reserved.Count - unitCount;

            // Mark existing entries as free
            for (int i = unitCount; i < reserved.Count; i++)
                freeMap[reserved[i]] = true;

            reserved.RemoveRange(unitCount, newExtra);
        }

        // The bit count is taken after all allocations so the written bitmap covers every slot
        // handed out.
        format.flags = this.freeMap.Count;

        var allocData = groups.Count != 0
            ? (slots: groups.ConvertAll(entry => entry.Size).ToArray(), indexation: groups.ConvertAll(entry => entry.Indicies.ToArray()).ToArray())
            : (slots: Array.Empty<int>(), indexation: Array.Empty<int[]>());

        return new AllocationLayout
        (
            format,
            freeMap,
            reserved.ToArray(),
            allocData.slots, allocData.indexation
        );
    }

    static void WriteMap(Stream destination, AllocationLayout layout)
    {
        BlockStream stream = BlockStream.CreateBuffered(layout, destination, false);
        BlockStream.CreateBuffered(layout, destination, true);

        // Packs eight slots per byte, least significant bit first; bits beyond the map are padded
        // as free, e.g. 10 slots write 2 bytes.
        for (int i = 0; i < layout.bjpk().flags;)
        {
            byte packedValue = 0;
            for (int j = 0; j < 8; ++j)
            {
                var value = (i < layout.bjpk().flags ? layout.bjpl()[i] : true) ? (byte)1 : (byte)0;
                var shiftedValue = (byte)(value << j);
                packedValue |= shiftedValue;
                ++i;
            }
            stream.WriteByte(packedValue);
        }
    }

    public void Write3(Stream destination, out AllocationLayout layout)
    {
        layout = BuildLayout();

        var format = layout.bjpk();

        var br = new BitWriter(destination, LittleEndianBitConverter.Instance);
        {
            int i;
            format.WriteHeader(br);
            WriteMap(destination, layout);

            int totalSize = layout.bjpm().Length;

            int itemOffset = 0;

            // Each header slot receives momentum bytes, written as 4-byte values at the slot
            // offset, until the data runs out.
            for (i = 0; i < format.auge.Length; ++i)
            {
                if (itemOffset >= totalSize)
                    break;

                long offset = ScaleByUnit(format.auge[i], format.alignment);
                destination.Position = offset;

                for (int j = 0; j < format.alignment; itemOffset++, j += 4)
                {
                    if (itemOffset >= totalSize)
                        break;
                    br.Write(layout.bjpm()[itemOffset]);
                }
            }

            //
            // Store table and implicit index
            //
            {
                var w = new BitWriter(BlockStream.CreateFromLayout(layout, destination), LittleEndianBitConverter.Instance);
                w.Write(layout.aoow().Length);
                foreach (int slot in layout.aoow())
                    w.Write(slot);
                foreach (int[] indicies in layout.bjpn())
                    foreach (int index in indicies)
                        w.Write(index);
            }
        }
    }

    /// <summary>
    /// Calculates the allocation space size using the specified momentum constant.
    /// </summary>
    public static int AlignToUnits(int size, int momentum) => RoundingMath.CeilDivide(size, momentum);

    /// <summary>
    /// Converts a cluster identifier (a.k.a unit indicie) into an offset value.
    /// </summary>
    public static int ScaleByUnit(int id, int momentum) => id * momentum;
}

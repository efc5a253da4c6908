/*
 * Turns integer ids into strings stored, masked and sometimes compressed, in a manifest resource
 * of the executing assembly. The static constructor inspects the calling stack frame and records
 * flags plus a caller key. The first Decode call opens the resource, reads its key header and
 * derives a seed from that key and other mixed values; the seed and a state value then select how
 * every later string is unmasked. Each id is turned into a stream offset, its record is unmasked,
 * optionally decompressed, converted to text and, unless marked transient, interned and cached.
 * After 82 strings are cached, the stream and key material are released.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;

static class StringDecoder
{
    static short s_KeyLength;
    static byte[] s_PublicKeyToken;
    static int s_CallerKey;
    static byte[] s_SharedKey;
    static ResourceReader s_Reader;
    static StackFlags s_Flags;
    static int s_State;
    static StringCache s_Cache;
    static int s_Seed;

    [MethodImpl(MethodImplOptions.NoInlining)]
    static StringDecoder()
    {
        // The estimate of 82 matches the count at which Decode releases the reader; it gives a
        // 256-slot table, so the cache does not grow before that point.
        s_Cache = new StringCache(82);

        int frameIndex = 0;
        // Skips two frames to reach the code that triggered type initialisation. If that frame
        // does not exist, frame 1 of a full trace is used instead.
        var trace = new StackTrace(2, false);
        StackFrame frame = trace.GetFrame(frameIndex);
        if (frame == null)
        {
            trace = new StackTrace();
            frameIndex = 1;
            frame = trace.GetFrame(frameIndex);
        }

        int key = 0x0469AFF0;
        MethodBase method = frame != null ? frame.GetMethod() : null;
        if (frame != null)
            key ^= 0x12BA0000;
        Type callerType = method != null ? method.DeclaringType : null;
        // Each branch XORs a different constant into key and sets one flag. Later, Decode checks
        // only ValidCaller, which is set for a caller with a declaring type other than
        // RuntimeMethodHandle, or for a typeless caller that IsValid accepts.
        if (callerType == typeof(RuntimeMethodHandle))
        {
            key ^= 807;
            s_Flags |= StackFlags.ReflectionCaller;
        }
        else if (callerType == null)
        {
            if (IsValid(trace, frameIndex))
            {
                key ^= 24036;
                s_Flags |= StackFlags.ValidCaller;
            }
            else
            {
                s_Flags |= StackFlags.NoCaller;
                key ^= 37046;
            }
        }
        else
        {
            key ^= 24036;
            s_Flags |= StackFlags.ValidCaller;
        }
        // s_CallerKey is read and then reset to zero when Decode first builds the seed.
        s_CallerKey += key;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static string Decode(int id)
    {
        // All decoding happens inside this lock because the inner Decode reads and writes shared
        // static fields and the stream position; the lock object stays the same because s_Cache is
        // never reassigned.
        lock (s_Cache)
        {
            string text = s_Cache.Lookup(id);
            if (text != null)
                return text;
            return Decode(id, true);
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    static string Decode(int id, bool intern)
    {
        int salt = -1124279334;
        int mask = -129063521 + salt;

        // The loop repeats only for a redirect record whose target string is not yet cached. It
        // then continues with the new id, reusing s_Seed because the reader already exists.
        for (; ; )
        {
            int seed;
            if (s_Reader == null)
            {
                Assembly assembly = Assembly.GetExecutingAssembly();
                s_State |= (161007649 ^ salt) - mask;

                // The resource name is assembled two characters per computed int, from its low and
                // high 16 bits. The order of the two halves differs between pairs.
                var nameBuilder = new StringBuilder();
                int nameChars = (1379827033 - salt) ^ mask;
                nameBuilder.Append((char)(nameChars >> 16)).Append((char)nameChars);
                nameChars = (1773107872 ^ salt) - mask;
                nameBuilder.Append((char)nameChars).Append((char)(nameChars >> 16));
                nameChars = salt + -1380269393 + mask;
                nameBuilder.Append((char)nameChars).Append((char)(nameChars >> 16));
                nameChars = (1773632166 ^ salt) - mask;
                nameBuilder.Append((char)nameChars).Append((char)(nameChars >> 16));
                nameChars = 666663524 - salt + mask;
                nameBuilder.Append((char)nameChars).Append((char)(nameChars >> 16));
                nameChars = salt ^ 699431587 ^ mask;
                nameBuilder.Append((char)(nameChars >> 16)).Append((char)nameChars);
                nameChars = -1840612003 - salt - mask;
                nameBuilder.Append((char)nameChars).Append((char)(nameChars >> 16));
                Stream stream = assembly.GetManifestResourceStream(nameBuilder.ToString());

                int depth = 2;
                var trace = new StackTrace(depth, false);
                s_State ^= ((-163034089 ^ salt) + mask) | depth;
                depth -= 2;
                StackFrame frame = trace.GetFrame(depth);
                int frameIndex = depth;
                if (frame == null)
                {
                    trace = new StackTrace();
                    frameIndex = 1;
                    frame = trace.GetFrame(frameIndex);
                }
                MethodBase method = frame != null ? frame.GetMethod() : null;
                s_State ^= depth + (-129063393 + salt - mask);
                Type callerType = method != null ? method.DeclaringType : null;
                if (frame == null)
                    s_State ^= (1917171108 - salt) ^ mask;
                // A caller counts as suspicious when its declaring type is RuntimeMethodHandle, or
                // when it has no declaring type and IsValid rejects the next frame. This result,
                // like the frame checks, only alters s_State.
                bool suspicious = callerType == typeof(RuntimeMethodHandle);
                s_State ^= -1917344947 + salt + mask;
                if (!suspicious)
                {
                    suspicious = callerType == null;
                    if (suspicious)
                    {
                        if (IsValid(trace, frameIndex))
                            suspicious = false;
                        else
                            s_State ^= 1917564390 - salt - mask;
                    }
                }
                if (suspicious == (trace != null))
                    s_State ^= 32;
                s_State ^= ((salt ^ -163034057) + mask) | (depth + 1);

                s_Reader = new ResourceReader(stream);
                // The first masked Int16 picks the key mode. A nonzero value is the length of one
                // shared key, read now and used for every string. Zero means a second Int16 holds
                // a fixed per-string key length, and -1 there means each record stores its own
                // length.
                short keyLength = (short)(s_Reader.ReadInt16() ^ 28472);
                if (keyLength == 0)
                    s_KeyLength = (short)(s_Reader.ReadInt16() ^ 15486);
                else
                    s_SharedKey = s_Reader.ReadBytes(keyLength);

                s_PublicKeyToken = GetPublicKeyToken(GetAssemblyName(assembly));

                seed = s_CallerKey;
                seed ^= -1086878963 - salt - mask;
                s_CallerKey = 0;
                // The seed folds together the caller key, the TickSource value and the constants
                // below. s_CallerKey is cleared here, so a later re-initialisation starts from
                // zero.
                long ticks = TickSource.cw();
                seed ^= (int)ticks;
                seed ^= (176354787 ^ salt) + mask;
                seed ^= (343405445 + salt) ^ mask;
                int seedBase = seed;

                int mix = seedBase;
                int shift = 0;
                IValueAccessor2<int> sequence = ((IAccessorSource2<int>)new b.SeedSequence(-2) { bx = seedBase }).GetAccessor();
                try
                {
                    // Folds each value the accessor yields into mix, with a running shift fed from
                    // mix. Refresh sits in finally, so it runs even if iteration throws.
                    while (sequence.HasValue())
                    {
                        int value = sequence.GetValue();
                        mix ^= value - shift;
                        shift += mix >> 1;
                    }
                }
                finally
                {
                    if (sequence != null)
                        sequence.Refresh();
                }

                int product = mix * ((-129058310 + salt) ^ mask) % ((salt ^ 168694972) - mask);
                seed ^= (-163333021 ^ salt) + mask + 306;
                int offset = (((-394436021 - salt) ^ mask) + product) ^ (-1103132293 + salt - mask);
                seed ^= -((1655906433 ^ salt) + mask) - 3;
                seed += offset;
                s_Seed = seed;

                // s_State is reduced to selected bits and XORed with a constant. If the static
                // constructor did not set ValidCaller, s_State is replaced by a fixed value, which
                // changes the later checks on s_State.
                s_State = (s_State & ((salt + -38297039) ^ mask)) ^ (1917351895 - salt - mask);
                if ((s_Flags & StackFlags.ValidCaller) == 0)
                    s_State = (salt ^ 162592489) - mask;
            }
            else
            {
                seed = s_Seed;
            }

            // When s_State holds this value, a fixed three-character string is returned and the
            // resource is not read.
            if (s_State == salt + -1917301145 + mask)
            {
                char[] decoy = new char[3];
                decoy[0] = (char)((163011083 ^ salt) - mask);
                decoy[1] = '0';
                decoy[2] = (char)((1917345019 - salt) ^ mask);
                return new string(decoy);
            }

            // The record offset depends on both id and seed, so a given id maps to one offset only
            // for the seed computed here.
            int position = id ^ (296381222 + salt + mask) ^ seed;
            position ^= (-1529905636 ^ salt) - mask;
            s_Reader.GetStream().Position = position;

            byte[] key;
            if (s_SharedKey != null)
            {
                key = s_SharedKey;
            }
            else
            {
                short length;
                if (s_KeyLength == -1)
                    length = (short)(s_Reader.ReadInt16() ^ (-1917361443 + salt + mask) ^ position);
                else
                    length = s_KeyLength;

                if (length == 0)
                {
                    key = null;
                }
                else
                {
                    key = s_Reader.ReadBytes(length);
                    for (int i = 0; i != key.Length; i++)
                        key[i] ^= (byte)(s_Seed >> ((i & 3) << 3));
                }
            }

            int header = s_Reader.ReadInt32() ^ position ^ (-(-1984763341 ^ salt ^ mask) - 2) ^ seed;
            // This header value marks a redirect. Its four bytes, taken in the order 2, 0, 3, 1
            // from low to high, combine with the seed to give another id. That id is returned from
            // the cache if present, and otherwise decoded on the next loop pass.
            if (header == salt + -129063523 - mask)
            {
                byte[] redirect = s_Reader.ReadBytes(4);
                id = (-2018793009 - salt + mask) ^ seed;
                id = (redirect[2] | redirect[3] << 16 | redirect[0] << 8 | redirect[1] << 24) ^ -id;
                string cached = s_Cache.Lookup(id);
                if (cached != null)
                    return cached;
                continue;
            }

            // The top three header bits are flags: bit 31 means compressed, bit 30 transient and
            // bit 29 narrow. The low 28 bits give the record length; for example, 0x80000010 is a
            // compressed record of 16 bytes.
            bool narrow = (header & 0x20000000) != 0;
            bool compressed = (header & int.MinValue) != 0;
            bool transient = (header & 0x40000000) != 0;
            header &= 0x0FFFFFFF;

            byte[] data = s_Reader.ReadBytes(header);
            byte first = key[1];
            int count = data.Length;
            byte previous = (byte)((count + 11) ^ (7 + first));
            uint state = (key[0] | (uint)key[2] << 8) + ((uint)previous << 3);
            ushort random = 0;
            // Each output byte is the stored byte XOR key[1], XOR (3 + previous stored byte), XOR
            // a noise byte. Every linear congruential step yields 16 bits, used low byte first, so
            // the state advances only on even indexes. Because previous holds the stored byte, not
            // the output, each byte depends on the one before it.
            for (int i = 0; i < count; i++)
            {
                if ((1 & i) == 0)
                {
                    state = state * 214013u + 2531011u;
                    random = (ushort)(state >> 16);
                }
                byte noise = (byte)random;
                random >>= 8;
                byte encrypted = data[i];
                data[i] = (byte)(encrypted ^ first ^ (3 + previous) ^ noise);
                previous = encrypted;
            }

            // A second layer XORs each byte with the public key token, cycled over its 8 bytes and
            // rotated left by 3 bits; 0x81 becomes 0x0C. It runs when token presence differs from
            // the s_State test.
            if ((s_PublicKeyToken != null) != (s_State != (-164504361 ^ salt) + mask))
            {
                for (int i = 0; i < header; i++)
                {
                    byte k = s_PublicKeyToken[i & 7];
                    k = (byte)(k << 3 | k >> 5);
                    data[i] = (byte)(data[i] ^ k);
                }
            }

            int check = s_State - 12;
            int textLength;
            byte[] textBytes;
            if (!compressed)
            {
                textLength = header;
                textBytes = data;
            }
            else
            {
                // The first four bytes of a compressed record hold the output length, with bytes
                // 2, 3, 0 and 1 filling bits 0, 8, 16 and 24 in turn. Decompact reads from index 4
                // onward.
                textLength = data[2] | data[0] << 16 | data[3] << 8 | data[1] << 24;
                textBytes = new byte[textLength];
                Decompact(data, 4, textBytes);
            }

            string text;
            // Narrow text widens each byte into one char, but only when check matches; otherwise
            // the bytes are read as UTF-16 little-endian.
            if (narrow && check == 1918952909 - salt - mask)
            {
                char[] narrowChars = new char[textLength];
                for (int i = 0; i < textLength; i++)
                    narrowChars[i] = (char)textBytes[i];
                text = new string(narrowChars);
            }
            else
            {
                text = Encoding.Unicode.GetString(textBytes, 0, textBytes.Length);
            }

            check += (((-129063636 + salt) ^ mask) + (3 & check)) << 5;
            // If check does not reach this value, the decoded text is discarded and replaced by a
            // number built from id, length and check, formatted with a one-character format
            // string.
            if (check != (salt ^ 161006025) - mask)
            {
                int number = (id + header) ^ ((1916970715 - salt) ^ mask) ^ (check & (salt + -1917343814 + mask));
                var format = new StringBuilder();
                format.Append((char)(byte)(1917345195 - salt - mask));
                text = number.ToString(format.ToString());
            }

            // Transient strings are returned without being interned or cached, so each request for
            // them decodes again.
            if (!transient & intern)
            {
                text = string.Intern(text);
                s_Cache.Store(id, text);
                // At 82 cached strings the stream is closed and the key and token are dropped. A
                // later request for an uncached id finds s_Reader null and opens the resource
                // again.
                if (s_Cache.GetCount() == 82)
                {
                    s_Reader.Release();
                    s_Reader = null;
                    s_SharedKey = null;
                    s_PublicKeyToken = null;
                }
            }

            return text;
        }
    }

    static AssemblyName GetAssemblyName(Assembly a)
    {
        try
        {
            return a.GetName();
        }
        catch
        {
            // If GetName throws, the name is parsed from FullName instead.
            return new AssemblyName(a.FullName);
        }
    }

    static byte[] GetPublicKeyToken(AssemblyName a)
    {
        byte[] r = a.GetPublicKeyToken();
        // An empty token, as an assembly without a strong name has, becomes null so callers test
        // only for null.
        if (r != null && r.Length == 0)
            r = null;
        return r;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    static bool IsValid(StackTrace e1, int l1)
    {
        // Examines the frame just above the given index and accepts it only when its declaring
        // assembly has an 8-byte public key token whose first and last bytes equal fixed values.
        StackFrame a = e1.GetFrame(l1 + 1);
        Assembly callerAssembly = a != null ? a.GetMethod()?.DeclaringType?.Assembly : null;
        if (callerAssembly != null)
        {
            AssemblyName a1 = GetAssemblyName(callerAssembly);
            byte[] pk = GetPublicKeyToken(a1);
            if (pk != null && pk.Length == 8 && pk[0] == 0xb7 && pk[7] == 0x89)
                return true;
        }
        return false;
    }

    static void Decompact(byte[] source, int index, byte[] dest)
    {
        int offset = 0;
        // mask starts at 1 << 7, so the first pass shifts it to 0x100 and a flag byte is read
        // before any data. Each flag byte then controls the next eight items, starting with its
        // lowest bit.
        int mask = 1 << 7;
        int dpos = 0;

        int length = dest.Length;
        while (offset < length)
        {
            mask <<= 1;
            if (mask == 0x100)
            {
                mask = 0x001;
                dpos = source[index++];
            }

            if ((dpos & mask) != 0)
            {
                // A set bit means a back-reference of two bytes. For bytes 0x09 and 0x05, the
                // length is (9 >> 2) + 3 = 5 and the offset is 0x905 & 0x3FF = 261, so five bytes
                // are copied from 261 back. A byte-by-byte copy allows the source and destination
                // to overlap, so short runs repeat.
                int copyLength = (source[index] >> 2) + 3;
                int copyOffset = ((source[index] << 8) | source[index + 1]) & 0x3FF;
                index += 2;
                int copyEnd = offset - copyOffset;
                // A reference that points before the start of the output stops decompression,
                // leaving the rest of dest zero.
                if (copyEnd < 0)
                    return;
                while (--copyLength >= 0 && offset < length)
                    dest[offset++] = dest[copyEnd++];
            }
            else
                dest[offset++] = source[index++];
        }
    }

    [Flags]
    enum StackFlags
    {
        NoCaller = 1,
        ReflectionCaller = 4,
        ValidCaller = 16
    }

    sealed class ResourceReader
    {
        Stream m_Stream;
        byte[] m_Buffer;

        public ResourceReader(Stream s)
        {
            m_Stream = s;
            m_Buffer = new byte[4];
        }

        public Stream GetStream()
        {
            return m_Stream;
        }

        public short ReadInt16()
        {
            ReadSafe(2);
            return (short)(m_Buffer[0] | m_Buffer[1] << 8);
        }

        public int ReadInt32()
        {
            ReadSafe(4);
            return m_Buffer[0] | m_Buffer[1] << 8 | m_Buffer[2] << 16 | m_Buffer[3] << 24;
        }

        void ThrowEndOfStream()
        {
            throw new EndOfStreamException();
        }

        /// <summary>
        /// Reads exactly len bytes into m_Buffer. A single byte uses ReadByte; larger reads loop
        /// because Stream.Read may return fewer bytes than requested. Ending early throws
        /// EndOfStreamException.
        /// </summary>
        void ReadSafe(int len)
        {
            int tot = 0;
            int count = 0;

            if (len == 1)
            {
                count = m_Stream.ReadByte();
                if (count == -1)
                    ThrowEndOfStream();
                m_Buffer[0] = (byte)count;
                return;
            }

            do
            {
                count = m_Stream.Read(m_Buffer, tot, len - tot);
                if (count == 0)
                {
                    ThrowEndOfStream();
                }
                tot += count;
            } while (tot < len);
        }

        public void Release()
        {
            Stream stream = m_Stream;
            m_Stream = null;
            if (stream != null)
                stream.Close();
            m_Buffer = null;
        }

        /// <summary>
        /// Unlike ReadSafe, this stops quietly at the end of the stream and returns a shorter array
        /// holding only the bytes read.
        /// </summary>
        public byte[] ReadBytes(int n)
        {
            if (n < 0)
            {
                throw new ArgumentOutOfRangeException();
            }

            byte[] r = new byte[n];
            int tot = 0;
            int count;

            do
            {
                count = m_Stream.Read(r, tot, n);
                if (count == 0)
                    break;
                tot += count;
                n -= count;
            } while (n > 0);

            if (tot != r.Length)
            {
                byte[] c = new byte[tot];
                Buffer.BlockCopy(r, 0, c, 0, tot);
                r = c;
            }

            return r;
        }
    }

    #region StringCache

    /// <summary>
    /// An open-addressing table with linear probing. The capacity is always a power of two, so key
    /// &amp; (capacity - 1) is a valid index even for negative keys. A slot with null text ends a
    /// probe, and the table doubles once more than half its slots are filled.
    /// </summary>
    internal sealed class StringCache
    {
        CacheSlot[] entries;
        int count;

        public StringCache()
        {
            entries = new CacheSlot[1 << 4];
        }

        public StringCache(int estCount)
        {
            // Doubles the estimate and rounds it up to a power of two of at least 16: 82 gives 164
            // and then 256. If the shift overflows to a negative number, the capacity falls back
            // to 16.
            estCount *= 2;
            int initialCapacity = 1 << 4;
            while (initialCapacity < estCount && initialCapacity > 0)
                initialCapacity <<= 1;
            if (initialCapacity < 0)
                initialCapacity = 1 << 4;
            entries = new CacheSlot[initialCapacity];
        }

        public int GetCount() { return count; }

        void ExpandTable()
        {
            int i;
            CacheSlot[] oldEntries;
            CacheSlot[] entries;

            oldEntries = this.entries;
            int oldCapacity = oldEntries.Length;
            // If doubling overflows, the table keeps its size and probing continues in the fuller
            // table.
            int newCapacity = oldCapacity * 2;
            if (newCapacity <= 0)
                return;
            entries = new CacheSlot[newCapacity];

            int count = 0;
            for (i = 0; i < oldCapacity; ++i)
            {
                string s = oldEntries[i].text;
                if (s != null)
                {
                    int keyId = oldEntries[i].keyId;
                    int index = keyId & (newCapacity - 1);
                    for (; ; )
                    {
                        if (entries[index].text == null)
                        {
                            entries[index].text = s;
                            entries[index].keyId = keyId;
                            ++count;
                            break;
                        }
                        ++index;
                        if (index >= newCapacity)
                            index = 0;
                    }
                }
            }
            this.entries = entries;
            this.count = count;
        }

        public string Lookup(int key)
        {
            CacheSlot[] slots = this.entries;
            int capacity = slots.Length;
            int index = key & (capacity - 1);
            string str = null;
            for (; ; )
            {
                // An empty slot has keyId 0 and null text, so a lookup for key 0 can stop there,
                // and it still returns null.
                if (slots[index].keyId == key)
                {
                    str = slots[index].text;
                    break;
                }
                else if (slots[index].text == null)
                {
                    break;
                }
                ++index;
                if (index >= capacity)
                    index = 0;
            }
            return str;
        }

        public void Store(int key, string str)
        {
            int index;

            int capacity = entries.Length;
            int half = capacity >> 1;
            index = key & (capacity - 1);
            for (; ; )
            {
                int tmpKeyId = entries[index].keyId;
                bool b = entries[index].text == null;
                // An existing key has its text overwritten without changing count. Only a newly
                // filled slot counts toward the half-full growth check.
                if (tmpKeyId == key || b)
                {
                    entries[index].text = str;
                    if (b)
                    {
                        entries[index].keyId = key;
                        ++count;
                        if (count > half)
                            ExpandTable();
                    }
                    break;
                }
                ++index;
                if (index >= capacity)
                    index = 0;
            }
        }

        internal struct CacheSlot
        {
            public int keyId;
            public string text;
        }
    }

    #endregion
}

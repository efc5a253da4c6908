/*
 * Looks up strings by integer id, caching each decoded result in a concurrent dictionary so repeat
 * lookups skip the resource stream. On a cache miss, Decode opens an embedded manifest resource
 * once, derives a key, seeks to a position computed from the id and key, and reads an entry
 * header. An entry either redirects to another id, which loops back into the lookup, or yields
 * bytes that are unmasked, optionally decompressed and turned into a string. Reading happens under
 * a lock on the cache, while unmasking happens after the lock is released. Once the cache reaches
 * a set size, the reader and tables are released.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;

static partial class ResourceStrings
{
    /// <summary>
    /// The key derived when the resource is opened, reused by every later decode while the reader
    /// stays open.
    /// </summary>
    static int keySeed;
    static int state;
    /// <summary>
    /// Used only when no shared seed table was read; one sentinel value makes each entry carry its
    /// own seed length.
    /// </summary>
    static short seedTableLength;
    static byte[] seedTable;
    static DecoderOptions options;
    static ConcurrentDictionary<int, String> cache;
    static byte[] publicKeyToken;
    /// <summary>
    /// Folded into the key once at open time and then zeroed.
    /// </summary>
    static int entropy;
    /// <summary>
    /// Null before the first decode and again after the cache reaches its set size; a null reader
    /// makes the next decode reopen the resource.
    /// </summary>
    static ResourceReader reader;

    /// <summary>
    /// Runs before the first GetString call, creating the cache and setting the Library option bit,
    /// which the open step later tests before deciding the state value.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    static ResourceStrings()
    {
        int offset = 263012872;
        int basis = -986381310 - offset;
        cache = new ConcurrentDictionary<int, String>();
        options |= DecoderOptions.Library;
        entropy += -~-~~-~-(-~~(1579810166 + offset - basis));
    }

    /// <summary>
    /// Retrieves a string from a table.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static string GetString(int id)
    {
        // The cache is read without any lock, so ids that are already decoded never touch the
        // stream.
        if (cache.TryGetValue(id, out var ca))
            return ca;

        return Decode(id, true);
    }

    /// <summary>
    /// Retrieves a string from a table.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    static string Decode(int id, bool cached)
    {
        int keyA = 968798996;
        int keyB = -1710797199 - keyA;
        int part;
        int key;
        string ca;

        byte[] seed = null;
        byte[] data = null;
        byte[] token = null;
        int header = 0;
        int length = 0;
        int stateValue = 0;
        int expected = 0;
        int marker = 0;

        for (;;)
        {
            var redirected = false;

            lock (cache)
            {
                // True on the first call and after the reader has been released, so the resource
                // is opened again lazily.
                if (reader == null)
                {
                    var assembly = Assembly.GetExecutingAssembly();
                    state = state | keyA ^ 1508817611 ^ keyB;

                    // The resource name is assembled from characters taken from the low and high
                    // 16 bits of computed integers.
                    var resourceName = new StringBuilder();
                    part = -2047290984 + keyA + keyB;
                    resourceName.Append((char)part).Append((char)(part >> 16));
                    part = (-1175517060 ^ keyA) - keyB;
                    resourceName.Append((char)(part >> 16)).Append((char)part);
                    part = -108972103 - keyA + keyB;
                    resourceName.Append((char)(part >> 16)).Append((char)part);
                    part = 2046101578 ^ keyA ^ keyB;
                    resourceName.Append((char)(part >> 16)).Append((char)part);
                    part = 1184041035 + keyA - keyB;
                    resourceName.Append((char)part).Append((char)(part >> 16));
                    part = 2046848616 - keyA ^ keyB;
                    resourceName.Append((char)(part >> 16)).Append((char)part);
                    part = (keyA ^ 1509296243) - keyB;
                    resourceName.Append((char)part);

                    Stream resourceStream = assembly.GetManifestResourceStream(resourceName.ToString());
                    reader = new ResourceReader(resourceStream);

                    // A nonzero first value means a shared seed table of that length follows; zero
                    // means another value says how long each entry's own seed is.
                    var initialSeedLength = (short)(reader.ReadInt16() ^ (short)(-~~-(-~~-(-~~(1710816303 + keyA + keyB)))));
                    if (initialSeedLength != 0)
                        seedTable = reader.ReadBytes(initialSeedLength);
                    else
                        seedTableLength = (short)(reader.ReadInt16() ^ (short)(-~-~~-(-~~(keyA ^ 1509320251 ^ keyB))));

                    var assemblyName = GetAssemblyName(assembly);
                    publicKeyToken = GetPublicKeyToken(assemblyName);

                    // The entropy is used once and cleared, so a later reopen starts with zero
                    // entropy.
                    key = entropy;
                    entropy = 0;

                    long ticks = Clock.GetTicks();
                    key ^= (int)(uint)ticks;
                    key ^= 1174889845 + keyA - keyB;
                    key ^= 896623173 - keyA + keyB;

                    int sum = 0;
                    var mixed = key;
                    // Each value from the seeded sequence is folded into mixed, while sum builds
                    // up half of each intermediate; the finally block resets the iterator even if
                    // mixing throws.
                    var iterator = ((ISequence<int>)new Sequences.Seeded((1509304399 ^ keyA) - keyB) { Value = mixed }).GetEnumerator();
                    try
                    {
                        while (iterator.IsComplete())
                        {
                            var item = iterator.Current();
                            mixed ^= item - sum;
                            sum += mixed >> 1;
                        }
                    }
                    finally
                    {
                        if (iterator != null)
                            iterator.Reset();
                    }

                    var blended = 1662616942 - keyA + keyB ^ mixed;
                    var product = blended * (keyA ^ 1509309668 ^ keyB) % (-618830428 - keyA + keyB);
                    key ^= -~~-~-~-(-~~((-680489410 ^ keyA) - keyB));
                    // The blended product is added to the key, and the result is stored so that
                    // later decodes reuse it instead of deriving it again.
                    key += product;
                    keySeed = key;

                    state = state & keyA + 1979232513 + keyB ^ -1710790411 - keyA - keyB;

                    // When the tested option bit is clear, state is forced to a fixed value that
                    // changes which of the checks below pass.
                    if (((int)options & -~-~-~~-~(-1509304392 ^ keyA ^ keyB)) == 0)
                        state = -1710753237 - keyA - keyB;
                }
                else
                {
                    key = keySeed;
                }

                // In this state a fixed three-character string is returned for any id, and the
                // stream is not read.
                if (state == (keyA ^ -1509514423) + keyB)
                {
                    var chars = new char[3];
                    chars[0] = (char)(keyA + 646572017 ^ keyB);
                    chars[1] = '0';
                    chars[2] = (char)((keyA ^ -1509304337) + keyB);
                    return new string(chars);
                }

                /*
                 * Decode the string offset and length.
                 */
                var position = id ^ 1958845500 - keyA - keyB ^ key;
                // The id is mixed with constants and the key to give the byte offset of its entry.
                position ^= (keyA ^ 763570748) + keyB;
                reader.GetStream().Position = position;

                if (seedTable != null)
                {
                    seed = seedTable;
                }
                else
                {
                    var tableLength = seedTableLength == -1
                        ? (short)(reader.ReadInt16() ^ 646565442 + keyA - keyB ^ position)
                        : seedTableLength;

                    if (tableLength == 0)
                    {
                        seed = null;
                    }
                    else
                    {
                        seed = reader.ReadBytes(tableLength);
                        // Each seed byte is XORed with one byte of keySeed in little-endian order:
                        // i & 3 picks the byte and << 3 turns it into a bit shift, so i = 5 gives
                        // 1, then a shift of 8, which selects the second-lowest byte.
                        for (var i = 0; i != seed.Length; i++)
                            seed[i] ^= (byte)(keySeed >> ((i & 3) << 3));
                    }
                }

                // Mixing the header with position and key means the same stored bytes decode to a
                // different header at a different offset.
                header = reader.ReadInt32() ^ position ^ -~~-(-~-~-~~(1605016317 ^ keyA ^ keyB)) ^ key;

                // A header equal to this marker makes the entry a redirect whose next four bytes
                // hold another id.
                if (header == -646572107 - keyA + keyB)
                {
                    var redirect = reader.ReadBytes(4);
                    var mask = (1616206783 ^ keyA) - keyB ^ key;
                    // The bytes are taken out of order: byte 1 gives the top 8 bits, then byte 3,
                    // then byte 0, and byte 2 gives the lowest 8 bits.
                    id = (redirect[2] | redirect[3] << 16 | redirect[0] << 8 | redirect[1] << 24) ^ -mask;
                    redirected = true;
                }
                else
                {
                    // state is copied while the lock is still held, because the checks after the
                    // lock use this copy.
                    stateValue = state;
                    expected = -1710307601 - keyA ^ keyB;
                    marker = stateValue - 12;
                    // The masked header bits give how many bytes the entry holds.
                    length = header & (keyA + 915007560 - keyB);
                    data = reader.ReadBytes(length);
                    token = publicKeyToken;
                }
            }

            if (!redirected)
                break;

            // After a redirect, the target id may already be cached, in which case no second read
            // is needed.
            if (cache.TryGetValue(id, out ca))
                return ca;
        }

        // Three header bits choose single-byte characters, compression, and whether the result may
        // be cached.
        var isSingleByte = (header & 427169719 - keyA + keyB) != 0;
        var isCompressed = (header & (2046175305 ^ keyA ^ keyB)) != 0;
        var isTransient = (header & 1500911543 - keyA + keyB) != 0;

        /*
         * Decode the string.
         */
        var last = seed[1];
        var count = data.Length;
        // The running previous byte starts from the entry length and a seed byte; after that it
        // always holds the previous undecoded byte.
        var previous = (byte)(count + 11 ^ last + 7);
        var checksum = (seed[0] | (uint)seed[2] << 8) + ((uint)previous << 3);
        ushort xor16 = 0;

        // On each even index a 32-bit multiply-add step updates checksum, with uint arithmetic
        // wrapping, and its high 16 bits become xor16. The even byte uses bits 16–23 and the
        // following odd byte uses bits 24–31. Every byte is also XORed with a seed byte and with
        // the preceding undecoded byte plus 3, so the bytes must be decoded in order from the
        // start.
        for (var index = 0; index < count; index++)
        {
            if ((index & 1) == 0)
            {
                checksum = checksum * (uint)(keyA + 646786118 - keyB) + (uint)(-1708345166 - keyA ^ keyB);
                xor16 = (ushort)(checksum >> 16);
            }

            var keyByte = (byte)xor16;
            xor16 >>= 8;

            var raw = data[index];
            data[index] = (byte)(raw ^ last ^ previous + 3 ^ keyByte);
            previous = raw;
        }

        // The token mask is applied when having a token and a state mismatch disagree, for example
        // with a token present and stateValue equal to expected.
        if ((token != null) != (stateValue != expected))
        {
            for (var i = 0; i < length; i++)
            {
                var b = token[i & 7];
                // Each token byte is rotated left by 3 bits, so 0x81 becomes 0x0C; i & 7 cycles
                // through the first eight token bytes.
                b = (byte)(b << 3 | b >> 5);
                data[i] = (byte)(data[i] ^ b);
            }
        }

        byte[] output;
        int outputLength;
        if (!isCompressed)
        {
            output = data;
            outputLength = length;
        }
        else
        {
            // The first four bytes give the expanded length, with byte 1 as the highest and byte 2
            // as the lowest, and the compressed stream starts at offset 4.
            outputLength = data[2] | data[0] << 16 | data[3] << 8 | data[1] << 24;
            output = new byte[outputLength];
            Decompress(data, 4, output);
        }

        // In single-byte mode each byte becomes one char with the same code; otherwise the whole
        // buffer is read as UTF-16 little-endian.
        if (isSingleByte && marker == expected - 12)
        {
            var chars = new char[outputLength];
            for (var i = 0; i < outputLength; i++)
                chars[i] = (char)output[i];

            ca = new string(chars);
        }
        else
        {
            ca = Encoding.Unicode.GetString(output, 0, output.Length);
        }

        marker += 646572232 + keyA - keyB + (marker & 3) << 5;
        // When this check on marker fails, the decoded text is replaced by a number formatted with
        // a one-character format string.
        if (marker != expected - 12 + ((-1710797258 - keyA ^ keyB) + (expected - 12 & 3) << 5))
        {
            var number = id + length ^ keyA + 647508673 - keyB ^ marker & (-1509303644 ^ keyA) + keyB;
            var format = new StringBuilder();
            part = -1710797287 - keyA ^ keyB;
            format.Append((char)(byte)part);
            ca = number.ToString(format.ToString());
        }

        // GetString always passes cached as true, so only entries with the transient bit set are
        // skipped; cached strings are interned first.
        if (!isTransient & cached)
        {
            ca = String.Intern(ca);
            cache[id] = ca;
            // When the cache reaches this count, the reader is closed and the seed table and token
            // are cleared, so any later miss reopens the resource.
            if (cache.Count == 646572312 + keyA - keyB)
            {
                lock (cache)
                {
                    reader.Close();
                    reader = null;
                    seedTable = null;
                    publicKeyToken = null;
                }
            }
        }

        return ca;
    }

    /// <summary>
    /// If GetName throws, the name is parsed from FullName instead, so callers always get an
    /// AssemblyName.
    /// </summary>
    static AssemblyName GetAssemblyName(Assembly a)
    {
        AssemblyName name;

        try
        {
            name = a.GetName();
        }
        catch
        {
            name = new AssemblyName(a.FullName);
        }

        return name;
    }

    /// <summary>
    /// Returns the public key token of given assembly.
    /// </summary>
    static byte[] GetPublicKeyToken(AssemblyName a)
    {
        var token = a.GetPublicKeyToken();
        if (token != null && token.Length == 0)
            token = null;

        return token;
    }

    /// <summary>
    /// Expands a flag-byte stream. Each flag byte governs the next eight items, lowest bit first; a
    /// set bit marks a two-byte back reference and a clear bit marks one literal byte. For example,
    /// the bytes 0x0C 0x05 copy (0x0C &gt;&gt; 2) + 3 = 6 bytes from 0x0C05 &amp; 1023 = 5 bytes
    /// back. Copies go one byte at a time, so a distance shorter than the length repeats recent
    /// output. Lengths range from 3 to 66.
    /// </summary>
    static void Decompress(byte[] fileData, int index, byte[] extractedData)
    {
        unchecked
        {
            int i = 0;
            int contents = 0;
            int buffer = 128;

            int length = extractedData.Length;
            while (i < length)
            {
                // Get a new bit mask for a flag byte
                if ((buffer = buffer << 1) == 256)
                {
                    buffer = 1;
                    contents = fileData[index++];
                }

                // Look at the lowest bit of the mask to determine
                // if the next item is compressed data or a reference
                if ((contents & buffer) != 0)
                {
                    // Compressed data, decompress

                    // Get the number of bytes to copy and
                    // the relative number of bytes to move back
                    // to get the copy data
                    int _bytesToCopy = (fileData[index] >> 2) + 3;
                    int _distanceBack =
                        (fileData[index] << 8
                        | fileData[index + 1]) & 1023;
                    index += 2;

                    // Copy the data from a previous location
                    // in the expanded buffer
                    int src = i - _distanceBack;

                    if (src >= 0)
                    {
                        // The copy also stops at the end of the output, even if the encoded length
                        // runs past it.
                        while (((_bytesToCopy = _bytesToCopy - 1) >= 0) && i < length)
                        {
                            extractedData[i++] = extractedData[src++];
                        }

                        continue;
                    }

                    // A reference that points before the start of the output ends decoding, and
                    // the remaining output bytes stay zero.
                    return;
                }

                // Looks like its not compressed, simply copy it
                extractedData[i++] = fileData[index++];
            }
        }
    }

    sealed partial class ResourceReader
    {
        /// <summary>
        /// The stream is the opened manifest resource, and buffer is a four-byte scratch array
        /// allocated once per reader.
        /// </summary>
        Stream stream;
        byte[] buffer;

        public ResourceReader(Stream itsStream)
        {
            stream = itsStream;
            buffer = new byte[4];
        }
    }
}

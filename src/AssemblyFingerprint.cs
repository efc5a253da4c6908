/*
 * Computes a 64-bit value from this assembly's public key token, simple name and two metadata
 * tokens, and hands it out only to callers inside the same assembly. ComputeFingerprint checks its
 * direct caller with Assembly.GetCallingAssembly and the frame above it through IsCallerValid and
 * ShouldBeInlined. It then hashes once under a lock and keeps the result in the shared s_Cache.
 * Callers that fail the check get 0, and to the cache 0 also means not yet computed.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using TypeId = System.Int32;

internal static partial class AssemblyFingerprint
{
    /// <summary>
    /// Holds the cached result and is also the lock object, so concurrent first calls compute it
    /// only once.
    /// </summary>
    static FingerprintCache s_Cache = new FingerprintCache();

    /// <summary>
    /// Gets a unique value that identifies this assembly.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static long ComputeFingerprint()
    {
        // NoInlining on this method keeps GetCallingAssembly reporting the real caller; if this
        // method were inlined, it would report the caller's caller.
        var callingAssembly = Assembly.GetCallingAssembly();
        if (callingAssembly != typeof(AssemblyFingerprint).Assembly || !IsCallerValid())
            return 0;

        lock (s_Cache)
        {
            // 0 is read as not yet computed, so a hash that came out as 0 after the final XOR
            // would be computed again on every call, with the same result.
            var assemblyId = s_Cache.GetValue();
            if (assemblyId == 0)
            {
                var thisAssembly = Assembly.GetExecutingAssembly();

                var data = new System.Collections.Generic.List<byte>();

                AssemblyName assemblyName;
                try
                {
                    assemblyName = thisAssembly.GetName();
                }
                catch
                {
                    // When GetName throws, the display name is parsed instead, and the token and
                    // simple name are read from that.
                    assemblyName = new AssemblyName(thisAssembly.FullName);
                }

                var pkt = assemblyName.GetPublicKeyToken();
                // An empty token is treated like a missing one, so neither adds any bytes.
                if (pkt != null && pkt.Length == 0)
                    pkt = null;

                if (pkt != null)
                    data.AddRange(pkt);

                // The UTF-16 bytes of the simple name, two per character, follow the token.
                data.AddRange(System.Text.Encoding.Unicode.GetBytes(assemblyName.Name));

                TypeId type1 = GetTypeId(typeof(AssemblyFingerprint));
                TypeId type2 = TokenHolder.GetToken();
                // The two 32-bit tokens are interleaved in a fixed order: type1's bytes 3,1,2,0
                // (byte 0 lowest) go to positions 0,2,4,6 and type2's bytes 2,0,1,3 go to
                // positions 1,3,5,7. For type1 = 0x02000005, positions 0,2,4,6 get 0x02, 0x00,
                // 0x00, 0x05. Changing this order changes every fingerprint.
                data.Add(unchecked((byte)(type1 >> 24)));
                data.Add(unchecked((byte)(type2 >> 16)));
                data.Add(unchecked((byte)(type1 >> 8)));
                data.Add(unchecked((byte)type2));
                data.Add(unchecked((byte)(type1 >> 16)));
                data.Add(unchecked((byte)(type2 >> 8)));
                data.Add(unchecked((byte)type1));
                data.Add(unchecked((byte)(type2 >> 24)));

                int count = data.Count;
                ulong hash = 0;
                // Each byte is added and then mixed with a shift-add and a shift-xor across the
                // 64-bit state, and the buffer is zeroed as it is consumed.
                for (int i = 0; i != count; ++i)
                {
                    hash += data[i];
                    hash += (hash << 20);
                    hash ^= (hash >> 12);
                    data[i] = 0; // Erase sensitive data!
                }
                // Three final shift steps spread the influence of the last bytes over all the
                // bits.
                hash += (hash << 6);
                hash ^= (hash >> 22);
                hash += (hash << 30);

                assemblyId = (long)hash;
                // The XOR with a fixed constant comes after hashing, and both the cached and the
                // returned value include it.
                assemblyId ^= 1647072309598588233L;
                s_Cache.SetValue(assemblyId);
            }

            return assemblyId;
        }
    }

    /// <summary>
    /// NoInlining keeps this frame on the stack, which ShouldBeInlined counts on when it reads
    /// frame 3.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    static bool IsCallerValid()
    {
        if (!ShouldBeInlined())
            return false;
        return true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    static bool ShouldBeInlined()
    {
        // Frame 0 is this method, frame 1 is IsCallerValid and frame 2 is ComputeFingerprint, so
        // frame 3 is whatever called ComputeFingerprint.
        var sf = new System.Diagnostics.StackTrace();
        var frame = sf.GetFrame(3);
        var method = frame?.GetMethod();
        var type = method?.DeclaringType;
        // Refuses a missing frame, a method without a declaring type, a frame whose declaring type
        // is RuntimeMethodHandle, and a frame from another assembly.
        if (type == typeof(RuntimeMethodHandle))
            return false;
        if (type == null)
            return false;
        if (type.Assembly != typeof(AssemblyFingerprint).Assembly)
            return false;
        return true;
    }

    /// <summary>
    /// Gets unique identifier of a type.
    /// </summary>
    /// <param name="type">The type.</param>
    static TypeId GetTypeId(Type type)
    {
        // A type definition's token gives its row in this module's metadata, so it changes if
        // types are added or reordered.
        return type.MetadataToken;
    }

    sealed class SeedHolder
    {
    }

    sealed partial class ModuleMarker
    {
    }

    sealed partial class TokenHolder
    {
    }

    sealed class Placeholder
    {
    }

    sealed partial class FingerprintCache
    {
        int _low;
        int _high;

        /// <summary>
        /// Starts at 0, which ComputeFingerprint reads as not yet computed.
        /// </summary>
        internal FingerprintCache()
        {
            SetValue(0L);
        }
    }

    sealed class TokenCalculator
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int ComputeExpectedToken()
        {
            // Folds the metadata tokens of TokenCalculator, ModuleMarker, TokenHolder and
            // TypeMarker, plus ModuleMarker.GetToken(), through TokenCombiner, so the inputs
            // depend on the assembly's type layout.
            return TokenCombiner.Combine(
                GetTypeId(typeof(TokenCalculator)),
                TokenCombiner.Merge(
                    TokenCombiner.Mix(GetTypeId(typeof(ModuleMarker)), GetTypeId(typeof(TokenHolder))),
                    TokenCombiner.Merge(GetTypeId(typeof(TypeMarker)) ^ ~236856757, ModuleMarker.GetToken())));
        }
    }

    sealed class TypeMarker
    {
    }
}

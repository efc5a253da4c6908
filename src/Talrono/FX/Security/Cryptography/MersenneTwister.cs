using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;

namespace Talrono.FX.Security.Cryptography
{
    /// <summary>
    /// Represents a Mersenne Twister random number generator.
    /// </summary>
    /// <remarks>
    /// <para>
    /// A Mersenne Twister is a general purpose random number generator (RNG). 
    /// </para>
    /// <para>
    /// The MersenneTwister class is an abstract base class that must be inherited from in order to be used. 
    /// The derived classes implement the actual algorithm.
    /// </para>
    /// </remarks>
    public abstract class MersenneTwister : RandomNumberGenerator
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MersenneTwister"/> class.
        /// </summary>
        protected MersenneTwister()
        {
        }

        /// <summary>
        /// Initializes a Mersenne Twister instance with a specified seed value.
        /// </summary>
        public abstract void Initialize(Int32 seed);

        /// <summary>
        /// Initializes a Mersenne Twister instance with a specified seed array.
        /// </summary>
        public abstract void Initialize(Int32[] seed);

        /// <summary>
        /// Initializes a Mersenne Twister instance with a specified seed array.
        /// </summary>
        public virtual void Initialize(Byte[] seed, Int32 offset, Int32 count)
        {
            // Rounds up so a partial trailing word still gets a slot; count 6 gives 2 words, count
            // 0 gives an empty array.
            var temp = new Int32[(count + 3) / 4];

            {
                Int32 seedOffset = 0;
                for (Int32 i = 0; ; ++i)
                {
                    var seedLength = count - seedOffset;
                    // Fewer than 4 bytes remain, so the tail is packed little-endian by hand; with
                    // 2 bytes left, b0 | b1 << 8.
                    if (seedLength < 4)
                    {
                        for (Int32 j = 0; j < seedLength; ++j)
                        {
                            // Byte is promoted to Int32 before shifting, so the shifted value
                            // cannot be truncated.
                            temp[i] |= seed[seedOffset + offset] << (8 * j);
                            ++seedOffset;
                        }
                        // Also ends the loop when count is a multiple of 4, since seedLength then
                        // reaches 0.
                        break;
                    }
                    // Full words are read little-endian at offset plus the running position.
                    temp[i] = LittleEndianBitConverter.ToInt32(seed, seedOffset + offset);
                    seedOffset += 4;
                }
            }

            Initialize(temp);
        }

        /// <summary>
        /// Initializes a Mersenne Twister instance with a specified seed array.
        /// </summary>
        public void Initialize(Byte[] seed)
        {
            // A null seed throws NullReferenceException here rather than ArgumentNullException.
            Initialize(seed, 0, seed.Length);
        }

        /// <summary>
        /// Skips a specified number of bytes in the Mersenne Twister’s pseudo-random 
        /// number generator (PRNG) sequence.
        /// </summary>
        /// <param name="count">
        /// The number of bytes to skip in the PRNG sequence.
        /// </param>
        public abstract void SkipBytes(Int32 count);

        //
        // Creation
        //

        /// <summary>
        /// Creates an instance of the default implementation of the <see cref="MersenneTwister"/> class.
        /// </summary>
        /// <returns>New instance of the <see cref="MersenneTwister"/> class.</returns>
        public static MersenneTwister Create()
        {
            return new MersenneTwisterManaged();
        }
    }

    /// <summary>
    /// Represents a managed Mersenne Twister random number generator.
    /// </summary>
    public sealed class MersenneTwisterManaged : MersenneTwister
    {
        #region Construction

        /// <summary>
        /// Initializes a new instance of the <see cref="MersenneTwisterManaged"/> class.
        /// </summary>
        public MersenneTwisterManaged()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MersenneTwisterManaged"/> class with a specified seed value. 
        /// </summary>
        public MersenneTwisterManaged(Int32 seed)
        {
            Initialize(seed);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MersenneTwisterManaged"/> class with a specified seed array. 
        /// </summary>
        public MersenneTwisterManaged(Int32[] seed)
        {
            Initialize(seed);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MersenneTwisterManaged"/> class with a specified seed array. 
        /// </summary>
        public MersenneTwisterManaged(Byte[] seed, int offset, int count)
        {
            Initialize(seed, offset, count);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MersenneTwisterManaged"/> class with a specified seed array. 
        /// </summary>
        public MersenneTwisterManaged(Byte[] seed)
        {
            Initialize(seed);
        }

        #endregion

        #region Internal state

        /// <summary>
        /// Set to null on dispose; CheckObjectState treats null as the disposed marker.
        /// </summary>
        UInt32[] state = new UInt32[stateSize];
        /// <summary>
        /// Index of the next state word to temper; reaching stateSize triggers a Twist.
        /// </summary>
        Int16 left;
        /// <summary>
        /// Generation is refused until one of the Initialize overloads has run.
        /// </summary>
        Boolean initialized;

        #endregion

        #region Algorithm

        const Int32 stateSize = 624;
        const Int32 stateMiddle = 397;
        const UInt32 lowerMask = 0x7fffffff;
        const UInt32 upperMask = 0x80000000;

        /// <summary>
        /// Selected by the low bit of y, so the constant is XORed in only when that bit is 1.
        /// </summary>
        static readonly UInt32[] mag01 = { 0, 0x9908b0df };

        static UInt32 ShiftRight(UInt32 value)
        {
            return value >> 11;
        }

        static UInt32 ShiftLeftA(UInt32 value)
        {
            return value << 7;
        }

        static UInt32 ShiftLeftB(UInt32 value)
        {
            return value << 15;
        }

        static UInt32 ShiftRight2(UInt32 value)
        {
            return value >> 18;
        }

        /// <summary>
        /// Releases the resources used by the <see cref="MersenneTwisterManaged"/> class.
        /// </summary>
        protected override void Dispose(Boolean disposing)
        {
            if (disposing)
            {
                if (enumerator != null)
                {
                    enumerator.Dispose();
                    enumerator = null;
                }

                if (state != null)
                {
                    // The state is wiped before release so the generator sequence does not linger
                    // in the array.
                    Array.Clear(state, 0, state.Length);
                    state = null;
                    left = 0;
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Initializes the managed Mersenne Twister class instance with a seed value.
        /// </summary>
        /// <param name="seed">The value used to seed the pseudo-random number generator (PRNG).</param>
        public override void Initialize(Int32 seed)
        {
            CheckObjectState();

            CommonInitialize((UInt32)seed);

            // Indicates the object has been successfully initialized.
            initialized = true;
        }

        /// <summary>
        /// Initializes the managed Mersenne Twister class instance with a seed value.
        /// </summary>
        /// <param name="seed">An array used to seed the pseudo-random number generator (PRNG).</param>
        public override void Initialize(Int32[] seed)
        {
            if (seed == null)
                throw new ArgumentNullException("seed");

            CheckObjectState();

            CommonInitialize(seed.Select((item) => (UInt32)item).ToArray());

            // Indicates the object has been successfully initialized.
            initialized = true;
        }

        void VerifyInitialized()
        {
            // If Initialize has not been called no data has been seeded.
            if (!initialized)
                throw new InvalidOperationException("RNG is not initialized.");
        }

        /// <summary>
        /// Initializes the Mersenne Twister generator with a specified seed.
        /// </summary>
        /// <param name="seed">An unsigned 32-bit integer serving as the seed of the generator.</param>
        void CommonInitialize(UInt32 seed)
        {
            state[0] = seed & 0xFFFFFFFFU; // force 32-bit values
            // The fill loop uses left as its index and leaves it at stateSize, so the first
            // Generate call twists before output.
            left = 1;

            // Initialize the internal state with results from an existing linear congruence generator.
            while (left < stateSize)
            {
                // Arithmetic is on uint with unchecked wraparound, which keeps every word at 32
                // bits.
                state[left] = (UInt32)(1812433253 * (state[left - 1] ^ (state[left - 1] >> 30)) + left);
                ++left;
            }
        }

        /// <summary>
        /// Initializes the Mersenne Twister generator with a specified seed.
        /// </summary>
        /// <param name="seed">A seed of the Mersenne Twister generator.</param>
        void CommonInitialize(UInt32[] seed)
        {
            CommonInitialize(19650218);

            int i = 1;
            int j = 0;
            // At least stateSize iterations, so every state word is mixed even for a short seed,
            // and every seed word is used even for a long one.
            int k = stateSize > seed.Length ? stateSize : seed.Length;
            while (k > 0)
            {
                state[i] = (UInt32)((state[i] ^ ((state[i - 1] ^ (state[i - 1] >> 30)) * 1664525)) + seed[j] + j);
                ++i;
                ++j;
                if (i >= stateSize)
                {
                    // Wrapping copies the last word into slot 0 so the next step at i = 1 reads a
                    // fresh predecessor.
                    state[0] = state[stateSize - 1];
                    i = 1;
                }
                if (j >= seed.Length)
                    j = 0;
                --k;
            }

            k = stateSize - 1;
            while (k > 0)
            {
                state[i] = (UInt32)((state[i] ^ ((state[i - 1] ^ (state[i - 1] >> 30)) * 1566083941)) - i);
                ++i;
                if (i >= stateSize)
                {
                    state[0] = state[stateSize - 1];
                    i = 1;
                }
                --k;
            }

            // Slot 0 is forced nonzero in its top bit so the state can never be all zero, which
            // would make the output constant.
            this.state[0] = 0x80000000; // MSB is 1 (assuring non-zero initial array).
        }

        /// <summary>
        /// Reload the Mersenne Twister generator state with new random numbers.
        /// </summary>
        void Twist()
        {
            VerifyInitialized();

            UInt32 y;
            int i;
            // The first stateSize - stateMiddle words read ahead at i + stateMiddle without
            // wrapping.
            for (i = 0; i < stateSize - stateMiddle; ++i)
            {
                y = (state[i] & upperMask) | (state[i + 1] & lowerMask);
                state[i] = state[i + stateMiddle] ^ (y >> 1) ^ mag01[y & 0x1];
            }

            for (; i < stateSize - 1; ++i)
            {
                y = (state[i] & upperMask) | (state[i + 1] & lowerMask);
                // Here i + stateMiddle passes the end, so the index wraps by subtracting
                // stateSize.
                state[i] = state[i + (stateMiddle - stateSize)] ^ (y >> 1) ^ mag01[y & 0x1];
            }
            // The last word pairs with state[0], closing the circular recurrence.
            y = (state[stateSize - 1] & upperMask) | (state[0] & lowerMask);
            state[stateSize - 1] = state[stateMiddle - 1] ^ (y >> 1) ^ mag01[y & 0x1];

            left = 0;
        }

        /// <summary>
        /// Generate a 32-bit random value from the Mersenne Twister generator.
        /// </summary>
        UInt32 Generate()
        {
            CheckObjectState();
            VerifyInitialized();

            // Twist runs lazily, only when all buffered words have been used.
            if (left >= stateSize)
                Twist();

            UInt32 y = state[left++];
            // Tempering spreads bits so consecutive outputs do not expose raw state words.
            y ^= ShiftRight(y);
            y ^= ShiftLeftA(y) & 0x9d2c5680;
            y ^= ShiftLeftB(y) & 0xefc60000;
            y ^= ShiftRight2(y);

            return y;
        }

        #endregion

        #region Actual RNG implementation

        void CheckObjectState()
        {
            // Check that the instance has not been disposed.
            if (state == null)
                throw new ObjectDisposedException("MersenneTwisterManaged");
        }

        IEnumerable<Byte> Generate32()
        {
            UInt32 val32;

            for (; ; )
            {
                val32 = Generate();
                // Bytes go out low to high, matching the little-endian reads used by the seeding
                // code.
                yield return (Byte)(val32);
                yield return (Byte)(val32 >> 8);
                yield return (Byte)(val32 >> 16);
                yield return (Byte)(val32 >> 24);
            }
        }

        /// <summary>
        /// Shared by GetBytes, GetNonZeroBytes and SkipBytes, so all of them advance one position
        /// in the sequence.
        /// </summary>
        IEnumerator<byte> enumerator;

        void SynchronizeEnumerator()
        {
            if (enumerator == null)
                enumerator = Generate32().GetEnumerator();
        }

        IEnumerable<Byte> GenerateSequence()
        {
            SynchronizeEnumerator();

            while (enumerator.MoveNext())
                yield return enumerator.Current;
        }

        /// <summary>
        /// Fills an array of bytes with a random sequence of values.
        /// </summary>
        /// <param name="data">The array to fill with random bytes.</param>
        public override void GetBytes(Byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("data");

            data.GetElements(GenerateSequence());
        }

        /// <summary>
        /// Fills an array of bytes with a random sequence of non-zero values. 
        /// </summary>
        /// <param name="data">The array to fill with random bytes.</param>
        public override void GetNonZeroBytes(Byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("data");

            data.GetElements(GenerateSequence().NoZeros());
        }

        /// <inheritdoc />
        public override void SkipBytes(Int32 count)
        {
            if (count < 0)
                throw new ArgumentOutOfRangeException("count");

            if (count == 0)
                return;

            SynchronizeEnumerator();

            // Skipping steps through bytes, so any count not divisible by 4 leaves the next read
            // partway through a word.
            for (Int32 i = 0; i != count; ++i)
            {
                // The source is infinite, so MoveNext only returns false if the iteration stops,
                // and that is reported as an error.
                if (!enumerator.MoveNext())
                    throw new InvalidOperationException();
            }
        }

        #endregion
    }
}

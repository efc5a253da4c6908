using System;
using System.Collections.Generic;
using System.Security.Cryptography;

namespace Talrono.FX.Security.Cryptography
{
    /// <summary>
    /// Provides the random number generator-related extensions methods.
    /// </summary>
    public static class RngExtensions
    {
        //
        // Int32
        //

        /// <summary>
        /// Returns a random 32-bit integer.
        /// </summary>
        public static Int32 NextInt32(this RandomNumberGenerator rng)
        {
            var buffer = new Byte[sizeof(Int32)];
            rng.GetBytes(buffer);
            // Reading little-endian keeps the value the same on every platform for a given byte
            // sequence.
            return LittleEndianBitConverter.ToInt32(buffer, 0);
        }

        /// <summary>
        /// Returns a random 32-bit integer composed of non-zero bytes.
        /// </summary>
        public static Int32 NextNonZeroInt32(this RandomNumberGenerator rng)
        {
            var buffer = new Byte[sizeof(Int32)];
            // Each of the four bytes is nonzero, so the result is never 0 but may be negative.
            rng.GetNonZeroBytes(buffer);
            return LittleEndianBitConverter.ToInt32(buffer, 0);
        }

        /// <summary>
        /// Returns a random unsigned 32-bit integer.
        /// </summary>
        [CLSCompliant(false)]
        public static UInt32 NextUInt32(this RandomNumberGenerator rng)
        {
            var buffer = new Byte[sizeof(UInt32)];
            rng.GetBytes(buffer);
            return LittleEndianBitConverter.ToUInt32(buffer, 0);
        }

        //
        // Int64
        //

        /// <summary>
        /// Returns a random 64-bit integer.
        /// </summary>
        public static Int64 NextInt64(this RandomNumberGenerator rng)
        {
            var buffer = new Byte[sizeof(Int64)];
            rng.GetBytes(buffer);
            return LittleEndianBitConverter.ToInt64(buffer, 0);
        }

        /// <summary>
        /// Returns a random 64-bit integer composed of non-zero bytes.
        /// </summary>
        public static Int64 NextNonZeroInt64(this RandomNumberGenerator rng)
        {
            var buffer = new Byte[sizeof(Int64)];
            rng.GetNonZeroBytes(buffer);
            return LittleEndianBitConverter.ToInt64(buffer, 0);
        }

        /// <summary>
        /// Returns a non-negative random integer that is less than the specified maximum.
        /// </summary>
        public static Int32 Next(this RandomNumberGenerator rng, Int32 maxValue)
        {
            // A range of 0 or 1 has only one result, so no random data is drawn.
            if (maxValue <= 1)
            {
                if (maxValue < 0)
                    throw new ArgumentOutOfRangeException("maxValue");
                return 0;
            }
            // NextDouble is below 1.0, so the product stays under maxValue; the spread of 2^32
            // steps across maxValue buckets is not perfectly even.
            return (Int32)(NextDouble(rng) * maxValue);
        }

        /// <summary>
        /// Returns a random integer that is within a specified range.
        /// </summary>
        public static Int32 Next(this RandomNumberGenerator rng, Int32 minValue, Int32 maxValue)
        {
            if (minValue > maxValue)
                throw new ArgumentOutOfRangeException();
            if (minValue == maxValue)
                return minValue;
            // The width is computed as Int64 because it can exceed Int32.MaxValue, for
            // example from Int32.MinValue to Int32.MaxValue.
            return (Int32)((Int64)(NextDouble(rng) * ((Int64)maxValue - minValue)) + minValue);
        }

        /// <summary>
        /// Returns a random number that is greater than or equal to 0.0 and less than 1.0.
        /// </summary>
        public static Double NextDouble(this RandomNumberGenerator rng)
        {
            // Dividing by 2^32 rather than UInt32.MaxValue keeps the result strictly below 1.0;
            // the largest value is (2^32 - 1) / 2^32.
            return NextUInt32(rng) / ((Double)UInt32.MaxValue + 1);
        }

        //
        // Common
        //

        /// <summary>
        /// Skips a specified number of bytes in the random number generator’s (RNG) pseudo-random 
        /// number generator (PRNG) sequence.
        /// </summary>
        /// <param name="rng">Random number generator.</param>
        /// <param name="count">
        /// The number of bytes to skip in the RNG sequence.
        /// </param>
        public static void SkipBytes(this RandomNumberGenerator rng, Int32 count)
        {
            if (count < 0)
                throw new ArgumentOutOfRangeException("count");

            // Skipping uses 1024-byte chunks so memory stays bounded whatever the count; 2500
            // gives two full chunks and a 452-byte tail.
            int q = count / 1024;
            if (q != 0)
            {
                var buffer = new Byte[1024];
                for (int i = 0; i < q; ++i)
                {
                    rng.GetBytes(buffer);
                }
            }

            int r = count % 1024;
            if (r != 0)
            {
                var buffer = new Byte[r];
                rng.GetBytes(buffer);
            }
        }

        /// <summary>
        /// Returns a random sequence of bytes.
        /// </summary>
        public static IEnumerable<Byte> NextBytes(this RandomNumberGenerator rng, Int32 count)
        {
            return GenerateSequence((data) => rng.GetBytes(data), count);
        }

        /// <summary>
        /// Returns a random sequence of non-zero bytes.
        /// </summary>
        public static IEnumerable<Byte> NextNonZeroBytes(this RandomNumberGenerator rng, Int32 count)
        {
            return GenerateSequence((data) => rng.GetNonZeroBytes(data), count);
        }

        /// <summary>
        /// Iterator: nothing is drawn and count is not validated until enumeration begins, and each
        /// enumeration draws fresh bytes.
        /// </summary>
        static IEnumerable<Byte> GenerateSequence(Action<Byte[]> dataProvider, Int32 count)
        {
            if (count < 0)
                throw new ArgumentOutOfRangeException("count");

            if (count == 0)
                yield break;
            var q = count / 1024;

            // Yield all data here.
            if (q != 0)
            {
                var buffer = new Byte[1024];
                for (int i = 0; i < q; ++i)
                {
                    dataProvider(buffer);
                    // The same buffer is reused for each chunk, so only 1024 bytes are held at a
                    // time.
                    foreach (var b in buffer)
                        yield return b;
                }
            }

            var tail = count % 1024;
            if (tail != 0)
            {
                // Yield the tail of data here.
                var buffer = new Byte[tail];
                dataProvider(buffer);
                foreach (var b in buffer)
                    yield return b;
            }
        }
    }
}

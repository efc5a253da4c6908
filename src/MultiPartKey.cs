/*
 * Immutable composite key built from eight byte segments. Two segments go to the TargetPair base
 * as CipherBlock casts with a true flag, and six are kept in readonly fields. Equals compares the
 * six parts and the base's GetPrimary and GetSecondary values pairwise. GetHashCode XORs the
 * hashes of those same eight values, so the two stay consistent.
 */
using System;
using System.Buffers;
using System.Diagnostics.CodeAnalysis;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using Talrono.FX;

internal sealed class MultiPartKey : TargetPair
{
    /// <summary>
    /// The parameters interleave: primary and secondary go to the base, while first through sixth
    /// are stored here. Passing the arguments in the wrong positions silently builds a different
    /// key.
    /// </summary>
    public MultiPartKey(ByteSegment primary, ByteSegment first, ByteSegment secondary, ByteSegment second, ByteSegment third, ByteSegment fourth, ByteSegment fifth, ByteSegment sixth) : base(true, (CipherBlock)primary, (CipherBlock)secondary)
    {
        this.firstPart = first;
        this.secondPart = second;
        this.thirdPart = third;
        this.fourthPart = fourth;
        this.fifthPart = fifth;
        this.sixthPart = sixth;
    }

    public ByteSegment FirstPart()
    {
        return this.firstPart;
    }

    public ByteSegment SecondPart()
    {
        return this.secondPart;
    }

    public ByteSegment ThirdPart()
    {
        return this.thirdPart;
    }

    public ByteSegment FourthPart()
    {
        return this.fourthPart;
    }

    public ByteSegment FifthPart()
    {
        return this.fifthPart;
    }

    public ByteSegment SixthPart()
    {
        return this.sixthPart;
    }

    public override bool Equals(object obj)
    {
        // Reference identity short-circuits all eight comparisons.
        if (obj == this)
        {
            return true;
        }
        MultiPartKey other = obj as MultiPartKey;
        // A null or differently typed argument fails the as-cast and returns false. Otherwise,
        // each part must be equal, and the first mismatch stops the chain.
        return other != null && other.FourthPart().Equals(this.FourthPart()) && other.FifthPart().Equals(this.FifthPart()) && other.GetSecondary().Equals(this.GetSecondary()) && other.GetPrimary().Equals(this.GetPrimary()) && other.SecondPart().Equals(this.SecondPart()) && other.ThirdPart().Equals(this.ThirdPart()) && other.FirstPart().Equals(this.FirstPart()) && other.SixthPart().Equals(this.SixthPart());
    }

    public override int GetHashCode()
    {
        // XOR ignores position. Keys holding the same segments in different slots hash alike while
        // Equals still tells them apart, and two parts with equal hashes cancel to zero.
        return this.FourthPart().GetHashCode() ^ this.FifthPart().GetHashCode() ^ this.GetSecondary().GetHashCode() ^ this.GetPrimary().GetHashCode() ^ this.SecondPart().GetHashCode() ^ this.ThirdPart().GetHashCode() ^ this.FirstPart().GetHashCode() ^ this.SixthPart().GetHashCode();
    }

    private readonly ByteSegment firstPart;

    private readonly ByteSegment secondPart;

    private readonly ByteSegment thirdPart;

    private readonly ByteSegment fourthPart;

    private readonly ByteSegment fifthPart;

    private readonly ByteSegment sixthPart;
}

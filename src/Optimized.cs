/*
 * Implements arithmetic for values made of a fixed number of base-field coefficients, one per
 * power up to Dimension - 1, over the field supplied by a Verifier. Multiplication and squaring
 * compute the full coefficient product, then fold each coefficient past the top power back in
 * through that field's ReductionTerms; dimension 3 has dedicated code paths. Inversion loads the
 * coefficients into a polynomial ring, runs an extended Euclidean loop against the field modulus,
 * and copies the result back. Decompose looks for a square root using polynomial powers reduced by
 * x² = this, and IsSquare checks a power against one. OperatorBase is an abstract visitor holding
 * a field context and a shared rescaling step.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;

/// <summary>
/// Holds one base-field element per coefficient in the inherited entries list; methods cast Owner
/// to Verifier to read Dimension and modify the instance in place, returning this for chaining.
/// </summary>
internal class CompositeTerm : EntryCollection3
{
    /// <summary>
    /// Creates Dimension fresh base-field elements so that every later index from 0 to Dimension -
    /// 1 is valid.
    /// </summary>
    public CompositeTerm(Verifier field) : base(field)
    {
        Verifier source = field;

        for (int i = 0; i < source.Dimension; i++)
        {
            entries.Add(field.GetBaseField().CreateElement());
        }
    }

    /// <summary>
    /// Deep copy: every entry is Duplicated, so changing the copy never touches the entries of
    /// other.
    /// </summary>
    public CompositeTerm(CompositeTerm other) : base(((IElementState)other).Normalize())
    {
        for (int i = 0, count = other.Count; i < count; i++)
        {
            entries.Add(other.EntryAt(i).Duplicate());
        }
    }

    public override CipherContext Normalize()
    {
        return new NormalizedTerm(this);
    }

    public override CipherContext Duplicate()
    {
        return new CompositeTerm(this);
    }

    /// <summary>
    /// Copies every coefficient of value into this one in place; value must be a CompositeTerm with
    /// at least as many entries, or the cast or the indexing throws.
    /// </summary>
    public override CipherContext Combine(CipherContext value)
    {
        CompositeTerm source = (CompositeTerm)value;

        for (int i = 0; i < entries.Count; i++)
        {
            entries[i].Combine(source.entries[i]);
        }

        return this;
    }

    /// <summary>
    /// Only the constant coefficient gets the value and the higher ones are cleared, so the result
    /// lies in the base field.
    /// </summary>
    public override CipherContext Offset(int value)
    {
        entries[0].Offset(value);
        Verifier field = (Verifier)Owner;

        for (int i = 1; i < field.Dimension; i++)
        {
            entries[i].SetZero();
        }

        return this;
    }

    /// <summary>
    /// Same pattern as Offset, for a BigNumber.
    /// </summary>
    public override CipherContext Bind(BigNumber value)
    {
        entries[0].Bind(value);
        Verifier field = (Verifier)Owner;

        for (int i = 1; i < field.Dimension; i++)
        {
            entries[i].SetZero();
        }

        return this;
    }

    public override CipherContext NegateAll()
    {
        Verifier field = (Verifier)Owner;

        for (int i = 0; i < field.Dimension; i++)
        {
            entries[i].NegateAll();
        }

        return this;
    }

    public override CipherContext WriteTo(byte[] data, int offset, int count)
    {
        Verifier field = (Verifier)Owner;

        for (int i = 0; i < field.Dimension; i++)
        {
            entries[i].WriteTo(data, offset, count);
        }

        return this;
    }

    public override CipherContext SetZero()
    {
        Verifier field = (Verifier)Owner;

        for (int i = 0; i < field.Dimension; i++)
        {
            entries[i].SetZero();
        }

        return this;
    }

    /// <summary>
    /// True only when each of the Dimension coefficients is zero.
    /// </summary>
    public override bool IsZero
    {
        get
        {
            Verifier field = (Verifier)Owner;

            for (int i = 0; i < field.Dimension; i++)
            {
                if (!entries[i].IsZero)
                {
                    return false;
                }
            }

            return true;
        }
    }

    /// <summary>
    /// Leaves the shape that IsOne tests for: entry 0 reset and every higher entry zero.
    /// </summary>
    public override CipherContext Reset()
    {
        entries[0].Reset();
        Verifier field = (Verifier)Owner;

        for (int i = 1; i < field.Dimension; i++)
        {
            entries[i].SetZero();
        }

        return this;
    }

    public override bool IsOne
    {
        get
        {
            if (!entries[0].IsOne)
            {
                return false;
            }
            Verifier field = (Verifier)Owner;

            for (int i = 1; i < field.Dimension; i++)
            {
                if (!entries[i].IsZero)
                {
                    return false;
                }
            }

            return true;
        }
    }

    /// <summary>
    /// Embeds a single base-field value as the constant coefficient and clears the rest.
    /// </summary>
    public virtual CipherContext ApplyFirst(CipherContext value)
    {
        entries[0].Combine(value);
        Verifier field = (Verifier)Owner;

        for (int i = 1; i < field.Dimension; i++)
        {
            entries[i].SetZero();
        }

        return this;
    }

    public override CipherContext Conjugate()
    {
        Verifier field = (Verifier)Owner;

        for (int i = 0; i < field.Dimension; i++)
        {
            entries[i].Conjugate();
        }

        return this;
    }

    /// <summary>
    /// Squares in place; base-field Differentiate acts as squaring here, as Transform's placement
    /// of its result at index 2*row shows.
    /// </summary>
    public override CipherContext Differentiate()
    {
        CompositeTerm temp;
        Verifier field = (Verifier)Owner;
        CipherContext product12, product02, product01, square2;
        int dimension = field.Dimension;

        // For (a0, a1, a2) the full square has coefficients a0², 2a0a1, a1²+2a0a2, 2a1a2, a2²; the
        // last two land past the top power and are folded back below.
        if (dimension == 3)
        {
            temp = field.CreateElement();
            square2 = field.GetBaseField().CreateElement();
            product12 = field.GetBaseField().CreateElement();
            product01 = temp.entries[0];
            product02 = temp.entries[1];
            // product01 and product02 are temp's own entries, used as scratch until temp is
            // reloaded with a reduction term.
            product01.Combine(entries[0]).Multiply(entries[1]);
            product02.Combine(entries[0]).Multiply(entries[2]);
            // The order matters: a0 is used in both products above before being squared, and
            // product12 and square2 read a1 and a2 before those entries are overwritten.
            entries[0].Differentiate();
            product12.Combine(entries[1]).Multiply(entries[2]);
            square2.Combine(entries[2]).Differentiate();
            // entries[2] becomes a1², and doubling product02 below adds 2a0a2 to it; entries[1]
            // becomes 2a0a1.
            entries[2].Combine(entries[1]).Differentiate();
            entries[1].Combine(product01).Add(product01);
            product02.Add(product02);
            entries[2].Add(product02);
            // The x⁴ coefficient a2² scales ReductionTerms[1] and the x³ coefficient 2a1a2 scales
            // ReductionTerms[0]; both scaled vectors are added into this.
            temp.Combine((CipherContext)field.ReductionTerms[1]);
            temp.FillWith(square2);
            Add((CipherContext)temp);
            product12.Add(product12);
            temp.Combine((CipherContext)field.ReductionTerms[0]);
            temp.FillWith(product12);
            Add((CipherContext)temp);
            return this;
        }
        // For any other dimension, falls back to the general schoolbook square.
        Transform();
        return this;
    }

    /// <summary>
    /// Inverts in place by turning the coefficients into a polynomial, finding its inverse modulo
    /// the field modulus, and copying the coefficients back.
    /// </summary>
    public override CipherContext Detach()
    {
        Verifier field = (Verifier)Owner;
        // Load fills a ring element with this term's coefficients; SetFromVector clips or
        // zero-pads the result to Dimension entries.
        SetFromVector(ComputeGradient(((BlockSource)((IElementState)field.Modulus).Normalize().CreateElement()).Load(this) as BlockSource));
        return this;
    }

    public override CipherContext Clone()
    {
        foreach (CipherContext entry in entries)
        {
            entry.Clone();
        }
        return this;
    }

    /// <summary>
    /// Coefficient-wise add; value must be a CompositeTerm.
    /// </summary>
    public override CipherContext Add(CipherContext value)
    {
        CompositeTerm other = (CompositeTerm)value;
        Verifier field = (Verifier)Owner;

        for (int i = 0; i < field.Dimension; i++)
        {
            entries[i].Add(other.entries[i]);
        }

        return this;
    }

    /// <summary>
    /// Coefficient-wise Assign with the matching entry of value.
    /// </summary>
    public override CipherContext Assign(CipherContext value)
    {
        Verifier field = (Verifier)Owner;
        CompositeTerm other = (CompositeTerm)value;

        for (int i = 0; i < field.Dimension; i++)
        {
            entries[i].Assign(other.entries[i]);
        }

        return this;
    }

    /// <summary>
    /// Multiplies in place by value, whose coefficients are read through IIndexed.
    /// </summary>
    public override CipherContext Multiply(CipherContext value)
    {
        Verifier field = (Verifier)Owner;
        int column;
        CompositeTerm temp;
        int row, reductionIndex, index;
        CipherContext product;
        IIndexed factors = (IIndexed)value;
        CipherContext[] overflow;
        CompositeTerm result;
        CipherContext cross, high;
        int split;
        int dimension = field.Dimension;

        // For dimension 3, ApplyStep builds the product's lower three coefficients in place and
        // returns the x³ and x⁴ coefficients in cross and high, which are folded back through
        // ReductionTerms[0] and [1].
        if (dimension == 3)
        {
            temp = field.CreateElement();
            cross = field.GetBaseField().CreateElement();
            high = field.GetBaseField().CreateElement();
            // temp.entries serve as ApplyStep's scratch; they are overwritten when temp takes a
            // reduction term.
            ApplyStep(entries, cross, high, entries, factors.EntryList(), temp.entries);
            ((CompositeTerm)temp.Combine((CipherContext)field.ReductionTerms[0])).FillWith(cross);
            Add((CipherContext)temp);
            ((CompositeTerm)temp.Combine((CipherContext)field.ReductionTerms[1])).FillWith(high);
            Add((CipherContext)temp);
            return this;
        }
        // A product of two Dimension-length values reaches power 2·Dimension - 2, so Dimension - 1
        // overflow slots cover powers Dimension up to that maximum.
        overflow = new CipherContext[field.Dimension - 1];
        {
            index = 0;
            int overflowCount = field.Dimension - 1;
            for (; index < overflowCount; index++)
            {
                overflow[index] = field.GetBaseField().CreateElement().SetZero();
            }
        }
        result = field.CreateElement();
        temp = field.CreateElement();
        product = field.GetBaseField().CreateElement();

        // split is the first column whose product lands past the top power. Example with Dimension
        // 4 and row 2: split is 2, so columns 0 and 1 go to result indices 2 and 3, and columns 2
        // and 3 go to overflow 0 and 1.
        for (row = 0; row < field.Dimension; row++)
        {
            split = field.Dimension - row;
            column = 0;
            for (; column < split; column++)
            {
                product.Combine(entries[row]).Multiply(factors.EntryAt(column));
                result.entries[row + column].Add(product);
            }
            for (; column < field.Dimension; column++)
            {
                product.Combine(entries[row]).Multiply(factors.EntryAt(column));
                overflow[column - split].Add(product);
            }
        }
        {
            // Each overflow coefficient for power Dimension + i scales a copy of
            // ReductionTerms[i], which is added into result.
            reductionIndex = 0;
            int reductionCount = field.Dimension - 1;
            for (; reductionIndex < reductionCount; reductionIndex++)
            {
                ((CompositeTerm)temp.Combine((CipherContext)field.ReductionTerms[reductionIndex])).FillWith(overflow[reductionIndex]);
                result.Add((CipherContext)temp);
            }
        }
        // The product is built in a separate result so that this keeps its original coefficients
        // until every product has been read.
        Combine((CipherContext)result);
        return this;
    }

    /// <summary>
    /// Adds the value to each of the Dimension coefficients.
    /// </summary>
    public override CipherContext Add(int value)
    {
        Verifier field = (Verifier)Owner;

        for (int i = 0; i < field.Dimension; i++)
        {
            entries[i].Add(value);
        }

        return this;
    }

    public override CipherContext Add(BigNumber value)
    {
        Verifier field = (Verifier)Owner;

        for (int i = 0; i < field.Dimension; i++)
        {
            entries[i].Add(value);
        }

        return this;
    }

    /// <summary>
    /// Converts the exponent to a BigNumber and uses the BigNumber overload with no cancellation.
    /// </summary>
    public override CipherContext Power(CipherContext exponent)
    {
        BigNumber value = exponent.ToBigNumber();
        CancellationToken cancellationToken = default(CancellationToken);
        CompositeTerm result = (CompositeTerm)Power(value, cancellationToken);
        return result;
    }

    /// <summary>
    /// Searches for a value whose square equals this and stores it in this. Each attempt raises the
    /// linear polynomial to the power exponent, working modulo x² - this.
    /// </summary>
    public override CipherContext Decompose()
    {
        Verifier field = (Verifier)Owner;
        Hasher ring = new Hasher(field.GetCoefficientField(), Owner);
        BlockSource modulus = ring.CreateElement();
        BlockSource linear = ring.CreateElement();
        BlockSource power = ring.CreateElement();
        CipherContext candidate = field.CreateElement();

        modulus.Resize(3);
        modulus.EntryAt(2).Reset();
        modulus.EntryAt(0).Combine((CipherContext)this).Clone();
        CipherContext high, low, seed;
        int bit;
        // Half of order minus one; for an order of 11 this is 5.
        BigNumber exponent = Owner.GetOrder().Subtract(BigNumber.One).Divide(BigNumber.Two);

        while (true)
        {
            linear.Resize(2);
            linear.EntryAt(1).Reset();
            // linear is the polynomial of degree one whose leading entry is reset and whose
            // constant entry, seed, has been put through NegateAll on each pass.
            seed = linear.EntryAt(0);
            seed.NegateAll();
            candidate.Combine(seed).Multiply(seed);
            // If seed squared already matches, seed is the root and the polynomial power is
            // skipped.
            if (candidate.Equals((CipherContext)this))
            {
                Combine(seed);
                return this;
            }
            // Square-and-multiply runs over the exponent bits from the highest down, squaring at
            // every bit and multiplying by linear where the bit is set.
            power.Reset();
            for (bit = exponent.GetBitLength() - 1; bit >= 0; bit--)
            {
                power.Multiply((CipherContext)power);
                // Replaces x² by this: the degree-2 coefficient h is added to the constant as
                // h·this, then the polynomial is cut back to degree one.
                if (((EntryCollection3)power).Degree() == 2)
                {
                    low = power.EntryAt(0);
                    high = power.EntryAt(2);
                    candidate.Combine(high).Multiply((CipherContext)this);
                    low.Add(candidate);
                    power.Resize(2);
                    power.Trim();
                }
                if (exponent.TestBit(bit))
                {
                    power.Multiply((CipherContext)linear);
                    if (((EntryCollection3)power).Degree() == 2)
                    {
                        low = power.EntryAt(0);
                        high = power.EntryAt(2);
                        candidate.Combine(high).Multiply((CipherContext)this);
                        low.Add(candidate);
                        power.Resize(2);
                        power.Trim();
                    }
                }
            }
            // With power = u + v·x, the candidate is (u + reset value) · v⁻¹. It is accepted only
            // if its square equals this; otherwise the loop tries again.
            if (((EntryCollection3)power).Degree() >= 1)
            {
                candidate.Reset();
                low = power.EntryAt(0);
                high = power.EntryAt(1);
                low.Add(candidate);
                candidate.Combine(high).Detach();
                candidate.Multiply(low);
                high.Combine(candidate).Multiply(candidate);
                if (high.Equals((CipherContext)this))
                {
                    break;
                }
            }
        }
        Combine(candidate);

        return this;
    }

    /// <summary>
    /// Euler-style test: a copy is raised to (order - 1) / 2 and the result must be one. The copy
    /// leaves this unchanged.
    /// </summary>
    public override bool IsSquare
    {
        get
        {
            Verifier field = (Verifier)Owner;
            BigNumber exponent = Owner.GetOrder().Subtract(BigNumber.One).Divide(BigNumber.Two);
            bool result = ((AsyncQuery)field.CreateElement().Combine((CipherContext)this)).Power(exponent, default(CancellationToken)).IsOne;
            return result;
        }
    }

    /// <summary>
    /// Takes the sign of the lowest non-zero coefficient, scanning from entry 0; an all-zero value
    /// gives 0.
    /// </summary>
    public override int Sign
    {
        get
        {
            int sign = 0;
            for (int i = 0, count = entries.Count; i < count; i++)
            {
                sign = entries[i].Sign;
                if (sign != 0)
                {
                    break;
                }
            }
            return sign;
        }
    }

    public override bool Equals(object obj)
    {
        return IsEqualTo(obj as CompositeTerm);
    }

    public override bool Equals(CipherContext other)
    {
        return IsEqualTo((object)other as CompositeTerm);
    }

    /// <summary>
    /// Equal when both have the same entry count and the first Dimension coefficients compare
    /// equal; null or a non-CompositeTerm gives false.
    /// </summary>
    private bool IsEqualTo(CompositeTerm other)
    {
        if (object.ReferenceEquals(this, other))
        {
            return true;
        }

        if (other == null)
        {
            return false;
        }
        int count = entries.Count;
        int otherCount = other.entries.Count;

        if (count != otherCount)
        {
            return false;
        }

        for (int i = 0; i < ((Verifier)Owner).Dimension; i++)
        {
            if (!entries[i].Equals(other.entries[i]))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Starts at 31 and XORs the entries' hashes, so terms that Equals treats as equal hash alike.
    /// </summary>
    public override int GetHashCode()
    {
        int hash = 31;
        foreach (CipherContext entry in entries)
        {
            hash ^= entry.GetHashCode();
        }
        return hash;
    }

    public override int ReadFrom(byte[] data)
    {
        return Measure(data, 0);
    }

    /// <summary>
    /// Reads the coefficients one after another, each starting where the previous one stopped, and
    /// returns the total number of bytes consumed.
    /// </summary>
    public override int Measure(byte[] data, int offset)
    {
        int position = offset;
        for (int i = 0, count = entries.Count; i < count; i++)
        {
            position += entries[i].Measure(data, position);
        }
        return position - offset;
    }

    /// <summary>
    /// Writes fixed-size blocks, one per entry; with a base length of 32 and three entries, entry 2
    /// goes to bytes 64 to 95. Owner's byte length must cover every block, or BlockCopy throws.
    /// </summary>
    public override byte[] ToByteArray()
    {
        Verifier field = (Verifier)Owner;
        byte[] result = new byte[Owner.GetByteLength()];
        int chunkSize = field.GetBaseField().GetByteLength();
        int position = 0;
        int i = 0;
        int count = entries.Count;
        while (i < count)
        {
            Buffer.BlockCopy(entries[i].ToByteArray(), 0, result, position, chunkSize);
            i++;
            position += chunkSize;
        }
        return result;
    }

    /// <summary>
    /// Only the constant coefficient is converted; higher coefficients are ignored.
    /// </summary>
    public override BigNumber ToBigNumber()
    {
        return entries[0].ToBigNumber();
    }

    /// <summary>
    /// Appends each entry and a separator after it, then closes with ']'.
    /// </summary>
    public override string ToString()
    {
        StringBuilder builder = new StringBuilder(StringTable4.GetString(-662501296));
        foreach (CipherContext entry in entries)
        {
            builder.Append((object)entry).Append(StringTable4.GetString(-662455253));
        }
        builder.Append(']');
        return builder.ToString();
    }

    /// <summary>
    /// Copies at most Dimension coefficients from the vector and zeroes the rest. For example, a
    /// vector of two with Dimension 3 fills entries 0 and 1 and clears entry 2; coefficients past
    /// Dimension are dropped.
    /// </summary>
    public CipherContext SetFromVector(BlockSource source)
    {
        Verifier field = (Verifier)Owner;
        int count = ((EntryCollection3)source).EntryList().Count;
        if (count > field.Dimension)
        {
            count = field.Dimension;
        }
        int i = 0;
        for (; i < count; i++)
        {
            entries[i].Combine(((EntryCollection3)source).EntryList()[i]);
        }
        for (; i < field.Dimension; i++)
        {
            entries[i].SetZero();
        }
        return this;
    }

    /// <summary>
    /// Scales every coefficient by the same base-field factor; the reduction steps use this to
    /// weight a reduction term.
    /// </summary>
    public CipherContext FillWith(CipherContext factor)
    {
        for (int i = 0, count = entries.Count; i < count; i++)
        {
            entries[i].Multiply(factor);
        }
        return this;
    }

    /// <summary>
    /// General schoolbook square: each diagonal square goes to index 2·row, and each cross product
    /// is doubled once rather than being computed twice.
    /// </summary>
    protected void Transform()
    {
        int row;
        CipherContext product;
        int column, dimension;
        Verifier field = (Verifier)Owner;
        List<CipherContext> source = entries;
        dimension = field.Dimension;
        CipherContext[] overflow = new CipherContext[dimension - 1];

        row = 0;

        for (; row < dimension - 1; row++)
        {
            overflow[row] = field.GetBaseField().CreateElement().SetZero();
        }
        CompositeTerm result = field.CreateElement();
        int square;
        List<CipherContext> target = result.entries;
        CompositeTerm temp = field.CreateElement();
        product = field.GetBaseField().CreateElement();

        row = 0;

        for (; row < dimension; row++)
        {
            // With Dimension 4, row 2 squares to index 4, which goes to overflow 0; row 3 squares
            // to index 6, which goes to overflow 2.
            square = 2 * row;
            product.Combine(source[row]).Differentiate();
            if (square < dimension)
            {
                target[square].Add(product);
            } else
            {
                overflow[square - dimension].Add(product);
            }
            column = row + 1;
            // The limit dimension - row keeps row + column below dimension; the next loop sends
            // the remaining columns to overflow[row + column - dimension].
            for (; column < dimension - row; column++)
            {
                product.Combine(source[row]).Multiply(source[column]);
                product.Add(product);
                target[row + column].Add(product);
            }
            for (; column < dimension; column++)
            {
                product.Combine(source[row]).Multiply(source[column]);
                product.Add(product);
                overflow[row + column - dimension].Add(product);
            }
        }
        // Folds the overflow coefficients back through ReductionTerms exactly as in Multiply.
        row = 0;
        for (; row < dimension - 1; row++)
        {
            ((CompositeTerm)temp.Combine((CipherContext)field.ReductionTerms[row])).FillWith(overflow[row]);
            result.Add((CipherContext)temp);
        }
        Combine((CipherContext)result);
    }

    /// <summary>
    /// Three-term product using pair sums: three sums of pairs and three direct products replace
    /// the nine products of the schoolbook method. Target may be the same list as left.
    /// </summary>
    protected void ApplyStep(List<CipherContext> target, CipherContext cross, CipherContext high, List<CipherContext> left, List<CipherContext> right, List<CipherContext> scratch)
    {
        CipherContext sum12 = scratch[0];
        CipherContext sum02 = scratch[1];
        CipherContext sum01 = scratch[2];
        // Every read of left that needs left[0] or left[1] comes before the writes to target[0]
        // and target[1]. left[2] is read for the last time at the a2·b2 product, before target[2]
        // is overwritten.
        cross.Combine(left[0]).Add(left[1]);
        high.Combine(right[0]).Add(right[1]);
        sum01.Combine(cross).Multiply(high);
        cross.Combine(left[0]).Add(left[2]);
        high.Combine(right[0]).Add(right[2]);
        sum02.Combine(cross).Multiply(high);
        cross.Combine(left[1]).Add(left[2]);
        high.Combine(right[1]).Add(right[2]);
        sum12.Combine(cross).Multiply(high);
        target[1].Combine(left[1]).Multiply(right[1]);
        target[0].Combine(left[0]).Multiply(right[0]);
        high.Combine(left[2]).Multiply(right[2]);
        // With Assign subtracting, cross becomes (a1+a2)(b1+b2) - a1b1 - a2b2 = a1b2 + a2b1, the
        // x³ coefficient, and high keeps a2b2, the x⁴ coefficient.
        cross.Combine(target[1]).Add(high);
        cross.Combine(sum12.Duplicate().Assign(cross));
        target[2].Combine(high).Add(target[0]);
        sum02.Assign(target[2]);
        // target[2] becomes a1b1 + a0b2 + a2b0, with sum02 first reduced by a0b0 + a2b2.
        target[2].Combine(target[1]).Add(sum02);
        sum01.Assign(target[0]);
        // The slot is replaced by a new object holding (a0+a1)(b0+b1) - a0b0 - a1b1, so the list
        // no longer holds the old entry for index 1.
        target[1] = sum01.Duplicate().Assign(target[1]);
    }

    /// <summary>
    /// Extended Euclidean loop over polynomials: current tracks the multiplier of value, and the
    /// last non-zero remainder ends up in divisor. For a constant value c, the first remainder is
    /// zero, current stays one, and the result is c⁻¹.
    /// </summary>
    protected BlockSource ComputeGradient(BlockSource value)
    {
        Hasher ring = (Hasher)((IElementState)value).Normalize();
        BlockSource quotient = ring.CreateElement();
        BlockSource previous = ring.CreateZero();
        BlockSource current = ring.CreateOne();
        BlockSource next = ring.CreateElement();
        BlockSource divisor, remainder;
        BlockSource dividend = ((IElementState)((Verifier)Owner).Modulus).Duplicate() as BlockSource;
        divisor = ((IElementState)value).Duplicate() as BlockSource;
        remainder = ring.CreateElement();
        CipherContext scale = ring.GetBaseField().CreateElement();

        while (true)
        {
            PolynomialArithmetic.DivRem((CipherContext)quotient, (CipherContext)remainder, dividend, divisor);
            if (((IElementState)remainder).IsZero)
            {
                break;
            }
            next.Combine((CipherContext)current).Multiply((CipherContext)quotient);
            // With Assign subtracting, this yields next = previous - current·quotient, the usual
            // Bezout coefficient update.
            next.Combine(((IElementState)previous).Duplicate().Assign((CipherContext)next));
            previous.Combine((CipherContext)current);
            current.Combine((CipherContext)next);
            dividend.Combine((CipherContext)divisor);
            divisor.Combine((CipherContext)remainder);
        }
        // The result is scaled by the inverse of the constant coefficient of the final divisor, so
        // that current·value reduces to one.
        scale.Combine(divisor.EntryAt(0)).Detach();
        return PolynomialArithmetic.Scale(scale, current);
    }
}

/// <summary>
/// Base for visitors that combine two item collections over a shared field context.
/// </summary>
internal abstract class OperatorBase : IVisitor3
{
    protected readonly IFieldContext Context;

    public abstract CipherContext Combine(IItemCollection first, IItemCollection second, CancellationToken cancellationToken = default(CancellationToken));

    public abstract void Apply(CipherContext value);

    protected OperatorBase(IFieldContext context)
    {
        Context = context;
    }

    /// <summary>
    /// If third holds z, first is multiplied by z⁻² and second by z⁻³, and then third and fourth
    /// are reset. fifth is scratch, and its old contents are lost.
    /// </summary>
    protected void UpdateStep(CipherContext first, CipherContext second, CipherContext third, CipherContext fourth, CipherContext fifth)
    {
        // Detach inverts third in place, so third holds z⁻¹ by the next line, which multiplies
        // fifth from z⁻² up to z⁻³.
        first.Multiply(fifth.Combine(third.Detach()).Differentiate());
        second.Multiply(fifth.Multiply(third));
        third.Reset();
        fourth.Reset();
    }
}

/*
 * Holds a string key, four Guid values and two optional byte arrays, exposed through get and set
 * methods. Create starts a record from the product id, and Clone makes a shallow copy through the
 * protected copy constructor. Equality, hashing and the debug string all run over the same fixed
 * field order: type, key, the four ids, payload, signature. The arrays are only ever passed on as
 * references, so every copy and every deconstruction shares them.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;

sealed class ActivationRecord : IEquatable<ActivationRecord>
{
    /// <summary>
    /// The field is readonly, but the init accessor on Key can still replace it inside an object
    /// initializer.
    /// </summary>
    readonly string key;
    Guid firstId;
    Guid secondId;
    Guid thirdId;
    Guid fourthId;
    byte[]? payload;
    byte[]? signature;

    public ActivationRecord(string key, Guid firstId, Guid secondId, Guid thirdId, Guid fourthId, byte[]? payload, byte[]? signature)
    {
        this.key = key;
        this.firstId = firstId;
        this.secondId = secondId;
        this.thirdId = thirdId;
        this.fourthId = fourthId;
        this.payload = payload;
        this.signature = signature;
    }

    /// <summary>
    /// Copies the array references rather than their contents, so a clone and its original share
    /// one payload and one signature array.
    /// </summary>
    protected ActivationRecord(ActivationRecord original)
    {
        key = original.key;
        firstId = original.firstId;
        secondId = original.secondId;
        thirdId = original.thirdId;
        fourthId = original.fourthId;
        payload = original.payload;
        signature = original.signature;
    }

    /// <summary>
    /// Equals and GetHashCode fold this in, so a record only matches objects that report the same
    /// type.
    /// </summary>
    protected Type ObjectType
    {
        get { return typeof(ActivationRecord); }
    }

    public string Key
    {
        get { return key; }
        init { key = value; }
    }

    public Guid GetFirstId()
    {
        return firstId;
    }

    public void SetFirstId(Guid value)
    {
        firstId = value;
    }

    public Guid GetSecondId()
    {
        return secondId;
    }

    public void SetSecondId(Guid value)
    {
        secondId = value;
    }

    public Guid GetThirdId()
    {
        return thirdId;
    }

    public void SetThirdId(Guid value)
    {
        thirdId = value;
    }

    public Guid GetFourthId()
    {
        return fourthId;
    }

    public void SetFourthId(Guid value)
    {
        fourthId = value;
    }

    public byte[]? GetPayload()
    {
        return payload;
    }

    public void SetPayload(byte[]? value)
    {
        payload = value;
    }

    public byte[]? GetSignature()
    {
        return signature;
    }

    public void SetSignature(byte[]? value)
    {
        signature = value;
    }

    /// <summary>
    /// The first id comes from ConfigDefaults.Product.Id, the other ids stay Guid.Empty, and
    /// payload and signature start null for the setters to fill.
    /// </summary>
    public static ActivationRecord Create(string key)
    {
        return new ActivationRecord(key, ConfigDefaults.Product.Id, default, default, default, null, null);
    }

    public override string ToString()
    {
        // AppendFields always returns true, so a space always comes before the closing brace.
        var builder = new StringBuilder(StringTable4.GetString(-662161715));
        builder.Append(StringTable4.GetString(-662413970));
        if (AppendFields(builder))
            builder.Append(' ');
        builder.Append('}');
        return builder.ToString();
    }

    protected bool AppendFields(StringBuilder builder)
    {
        // Throws InsufficientExecutionStackException when the thread is near the end of its stack,
        // rather than letting a deep formatting call overflow it.
        RuntimeHelpers.EnsureSufficientExecutionStack();
        builder.Append(StringTable4.GetString(-662161706));
        builder.Append(Key);
        builder.Append(StringTable4.GetString(-662119798));
        builder.Append(GetFirstId().ToString());
        builder.Append(StringTable4.GetString(-662161695));
        builder.Append(GetSecondId().ToString());
        builder.Append(StringTable4.GetString(-662161675));
        builder.Append(GetThirdId().ToString());
        builder.Append(StringTable4.GetString(-662161773));
        builder.Append(GetFourthId().ToString());
        builder.Append(StringTable4.GetString(-662161730));
        // Append(object) uses the array's ToString, so a non-null array shows as its type name,
        // not its bytes, and a null one appends nothing.
        builder.Append((object?)GetPayload());
        builder.Append(StringTable4.GetString(-662161598));
        builder.Append((object?)GetSignature());
        return true;
    }

    public static bool operator !=(ActivationRecord? left, ActivationRecord? right)
    {
        return !(left == right);
    }

    /// <summary>
    /// Returns true for the same instance or for two nulls, and false for a null left with a
    /// non-null right; every other case goes to Equals.
    /// </summary>
    public static bool operator ==(ActivationRecord? left, ActivationRecord? right)
    {
        if (ReferenceEquals(left, right))
            return true;
        if (left is null)
            return false;
        return left.Equals(right);
    }

    public override int GetHashCode()
    {
        // Each step adds a field's hash to the running value and multiplies by a fixed constant,
        // so field order matters; the arrays add their reference hash, not a hash of their
        // contents.
        int hash = EqualityComparer<Type>.Default.GetHashCode(ObjectType) * -1521134295;
        hash = (hash + EqualityComparer<string>.Default.GetHashCode(key)) * -1521134295;
        hash = (hash + EqualityComparer<Guid>.Default.GetHashCode(firstId)) * -1521134295;
        hash = (hash + EqualityComparer<Guid>.Default.GetHashCode(secondId)) * -1521134295;
        hash = (hash + EqualityComparer<Guid>.Default.GetHashCode(thirdId)) * -1521134295;
        hash = (hash + EqualityComparer<Guid>.Default.GetHashCode(fourthId)) * -1521134295;
        hash = (hash + EqualityComparer<byte[]?>.Default.GetHashCode(payload)) * -1521134295;
        return hash + EqualityComparer<byte[]?>.Default.GetHashCode(signature);
    }

    public override bool Equals(object? obj)
    {
        // An argument of another type becomes null through as, which gives false.
        return Equals(obj as ActivationRecord);
    }

    public bool Equals(ActivationRecord? other)
    {
        if (ReferenceEquals(this, other))
            return true;
        if (other is null)
            return false;

        // The default comparer checks arrays by reference, so two records whose equal bytes sit in
        // separate arrays are not equal.
        return
            ObjectType == other.ObjectType &&
            EqualityComparer<string>.Default.Equals(key, other.key) &&
            EqualityComparer<Guid>.Default.Equals(firstId, other.firstId) &&
            EqualityComparer<Guid>.Default.Equals(secondId, other.secondId) &&
            EqualityComparer<Guid>.Default.Equals(thirdId, other.thirdId) &&
            EqualityComparer<Guid>.Default.Equals(fourthId, other.fourthId) &&
            EqualityComparer<byte[]?>.Default.Equals(payload, other.payload) &&
            EqualityComparer<byte[]?>.Default.Equals(signature, other.signature);
    }

    public ActivationRecord Clone()
    {
        return new ActivationRecord(this);
    }

    /// <summary>
    /// The arrays come out as the same references the record holds.
    /// </summary>
    public void Deconstruct(out string key, out Guid firstId, out Guid secondId, out Guid thirdId, out Guid fourthId, out byte[]? payload, out byte[]? signature)
    {
        key = Key;
        firstId = GetFirstId();
        secondId = GetSecondId();
        thirdId = GetThirdId();
        fourthId = GetFourthId();
        payload = GetPayload();
        signature = GetSignature();
    }
}

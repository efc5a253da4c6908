using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;

/// <summary>
/// Holds an owner, a kind, a start position and a length.
/// </summary>
internal sealed class RopeLocator : IEquatable<RopeLocator>
{
    #region 实现变量

    /// <summary>
    /// Equality and hashing use every field, so changing a field of a locator kept in a hash set or
    /// dictionary key loses it there.
    /// </summary>
    private OwnerRef owner;
    private CacheKey kind;
    private int start;
    private int length;

    #endregion

    #region 函数构造

    /// <summary>
    /// 创建一个新的实例 <see cref="RopeLocator"/>.
    /// </summary>
    public RopeLocator(OwnerRef owner, CacheKey kind, int start, int length)
    {
        this.owner = owner;
        this.kind = kind;
        this.start = start;
        this.length = length;
    }

    /// <summary>
    /// 拷贝创建一个新的实例 <see cref="RopeLocator"/>.
    /// </summary>
    /// <param name="node"></param>
    private RopeLocator(RopeLocator node)
    {
        owner = node.owner;
        kind = node.kind;
        start = node.start;
        length = node.length;
    }

    #endregion

    #region 属性和方法

    /// <summary>
    /// Gets the type of <see cref="RopeLocator"/>.
    /// </summary>
    Type Type => typeof(RopeLocator);

    public OwnerRef GetOwner() => this.owner;

    public void SetOwner(OwnerRef value)
    {
        this.owner = value;
    }

    public CacheKey GetKind() => this.kind;

    public void SetKind(CacheKey value)
    {
        this.kind = value;
    }

    public int GetStart() => this.start;

    public void SetStart(int value)
    {
        this.start = value;
    }

    public int GetLength() => this.length;

    public void SetLength(int value)
    {
        this.length = value;
    }

    /// <summary>
    /// Returns a string that represents the current object.
    /// </summary>
    /// <returns>
    /// A string that represents the current object.
    /// </returns>
    public override string ToString()
    {
        return base.ToString();
    }

    /// <summary>
    /// Every label reads "arrayFrom" except the last; the output has no closing bracket, and
    /// ToString does not call this method.
    /// </summary>
    private bool PrintMembers(StringBuilder sb)
    {
        RuntimeHelpers.EnsureSufficientExecutionStack();
        sb.Append("[ arrayFrom: ");
        sb.Append(GetOwner().ToString());
        sb.Append(", arrayFrom: ");
        sb.Append(GetKind().ToString());
        sb.Append(", arrayFrom: ");
        sb.Append(GetStart().ToString());
        sb.Append(", numberOfocters: ");
        sb.Append(GetLength().ToString());

        return true;
    }

    #endregion

    #region 实现

    #region 操作

    /// <summary>
    /// Determines whether the specified objects are not equal.
    /// </summary>
    /// <param name="left">
    /// A left-side argument of the comparison operation.
    /// </param>
    /// <param name="right">
    /// A right-side argument of the comparison operation.
    /// </param>
    /// <returns>
    /// True if specified objects are not equal.
    /// </returns>
    public static bool operator !=(RopeLocator left, RopeLocator right)
    {
        return !(left == right);
    }

    /// <summary>
    /// Determines whether the specified objects are equal.
    /// </summary>
    /// <param name="left">
    /// A left-side argument of the comparison operation.
    /// </param>
    /// <param name="right">
    /// A right-side argument of the comparison operation.
    /// </param>
    /// <returns>
    /// True if specified objects are equal.
    /// </returns>
    public static bool operator ==(RopeLocator left, RopeLocator right)
    {
        // Reference equality first covers both sides being null.
        if ((object)left == right)
            return true;

        if ((object)left == null)
            return false;

        return left.Equals(right);
    }

    #endregion

    /// <summary>
    /// Gets the hash code of this instance.
    /// </summary>
    /// <returns>
    /// The hash code of this instance.
    /// </returns>
    public override int GetHashCode() =>
        ((((EqualityComparer<Type>.Default.GetHashCode(Type) * -1521134295 +
        EqualityComparer<OwnerRef>.Default.GetHashCode(owner)) * -1521134295 +
        EqualityComparer<CacheKey>.Default.GetHashCode(kind)) * -1521134295 +
        EqualityComparer<int>.Default.GetHashCode(start)) * -1521134295 +
        EqualityComparer<int>.Default.GetHashCode(length));

    /// <summary>
    /// Returns a value indicating whether this instance is equal to the specified object.
    /// </summary>
    /// <param name="obj">
    /// An object to compare to this instance.
    /// </param>
    /// <returns>
    /// True if the specified object is equal to this instance; otherwise, false.
    /// </returns>
    public override bool Equals(object obj) =>
        Equals(obj as RopeLocator);

    /// <summary>
    /// Returns a value indicating whether this instance is equal to the specified <see cref="RopeLocator"/> instance.
    /// </summary>
    /// <param name="instance">
    /// A <see cref="RopeLocator"/> instance to compare to this instance.
    /// </param>
    /// <returns>
    /// True if the specified <see cref="RopeLocator"/> instance is equal to this instance; otherwise, false. 
    /// </returns>
    public bool Equals(RopeLocator instance)
    {
        if ((object)this == instance)
            return true;

        if ((object)instance == null)
            return false;

        return
            Type == instance.Type &&
            EqualityComparer<OwnerRef>.Default.Equals(this.owner, instance.owner) &&
            EqualityComparer<CacheKey>.Default.Equals(this.kind, instance.kind) &&
            EqualityComparer<int>.Default.Equals(this.start, instance.start) &&
            EqualityComparer<int>.Default.Equals(this.length, instance.length);
    }

    /// <summary>
    /// Returns a new instance that is a copy of this instance.
    /// </summary>
    public RopeLocator Clone()
    {
        // Produces a shallow copy: owner and kind are copied by assignment, so any reference
        // fields in them stay shared.
        return new RopeLocator(this);
    }

    /// <summary>
    /// Deconstructs this instance to its members.
    /// </summary>
    public void Deconstruct(
        out OwnerRef owner,
        out CacheKey kind,
        out int start,
        out int length)
    {
        owner = GetOwner();
        kind = GetKind();
        start = GetStart();
        length = GetLength();
    }

    #endregion
}

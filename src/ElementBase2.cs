/*
 * Holds an element's parent link, flag word and status, plus active and modified bits kept in the
 * bit vector inherited from BaseElement. The Has* queries run lazily cached predicates through
 * MatchesAny, which tests either the element itself or each item of a CommandLineParser2
 * container. The insertion checks consult the parent's state before running a predicate.
 * UpdateFlags sets the modified bit, and only when the access bits change.
 */
using System;
using System.Collections.Specialized;

internal abstract partial class ElementBase2 : BaseElement, IDocumentBase, IChildCollection, IPackageInfo, IProductInfo, IAnnotated, ICommandHost
{
    /// <summary>
    /// Every bit here is also in AccessFlagsMask, so HasNoSuppressFlags tests a subset of the bits
    /// UpdateFlags manages.
    /// </summary>
    private const ElementFlags SuppressFlagsMask = (ElementFlags)0x10000043;
    private const ElementFlags AccessFlagsMask = (ElementFlags)0x30000043;
    private const ElementFlags LockedFlag = (ElementFlags)0x400;

    private ComposablePart parent;
    private ElementFlags flags;
    private ElementStatus status;
    /// <summary>
    /// CreateMask(previous) yields the bit just above the previous mask, so activeBit takes the
    /// first bit after BaseElement's own and modifiedBit the next one; both index
    /// values_underlying.
    /// </summary>
    private static readonly int activeBit = BitVector32.CreateMask(BaseElement.LastMask);
    private static readonly int modifiedBit = BitVector32.CreateMask(activeBit);
    protected static readonly int ModifiedBit = modifiedBit;

    public ComposablePart GetParent()
    {
        ComposablePart result = this.parent;
        return result;
    }

    protected void SetParent(ComposablePart value)
    {
        parent = value;
    }

    /// <summary>
    /// The parent doubles as the license; with no parent this returns null.
    /// </summary>
    ILicense IDocumentBase.GetLicense()
    {
        ComposablePart result = this.GetParent();
        return result;
    }

    public ElementFlags GetFlags()
    {
        ElementFlags result = this.flags;
        return result;
    }

    protected void SetFlags(ElementFlags value)
    {
        flags = value;
    }

    public ElementStatus GetStatus()
    {
        ElementStatus result = this.status;
        return result;
    }

    protected void SetStatus(ElementStatus value)
    {
        status = value;
    }

    public bool IsActive()
    {
        bool result = this.values_underlying[activeBit];
        return result;
    }

    public void SetActive(bool value)
    {
        values_underlying[activeBit] = value;
    }

    public bool HasNoSuppressFlags()
    {
        // True when none of the SuppressFlagsMask bits are set; other flag bits don't matter.
        bool result = (this.GetFlags() & SuppressFlagsMask) == 0;
        return result;
    }

    public bool HasMatchingElement()
    {
        // The delegate is built on first use and stored in PredicateCache, so later calls reuse
        // it; each Has* query follows this pattern.
        Func<IDocumentBase, bool> predicate = PredicateCache.ElementPredicate;
        if (predicate == null)
        {
            predicate = new Func<IDocumentBase, bool>(PredicateCache.Instance.MatchesElement);
            PredicateCache.ElementPredicate = predicate;
        }

        return this.MatchesAny(predicate);
    }

    public bool HasMatchingDescendant()
    {
        Func<IDocumentBase, bool> predicate = PredicateCache.DescendantPredicate;
        if (predicate == null)
        {
            predicate = new Func<IDocumentBase, bool>(PredicateCache.Instance.MatchesDescendant);
            PredicateCache.DescendantPredicate = predicate;
        }

        return this.MatchesAny(predicate);
    }

    public bool HasMatchingAncestor()
    {
        Func<IDocumentBase, bool> predicate = PredicateCache.AncestorPredicate;
        if (predicate == null)
        {
            predicate = new Func<IDocumentBase, bool>(PredicateCache.Instance.MatchesAncestor);
            PredicateCache.AncestorPredicate = predicate;
        }

        return this.MatchesAny(predicate);
    }

    public bool HasMatchingSibling()
    {
        Func<IDocumentBase, bool> predicate = PredicateCache.SiblingPredicate;
        if (predicate == null)
        {
            predicate = new Func<IDocumentBase, bool>(PredicateCache.Instance.MatchesSibling);
            PredicateCache.SiblingPredicate = predicate;
        }

        return this.MatchesAny(predicate);
    }

    public bool CanInsertAfter()
    {
        // Only a visible parent allows the sibling check; otherwise the result is false without
        // running any predicate.
        if (this.GetParent().IsVisible())
        {
            bool result = this.HasMatchingSibling();
            return result;
        }

        return false;
    }

    public bool CanInsertBefore()
    {
        // Unlike CanInsertAfter, this gate uses the parent's expired state and the preceding
        // predicate.
        if (this.GetParent().IsExpired())
        {
            bool result = this.HasMatchingPreceding();
            return result;
        }

        return false;
    }

    private bool HasMatchingPreceding()
    {
        Func<IDocumentBase, bool> predicate = PredicateCache.PrecedingPredicate;
        if (predicate == null)
        {
            predicate = new Func<IDocumentBase, bool>(PredicateCache.Instance.MatchesPreceding);
            PredicateCache.PrecedingPredicate = predicate;
        }

        return this.MatchesAny(predicate);
    }

    public bool IsLocked2()
    {
        bool result = (this.GetFlags() & LockedFlag) != 0;
        return result;
    }

    /// <summary>
    /// For a CommandLineParser2 that isn't a TermNameSource, the predicate runs on each item from
    /// IsHidden and stops at the first true; an empty sequence gives false. Any other element tests
    /// only itself.
    /// </summary>
    public bool MatchesAny(Func<IDocumentBase, bool> predicate)
    {
        CommandLineParser2 container = this as CommandLineParser2;
        if (container != null && !(this is TermNameSource))
        {
            foreach (IDocumentBase child in container.IsHidden())
            {
                if (predicate(child))
                {
                    return true;
                }
            }

            return false;
        }

        return predicate(this);
    }

    public bool IsParentTrial()
    {
        ComposablePart owner = this.GetParent();
        if (owner == null)
        {
            return false;
        }

        return owner.IsTrial();
    }

    /// <summary>
    /// Only bits inside AccessFlagsMask are compared and replaced; bits of value outside it are
    /// ignored and other existing bits are kept. Example: flags 0x401 and value 0x40 give oldBits
    /// 0x1 and newBits 0x40, so flags become 0x440 and the element is marked modified.
    /// </summary>
    public void UpdateFlags(ElementFlags value)
    {
        ElementFlags newBits = value & AccessFlagsMask;
        ElementFlags oldBits = this.GetFlags() & AccessFlagsMask;
        if (newBits == oldBits)
        {
            return;
        }

        this.SetFlags(this.GetFlags() & ~AccessFlagsMask);
        this.SetFlags(this.GetFlags() | newBits);
        this.SetModified(true);
    }

    public bool IsModified()
    {
        bool result = this.values_underlying[modifiedBit];
        return result;
    }

    private void SetModified(bool value)
    {
        values_underlying[modifiedBit] = value;
    }

    public override string GetCompanyName()
    {
        // With no parent the prefix stays null, which concatenates as empty, so the result starts
        // with the separator.
        string prefix = null;
        ComposablePart owner = this.GetParent();
        if (owner != null)
        {
            prefix = owner.GetCompanyName();
        }

        string separator = StringTable4.GetString(-662491251);
        string result = prefix + separator + base.GetCompanyName();
        return result;
    }

    [Serializable]
    private sealed partial class PredicateCache
    {
        /// <summary>
        /// Each field caches one delegate bound to Instance and stays null until its query first
        /// runs.
        /// </summary>
        public static Func<IDocumentBase, bool> ElementPredicate;
        public static Func<IDocumentBase, bool> DescendantPredicate;
        public static Func<IDocumentBase, bool> AncestorPredicate;
        public static Func<IDocumentBase, bool> SiblingPredicate;
        public static Func<IDocumentBase, bool> PrecedingPredicate;
        public static readonly PredicateCache Instance = new PredicateCache();
    }
}

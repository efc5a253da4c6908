/*
 * Declares a license node within a tree. Parent, Owner and Children, plus ancestor, descendant and
 * sibling queries, place it in that tree. Many boolean checks report its state, and GetFeatures,
 * GetLimits and GetFields list its contents. Clone returns another ILicense.
 */
using System.Collections.Generic;

interface ILicense : IChildCollection, IPackageInfo, IProductInfo, IAnnotated, ICollectionSource, ICommandHost
{
    /// <summary>
    /// Nullable; a license may have no parent source.
    /// </summary>
    ICollectionSource? Parent { get; }

    ILicense Clone();
    bool IsValid();
    bool IsExpired();
    bool IsTrial();
    bool IsPerpetual();
    bool IsActivated();
    bool IsOffline();
    bool IsLocked3();
    bool IsHidden();
    bool IsShared();
    bool IsReadOnly();
    bool IsMetered();
    bool IsRevoked();
    bool IsSuspended();
    bool IsUpgradable();
    bool IsDemo();
    bool IsSigned();
    IEnumerable<AttributeInfo> GetFeatures();
    IEnumerable<PropertyTarget> GetLimits();
    IEnumerable<FieldTarget> GetFields();

    /// <summary>
    /// Nullable, so callers must handle a license without an owner.
    /// </summary>
    ILicense? Owner { get; }

    IEnumerable<ILicense> Children { get; }

    IReadOnlyList<ILicense> GetChildList();
    IEnumerable<ILicense> GetAncestors();
    IEnumerable<ILicense> GetDescendants();
    IEnumerable<ILicense> GetSiblings();
    bool HasChildren();
    void SetHasChildren(bool value);
    bool CanEdit();
    bool CanView();
    void SetVisible(bool value);
    bool IsVisible();
    void SetValid(bool value);
    bool HasTag(string tag);
    bool IsDirty();
    bool IsLoaded();
    bool IsSaved();
}

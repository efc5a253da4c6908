/*
 * Holds a title, a subtitle and a read-only list of assembly identities behind get/set pairs; the
 * listing kind passed to the base is fixed by the constructor.
 */
using System;
using System.Collections.Generic;

[Flag(1)]
[ByteData(0)]
sealed class TitledListingMessage : BaseDescriptor
{
    string Title = string.Empty;

    string Subtitle = string.Empty;

    /// <summary>
    /// Starts as an empty array, so GetItems returns an empty list rather than null until SetItems
    /// is called.
    /// </summary>
    IReadOnlyList<AssemblyIdentity> Items = Array.Empty<AssemblyIdentity>();

    public TitledListingMessage() : base((ListingKind)20) { }

    public string GetTitle() => Title;

    public void SetTitle(string value) => Title = value;

    public string GetSubtitle() => Subtitle;

    public void SetSubtitle(string value) => Subtitle = value;

    public IReadOnlyList<AssemblyIdentity> GetItems() => Items;

    public void SetItems(IReadOnlyList<AssemblyIdentity> items) => Items = items;
}

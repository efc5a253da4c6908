/// <summary>
/// Bundles eight related scene, markup and symbol nodes into one immutable record, built in one of
/// two ways. CreateFromSource resolves existing members through the dependency host and takes
/// Layout and Frame from the BaseReference of Caption and First. CreateFromInfo constructs fresh,
/// unnamed nodes from an item provider: Caption and Label are added as methods of Layout, and First
/// and Second as events of Frame.
/// </summary>
sealed record BuildTarget(
    SceneNode Layout,
    MarkupElement Caption,
    MarkupElement Label,
    SceneNode Frame,
    SymbolNode3 First,
    SymbolNode3 Second,
    SymbolNode3 GetFirst,
    SymbolNode3 Fourth) : IItemPair
{
    #region Task Builder

    public static BuildTarget CreateFromSource(ServiceContext2 context, IDependencyHost host)
    {
        // Caption and Label share the first lookup key, First and Second share another, and the
        // last two symbols a third; only the second key differs within each pair.
        var caption = host.LookupElement(context, StringTable4.Get(-662117939), StringTable4.Get(-662118002));
        var label = host.LookupElement(context, StringTable4.Get(-662117939), StringTable4.Get(-662046182));
        var first = host.LookupSymbol(context, StringTable4.Get(-662117990), StringTable4.Get(-662117822));
        var second = host.LookupSymbol(context, StringTable4.Get(-662117990), StringTable4.Get(-662117808));
        var third = host.LookupSymbol(context, StringTable4.Get(-662117792), StringTable4.Get(-662117832));
        var fourth = host.LookupSymbol(context, StringTable4.Get(-662117792), StringTable4.Get(-662117834));

        // The third looked-up symbol fills the GetFirst slot.
        return new BuildTarget(caption.BaseReference, caption, label, first.BaseReference, first, second, third, fourth);
    }

    public static BuildTarget CreateFromInfo(ItemProvider provider)
    {
        var caption = new MarkupElement(string.Empty, provider.GetMenu(), ArgumentKind.None);
        var label = new MarkupElement(string.Empty, provider.GetHome(), ArgumentKind.None);

        var layout = new SceneNode(string.Empty, string.Empty, EntryFlags3.None, provider.GetHome());
        // Besides the two markup methods, the layout node carries one specially named property
        // built on the provider's index.
        layout.GetProperties().Add(new SymbolNode3(StringTable4.Get(-662455662), Format.SpecialName | Format.RTSpecialName, provider.GetIndex()));
        layout.GetMethods().Add(caption);
        layout.GetMethods().Add(label);

        var first = new SymbolNode3(string.Empty, Format.None, provider.GetIndex());
        first.Entries.Add(new SymbolEntry(provider.GetMenu()));
        first.Entries.Add(new SymbolEntry(provider.GetHome()));
        first.Entries.Add(new SymbolEntry(provider.GetStatus()));

        var second = new SymbolNode3(string.Empty, Format.None, provider.GetIndex());
        second.Entries.Add(new SymbolEntry(provider.GetMenu()));

        var frame = new SceneNode(string.Empty, string.Empty, EntryFlags3.None, provider.GetHome());
        frame.GetEvents().Add(first);
        frame.GetEvents().Add(second);

        // Third is built on the detail value with entries for home, a RangeSet of footer and
        // profile; fourth is built on a RangeSet of footer and also wraps home in a RangeSet.
        var third = new SymbolNode3(string.Empty, Format.None, provider.GetDetail());
        third.Entries.Add(new SymbolEntry(provider.GetHome()));
        third.Entries.Add(new SymbolEntry(new RangeSet(provider.GetFooter())));
        third.Entries.Add(new SymbolEntry(provider.GetProfile()));

        var fourth = new SymbolNode3(string.Empty, Format.None, new RangeSet(provider.GetFooter()));
        fourth.Entries.Add(new SymbolEntry(new RangeSet(provider.GetHome())));
        fourth.Entries.Add(new SymbolEntry(new RangeSet(provider.GetFooter())));
        fourth.Entries.Add(new SymbolEntry(provider.GetProfile()));

        return new BuildTarget(layout, caption, label, frame, first, second, third, fourth);
    }

    #endregion
}

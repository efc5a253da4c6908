/// <summary>
/// Stores the parameters of one arc step and either replays it into an ItemWriter through ArcTo or
/// renders it as text. The constructor routes each value through its setter, so any logic added to
/// a setter also runs at construction. IsStroked and IsSmoothJoin come from the base class rather
/// than fields here.
/// </summary>
internal sealed class StyleRecord : ItemListBase
{
    private Item2 anchor;
    private Extent mode;
    private double scale;
    private bool isEnabled;
    private AlignmentKind alignment;
    internal static Item2 DefaultAnchor;
    internal static Extent DefaultMode;
    public StyleRecord(Item2 anchor, Extent mode, double scale, bool isEnabled, AlignmentKind alignment, bool isStroked)
    {
        SetMode(mode);
        SetScale(scale);
        SetIsEnabled(isEnabled);
        SetAlignment(alignment);
        SetAnchor(anchor);
        SetIsStroked(isStroked);
    }
    internal override void WriteTo(ItemWriter writer)
    {
        // Arguments follow ArcTo's parameter order; the smooth-join flag is not set by the
        // constructor, so it keeps whatever the base holds.
        writer.ArcTo(GetAnchor(), GetMode(), GetScale(), GetIsEnabled(), GetAlignment(), GetIsStroked(), GetIsSmoothJoin());
    }
    /// <summary>
    /// Builds the composite format from table fragments, splicing the caller's format after each of
    /// the first three so the numeric items share it. Item 0 is the provider's list separator; the
    /// enabled flag and a Clockwise alignment each become one of two table strings, and the anchor
    /// is the last item.
    /// </summary>
    internal override string ToString(string format, System.IFormatProvider provider)
    {
        char separator = NumberTokenReader.GetListSeparator(provider);
        return string.Format(provider, StringTable4.Get(-661698015) + format + StringTable4.Get(-661697986) + format + StringTable4.Get(-661697848) + format + StringTable4.Get(-662491206), separator, GetMode(), GetScale(), (GetIsEnabled() ? StringTable4.Get(-662461558) : StringTable4.Get(-662458195)), ((GetAlignment() == AlignmentKind.Clockwise) ? StringTable4.Get(-662461558) : StringTable4.Get(-662458195)), GetAnchor());
    }
    public Item2 GetAnchor()
    {
        return anchor;
    }
    public void SetAnchor(Item2 value)
    {
        anchor = value;
    }
    public Extent GetMode()
    {
        return mode;
    }
    public void SetMode(Extent value)
    {
        mode = value;
    }
    public double GetScale()
    {
        return scale;
    }
    public void SetScale(double value)
    {
        scale = value;
    }
    public bool GetIsEnabled()
    {
        return isEnabled;
    }
    public void SetIsEnabled(bool value)
    {
        isEnabled = value;
    }
    public AlignmentKind GetAlignment()
    {
        return alignment;
    }
    public void SetAlignment(AlignmentKind value)
    {
        alignment = value;
    }
    static StyleRecord()
    {
    }
}

/// <summary>
/// Builds a column description from a shape, using its name as the label, its width, and a mode
/// derived from its flags. The mode's integer value doubles as the pair code.
/// </summary>
sealed class TableColumn : PairEntry
{
    public TableColumn(ShapeRecord shape)
    {
        SetLabel(shape.GetName());
        SetMode(ToMode(shape.GetFlags()));
        SetWidth(shape.Width);
    }

    string label;
    ColumnMode mode;
    int width;

    public string Label => label;

    public void SetLabel(string value)
    {
        label = value;
    }

    public ColumnMode GetMode() => mode;

    public void SetMode(ColumnMode value)
    {
        mode = value;
    }

    public int Width => width;

    public void SetWidth(int value)
    {
        width = value;
    }

    /// <summary>
    /// The code is the raw mode value, so flags with bit 4 set give 1.
    /// </summary>
    int PairEntry.GetCode() => (int)GetMode();

    /// <summary>
    /// Only flag bit 4 is examined. For example, flags 6 give mode 1, and flags 2 give the default
    /// mode 0.
    /// </summary>
    static ColumnMode ToMode(ShapeFlags flags)
    {
        var mode = default(ColumnMode);

        if ((flags & (ShapeFlags)4) != 0)
            mode |= (ColumnMode)1;

        return mode;
    }
}

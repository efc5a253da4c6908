internal sealed partial class TextStyle : System.IEquatable<TextStyle> {
    private readonly FontFace font;
    private readonly int foreColor;
    private readonly int foreFlags;
    private readonly int backColor;
    private readonly int backFlags;
    public TextStyle(FontFace font, int foreColor, int foreFlags, int backColor, int backFlags) {
        this.font = font;
        this.foreColor = foreColor;
        this.foreFlags = foreFlags;
        this.backColor = backColor;
        this.backFlags = backFlags;
    }
    /// <summary>
    /// Copy constructor; the copy shares the font reference with the original.
    /// </summary>
    private TextStyle(TextStyle original) {
        font = original.font;
        foreColor = original.foreColor;
        foreFlags = original.foreFlags;
        backColor = original.backColor;
        backFlags = original.backFlags;
    }
    /// <summary>
    /// Default style with no font, zero flags and the same number for both colours.
    /// </summary>
    private static readonly TextStyle Unset = new TextStyle(null, 16707566, 0, 16707566, 0);
    public override string ToString() {
        System.Text.StringBuilder builder = new System.Text.StringBuilder(StringTable2.Get(1680968546));
        builder.Append(StringTable2.Get(1680907615));
        // PrintMembers reports whether it wrote members; only then is a space put before the
        // closing brace.
        if (this.PrintMembers(builder)) {
            builder.Append(' ');
        }
        builder.Append('}');
        return builder.ToString();
    }
    public static bool operator !=(TextStyle left, TextStyle right) {
        return !(left == right);
    }
    public static bool operator ==(TextStyle left, TextStyle right) {
        // Reference-equal operands, both null included, are equal; otherwise a null left gives
        // false and a non-null left defers to Equals.
        return (object)left == (object)right || (object)left != null && left.Equals(right);
    }
    public override int GetHashCode() {
        // Combines the contract type, the font and the four ints in order, multiplying by
        // -1521134295 at each step; overflow wraps in the default unchecked context. Styles that
        // are equal under Equals therefore hash alike.
        return ((((System.Collections.Generic.EqualityComparer<System.Type>.Default.GetHashCode(this.EqualityContract) * -1521134295 + System.Collections.Generic.EqualityComparer<FontFace>.Default.GetHashCode(font)) * -1521134295 + System.Collections.Generic.EqualityComparer<int>.Default.GetHashCode(foreColor)) * -1521134295 + System.Collections.Generic.EqualityComparer<int>.Default.GetHashCode(foreFlags)) * -1521134295 + System.Collections.Generic.EqualityComparer<int>.Default.GetHashCode(backColor)) * -1521134295 + System.Collections.Generic.EqualityComparer<int>.Default.GetHashCode(backFlags);
    }
    public override bool Equals(object obj) {
        return Equals(obj as TextStyle);
    }
    public bool Equals(TextStyle other) {
        // A matching EqualityContract is needed before any field is compared; font uses FontFace's
        // default equality.
        return (object)this == (object)other || (object)other != null && this.EqualityContract == other.EqualityContract && System.Collections.Generic.EqualityComparer<FontFace>.Default.Equals(font, other.font) && System.Collections.Generic.EqualityComparer<int>.Default.Equals(foreColor, other.foreColor) && System.Collections.Generic.EqualityComparer<int>.Default.Equals(foreFlags, other.foreFlags) && System.Collections.Generic.EqualityComparer<int>.Default.Equals(backColor, other.backColor) && System.Collections.Generic.EqualityComparer<int>.Default.Equals(backFlags, other.backFlags);
    }
}

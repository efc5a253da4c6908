/// <summary>
/// Holds one static string shared by all instances; it starts null.
/// </summary>
internal sealed class StringHolder {
    public static string Text;
    static StringHolder() {
    }
    public StringHolder() {
    }
}

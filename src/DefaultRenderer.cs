/// <summary>
/// Sealed Header subclass that adds only a parameterless constructor.
/// </summary>
internal sealed class DefaultRenderer : Header {
    public DefaultRenderer() {
    }
}

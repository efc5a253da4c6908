/// <summary>
/// The font of a text style.
/// </summary>
internal sealed class FontFace
{
}

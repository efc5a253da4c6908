/// <summary>
/// Holds a piece of text by name, such as an exported name.
/// </summary>
internal interface ITextBuffer
{
}

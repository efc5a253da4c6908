/// <summary>
/// The key store that an ISigner opens.
/// </summary>
internal interface IHandler
{
}

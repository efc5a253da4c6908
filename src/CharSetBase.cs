/// <summary>
/// A set of characters that an IEnumerableProvider gives, sorted or as it stands.
/// </summary>
internal abstract class CharSetBase
{
}

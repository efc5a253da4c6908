/// <summary>
/// Holds one ICesWriter that can't be reassigned after construction.
/// </summary>
internal sealed class KeyHolder
{
	private readonly ICesWriter writer;
}

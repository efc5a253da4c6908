/// <summary>
/// Mutable bag of bounds, index, depth, category, flags and a total.
/// </summary>
internal sealed class Metrics
{
	public int Left;

	public int Top;

	public int Right;

	public int Bottom;

	public int Index;

	public int Depth;

	public short Category;

	public short Flags;

	public int Total;
}

/// <summary>
/// The two parts of a chart element that its Children lists, fill first, then clip; either may be
/// null.
/// </summary>
internal sealed partial class ChartElement
{
	private ResourceNode fill;
	private ResourceNode clip;

	public ResourceNode Fill() => fill;

	public ResourceNode Clip() => clip;
}

namespace Talrono.FX.Math.Intervals
{
	/// <summary>
	/// How an interval ends: not at all, at a value it holds, or just before a value.
	/// </summary>
	public enum IntervalBoundaryKind
	{
		Infinite,
		Inclusive,
		Exclusive
	}
}

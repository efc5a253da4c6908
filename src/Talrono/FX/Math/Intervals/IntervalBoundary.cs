namespace Talrono.FX.Math.Intervals
{
	/// <summary>
	/// One end of an interval.
	/// </summary>
	public readonly struct IntervalBoundary<T>
	{
		public IntervalBoundary(T value, IntervalBoundaryKind kind)
		{
			Value = value;
			Kind = kind;
		}

		public T Value { get; }

		public IntervalBoundaryKind Kind { get; }

		public override string ToString() => Kind == IntervalBoundaryKind.Infinite ? "∞" : Value?.ToString() ?? string.Empty;
	}

	public static class IntervalBoundary
	{
		public static IntervalBoundary<T> Inclusive<T>(T value) => new(value, IntervalBoundaryKind.Inclusive);

		public static IntervalBoundary<T> Exclusive<T>(T value) => new(value, IntervalBoundaryKind.Exclusive);

		public static IntervalBoundary<T> Infinite<T>() => default;
	}
}

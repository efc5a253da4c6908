using System;

namespace Talrono.FX.Math.Intervals
{
	/// <summary>
	/// An interval of comparable values, held by reference.
	/// </summary>
	public sealed class Interval<T> where T : IComparable<T>
	{
		public Interval(ValueInterval<T> interval)
		{
			m_Interval = interval;
		}

		readonly ValueInterval<T> m_Interval;

		public IntervalBoundary<T> From => m_Interval.From;

		public IntervalBoundary<T> To => m_Interval.To;

		public bool IsInfinite => m_Interval.IsInfinite;

		public bool IsEmpty => m_Interval.IsEmpty;

		public bool Contains(T value) => m_Interval.Contains(value);

		public bool Overlaps(ValueInterval<T> other) => m_Interval.Overlaps(other);

		public ValueInterval<T> Intersect(ValueInterval<T> other) => m_Interval.Intersect(other);

		public override string ToString() => m_Interval.ToString();
	}

	public static class Interval
	{
		public static Interval<T> Infinite<T>() where T : IComparable<T> => new(default);
	}
}

using System;

namespace Talrono.FX.Math.Intervals
{
	/// <summary>
	/// An interval of comparable values, held by value.
	/// </summary>
	public struct ValueInterval<T> where T : IComparable<T>
	{
		public ValueInterval(IntervalBoundary<T> from, IntervalBoundary<T> to)
		{
			From = from;
			To = to;
		}

		/// <summary>
		/// From <paramref name="from"/> inclusive to <paramref name="to"/> exclusive, as
		/// <see cref="ValueInterval.Create"/> makes it.
		/// </summary>
		public ValueInterval(T from, T to)
			: this(IntervalBoundary.Inclusive(from), IntervalBoundary.Exclusive(to))
		{
		}

		public IntervalBoundary<T> From { get; set; }

		public IntervalBoundary<T> To { get; set; }

		public bool IsInfinite => From.Kind == IntervalBoundaryKind.Infinite && To.Kind == IntervalBoundaryKind.Infinite;

		public bool IsEmpty => !Reaches(From, To);

		public bool Contains(T value) =>
			Reaches(From, IntervalBoundary.Inclusive(value)) && Reaches(IntervalBoundary.Inclusive(value), To);

		public bool Overlaps(ValueInterval<T> other) =>
			!IsEmpty && !other.IsEmpty && Reaches(From, other.To) && Reaches(other.From, To);

		/// <summary>
		/// The values that lie in both intervals: the higher of the lower ends and the lower of the
		/// upper ends.
		/// </summary>
		public ValueInterval<T> Intersect(ValueInterval<T> other) =>
			new(Tighter(From, other.From, 1), Tighter(To, other.To, -1));

		/// <summary>
		/// Of two ends on the same side, the one that holds fewer values: the greater value for lower
		/// ends (sign 1), the smaller for upper ends (sign -1), the exclusive one when the values are
		/// equal.
		/// </summary>
		static IntervalBoundary<T> Tighter(IntervalBoundary<T> a, IntervalBoundary<T> b, int sign)
		{
			if (a.Kind == IntervalBoundaryKind.Infinite)
				return b;
			if (b.Kind == IntervalBoundaryKind.Infinite)
				return a;

			int c = a.Value.CompareTo(b.Value) * sign;
			if (c != 0)
				return c > 0 ? a : b;
			return a.Kind == IntervalBoundaryKind.Exclusive ? a : b;
		}

		/// <summary>
		/// True when a lower end lies at or below an upper end, so that some value sits between them.
		/// </summary>
		static bool Reaches(IntervalBoundary<T> lower, IntervalBoundary<T> upper)
		{
			if (lower.Kind == IntervalBoundaryKind.Infinite || upper.Kind == IntervalBoundaryKind.Infinite)
				return true;

			int c = lower.Value.CompareTo(upper.Value);
			if (c != 0)
				return c < 0;
			return lower.Kind == IntervalBoundaryKind.Inclusive && upper.Kind == IntervalBoundaryKind.Inclusive;
		}

		public static explicit operator Interval<T>(ValueInterval<T> interval) => new(interval);

		public override string ToString() =>
			(From.Kind == IntervalBoundaryKind.Inclusive ? "[" : "(") + From + ", " + To +
			(To.Kind == IntervalBoundaryKind.Inclusive ? "]" : ")");
	}

	public static class ValueInterval
	{
		/// <summary>
		/// From <paramref name="from"/> inclusive to <paramref name="to"/> exclusive.
		/// </summary>
		public static ValueInterval<T> Create<T>(T from, T to) where T : IComparable<T> => InclusiveExclusive(from, to);

		/// <summary>
		/// From <paramref name="from"/> to <paramref name="to"/>, both inclusive; a null end leaves
		/// that side open.
		/// </summary>
		public static ValueInterval<T> Inclusive<T>(T from, T to) where T : IComparable<T> =>
			new(from is null ? IntervalBoundary.Infinite<T>() : IntervalBoundary.Inclusive(from),
				to is null ? IntervalBoundary.Infinite<T>() : IntervalBoundary.Inclusive(to));

		public static ValueInterval<T> InclusiveExclusive<T>(T from, T to) where T : IComparable<T> =>
			new(IntervalBoundary.Inclusive(from), IntervalBoundary.Exclusive(to));

		/// <summary>
		/// The interval that holds one value only.
		/// </summary>
		public static ValueInterval<T> Degenerate<T>(T value) where T : IComparable<T> => Inclusive(value, value);

		public static ValueInterval<T> Infinite<T>() where T : IComparable<T> => default;
	}
}

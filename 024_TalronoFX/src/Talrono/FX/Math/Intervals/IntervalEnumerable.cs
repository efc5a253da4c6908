using System;
using System.Collections.Generic;
using System.Linq;

namespace Talrono.FX.Math.Intervals
{
	/// <summary>
	/// Interval operations on sequences of values.
	/// </summary>
	public static class IntervalEnumerable
	{
		/// <summary>
		/// The values of the source that lie in the interval, in the source's order.
		/// </summary>
		public static IEnumerable<T> Intersect<T>(this IEnumerable<T> source, ValueInterval<T> interval) where T : IComparable<T>
		{
			if (source == null)
				throw new ArgumentNullException(nameof(source));

			return source.Where(interval.Contains);
		}
	}
}

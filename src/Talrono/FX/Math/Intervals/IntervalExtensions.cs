using System;
using System.Collections.Generic;
using System.Linq;

namespace Talrono.FX.Math.Intervals
{
	public static class IntervalExtensions
	{
		/// <summary>
		/// The values that lie within the interval, in their order.
		/// </summary>
		public static IEnumerable<T> Intersect<T>(this IEnumerable<T> source, ValueInterval<T> interval) where T : IComparable<T> =>
			source.Where(interval.Contains);
	}
}

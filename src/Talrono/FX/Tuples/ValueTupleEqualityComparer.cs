using System;
using System.Collections.Generic;

namespace Talrono.FX.Tuples
{
	/// <summary>
	/// Equality comparers of value tuples made of one comparer per item.
	/// </summary>
	public static class ValueTupleEqualityComparer
	{
		/// <summary>
		/// A <c>null</c> comparer stands for the item type's default comparer.
		/// </summary>
		public static IEqualityComparer<(T1, T2)> Create<T1, T2>(IEqualityComparer<T1>? comparer1, IEqualityComparer<T2>? comparer2) =>
			new Comparer<T1, T2>(comparer1 ?? EqualityComparer<T1>.Default, comparer2 ?? EqualityComparer<T2>.Default);

		sealed class Comparer<T1, T2>(IEqualityComparer<T1> comparer1, IEqualityComparer<T2> comparer2) : IEqualityComparer<(T1, T2)>
		{
			public bool Equals((T1, T2) x, (T1, T2) y) =>
				comparer1.Equals(x.Item1, y.Item1) && comparer2.Equals(x.Item2, y.Item2);

			public int GetHashCode((T1, T2) obj) =>
				HashCode.Combine(obj.Item1 is null ? 0 : comparer1.GetHashCode(obj.Item1), obj.Item2 is null ? 0 : comparer2.GetHashCode(obj.Item2));
		}
	}
}

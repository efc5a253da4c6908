using System.Collections.Generic;

namespace Talrono.FX.Math
{
	/// <summary>
	/// Math helpers for any comparable values.
	/// </summary>
	public static class MathEx
	{
		/// <summary>
		/// The greater of two values, the first when they are equal; <c>null</c> counts as less
		/// than any value.
		/// </summary>
		public static T Max<T>(T a, T b) =>
			Comparer<T>.Default.Compare(a, b) >= 0 ? a : b;
	}
}

using System;

namespace Talrono.FX.Math
{
	/// <summary>
	/// Math helpers over comparable values.
	/// </summary>
	public static class MathEx
	{
		/// <summary>
		/// The greater of two values; the first when they are equal.
		/// </summary>
		public static T Max<T>(T a, T b) where T : IComparable<T> => a.CompareTo(b) >= 0 ? a : b;
	}
}

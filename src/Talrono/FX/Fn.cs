using System;

namespace Talrono.FX
{
	/// <summary>
	/// Delegate helpers.
	/// </summary>
	public static class Fn
	{
		/// <summary>
		/// Returns the function as it is; lets a lambda expression be typed by inference.
		/// </summary>
		public static Func<T> Delegate<T>(Func<T> function) => function;
	}
}

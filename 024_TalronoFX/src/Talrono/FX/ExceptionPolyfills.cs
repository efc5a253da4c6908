using System;
using System.Runtime.CompilerServices;

namespace Talrono.FX
{
	/// <summary>
	/// Argument guards in the form of the newer framework's <c>ArgumentNullException.ThrowIfNull</c>
	/// and <c>ArgumentOutOfRangeException.ThrowIfNegative</c>, for frameworks that lack them.
	/// </summary>
	public static class ExceptionPolyfills
	{
		public static void ThrowIfNull(object argument, [CallerArgumentExpression("argument")] string paramName = null)
		{
			if (argument is null)
				throw new ArgumentNullException(paramName);
		}

		public static void ThrowIfNullOrEmpty(string argument, [CallerArgumentExpression("argument")] string paramName = null)
		{
			if (argument is null)
				throw new ArgumentNullException(paramName);
			if (argument.Length == 0)
				throw new ArgumentException("The value cannot be an empty string.", paramName);
		}

		public static void ThrowIfNegative(int value, [CallerArgumentExpression("value")] string paramName = null)
		{
			if (value < 0)
				throw new ArgumentOutOfRangeException(paramName, value, "The value must not be negative.");
		}

		public static void ThrowIfNegative(long value, [CallerArgumentExpression("value")] string paramName = null)
		{
			if (value < 0)
				throw new ArgumentOutOfRangeException(paramName, value, "The value must not be negative.");
		}

		public static void ThrowIfLessThan<T>(T value, T other, [CallerArgumentExpression("value")] string paramName = null)
			where T : IComparable<T>
		{
			if (value.CompareTo(other) < 0)
				throw new ArgumentOutOfRangeException(paramName, value, $"The value must be at least {other}.");
		}

		public static void ThrowIfGreaterThan<T>(T value, T other, [CallerArgumentExpression("value")] string paramName = null)
			where T : IComparable<T>
		{
			if (value.CompareTo(other) > 0)
				throw new ArgumentOutOfRangeException(paramName, value, $"The value must be at most {other}.");
		}
	}
}

using System;
using System.Runtime.CompilerServices;

namespace Talrono.FX
{
	/// <summary>
	/// Argument checks in the form of the newer framework's <c>ThrowIf…</c> helpers.
	/// </summary>
	public static class ExceptionPolyfills
	{
		public static void ThrowIfNull(object? argument, [CallerArgumentExpression(nameof(argument))] string? paramName = null)
		{
			if (argument is null)
				throw new ArgumentNullException(paramName);
		}

		public static void ThrowIfNullOrEmpty(string? argument, [CallerArgumentExpression(nameof(argument))] string? paramName = null)
		{
			ThrowIfNull(argument, paramName);
			if (argument!.Length == 0)
				throw new ArgumentException("The value cannot be an empty string.", paramName);
		}

		public static void ThrowIfNegative(int value, [CallerArgumentExpression(nameof(value))] string? paramName = null)
		{
			if (value < 0)
				throw new ArgumentOutOfRangeException(paramName, value, "The value must be non-negative.");
		}

		public static void ThrowIfLessThan<T>(T value, T other, [CallerArgumentExpression(nameof(value))] string? paramName = null)
			where T : IComparable<T>
		{
			if (value.CompareTo(other) < 0)
				throw new ArgumentOutOfRangeException(paramName, value, "The value must be greater than or equal to " + other + ".");
		}

		public static void ThrowIfGreaterThan<T>(T value, T other, [CallerArgumentExpression(nameof(value))] string? paramName = null)
			where T : IComparable<T>
		{
			if (value.CompareTo(other) > 0)
				throw new ArgumentOutOfRangeException(paramName, value, "The value must be less than or equal to " + other + ".");
		}
	}
}

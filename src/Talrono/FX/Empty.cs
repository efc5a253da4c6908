namespace Talrono.FX
{
	/// <summary>
	/// Shared empty values, and turning empty values into <c>null</c>.
	/// </summary>
	public static class Empty
	{
		/// <summary>
		/// A task that has already completed.
		/// </summary>
		public static readonly System.Threading.Tasks.Task Task = System.Threading.Tasks.Task.FromResult(0);

		public static string? Nullify(this string? value) => string.IsNullOrEmpty(value) ? null : value;

		public static T[]? Nullify<T>(this T[]? value) => value is null || value.Length == 0 ? null : value;

		public static T? Nullify<T>(this T value, T emptyValue) where T : struct => System.Collections.Generic.EqualityComparer<T>.Default.Equals(value, emptyValue) ? null : value;

		public static System.Collections.Generic.IReadOnlyDictionary<TKey, TValue>? Nullify<TKey, TValue>(this System.Collections.Generic.IReadOnlyDictionary<TKey, TValue>? value) => value is null || value.Count == 0 ? null : value;
	}
}

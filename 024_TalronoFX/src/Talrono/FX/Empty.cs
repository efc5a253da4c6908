namespace Talrono.FX
{
	/// <summary>
	/// Turns empty values into <c>null</c>.
	/// </summary>
	public static class Empty
	{
		public static string? Nullify(this string? value) => string.IsNullOrEmpty(value) ? null : value;
	}
}

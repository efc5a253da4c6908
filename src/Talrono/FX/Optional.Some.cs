namespace Talrono.FX
{
	/// <summary>
	/// Makes present optional values.
	/// </summary>
	public static class Optional
	{
		public static Optional<T> Some<T>(T value) => new Optional<T>(value);
	}
}

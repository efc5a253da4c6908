namespace Talrono.FX
{
	/// <summary>
	/// Shared empty values of a type.
	/// </summary>
	public static class Empty<T>
	{
		/// <summary>
		/// An empty array.
		/// </summary>
		public static readonly T[] Array = new T[0];
	}
}

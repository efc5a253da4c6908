namespace System.Runtime.CompilerServices
{
	internal sealed partial class NullableAttribute
	{
		/// <summary>
		/// The nullability of each part of the type, left to right.
		/// </summary>
		public readonly byte[] NullableFlags;
	}
}

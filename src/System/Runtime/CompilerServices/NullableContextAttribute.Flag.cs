namespace System.Runtime.CompilerServices
{
	internal sealed partial class NullableContextAttribute
	{
		/// <summary>
		/// The default nullability of the context.
		/// </summary>
		public readonly byte Flag;
	}
}

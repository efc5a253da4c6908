namespace Talrono.FX.Console
{
	/// <summary>
	/// The writer of a console app that colours its output; <see cref="IsSuppressed"/> tells whether
	/// colour is applied to the text that passes through.
	/// </summary>
	public sealed class ColorTextWriter : MoreTextWriter
	{
		public bool IsSuppressed { get; private set; }

		public void SetSuppressed(bool value) => IsSuppressed = value;
	}
}

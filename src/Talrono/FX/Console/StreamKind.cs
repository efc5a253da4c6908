namespace Talrono.FX.Console
{
	/// <summary>
	/// Which of the app's standard streams a reader or writer is.
	/// </summary>
	public enum StreamKind
	{
		None,
		Input,
		Output,
		Error
	}
}

using Talrono.FX.Diagnostics;

sealed partial class DefaultLog
{
	/// <summary>
	/// Gives the shared default log.
	/// </summary>
	public static ILog Create()
	{
		return Instance;
	}
}

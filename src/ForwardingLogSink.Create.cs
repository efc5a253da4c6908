using Talrono.FX.Diagnostics;

sealed partial class ForwardingLogSink
{
	/// <summary>
	/// Gives the shared sink that forwards to the default sink.
	/// </summary>
	public static ILogSink Create()
	{
		return Instance;
	}
}

namespace Talrono.FX.AppModel
{
	/// <summary>
	/// Base for an event that the app raises about itself.
	/// </summary>
	public abstract class AppEventBase
	{
	}
}

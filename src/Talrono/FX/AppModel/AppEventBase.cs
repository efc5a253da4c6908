namespace Talrono.FX.AppModel
{
	/// <summary>
	/// Base for an event that the app raises about itself.
	/// </summary>
	public abstract class AppEventBase
	{
		readonly System.DateTime m_Timestamp = System.DateTime.UtcNow;

		/// <summary>
		/// When the event was raised (UTC).
		/// </summary>
		public System.DateTime GetTimestamp() => m_Timestamp;
	}
}

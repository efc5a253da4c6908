namespace Talrono.FX
{
	/// <summary>
	/// Environment variables that a U3 smart drive host sets for the programs it starts.
	/// </summary>
	public static class U3HostEnvironmentVariables
	{
		/// <summary>
		/// The folder on the device where a program keeps its own data.
		/// </summary>
		public const string UserDataFolder = "U3_APP_DATA_PATH";
	}
}

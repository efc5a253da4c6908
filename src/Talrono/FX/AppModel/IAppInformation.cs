using System;

namespace Talrono.FX.AppModel
{
	public interface IAppInformation
	{
		string? CompanyName { get; }

		string? ProductName { get; }

		Version ProductVersion { get; }

		string? InformationalVersion { get; }

		string? Copyright { get; }

		string ExecutablePath { get; }
	}
}

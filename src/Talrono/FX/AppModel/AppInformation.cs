using System;
using System.Diagnostics;
using System.Reflection;

namespace Talrono.FX.AppModel
{
	/// <summary>
	/// The information of an app, read from the attributes of its assembly.
	/// </summary>
	public sealed class AppInformation : IAppInformation
	{
		readonly Assembly m_Assembly;

		AppInformation(Assembly assembly)
		{
			m_Assembly = assembly;
		}

		public static IAppInformation For(Type type) =>
			For((type ?? throw new ArgumentNullException(nameof(type))).Assembly);

		public static IAppInformation For(Assembly assembly) =>
			new AppInformation(assembly ?? throw new ArgumentNullException(nameof(assembly)));

		public string? CompanyName => m_Assembly.GetCustomAttribute<AssemblyCompanyAttribute>()?.Company;

		public string? ProductName =>
			m_Assembly.GetCustomAttribute<AssemblyProductAttribute>()?.Product ??
			m_Assembly.GetName().Name;

		public Version ProductVersion => m_Assembly.GetName().Version ?? new Version(0, 0);

		public string? InformationalVersion =>
			m_Assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion ??
			ProductVersion.ToString();

		public string? Copyright => m_Assembly.GetCustomAttribute<AssemblyCopyrightAttribute>()?.Copyright;

		public string ExecutablePath => m_Assembly.Location;

		public override string ToString() => ProductName ?? string.Empty;
	}
}

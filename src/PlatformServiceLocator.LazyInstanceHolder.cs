/// <summary>
/// The platform's CEIP user interface: the Windows Forms host (<see cref="ApplicationHost"/>),
/// which Mono offers too.
/// </summary>
static partial class PlatformServiceLocator
{
	static partial class LazyInstanceHolder
	{
		public static IStateSetter? GetInstance() => s_Instance;

		static IStateSetter? CreateInstance() => ApplicationHost.GetInstance();
	}
}

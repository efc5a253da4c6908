using System.Runtime.InteropServices;

// The shell's link object, which ProductInstaller creates through NativeMethods.IShellLinkNative
// (src/NativeMethods.cs). Windows only.
internal static partial class NativeMethods
{
	[ComImport, Guid("00021401-0000-0000-C000-000000000046")]
	public class ShellLink
	{
	}
}

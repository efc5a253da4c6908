using System;
using System.Runtime.InteropServices;

namespace Talrono.FX.Console
{
	/// <summary>
	/// The Windows console calls; callers check the platform before using them.
	/// </summary>
	static class ConsoleNative
	{
		public static readonly IntPtr InvalidHandleValue = new IntPtr(-1);

		[DllImport("kernel32.dll", SetLastError = true)]
		public static extern IntPtr GetStdHandle(int nStdHandle);

		[DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
		public static extern bool GetCurrentConsoleFontEx(IntPtr hConsoleOutput, bool bMaximumWindow, ref ConsoleModeInfo lpConsoleCurrentFontEx);

		/// <summary>CONSOLE_FONT_INFOEX.</summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		public struct ConsoleModeInfo
		{
			public int cbSize;
			public int FontIndex;
			public short FontWidth;
			public short FontHeight;
			public int FontFamily;
			public int FontWeight;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
			public string FaceName;
		}
	}
}

using System;
using System.Runtime.InteropServices;

/// <summary>
/// The window calls that <see cref="MaskedComboBox"/> makes (user32).
/// </summary>
internal static partial class NativeMethods
{
	[DllImport("user32.dll")]
	public static extern IntPtr GetWindow(IntPtr hWnd, int uCmd);

	[DllImport("user32.dll", CharSet = CharSet.Auto)]
	public static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);
}

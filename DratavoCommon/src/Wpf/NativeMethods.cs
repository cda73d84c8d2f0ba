/*
 * Declares the user32 GetWindowRect import and the RECT layout it fills.
 */
using System;
using System.Runtime.InteropServices;

namespace Dratavo.Common
{
	/// <summary>A window's bounds in screen coordinates.</summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct RECT
	{
		public int Left;
		public int Top;
		public int Right;
		public int Bottom;
	}

	public static class NativeMethods
	{
		/// <summary>
		/// SetLastError lets the cause of a false result be read with Marshal.GetLastWin32Error.
		/// </summary>
		[DllImport("user32.dll", SetLastError = true)]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool GetWindowRect(IntPtr hWnd, ref RECT lpRect);
	}
}

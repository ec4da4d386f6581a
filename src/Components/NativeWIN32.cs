/*
 * Declares the user32 hotkey calls: RegisterHotKey binds a KeyModifiers combination and key to a
 * window and id, and WM_HOTKEY then arrives until UnregisterHotKey is called with the same pair.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace DbToCode.Components
{
	/// <summary>
	/// 系统热键 (user32)
	/// </summary>
	public class NativeWIN32
	{
		public const int WM_HOTKEY = 0x0312;

		/// <summary>
		/// Flags values combine bitwise, so Control | Shift is 6.
		/// </summary>
		[Flags]
		public enum KeyModifiers
		{
			None = 0,
			Alt = 1,
			Control = 2,
			Shift = 4,
			Windows = 8
		}

		[DllImport("user32.dll", SetLastError = true)]
		public static extern bool RegisterHotKey(IntPtr hWnd, int id, KeyModifiers fsModifiers, Keys vk);

		[DllImport("user32.dll", SetLastError = true)]
		public static extern bool UnregisterHotKey(IntPtr hWnd, int id);
	}
}

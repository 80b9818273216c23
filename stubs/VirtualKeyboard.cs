// Stand-in for the VirtualKeyboard library, a virtual keyboard of Windows: on an X display
// it presses and releases the named keys for the whole display through XTest (libXtst).
using System;
using System.Runtime.InteropServices;

namespace VirtualKeyboardLibrary
{
	public class VirtualKeyboard
	{
		[DllImport("libX11.so.6")]
		private static extern IntPtr XOpenDisplay(IntPtr name);
		[DllImport("libX11.so.6")]
		private static extern int XFlush(IntPtr display);
		[DllImport("libX11.so.6")]
		private static extern IntPtr XStringToKeysym(string name);
		[DllImport("libX11.so.6")]
		private static extern byte XKeysymToKeycode(IntPtr display, IntPtr keysym);
		[DllImport("libXtst.so.6")]
		private static extern int XTestFakeKeyEvent(IntPtr display, uint keycode, bool isPress, IntPtr delay);

		private readonly IntPtr display = XOpenDisplay(IntPtr.Zero);

		public void KeyDown(string[] keys)
		{
			Send(keys, true);
		}

		public void KeyUp(string[] keys)
		{
			Send(keys, false);
		}

		private void Send(string[] keys, bool press)
		{
			foreach (string key in keys) {
				IntPtr keysym = XStringToKeysym(key == "CTRL" ? "Control_L" : key);
				XTestFakeKeyEvent(display, XKeysymToKeycode(display, keysym), press, IntPtr.Zero);
			}
			XFlush(display);
		}
	}
}

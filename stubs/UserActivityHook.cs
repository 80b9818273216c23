// Stand-in for the UserActivityHook library, a global mouse and keyboard hook of Windows:
// on an X display it sees every key and mouse button through the RECORD extension (libXtst)
// and raises the hook's events on the thread that created it, until it is collected.
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace UserActivityHookLibrary
{
	public class UserActivityHook
	{
		public event MouseEventHandler OnMouseActivity;
		public event KeyEventHandler KeyDown;
		public event KeyEventHandler KeyUp;

		private readonly Recorder recorder;

		public UserActivityHook()
		{
			recorder = new Recorder(new WeakReference(this), SynchronizationContext.Current ?? new SynchronizationContext());
		}

		~UserActivityHook()
		{
			recorder.Stop();
		}

		internal void RaiseKey(bool down, Keys key)
		{
			KeyEventHandler handler = down ? KeyDown : KeyUp;
			if (handler != null) {
				handler(this, new KeyEventArgs(key));
			}
		}

		internal void RaiseMouse(MouseButtons button, int x, int y)
		{
			MouseEventHandler handler = OnMouseActivity;
			if (handler != null) {
				handler(this, new MouseEventArgs(button, 1, x, y, 0));
			}
		}
	}

	// Records on connections of its own and holds the hook weakly, so that the hook can be collected.
	internal class Recorder
	{
		private const byte KeyPress = 2;
		private const byte ButtonPress = 4;
		private static readonly MouseButtons[] buttons = { MouseButtons.None, MouseButtons.Left, MouseButtons.Middle, MouseButtons.Right,
			MouseButtons.None, MouseButtons.None, MouseButtons.None, MouseButtons.None, MouseButtons.XButton1, MouseButtons.XButton2 };

		private delegate void RecordCallback(IntPtr closure, IntPtr data);

		[DllImport("libX11.so.6")]
		private static extern IntPtr XOpenDisplay(IntPtr name);
		[DllImport("libX11.so.6")]
		private static extern int XCloseDisplay(IntPtr display);
		[DllImport("libX11.so.6")]
		private static extern int XSync(IntPtr display, bool discard);
		[DllImport("libX11.so.6")]
		private static extern int XFree(IntPtr data);
		[DllImport("libX11.so.6")]
		private static extern IntPtr XKeycodeToKeysym(IntPtr display, uint keycode, int index);
		[DllImport("libXtst.so.6")]
		private static extern IntPtr XRecordAllocRange();
		[DllImport("libXtst.so.6")]
		private static extern IntPtr XRecordCreateContext(IntPtr display, int flags, ref IntPtr clients, int nClients, ref IntPtr ranges, int nRanges);
		[DllImport("libXtst.so.6")]
		private static extern int XRecordEnableContext(IntPtr display, IntPtr context, RecordCallback callback, IntPtr closure);
		[DllImport("libXtst.so.6")]
		private static extern int XRecordDisableContext(IntPtr display, IntPtr context);
		[DllImport("libXtst.so.6")]
		private static extern int XRecordFreeContext(IntPtr display, IntPtr context);
		[DllImport("libXtst.so.6")]
		private static extern void XRecordFreeData(IntPtr data);

		private readonly WeakReference hook;
		private readonly SynchronizationContext owner;
		private readonly RecordCallback callback;
		private IntPtr control = XOpenDisplay(IntPtr.Zero);
		private readonly IntPtr data = XOpenDisplay(IntPtr.Zero);
		private readonly IntPtr lookup = XOpenDisplay(IntPtr.Zero);
		private readonly IntPtr context;

		public Recorder(WeakReference hook, SynchronizationContext owner)
		{
			this.hook = hook;
			this.owner = owner;
			callback = Intercept;
			IntPtr range = XRecordAllocRange();
			Marshal.WriteByte(range, 18, KeyPress);		// device_events.first
			Marshal.WriteByte(range, 19, ButtonPress);	// device_events.last
			IntPtr allClients = (IntPtr)3;				// XRecordAllClients
			context = XRecordCreateContext(control, 0, ref allClients, 1, ref range, 1);
			XFree(range);
			XSync(control, false);
			Thread thread = new Thread(Record);
			thread.IsBackground = true;
			thread.Start();
			AppDomain.CurrentDomain.ProcessExit += delegate { Stop(); };
		}

		private void Record()
		{
			XRecordEnableContext(data, context, callback, IntPtr.Zero);
			XCloseDisplay(data);
			XCloseDisplay(lookup);
		}

		// Ends the recording, when the hook is collected or the process exits.
		public void Stop()
		{
			lock (this) {
				if (control != IntPtr.Zero) {
					XRecordDisableContext(control, context);
					XRecordFreeContext(control, context);
					XCloseDisplay(control);
					control = IntPtr.Zero;
				}
			}
		}

		// Called on the recording thread with an XRecordInterceptData; the wire event holds
		// its type in byte 0, the keycode or button in byte 1 and the root x, y at 20 and 22.
		private void Intercept(IntPtr closure, IntPtr intercept)
		{
			UserActivityHook target = (UserActivityHook)hook.Target;
			if (target != null && Marshal.ReadInt32(intercept, 3 * IntPtr.Size) == 0) {	// XRecordFromServer
				IntPtr wire = Marshal.ReadIntPtr(intercept, 3 * IntPtr.Size + 8);
				byte type = Marshal.ReadByte(wire, 0);
				byte detail = Marshal.ReadByte(wire, 1);
				if (type == ButtonPress) {
					MouseButtons button = detail < buttons.Length ? buttons[detail] : MouseButtons.None;
					int x = Marshal.ReadInt16(wire, 20);
					int y = Marshal.ReadInt16(wire, 22);
					owner.Post(delegate { target.RaiseMouse(button, x, y); }, null);
				} else {
					Keys key = ToKeys((long)XKeycodeToKeysym(lookup, detail, 0));
					owner.Post(delegate { target.RaiseKey(type == KeyPress, key); }, null);
				}
			}
			XRecordFreeData(intercept);
		}

		private static Keys ToKeys(long keysym)
		{
			switch (keysym) {
				case 0xffe1:
					return Keys.LShiftKey;
				case 0xffe2:
					return Keys.RShiftKey;
				case 0xffe3:
					return Keys.LControlKey;
				case 0xffe4:
					return Keys.RControlKey;
				case 0xffe9:
					return Keys.LMenu;
				case 0xffea:
					return Keys.RMenu;
				case 0x60:	// grave
					return Keys.Oemtilde;
			}
			if (keysym >= '0' && keysym <= '9') {
				return (Keys)keysym;			// D0 to D9
			}
			if (keysym >= 'a' && keysym <= 'z') {
				return (Keys)(keysym - 0x20);	// A to Z
			}
			return Keys.None;
		}
	}
}

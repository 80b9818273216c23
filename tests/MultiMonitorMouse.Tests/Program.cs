using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace MultiMonitorMouseTests
{
	// The program as its users start it: Main on a thread of its own, in the exe's folder, on
	// the desktop that the tests run in. One for all tests: disposing a form stops the pointer
	// thread of every later one.
	public class ProgramFixture : IDisposable
	{
		public readonly Form Form;

		public ProgramFixture()
		{
			Directory.SetCurrentDirectory(Path.GetDirectoryName(typeof(MultiMonitorMouse.MultiMonitorMouse).Assembly.Location));
			File.Delete("M3settings.txt");
			// As under the debugger on Windows: a control used on a thread other than its own throws.
			Control.CheckForIllegalCrossThreadCalls = true;
			Thread main = new Thread(delegate() {
				typeof(MultiMonitorMouse.MultiMonitorMouse).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
			});
			main.SetApartmentState(ApartmentState.STA);
			main.Start();
			ProgramTest.Eventually(() => Application.OpenForms.Count > 0);
			Form = Application.OpenForms[0];
		}

		public void Dispose()
		{
			Form.Invoke(new MethodInvoker(Application.Exit));
		}
	}

	[CollectionDefinition("program")]
	public class ProgramCollection : ICollectionFixture<ProgramFixture>
	{
	}

	// Each test begins as the program starts: default settings (Options > Reset Settings after
	// each test) and the window hidden in the tray.
	[Collection("program")]
	public abstract class ProgramTest : IDisposable
	{
		protected readonly Form form;

		protected ProgramTest(ProgramFixture program)
		{
			form = program.Form;
		}

		public void Dispose()
		{
			Click("Options", "Reset Settings");
			if (form.Visible) {
				Click("Options", "Hide to System Tray");
			}
		}

		protected T Find<T>(string name) where T : Control
		{
			return (T)form.Controls.Find(name, true)[0];
		}

		protected void OnForm(MethodInvoker action)
		{
			form.Invoke(action);
		}

		protected void Click(string menu, string item)
		{
			foreach (MenuItem top in form.Menu.MenuItems) {
				foreach (MenuItem sub in top.MenuItems) {
					if (top.Text == menu && sub.Text == item) {
						OnForm(sub.PerformClick);
					}
				}
			}
		}

		// Clicks far enough apart not to make a double click.
		protected static void ClickTrayIcon()
		{
			Thread.Sleep(SystemInformation.DoubleClickTime + 100);
			Xdotool("mousemove 12 588 click 1");
		}

		// The window's buttons are pressed while it is shown. Once the window has been minimized,
		// Mono shows it on the next click on the tray icon without marking it visible; a second
		// click marks it.
		protected void Press(string button)
		{
			for (int click = 0; click < 4 && !form.Visible; click++) {
				ClickTrayIcon();
				Thread.Sleep(500);
			}
			OnForm(Find<Button>(button).PerformClick);
		}

		// What the program does when it starts: read M3settings.txt and the Run key.
		protected void ReadSettings()
		{
			OnForm(() => form.GetType().GetMethod("ReadSettings", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, null));
		}

		protected static string Settings
		{
			get { return File.ReadAllText("M3settings.txt"); }
		}

		protected string Status
		{
			get { return Find<StatusBar>("statusBar").Text; }
		}

		protected static void Xdotool(string arguments)
		{
			using (Process xdotool = Process.Start("xdotool", arguments)) {
				xdotool.WaitForExit();
			}
		}

		public static void Eventually(Func<bool> condition, [CallerLineNumber] int line = 0)
		{
			Stopwatch watch = Stopwatch.StartNew();
			while (!condition()) {
				Assert.True(watch.ElapsedMilliseconds < 10000, "timed out waiting at line " + line);
				Thread.Sleep(20);
			}
		}

		// Moves the pointer and waits until the program shows it there: X, Y and the screen.
		protected void PointerTo(int x, int y, [CallerLineNumber] int line = 0)
		{
			Xdotool("mousemove " + x + " " + y);
			string screen = x < 800 ? "1" : "2";
			Eventually(() => Find<Label>("labelXPos").Text == x.ToString() && Find<Label>("labelYPos").Text == y.ToString()
				&& Find<Label>("labelPointerOnScreen").Text == screen, line);
		}

		protected static void PointerLandsAt(int x, int y, [CallerLineNumber] int line = 0)
		{
			Eventually(() => Cursor.Position == new Point(x, y), line);
		}

		// Input that the program must not act on: the pointer stays where it is.
		protected static void PointerStaysAfter(string xdotool)
		{
			Point before = Cursor.Position;
			Xdotool(xdotool);
			Thread.Sleep(500);
			Assert.Equal(before, Cursor.Position);
		}
	}
}

using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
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

	[Collection("program")]
	public abstract class ProgramTest
	{
		protected readonly Form form;

		protected ProgramTest(ProgramFixture program)
		{
			form = program.Form;
		}

		protected T Find<T>(string name) where T : Control
		{
			return (T)form.Controls.Find(name, true)[0];
		}

		protected void OnForm(MethodInvoker action)
		{
			form.Invoke(action);
		}

		protected static void Xdotool(string arguments)
		{
			using (Process xdotool = Process.Start("xdotool", arguments)) {
				xdotool.WaitForExit();
			}
		}

		public static void Eventually(Func<bool> condition)
		{
			Stopwatch watch = Stopwatch.StartNew();
			while (!condition()) {
				Assert.True(watch.ElapsedMilliseconds < 10000, "timed out");
				Thread.Sleep(20);
			}
		}

		// Moves the pointer and waits until the program sees it on that screen.
		protected void PointerTo(int x, int y)
		{
			Xdotool("mousemove " + x + " " + y);
			string screen = x < 800 ? "1" : "2";
			Eventually(() => Find<Label>("labelPointerOnScreen").Text == screen);
		}

		protected static void PointerLandsAt(int x, int y)
		{
			Eventually(() => Cursor.Position == new Point(x, y));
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

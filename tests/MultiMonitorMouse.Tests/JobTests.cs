using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using UserActivityHookLibrary;
using Xunit;

namespace MultiMonitorMouseTests
{
	// One test a job of the program, on the two-monitor desktop: monitor 1 is 800x600 at 0,0,
	// monitor 2 640x480 at 800,0, the tray icon at the bottom left of monitor 1.
	public class JobTests : ProgramTest
	{
		private const string runKey = "Software\\Microsoft\\Windows\\CurrentVersion\\Run\\";

		[DllImport("user32.dll")]
		private static extern bool SystemParametersInfo(uint uiAction, uint uiParam, ref int pvParam, uint fWinIni);
		[DllImport("libc")]
		private static extern int dup(int fd);
		[DllImport("libc")]
		private static extern int dup2(int fd, int fd2);

		public JobTests(ProgramFixture program) : base(program)
		{
		}

		[Fact]
		public void J1_StartsInTheTrayAndShowsAndHidesTheWindow()
		{
			Assert.False(form.Visible);
			ClickTrayIcon();
			Eventually(() => form.Visible);
			ClickTrayIcon();
			Eventually(() => !form.Visible);

			ClickTrayIcon();
			Eventually(() => form.Visible);
			Click("Options", "Hide to System Tray");
			Assert.False(form.Visible);

			ClickTrayIcon();
			Eventually(() => form.Visible);
			Xdotool("search --sync --onlyvisible --name \"^Multi Monitor Mouse$\" windowminimize");
			Eventually(() => !form.Visible);
		}

		// PointerTo waits until X, Y and On Screen show the pointer where it was moved. The fixture
		// turns on the cross-thread check: the labels must be set on the window's own thread.
		[Fact]
		public void J2_PointerInformationFollowsThePointer()
		{
			PointerTo(900, 100);
			PointerTo(300, 200);
			PointerTo(800, 100);
		}

		[Fact]
		public void J3_ScreenInformationListsEachMonitorAndRefreshResetsTheOrder()
		{
			ListBox list = Find<ListBox>("listBox1");
			Assert.Equal(new[] {
				"-< Screen No. 1 >-", "Device Name: " + Screen.AllScreens[0].DeviceName,
				"Bounds: {X=0,Y=0,Width=800,Height=600}", "Working Area: {X=0,Y=0,Width=800,Height=600}",
				"Primary Screen: True", "Center of Screen: {X=400,Y=300}", "-<>-",
				"-< Screen No. 2 >-", "Device Name: " + Screen.AllScreens[1].DeviceName,
				"Bounds: {X=800,Y=0,Width=640,Height=480}", "Working Area: {X=800,Y=0,Width=640,Height=480}",
				"Primary Screen: False", "Center of Screen: {X=1120,Y=240}", "-<>-" }, list.Items.Cast<string>());

			TextBox order = Find<TextBox>("textBoxScreenOrder");
			OnForm(() => order.Text = "2, 1");
			Press("Apply");
			Press("button1");
			Assert.Equal("1, 2", order.Text);
			Assert.Equal(14, list.Items.Count);
			PointerTo(200, 150);
			PointerStaysAfter("key alt+1");
		}

		[Fact]
		public void J4_KeyboardShortcutsSwitchMonitorsWhileAllowed()
		{
			PointerTo(200, 150);
			Xdotool("key alt+grave");
			PointerLandsAt(960, 120);
			Xdotool("key alt+shift+grave");
			PointerLandsAt(200, 150);
			Xdotool("key alt+2");
			PointerLandsAt(960, 120);
			Xdotool("key alt+1");
			PointerLandsAt(200, 150);

			CheckBox allow = Find<CheckBox>("checkBoxAllowKeyboardControl");
			OnForm(() => allow.Checked = false);
			PointerStaysAfter("key alt+grave");
		}

		[Fact]
		public void J5_MouseButtonsSwitchMonitorsAsSet()
		{
			PointerTo(200, 150);
			Xdotool("click 8");
			PointerLandsAt(960, 120);
			Eventually(() => Status == "Forward");
			Xdotool("click 9");
			PointerLandsAt(200, 150);
			Eventually(() => Status == "Reverse");
			PointerStaysAfter("click 2");

			ComboBox middle = Find<ComboBox>("comboBoxMiddleButton");
			OnForm(() => middle.SelectedIndex = 0);
			Xdotool("click 2");
			PointerLandsAt(960, 120);
			Eventually(() => Status == "Forward");

			OnForm(() => Find<CheckBox>("checkBoxAllowmouseXButtonControl").Checked = false);
			PointerStaysAfter("click 2");
		}

		[Fact]
		public void J6_PlacementModesDecideWhereThePointerLands()
		{
			ComboBox mode = Find<ComboBox>("comboBoxMode");
			OnForm(() => mode.SelectedIndex = 0);
			PointerTo(200, 150);
			Xdotool("key alt+grave");
			PointerLandsAt(1120, 240);

			OnForm(() => mode.SelectedIndex = 1);
			PointerTo(1000, 300);
			PointerTo(100, 100);
			Xdotool("key alt+grave");
			PointerLandsAt(1000, 300);
			Xdotool("key alt+grave");
			PointerLandsAt(100, 100);

			OnForm(() => mode.SelectedIndex = 2);
			PointerTo(200, 150);
			Xdotool("key alt+grave");
			PointerLandsAt(960, 120);
		}

		[Fact]
		public void J7_ScreenOrderIsSetOrRefused()
		{
			TextBox order = Find<TextBox>("textBoxScreenOrder");
			OnForm(() => order.Text = "2, 1");
			Press("Apply");
			Assert.Equal("Screen order set!", Status);
			PointerTo(200, 150);
			Xdotool("key alt+1");
			PointerLandsAt(960, 120);
			Xdotool("key alt+2");
			PointerLandsAt(200, 150);

			string[][] refusals = {
				new[] { "1", "Incorrect number of screens specified" },
				new[] { "1, x", "Invalid format!" },
				new[] { "1, 3", "Invalid screen numbers!" } };
			foreach (string[] refusal in refusals) {
				OnForm(() => order.Text = refusal[0]);
				Press("Apply");
				Assert.Equal(refusal[1], Status);
				Assert.Contains("SCREEN_ORDER: 2 1 ", Settings);
			}
		}

		[Fact]
		public void J8_SettingsAreSavedReadAtStartAndReset()
		{
			OnForm(() => Find<CheckBox>("checkBoxSound").Checked = false);
			OnForm(() => Find<ComboBox>("comboBoxXB1").SelectedIndex = 2);
			Assert.Contains("SOUND_WARP: false", Settings);
			Assert.Contains("MOUSE_SIDE_BUTTON1: 2", Settings);

			File.WriteAllText("M3settings.txt", "PLACEMENT_MODE: 0\nALLOW_KEYBOARD: false\nMOUSE_MIDDLE_BUTTON: 1\nSCREEN_ORDER: 2 1\n");
			ReadSettings();
			Assert.Equal(0, Find<ComboBox>("comboBoxMode").SelectedIndex);
			Assert.False(Find<CheckBox>("checkBoxAllowKeyboardControl").Checked);
			Assert.Equal(1, Find<ComboBox>("comboBoxMiddleButton").SelectedIndex);
			Assert.Equal("2, 1", Find<TextBox>("textBoxScreenOrder").Text);
			PointerTo(200, 150);
			PointerStaysAfter("key alt+grave");
			Xdotool("click 2");
			PointerLandsAt(1120, 240);

			Click("Options", "Reset Settings");
			Assert.Equal(2, Find<ComboBox>("comboBoxMode").SelectedIndex);
			Assert.True(Find<CheckBox>("checkBoxSound").Checked);
			Assert.Equal(0, Find<ComboBox>("comboBoxXB1").SelectedIndex);
			Assert.Equal("1, 2", Find<TextBox>("textBoxScreenOrder").Text);
			Assert.Equal("# MultiMonitorMouse Configuration File (Program Version: 1.1)\n# Please do not edit this file by hand!\n" +
				"PLACEMENT_MODE: 2\nALLOW_KEYBOARD: true\nALLOW_MOUSE: true\nMARK_NEW_LOCATION: true\nMOUSE_SIDE_BUTTON1: 0\n" +
				"MOUSE_SIDE_BUTTON2: 1\nMOUSE_MIDDLE_BUTTON: 2\nSOUND_WARP: true\nSCREEN_ORDER: 1 2 \n", Settings);
		}

		[Fact]
		public void ReadSettingsPassesOverValuesOutOfRange()
		{
			File.WriteAllText("M3settings.txt", "PLACEMENT_MODE: 3\nMOUSE_SIDE_BUTTON1: -1\nMOUSE_SIDE_BUTTON2: 3\nMOUSE_MIDDLE_BUTTON: 9\nSCREEN_ORDER: 1 3\n");
			ReadSettings();
			Assert.Equal(2, Find<ComboBox>("comboBoxMode").SelectedIndex);
			Assert.Equal(0, Find<ComboBox>("comboBoxXB1").SelectedIndex);
			Assert.Equal(1, Find<ComboBox>("comboBoxXB2").SelectedIndex);
			Assert.Equal(2, Find<ComboBox>("comboBoxMiddleButton").SelectedIndex);
			Assert.Equal("1, 2", Find<TextBox>("textBoxScreenOrder").Text);
		}

		[Fact]
		public void J9_MarkNewLocationShowsTheMouseSonarAfterASwitch()
		{
			int sonar = 0;
			SystemParametersInfo(0x100C, 0, ref sonar, 0);
			Assert.Equal(1, sonar);

			List<string> ctrl = new List<string>();
			UserActivityHook hook = (UserActivityHook)form.GetType().GetField("actHook", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
			KeyEventHandler down = (sender, e) => { if (e.KeyCode == Keys.LControlKey) ctrl.Add("down"); };
			KeyEventHandler up = (sender, e) => { if (e.KeyCode == Keys.LControlKey) ctrl.Add("up"); };
			hook.KeyDown += down;
			hook.KeyUp += up;
			PointerTo(200, 150);
			Xdotool("key alt+grave");
			Eventually(() => ctrl.SequenceEqual(new[] { "down", "up" }));

			CheckBox mark = Find<CheckBox>("checkBoxMarkNewLocation");
			OnForm(() => mark.Checked = false);
			ctrl.Clear();
			Xdotool("key alt+grave");
			PointerLandsAt(200, 150);
			Thread.Sleep(500);
			Assert.Empty(ctrl);
			hook.KeyDown -= down;
			hook.KeyUp -= up;
		}

		[Fact]
		public void J10_SoundPlaysWarpOnEachSwitch()
		{
			PointerTo(200, 150);
			Assert.Contains("PlaySound: " + Path.GetFullPath("warp.wav") + " (found)", StderrWhile(() => {
				Xdotool("key alt+grave");
				PointerLandsAt(960, 120);
			}));

			CheckBox sound = Find<CheckBox>("checkBoxSound");
			OnForm(() => sound.Checked = false);
			Assert.DoesNotContain("PlaySound", StderrWhile(() => {
				Xdotool("key alt+grave");
				PointerLandsAt(200, 150);
			}));
		}

		private static string StderrWhile(Action action)
		{
			string path = Path.GetTempFileName();
			using (FileStream file = File.OpenWrite(path)) {
				int stderr = dup(2);
				dup2((int)file.SafeFileHandle.DangerousGetHandle(), 2);
				action();
				Thread.Sleep(200);
				dup2(stderr, 2);
			}
			return File.ReadAllText(path);
		}

		[Fact]
		public void J11_StartOnWindowsStartupWritesTheRunKey()
		{
			CheckBox startup = Find<CheckBox>("checkBoxWinStartup");
			File.Delete("M3settings.txt");
			OnForm(() => startup.Checked = true);
			Assert.True(File.Exists("M3settings.txt"));
			Assert.Equal(Application.ExecutablePath, Registry.CurrentUser.OpenSubKey(runKey).GetValue("MultiMonitorMouse"));
			OnForm(() => startup.Checked = false);
			Assert.Null(Registry.CurrentUser.OpenSubKey(runKey).GetValue("MultiMonitorMouse"));

			// At login the Run key starts the program in another working directory.
			Registry.CurrentUser.OpenSubKey(runKey, true).SetValue("MultiMonitorMouse", Application.ExecutablePath);
			string folder = Directory.GetCurrentDirectory();
			Directory.SetCurrentDirectory(Path.GetTempPath());
			ReadSettings();
			Directory.SetCurrentDirectory(folder);
			Assert.True(startup.Checked);
			OnForm(() => startup.Checked = false);
		}

		[Fact]
		public void J12_AboutShowsTheVersionAndExitEndsTheProgram()
		{
			form.BeginInvoke(new MethodInvoker(() => Click("About", "About Multi Monitor Mouse")));
			Form about = null;
			Eventually(() => (about = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == "About Multi Monitor Mouse")) != null);
			Assert.Contains(about.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance).Select(f => f.GetValue(about)), v => v is string && ((string)v).StartsWith("Multi Monitor Mouse v1.1\n"));
			about.Invoke(new MethodInvoker(about.Close));

			ProcessStartInfo start = new ProcessStartInfo("mono", "MultiMonitorMouse.exe");
			start.UseShellExecute = false;
			start.RedirectStandardOutput = true;
			start.RedirectStandardError = true;
			using (Process program = Process.Start(start)) {
				Eventually(() => Windows("Multi Monitor Mouse") == 2);
				Thread.Sleep(1000);
				Xdotool("mousemove 12 588 click 3");
				Thread.Sleep(1000);
				Xdotool("mousemove 40 577 click 1");
				Assert.True(program.WaitForExit(20000));
				string stderr = program.StandardError.ReadToEnd();
				Assert.Equal(0, program.ExitCode);
				Assert.DoesNotContain("Exception", program.StandardOutput.ReadToEnd() + stderr);
				Assert.Contains("SystemParametersInfo: mouse sonar set to 1\n", stderr);
				Assert.EndsWith("SystemParametersInfo: mouse sonar set to 0\n", stderr);
			}
		}

		private static int Windows(string name)
		{
			ProcessStartInfo start = new ProcessStartInfo("xdotool", "search --name \"^" + name + "$\"");
			start.UseShellExecute = false;
			start.RedirectStandardOutput = true;
			using (Process xdotool = Process.Start(start)) {
				return xdotool.StandardOutput.ReadToEnd().Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).Length;
			}
		}
	}
}

using System;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using System.Collections;
using System.IO;
using System.Diagnostics;
using UserActivityHookLibrary;
using VirtualKeyboardLibrary;

namespace MultiMonitorMouse
{
	public class MultiMonitorMouse : System.Windows.Forms.Form
	{
		private const string version = "1.1";
		private static readonly string settingsFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "M3settings.txt");
		private static readonly string soundWarpFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "warp.wav");
		private const int MODE_CENTER = 0;
		private const int MODE_LOCATION_MEMORY = 1;
		private const int MODE_FRAME_RELATIVE = 2;
		private const int XB_INDEX_FORWARD = 0;
		private const int XB_INDEX_REVERSE = 1;
		private const int XB_INDEX_DISABLED = 2;
	
		private int xButton1Behavior = XB_INDEX_FORWARD;
		private int xButton2Behavior = XB_INDEX_REVERSE;
		private int middleButtonBehavior = XB_INDEX_DISABLED;

		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem menuItem3;
		private System.Windows.Forms.Label labelX;
		private System.Windows.Forms.GroupBox groupBoxMousePosition;
		private System.Windows.Forms.Label labelY;
		private System.Windows.Forms.Label labelXPos;
		private System.Windows.Forms.Label labelYPos;
		private System.Windows.Forms.MenuItem menuItemAbout;
		private System.Windows.Forms.MenuItem menuItemExit;
		private System.Windows.Forms.StatusBar statusBar;
		private System.ComponentModel.IContainer components;
		private static Thread t;
		private System.Windows.Forms.NotifyIcon notifyIcon1;
		private System.Windows.Forms.GroupBox groupBoxFocusModes;
		private System.Windows.Forms.ContextMenu contextMenuNotifyIcon;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.MenuItem menuItem4;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.MenuItem menuItem5;
		private System.Windows.Forms.MenuItem menuItemHide;
		private System.Windows.Forms.Label label1;
		private System.Drawing.Rectangle[] frames;
		private System.Windows.Forms.CheckBox checkBoxMarkNewLocation;
		private System.Windows.Forms.CheckBox checkBoxAllowmouseXButtonControl;
		private System.Windows.Forms.Panel panel1or2Buttons;
		private System.Windows.Forms.CheckBox checkBoxAllowKeyboardControl;
		private System.Windows.Forms.GroupBox groupBoxSettings;
		private System.Windows.Forms.ListBox listBox1;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Label labelPointerOnScreen;
		private System.Windows.Forms.ComboBox comboBoxMode;
		private System.Windows.Forms.Label labelMode;
		private System.Windows.Forms.Label labelScreenOrder;
		private System.Windows.Forms.TextBox textBoxScreenOrder;
		private System.Windows.Forms.ComboBox comboBoxXB1;
		private System.Windows.Forms.ComboBox comboBoxXB2;
		private System.Windows.Forms.Label labelXB2;
		private System.Windows.Forms.Label labelXB1;
		private System.Windows.Forms.PictureBox pictureBox2;
		private System.Windows.Forms.PictureBox pictureBox3;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Button Apply;
		private System.Windows.Forms.MenuItem menuItemReset;
		
		private int[] screenOrder = null;
		
		private int mouseSonarBKPvalue = 0;
		
		UserActivityHook actHook;
		private System.Windows.Forms.CheckBox checkBoxSound;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.CheckBox checkBoxWinStartup;
		private System.Windows.Forms.Label labelMiddleButton;
		private System.Windows.Forms.ComboBox comboBoxMiddleButton;
		private System.Windows.Forms.Button button1;

		private bool soundWarp = true;
		private int currentMode = MODE_FRAME_RELATIVE;
		private int numberOfFrames = -1;
		private int currentPointerFrame = -1;
		private bool allowMouseXButtonControl = true;
		private bool allowKybdControl = true;
		private bool markNewLocation = true;

		private ArrayList centerOfFrame;
		private ArrayList lastPointerLocationOnScreen;

		VirtualKeyboard vkbrd = new VirtualKeyboard();
		string[] keys = { "CTRL" };
		private Screen[] screens;
		private ArrayList screenCalibrationPoints = new ArrayList(8);
		private ArrayList screenCalibrationPointsIC2 = new ArrayList(8);
		private ArrayList simpleScreenBoundriesIC2yaw = new ArrayList(4);
		private Rectangle totalBounds = new Rectangle(0, 0, 0, 0);
		private int targetWindowWidth = 120;
		private int targetWindowHeight = 120;

		#region Win32 API Enums/Structs/Imports

		// FIELDS ==============================================================
		public uint KEYEVENTF_EXTENDEDKEY = 0x0001;
		public uint KEYEVENTF_KEYUP = 0x0002;
		public uint KEYEVENTF_UNICODE = 0x0004;
		public uint KEYEVENTF_SCANCODE = 0x0008;
		public uint MOUSEEVENTF_MOVE = 0x0001;
		public uint MOUSEEVENTF_LEFTDOWN = 0x0002;
		public uint MOUSEEVENTF_LEFTUP = 0x0004;
		public uint MOUSEEVENTF_RIGHTDOWN = 0x0008;
		public uint MOUSEEVENTF_RIGHTUP = 0x0010;
		public uint MOUSEEVENTF_MIDDLEDOWN = 0x0020;
		public uint MOUSEEVENTF_MIDDLEUP = 0x0040;
		public uint MOUSEEVENTF_XDOWN = 0x0080;
		public uint MOUSEEVENTF_XUP = 0x0100;
		public uint MOUSEEVENTF_WHEEL = 0x0800;
		public uint MOUSEEVENTF_VIRTUALDESK = 0x4000;
		public uint MOUSEEVENTF_ABSOLUTE = 0x8000;

		// CLASSES, STRUCTURES =================================================
		[StructLayout(LayoutKind.Explicit)]
		public struct INPUT
		{
			[FieldOffset(0)]
			public System.Int32 type;
			[FieldOffset(4)]
			public MOUSEINPUT mi;
			[FieldOffset(4)]
			public KEYBDINPUT ki;
		}

		public struct KEYBDINPUT
		{
			public System.Int16 wVk;
			public System.Int16 wScan;
			public System.UInt32 dwFlags;
			public System.UInt32 time;
			public System.Int32 dwExtraInfo;
		}

		public struct MOUSEINPUT
		{
			public System.Int32 dx;
			public System.Int32 dy;
			public System.UInt32 mouseData;
			public System.UInt32 dwFlags;
			public System.UInt32 time;
			public System.Int32 dwExtraInfo;
		}

		// METHOD IMPORTS ======================================================
		[DllImport("user32.dll")]
		private static extern bool SystemParametersInfo(uint uiAction, uint uiParam, ref int pvParam, uint fWinIni);
		[DllImport("user32.dll")]
		private static extern bool SystemParametersInfo(uint uiAction, uint uiParam, IntPtr pvParam, uint fWinIni);
		[DllImport("user32.dll")]
		private static extern uint SendInput(uint nInputs, ref INPUT pInputs, int cbSize);
		[System.Runtime.InteropServices.DllImport("winmm.dll")]
		private static extern bool PlaySound(string lpszName, int hModule, int dwFlags);
		#endregion Win32 API

		public MultiMonitorMouse()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			
			GetLocalScreenInfo();
			
			ReadSettings();
		
			SystemParametersInfo(0x100C, 0, ref mouseSonarBKPvalue, 0x02);
			if (mouseSonarBKPvalue == 0) {
				statusBar.Text = "MouseSonarValue original == " + mouseSonarBKPvalue;
				int newMouseSonarValue = 1;
				SystemParametersInfo(0x100D, 0, (IntPtr)newMouseSonarValue, 0x02);
			}

			CreateMouseKybdHook();

			guiContext = SynchronizationContext.Current;
			t = new Thread(new ThreadStart(MouseFocusUpdateThread));
			t.Start();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			SystemParametersInfo(0x100D, 0, (IntPtr)mouseSonarBKPvalue, 0x02);

			RemoveMouseKybdHook();

			isActive = false;
			t.Abort();
			if( disposing )
			{
				notifyIcon1.Dispose();
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main() 
		{
			Application.Run(new MultiMonitorMouse());
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MultiMonitorMouse));
			this.mainMenu1 = new System.Windows.Forms.MainMenu(this.components);
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.menuItemExit = new System.Windows.Forms.MenuItem();
			this.menuItem5 = new System.Windows.Forms.MenuItem();
			this.menuItemHide = new System.Windows.Forms.MenuItem();
			this.menuItemReset = new System.Windows.Forms.MenuItem();
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			this.menuItemAbout = new System.Windows.Forms.MenuItem();
			this.labelX = new System.Windows.Forms.Label();
			this.groupBoxMousePosition = new System.Windows.Forms.GroupBox();
			this.labelY = new System.Windows.Forms.Label();
			this.labelXPos = new System.Windows.Forms.Label();
			this.labelYPos = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.labelPointerOnScreen = new System.Windows.Forms.Label();
			this.statusBar = new System.Windows.Forms.StatusBar();
			this.groupBoxFocusModes = new System.Windows.Forms.GroupBox();
			this.panel1 = new System.Windows.Forms.Panel();
			this.label2 = new System.Windows.Forms.Label();
			this.pictureBox3 = new System.Windows.Forms.PictureBox();
			this.checkBoxAllowKeyboardControl = new System.Windows.Forms.CheckBox();
			this.pictureBox2 = new System.Windows.Forms.PictureBox();
			this.panel1or2Buttons = new System.Windows.Forms.Panel();
			this.labelMiddleButton = new System.Windows.Forms.Label();
			this.comboBoxMiddleButton = new System.Windows.Forms.ComboBox();
			this.labelXB1 = new System.Windows.Forms.Label();
			this.labelXB2 = new System.Windows.Forms.Label();
			this.comboBoxXB2 = new System.Windows.Forms.ComboBox();
			this.comboBoxXB1 = new System.Windows.Forms.ComboBox();
			this.checkBoxAllowmouseXButtonControl = new System.Windows.Forms.CheckBox();
			this.checkBoxMarkNewLocation = new System.Windows.Forms.CheckBox();
			this.notifyIcon1 = new System.Windows.Forms.NotifyIcon(this.components);
			this.contextMenuNotifyIcon = new System.Windows.Forms.ContextMenu();
			this.menuItem4 = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.Apply = new System.Windows.Forms.Button();
			this.textBoxScreenOrder = new System.Windows.Forms.TextBox();
			this.listBox1 = new System.Windows.Forms.ListBox();
			this.labelScreenOrder = new System.Windows.Forms.Label();
			this.groupBoxSettings = new System.Windows.Forms.GroupBox();
			this.checkBoxWinStartup = new System.Windows.Forms.CheckBox();
			this.checkBoxSound = new System.Windows.Forms.CheckBox();
			this.labelMode = new System.Windows.Forms.Label();
			this.comboBoxMode = new System.Windows.Forms.ComboBox();
			this.button1 = new System.Windows.Forms.Button();
			this.groupBoxMousePosition.SuspendLayout();
			this.groupBoxFocusModes.SuspendLayout();
			this.panel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
			this.panel1or2Buttons.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.groupBox1.SuspendLayout();
			this.groupBoxSettings.SuspendLayout();
			this.SuspendLayout();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem1,
            this.menuItem5,
            this.menuItem3});
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 0;
			this.menuItem1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemExit});
			this.menuItem1.Text = "File";
			// 
			// menuItemExit
			// 
			this.menuItemExit.Index = 0;
			this.menuItemExit.Text = "Exit";
			this.menuItemExit.Click += new System.EventHandler(this.menuItemExit_Click);
			// 
			// menuItem5
			// 
			this.menuItem5.Index = 1;
			this.menuItem5.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemHide,
            this.menuItemReset});
			this.menuItem5.Text = "Options";
			// 
			// menuItemHide
			// 
			this.menuItemHide.Index = 0;
			this.menuItemHide.Text = "Hide to System Tray";
			this.menuItemHide.Click += new System.EventHandler(this.menuItemHide_Click);
			// 
			// menuItemReset
			// 
			this.menuItemReset.Index = 1;
			this.menuItemReset.Text = "Reset Settings";
			this.menuItemReset.Click += new System.EventHandler(this.menuItemReset_Click);
			// 
			// menuItem3
			// 
			this.menuItem3.Index = 2;
			this.menuItem3.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemAbout});
			this.menuItem3.Text = "About";
			// 
			// menuItemAbout
			// 
			this.menuItemAbout.Index = 0;
			this.menuItemAbout.Text = "About Multi Monitor Mouse";
			this.menuItemAbout.Click += new System.EventHandler(this.menuItemAbout_Click);
			// 
			// labelX
			// 
			this.labelX.Location = new System.Drawing.Point(8, 16);
			this.labelX.Name = "labelX";
			this.labelX.Size = new System.Drawing.Size(24, 23);
			this.labelX.TabIndex = 1;
			this.labelX.Text = "X";
			this.labelX.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// groupBoxMousePosition
			// 
			this.groupBoxMousePosition.Controls.Add(this.labelY);
			this.groupBoxMousePosition.Controls.Add(this.labelXPos);
			this.groupBoxMousePosition.Controls.Add(this.labelYPos);
			this.groupBoxMousePosition.Controls.Add(this.label1);
			this.groupBoxMousePosition.Controls.Add(this.labelPointerOnScreen);
			this.groupBoxMousePosition.Controls.Add(this.labelX);
			this.groupBoxMousePosition.Location = new System.Drawing.Point(8, 8);
			this.groupBoxMousePosition.Name = "groupBoxMousePosition";
			this.groupBoxMousePosition.Size = new System.Drawing.Size(272, 48);
			this.groupBoxMousePosition.TabIndex = 3;
			this.groupBoxMousePosition.TabStop = false;
			this.groupBoxMousePosition.Text = "Pointer Information";
			// 
			// labelY
			// 
			this.labelY.Location = new System.Drawing.Point(80, 16);
			this.labelY.Name = "labelY";
			this.labelY.Size = new System.Drawing.Size(24, 23);
			this.labelY.TabIndex = 2;
			this.labelY.Text = "Y";
			this.labelY.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// labelXPos
			// 
			this.labelXPos.BackColor = System.Drawing.SystemColors.ControlDarkDark;
			this.labelXPos.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.labelXPos.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
			this.labelXPos.Location = new System.Drawing.Point(32, 16);
			this.labelXPos.Name = "labelXPos";
			this.labelXPos.Size = new System.Drawing.Size(40, 23);
			this.labelXPos.TabIndex = 3;
			this.labelXPos.Text = "-";
			this.labelXPos.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// labelYPos
			// 
			this.labelYPos.BackColor = System.Drawing.SystemColors.ControlDarkDark;
			this.labelYPos.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.labelYPos.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
			this.labelYPos.Location = new System.Drawing.Point(104, 16);
			this.labelYPos.Name = "labelYPos";
			this.labelYPos.Size = new System.Drawing.Size(40, 23);
			this.labelYPos.TabIndex = 4;
			this.labelYPos.Text = "-";
			this.labelYPos.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(152, 16);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(64, 23);
			this.label1.TabIndex = 13;
			this.label1.Text = "On Screen";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// labelPointerOnScreen
			// 
			this.labelPointerOnScreen.BackColor = System.Drawing.SystemColors.ControlDarkDark;
			this.labelPointerOnScreen.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.labelPointerOnScreen.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.labelPointerOnScreen.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
			this.labelPointerOnScreen.Location = new System.Drawing.Point(224, 16);
			this.labelPointerOnScreen.Name = "labelPointerOnScreen";
			this.labelPointerOnScreen.Size = new System.Drawing.Size(40, 24);
			this.labelPointerOnScreen.TabIndex = 14;
			this.labelPointerOnScreen.Text = "null";
			this.labelPointerOnScreen.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// statusBar
			// 
			this.statusBar.Location = new System.Drawing.Point(0, 415);
			this.statusBar.Name = "statusBar";
			this.statusBar.Size = new System.Drawing.Size(666, 24);
			this.statusBar.TabIndex = 13;
			// 
			// groupBoxFocusModes
			// 
			this.groupBoxFocusModes.Controls.Add(this.panel1);
			this.groupBoxFocusModes.Controls.Add(this.pictureBox2);
			this.groupBoxFocusModes.Controls.Add(this.panel1or2Buttons);
			this.groupBoxFocusModes.Location = new System.Drawing.Point(8, 56);
			this.groupBoxFocusModes.Name = "groupBoxFocusModes";
			this.groupBoxFocusModes.Size = new System.Drawing.Size(328, 256);
			this.groupBoxFocusModes.TabIndex = 15;
			this.groupBoxFocusModes.TabStop = false;
			this.groupBoxFocusModes.Text = "Monitor Switch Trigger";
			// 
			// panel1
			// 
			this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.panel1.Controls.Add(this.label2);
			this.panel1.Controls.Add(this.pictureBox3);
			this.panel1.Controls.Add(this.checkBoxAllowKeyboardControl);
			this.panel1.Location = new System.Drawing.Point(16, 16);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(304, 72);
			this.panel1.TabIndex = 20;
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(24, 40);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(104, 32);
			this.label2.TabIndex = 20;
			this.label2.Text = "Alt + \'     (toggle)\nAlt + ScreenNum";
			// 
			// pictureBox3
			// 
			this.pictureBox3.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox3.Image")));
			this.pictureBox3.Location = new System.Drawing.Point(184, 8);
			this.pictureBox3.Name = "pictureBox3";
			this.pictureBox3.Size = new System.Drawing.Size(104, 39);
			this.pictureBox3.TabIndex = 19;
			this.pictureBox3.TabStop = false;
			// 
			// checkBoxAllowKeyboardControl
			// 
			this.checkBoxAllowKeyboardControl.Checked = true;
			this.checkBoxAllowKeyboardControl.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxAllowKeyboardControl.Location = new System.Drawing.Point(8, 0);
			this.checkBoxAllowKeyboardControl.Name = "checkBoxAllowKeyboardControl";
			this.checkBoxAllowKeyboardControl.Size = new System.Drawing.Size(144, 32);
			this.checkBoxAllowKeyboardControl.TabIndex = 17;
			this.checkBoxAllowKeyboardControl.Text = "Allow Keyboard Control";
			this.checkBoxAllowKeyboardControl.CheckedChanged += new System.EventHandler(this.checkBoxAllowKeyboardControl_CheckedChanged);
			// 
			// pictureBox2
			// 
			this.pictureBox2.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox2.Image")));
			this.pictureBox2.Location = new System.Drawing.Point(184, 104);
			this.pictureBox2.Name = "pictureBox2";
			this.pictureBox2.Size = new System.Drawing.Size(128, 136);
			this.pictureBox2.TabIndex = 18;
			this.pictureBox2.TabStop = false;
			// 
			// panel1or2Buttons
			// 
			this.panel1or2Buttons.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.panel1or2Buttons.Controls.Add(this.labelMiddleButton);
			this.panel1or2Buttons.Controls.Add(this.comboBoxMiddleButton);
			this.panel1or2Buttons.Controls.Add(this.labelXB1);
			this.panel1or2Buttons.Controls.Add(this.labelXB2);
			this.panel1or2Buttons.Controls.Add(this.comboBoxXB2);
			this.panel1or2Buttons.Controls.Add(this.comboBoxXB1);
			this.panel1or2Buttons.Controls.Add(this.checkBoxAllowmouseXButtonControl);
			this.panel1or2Buttons.Location = new System.Drawing.Point(16, 96);
			this.panel1or2Buttons.Name = "panel1or2Buttons";
			this.panel1or2Buttons.Size = new System.Drawing.Size(304, 152);
			this.panel1or2Buttons.TabIndex = 16;
			// 
			// labelMiddleButton
			// 
			this.labelMiddleButton.Location = new System.Drawing.Point(8, 24);
			this.labelMiddleButton.Name = "labelMiddleButton";
			this.labelMiddleButton.Size = new System.Drawing.Size(100, 16);
			this.labelMiddleButton.TabIndex = 17;
			this.labelMiddleButton.Text = "Middle Button";
			// 
			// comboBoxMiddleButton
			// 
			this.comboBoxMiddleButton.Items.AddRange(new object[] {
            "Forward",
            "Reverse",
            "Disabled"});
			this.comboBoxMiddleButton.Location = new System.Drawing.Point(8, 40);
			this.comboBoxMiddleButton.Name = "comboBoxMiddleButton";
			this.comboBoxMiddleButton.Size = new System.Drawing.Size(121, 21);
			this.comboBoxMiddleButton.TabIndex = 16;
			this.comboBoxMiddleButton.Text = "Disabled";
			this.comboBoxMiddleButton.SelectedIndexChanged += new System.EventHandler(this.comboBoxMiddleButton_SelectedIndexChanged);
			// 
			// labelXB1
			// 
			this.labelXB1.Location = new System.Drawing.Point(8, 64);
			this.labelXB1.Name = "labelXB1";
			this.labelXB1.Size = new System.Drawing.Size(100, 16);
			this.labelXB1.TabIndex = 5;
			this.labelXB1.Text = "Side Button 1";
			// 
			// labelXB2
			// 
			this.labelXB2.Location = new System.Drawing.Point(8, 104);
			this.labelXB2.Name = "labelXB2";
			this.labelXB2.Size = new System.Drawing.Size(100, 16);
			this.labelXB2.TabIndex = 4;
			this.labelXB2.Text = "Side Button 2";
			// 
			// comboBoxXB2
			// 
			this.comboBoxXB2.Items.AddRange(new object[] {
            "Forward",
            "Reverse",
            "Disabled"});
			this.comboBoxXB2.Location = new System.Drawing.Point(8, 120);
			this.comboBoxXB2.Name = "comboBoxXB2";
			this.comboBoxXB2.Size = new System.Drawing.Size(121, 21);
			this.comboBoxXB2.TabIndex = 3;
			this.comboBoxXB2.Text = "Reverse";
			this.comboBoxXB2.SelectedIndexChanged += new System.EventHandler(this.comboBoxXB2_SelectedIndexChanged);
			// 
			// comboBoxXB1
			// 
			this.comboBoxXB1.Items.AddRange(new object[] {
            "Forward",
            "Reverse",
            "Disabled"});
			this.comboBoxXB1.Location = new System.Drawing.Point(8, 80);
			this.comboBoxXB1.Name = "comboBoxXB1";
			this.comboBoxXB1.Size = new System.Drawing.Size(121, 21);
			this.comboBoxXB1.TabIndex = 2;
			this.comboBoxXB1.Text = "Forward";
			this.comboBoxXB1.SelectedIndexChanged += new System.EventHandler(this.comboBoxXB1_SelectedIndexChanged);
			// 
			// checkBoxAllowmouseXButtonControl
			// 
			this.checkBoxAllowmouseXButtonControl.Checked = true;
			this.checkBoxAllowmouseXButtonControl.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxAllowmouseXButtonControl.Location = new System.Drawing.Point(8, 0);
			this.checkBoxAllowmouseXButtonControl.Name = "checkBoxAllowmouseXButtonControl";
			this.checkBoxAllowmouseXButtonControl.Size = new System.Drawing.Size(128, 24);
			this.checkBoxAllowmouseXButtonControl.TabIndex = 15;
			this.checkBoxAllowmouseXButtonControl.Text = "Allow Mouse Control";
			this.checkBoxAllowmouseXButtonControl.CheckedChanged += new System.EventHandler(this.checkBoxAllowmouseXButtonControl_CheckedChanged);
			// 
			// checkBoxMarkNewLocation
			// 
			this.checkBoxMarkNewLocation.Checked = true;
			this.checkBoxMarkNewLocation.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxMarkNewLocation.Location = new System.Drawing.Point(168, 8);
			this.checkBoxMarkNewLocation.Name = "checkBoxMarkNewLocation";
			this.checkBoxMarkNewLocation.Size = new System.Drawing.Size(136, 32);
			this.checkBoxMarkNewLocation.TabIndex = 14;
			this.checkBoxMarkNewLocation.Text = "Mark New Location";
			this.checkBoxMarkNewLocation.CheckedChanged += new System.EventHandler(this.checkBoxMarkNewLocation_CheckedChanged);
			// 
			// notifyIcon1
			// 
			this.notifyIcon1.ContextMenu = this.contextMenuNotifyIcon;
			this.notifyIcon1.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon1.Icon")));
			this.notifyIcon1.Text = "Multi Monitor Mouse";
			this.notifyIcon1.Visible = true;
			this.notifyIcon1.Click += new System.EventHandler(this.notifyIconClicked);
			// 
			// contextMenuNotifyIcon
			// 
			this.contextMenuNotifyIcon.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem4,
            this.menuItem2});
			// 
			// menuItem4
			// 
			this.menuItem4.Index = 0;
			this.menuItem4.Text = "About";
			this.menuItem4.Click += new System.EventHandler(this.menuItemAbout_Click);
			// 
			// menuItem2
			// 
			this.menuItem2.Index = 1;
			this.menuItem2.Text = "Exit";
			this.menuItem2.Click += new System.EventHandler(this.menuItemExit_Click);
			// 
			// pictureBox1
			// 
			this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
			this.pictureBox1.Location = new System.Drawing.Point(296, 16);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(40, 32);
			this.pictureBox1.TabIndex = 17;
			this.pictureBox1.TabStop = false;
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.button1);
			this.groupBox1.Controls.Add(this.Apply);
			this.groupBox1.Controls.Add(this.textBoxScreenOrder);
			this.groupBox1.Controls.Add(this.listBox1);
			this.groupBox1.Controls.Add(this.labelScreenOrder);
			this.groupBox1.Location = new System.Drawing.Point(344, 16);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(312, 384);
			this.groupBox1.TabIndex = 19;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Screen Information";
			// 
			// Apply
			// 
			this.Apply.Location = new System.Drawing.Point(152, 352);
			this.Apply.Name = "Apply";
			this.Apply.Size = new System.Drawing.Size(48, 23);
			this.Apply.TabIndex = 20;
			this.Apply.Text = "Apply";
			this.Apply.Click += new System.EventHandler(this.Apply_Click);
			// 
			// textBoxScreenOrder
			// 
			this.textBoxScreenOrder.Location = new System.Drawing.Point(8, 352);
			this.textBoxScreenOrder.Name = "textBoxScreenOrder";
			this.textBoxScreenOrder.Size = new System.Drawing.Size(136, 20);
			this.textBoxScreenOrder.TabIndex = 19;
			// 
			// listBox1
			// 
			this.listBox1.HorizontalScrollbar = true;
			this.listBox1.Location = new System.Drawing.Point(8, 16);
			this.listBox1.Name = "listBox1";
			this.listBox1.Size = new System.Drawing.Size(296, 290);
			this.listBox1.TabIndex = 9;
			// 
			// labelScreenOrder
			// 
			this.labelScreenOrder.Location = new System.Drawing.Point(8, 336);
			this.labelScreenOrder.Name = "labelScreenOrder";
			this.labelScreenOrder.Size = new System.Drawing.Size(216, 23);
			this.labelScreenOrder.TabIndex = 18;
			this.labelScreenOrder.Text = "Screen Order (comma separated)";
			// 
			// groupBoxSettings
			// 
			this.groupBoxSettings.Controls.Add(this.checkBoxWinStartup);
			this.groupBoxSettings.Controls.Add(this.checkBoxSound);
			this.groupBoxSettings.Controls.Add(this.labelMode);
			this.groupBoxSettings.Controls.Add(this.comboBoxMode);
			this.groupBoxSettings.Controls.Add(this.checkBoxMarkNewLocation);
			this.groupBoxSettings.Location = new System.Drawing.Point(8, 320);
			this.groupBoxSettings.Name = "groupBoxSettings";
			this.groupBoxSettings.Size = new System.Drawing.Size(328, 80);
			this.groupBoxSettings.TabIndex = 18;
			this.groupBoxSettings.TabStop = false;
			this.groupBoxSettings.Text = "Multi Monitor Mouse Settings";
			// 
			// checkBoxWinStartup
			// 
			this.checkBoxWinStartup.Location = new System.Drawing.Point(168, 51);
			this.checkBoxWinStartup.Name = "checkBoxWinStartup";
			this.checkBoxWinStartup.Size = new System.Drawing.Size(152, 24);
			this.checkBoxWinStartup.TabIndex = 18;
			this.checkBoxWinStartup.Text = "Start on Windows startup";
			this.checkBoxWinStartup.CheckedChanged += new System.EventHandler(this.checkBoxWinStartup_CheckedChanged);
			// 
			// checkBoxSound
			// 
			this.checkBoxSound.Checked = true;
			this.checkBoxSound.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxSound.Location = new System.Drawing.Point(168, 32);
			this.checkBoxSound.Name = "checkBoxSound";
			this.checkBoxSound.Size = new System.Drawing.Size(112, 24);
			this.checkBoxSound.TabIndex = 17;
			this.checkBoxSound.Text = "Sound";
			this.checkBoxSound.CheckedChanged += new System.EventHandler(this.checkBoxSound_CheckedChanged);
			// 
			// labelMode
			// 
			this.labelMode.Location = new System.Drawing.Point(8, 24);
			this.labelMode.Name = "labelMode";
			this.labelMode.Size = new System.Drawing.Size(100, 16);
			this.labelMode.TabIndex = 16;
			this.labelMode.Text = "Placement Mode:";
			// 
			// comboBoxMode
			// 
			this.comboBoxMode.Items.AddRange(new object[] {
            "Center",
            "Location Memory",
            "Frame Relative"});
			this.comboBoxMode.Location = new System.Drawing.Point(8, 40);
			this.comboBoxMode.Name = "comboBoxMode";
			this.comboBoxMode.Size = new System.Drawing.Size(152, 21);
			this.comboBoxMode.TabIndex = 15;
			this.comboBoxMode.Text = "Frame Relative";
			this.comboBoxMode.SelectedIndexChanged += new System.EventHandler(this.comboBoxMode_SelectedIndexChanged);
			// 
			// button1
			// 
			this.button1.Location = new System.Drawing.Point(8, 309);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(120, 23);
			this.button1.TabIndex = 21;
			this.button1.Text = "Refresh Screens";
			this.button1.UseVisualStyleBackColor = true;
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// MultiMonitorMouse
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(666, 439);
			this.Controls.Add(this.statusBar);
			this.Controls.Add(this.groupBoxFocusModes);
			this.Controls.Add(this.groupBoxMousePosition);
			this.Controls.Add(this.pictureBox1);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.groupBoxSettings);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.Menu = this.mainMenu1;
			this.Name = "MultiMonitorMouse";
			this.ShowInTaskbar = false;
			this.Text = "Multi Monitor Mouse";
			this.TopMost = true;
			this.WindowState = System.Windows.Forms.FormWindowState.Minimized;
			this.Resize += new System.EventHandler(this.MultiMonitorMouse_Resize);
			this.groupBoxMousePosition.ResumeLayout(false);
			this.groupBoxFocusModes.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
			this.panel1or2Buttons.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.groupBoxSettings.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private void GetLocalScreenInfo()
		{
			screens = Screen.AllScreens;
			numberOfFrames = screens.GetUpperBound(0) + 1;

			frames = new Rectangle[numberOfFrames];
			int cx = 0, cy = 0;
			
			listBox1.Items.Clear();
			screenOrder = new int[numberOfFrames];
			
			string defaultOrder = "";

			lastPointerLocationOnScreen = new ArrayList(numberOfFrames);
			centerOfFrame = new ArrayList(numberOfFrames);
			for (int i = 0; i < numberOfFrames; i++) {
				// Calculate Center of frames
				cx = screens[i].Bounds.X + screens[i].Bounds.Width / 2;
				cy = screens[i].Bounds.Y + screens[i].Bounds.Height / 2;
				centerOfFrame.Add(new Point(cx, cy));
				lastPointerLocationOnScreen.Add(new Point(cx, cy));
				frames[i] = screens[i].Bounds;

				screenCalibrationPoints.Add(new Point(cx - targetWindowWidth / 2, cy - targetWindowHeight / 2));

				listBox1.Items.Add("-< Screen No. " + (i + 1) + " >-");
				listBox1.Items.Add("Device Name: " + screens[i].DeviceName);
				listBox1.Items.Add("Bounds: " + screens[i].Bounds);
				listBox1.Items.Add("Working Area: " + screens[i].WorkingArea);
				listBox1.Items.Add("Primary Screen: " + screens[i].Primary);
				listBox1.Items.Add("Center of Screen: " + centerOfFrame[i]);
				listBox1.Items.Add("-<>-");

				if (i == 0) {
					defaultOrder = "1";
				} else {
					defaultOrder += ", " + (i+1);
				}
				
				screenOrder[i] = i;
			}
			textBoxScreenOrder.Text = defaultOrder;
		}

		private int FindCurrentPointerFrame() {
			int whichFrame = 0;
			int counter = 0;
			foreach (Rectangle frame in this.frames) {
				if (frame.Contains(Cursor.Position)) {
					whichFrame = counter;
					break;
				}
				counter++;
			}

			return whichFrame;
		}

		public bool SwitchPointerToFrame(int frameNumber)
		{
			bool switched = false;
			lock (this) {
				if (frameNumber < numberOfFrames && frameNumber != currentPointerFrame && frameNumber >= 0 && currentPointerFrame >= 0) {
					lastPointerLocationOnScreen[currentPointerFrame] = Cursor.Position;
					int screenRelativeCursorPositionX;
					int screenRelativeCursorPositionY;
					int newDestinationX;
					int newDestinationY;
					switch (currentMode) {
						case MODE_CENTER:
							Cursor.Position = (Point)centerOfFrame[frameNumber];
							break;
						case MODE_LOCATION_MEMORY:
							Cursor.Position = (Point)lastPointerLocationOnScreen[frameNumber];
							break;
						case MODE_FRAME_RELATIVE:
							screenRelativeCursorPositionX = (int)((float)(Cursor.Position.X-frames[currentPointerFrame].X) / frames[currentPointerFrame].Width * frames[frameNumber].Width );
							screenRelativeCursorPositionY = (int)((float)(Cursor.Position.Y-frames[currentPointerFrame].Y) / frames[currentPointerFrame].Height * frames[frameNumber].Height );
							newDestinationX = frames[frameNumber].X + screenRelativeCursorPositionX;
							newDestinationY = frames[frameNumber].Y + screenRelativeCursorPositionY;
							Cursor.Position = new Point(newDestinationX, newDestinationY);
							break;
					}
					if (soundWarp) {
						PlaySound(soundWarpFile, 0, 1);
					}
					showSonarCircles();
					switched = true;
				}
			}
			return switched;
		}

		public bool SwitchPointerToFrameNext() {
			if (currentPointerFrame < 0) {
				return false;
			}
			int currentPositionInScreenOrder = System.Array.IndexOf<int>(screenOrder, currentPointerFrame);
			int nextPositionInScreenOrder = (currentPositionInScreenOrder + 1) % numberOfFrames;
			return SwitchPointerToFrame(screenOrder[nextPositionInScreenOrder]);
		}

		public bool SwitchPointerToFramePrevious() {
			if (currentPointerFrame < 0) {
				return false;
			}
			int currentPositionInScreenOrder = System.Array.IndexOf<int>(screenOrder, currentPointerFrame);
			int previousPositionInScreenOrder = (currentPositionInScreenOrder + numberOfFrames - 1) % numberOfFrames;
			return SwitchPointerToFrame(screenOrder[previousPositionInScreenOrder]);
		}

		public void showSonarCircles() {
			if (markNewLocation) {
				vkbrd.KeyDown(keys);
				vkbrd.KeyUp(keys);
			}
		}

		private void SetScreenOrder(string order) {
			int[] newOrder = new int[numberOfFrames];
			string[] parts = order.Split(",".ToCharArray());
			if (parts.Length != numberOfFrames) {
				statusBar.Text = "Incorrect number of screens specified";
				return;
			}

			int i = 0;
			bool isValid = true;
			foreach (string s in parts) {
				try
				{
					newOrder[i] = Int32.Parse(s) - 1;
					i++;
				}
				catch (Exception)
				{
					statusBar.Text = "Invalid format!";
					isValid = false;
					break;
				}
			}

			if (isValid) {
				int[] s1 = (int[])screenOrder.Clone();
				int[] s2 = (int[])newOrder.Clone();
				Array.Sort(s1);
				Array.Sort(s2);
				for (int j = 0; j < numberOfFrames; j++) {
					if (s1[j] != s2[j]) {
						isValid = false;
					}
				}

				if (isValid) {
					screenOrder = newOrder;
					statusBar.Text = "Screen order set!";
				} else {
					statusBar.Text = "Invalid screen numbers!";
				}
			}
		}

		private void Apply_Click(object sender, System.EventArgs e)
		{
			SetScreenOrder(textBoxScreenOrder.Text);
			SaveSettings();
		}

		private void menuItemAbout_Click(object sender, System.EventArgs e)
		{
			MessageBox.Show("Multi Monitor Mouse v" + version + "\n" + 
				            "\nAuthor: Jane Doe" +
				            "\nCopyright 2006-2007 Example University\n", "About Multi Monitor Mouse");
		}

		private void menuItemExit_Click(object sender, System.EventArgs e)
		{
			Application.Exit();
		}

		private void menuItemHide_Click(object sender, System.EventArgs e)
		{
			if (this.Visible == true) {
				this.Visible = false;
			} else {
				this.Visible = true;
			}
		}

		private void menuItemReset_Click(object sender, System.EventArgs e)
		{
			ResetSettings();
			SaveSettings();
		}

		private void comboBoxMode_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			switch (this.comboBoxMode.SelectedIndex) {
				case MODE_CENTER:
					currentMode = MODE_CENTER;
					break;
				case MODE_LOCATION_MEMORY:
					currentMode = MODE_LOCATION_MEMORY;
					break;
				case MODE_FRAME_RELATIVE:
					currentMode = MODE_FRAME_RELATIVE;
					break;
				default:
					currentMode = MODE_FRAME_RELATIVE;
					break;
			}
			SaveSettings();
		}

		private void comboBoxXB1_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			switch (this.comboBoxXB1.SelectedIndex) {
				case XB_INDEX_FORWARD:
					xButton1Behavior = XB_INDEX_FORWARD;
					break;
				case XB_INDEX_REVERSE:
					xButton1Behavior = XB_INDEX_REVERSE;
					break;
				case XB_INDEX_DISABLED:
					xButton1Behavior = XB_INDEX_DISABLED;
					break;
				default:
					xButton1Behavior = XB_INDEX_FORWARD;
					break;
			}
			SaveSettings();
		}

		private void comboBoxXB2_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			switch (this.comboBoxXB2.SelectedIndex) {
				case XB_INDEX_FORWARD:
					xButton2Behavior = XB_INDEX_FORWARD;
					break;
				case XB_INDEX_REVERSE:
					xButton2Behavior = XB_INDEX_REVERSE;
					break;
				case XB_INDEX_DISABLED:
					xButton2Behavior = XB_INDEX_DISABLED;
					break;
				default:
					xButton2Behavior = XB_INDEX_REVERSE;
					break;
			}
			SaveSettings();
		}

		private void comboBoxMiddleButton_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			switch (this.comboBoxMiddleButton.SelectedIndex) {
				case XB_INDEX_FORWARD:
					middleButtonBehavior = XB_INDEX_FORWARD;
					break;
				case XB_INDEX_REVERSE:
					middleButtonBehavior = XB_INDEX_REVERSE;
					break;
				case XB_INDEX_DISABLED:
					middleButtonBehavior = XB_INDEX_DISABLED;
					break;
				default:
					middleButtonBehavior = XB_INDEX_DISABLED;
					break;
			}
			SaveSettings();
		}

		private void checkBoxAllowmouseXButtonControl_CheckedChanged(object sender, System.EventArgs e)
		{
			if (this.checkBoxAllowmouseXButtonControl.Checked) {
				allowMouseXButtonControl = true;
			} else {
				allowMouseXButtonControl = false;
			}

			if (allowMouseXButtonControl) {
				this.comboBoxXB1.Enabled = true;
				this.comboBoxXB2.Enabled = true;
			} else {
				this.comboBoxXB1.Enabled = false;
				this.comboBoxXB2.Enabled = false;
			}
			SaveSettings();
		}

		private void checkBoxAllowKeyboardControl_CheckedChanged(object sender, System.EventArgs e)
		{
			if (this.checkBoxAllowKeyboardControl.Checked) {
				allowKybdControl = true;
			} else {
				allowKybdControl = false;
			}
			SaveSettings();
		}

		private void checkBoxMarkNewLocation_CheckedChanged(object sender, System.EventArgs e)
		{
			if (this.checkBoxMarkNewLocation.Checked) {
				markNewLocation = true;
			} else {
				markNewLocation = false;
			}
			SaveSettings();
		}

		private void checkBoxSound_CheckedChanged(object sender, System.EventArgs e)
		{
			if (this.checkBoxSound.Checked) {
				soundWarp = true;
			} else {
				soundWarp = false;
			}
			SaveSettings();
		}

		private void checkBoxWinStartup_CheckedChanged(object sender, System.EventArgs e)
		{
			SetStartupMode(this.checkBoxWinStartup.Checked);
			SaveSettings();
		}

		private void notifyIconClicked(object sender, System.EventArgs e)
		{
			if (this.IsDisposed) {
				return;
			}
			if (this.Visible == true) {
				this.Visible = false;
			} else {
				this.Visible = true;
				if (FormWindowState.Minimized == WindowState)
				{
					WindowState = FormWindowState.Normal;
				}
				Focus();
			}
		}

		private void MultiMonitorMouse_Resize(object sender, System.EventArgs e)
		{
			if (FormWindowState.Minimized == WindowState)
			{
				this.Visible = false;
			}
		}

		private void button1_Click(object sender, System.EventArgs e)
		{
			GetLocalScreenInfo();
		}

		private void CreateMouseKybdHook()
		{
			statusBar.Text = "Creating Mouse Keyboard Hook";
			
			if (actHook == null) {
				actHook = new UserActivityHook();
			}

			actHook.OnMouseActivity += new MouseEventHandler(HandleMouseEvents);
			actHook.KeyDown += new KeyEventHandler(HandleKybdDOWNEvents);
			actHook.KeyUp += new KeyEventHandler(HandleKybdUPEvents);    
		}

		private void RemoveMouseKybdHook()
		{
			actHook = null;
			GC.Collect();
		}

		private void HandleMouseEvents(object sender, MouseEventArgs e)
		{
			Console.WriteLine(e.Button.ToString());
			if (allowMouseXButtonControl) {
				if (e.Button.Equals(MouseButtons.XButton1) && (xButton1Behavior != XB_INDEX_DISABLED)) {
					if (xButton1Behavior == XB_INDEX_FORWARD) {
						SwitchPointerToFrameNext();
						statusBar.Text = "Forward";
					}
					if (xButton1Behavior == XB_INDEX_REVERSE) {
						SwitchPointerToFramePrevious();
						statusBar.Text = "Reverse";
					}
				}
				if (e.Button.Equals(MouseButtons.XButton2) && (xButton2Behavior != XB_INDEX_DISABLED)) {
					if (xButton2Behavior == XB_INDEX_FORWARD) {
						SwitchPointerToFrameNext();
						statusBar.Text = "Forward";
					}
					if (xButton2Behavior == XB_INDEX_REVERSE) {
						SwitchPointerToFramePrevious();
						statusBar.Text = "Reverse";
					}
				}
				if (e.Button.Equals(MouseButtons.Middle) && (middleButtonBehavior != XB_INDEX_DISABLED)) {
					if (middleButtonBehavior == XB_INDEX_FORWARD) {
						SwitchPointerToFrameNext();
						statusBar.Text = "Forward";
					}
					if (middleButtonBehavior == XB_INDEX_REVERSE) {
						SwitchPointerToFramePrevious();
						statusBar.Text = "Reverse";
					}
				}
			}
		}

		private bool shiftPressed = false;
		private bool altPressed = false;
		private void HandleKybdDOWNEvents(object sender, KeyEventArgs e)
		{
			if (allowKybdControl) {
				switch (e.KeyCode) {
					case Keys.ControlKey:
					case Keys.LControlKey:
					case Keys.RControlKey:
						break;
					case Keys.ShiftKey:
					case Keys.Shift:
					case Keys.LShiftKey:
					case Keys.RShiftKey:
						shiftPressed = true;
						break;
					case Keys.Alt:
					case Keys.LMenu:
					case Keys.RMenu:
						altPressed = true;
						break;
					default:
						if (altPressed && e.KeyCode.Equals(Keys.Oemtilde)) {
							if (shiftPressed) {
								SwitchPointerToFramePrevious();
							} else {
								SwitchPointerToFrameNext();
							}
						} else if (altPressed && e.KeyCode.Equals(Keys.D1)) {
							SwitchPointerToFrame(screenOrder[0]);
						} else if (altPressed && e.KeyCode.Equals(Keys.D2) && numberOfFrames >= 2) {
							SwitchPointerToFrame(screenOrder[1]);
						} else if (altPressed && e.KeyCode.Equals(Keys.D3) && numberOfFrames >= 3) {
							SwitchPointerToFrame(screenOrder[2]);
						} else if (altPressed && e.KeyCode.Equals(Keys.D4) && numberOfFrames >= 4) {
							SwitchPointerToFrame(screenOrder[3]);
						} else if (altPressed && e.KeyCode.Equals(Keys.D5) && numberOfFrames >= 5) {
							SwitchPointerToFrame(screenOrder[4]);
						} else if (altPressed && e.KeyCode.Equals(Keys.D6) && numberOfFrames >= 6) {
							SwitchPointerToFrame(screenOrder[5]);
						} else if (altPressed && e.KeyCode.Equals(Keys.D7) && numberOfFrames >= 7) {
							SwitchPointerToFrame(screenOrder[6]);
						} else if (altPressed && e.KeyCode.Equals(Keys.D8) && numberOfFrames >= 8) {
							SwitchPointerToFrame(screenOrder[7]);
						} else if (altPressed && e.KeyCode.Equals(Keys.D9) && numberOfFrames >= 9) {
							SwitchPointerToFrame(screenOrder[8]);
						} else if (altPressed && e.KeyCode.Equals(Keys.D0) && numberOfFrames >= 10) {
							SwitchPointerToFrame(screenOrder[9]);
						}
						break;
				}
			}
		}

		private void HandleKybdUPEvents(object sender, KeyEventArgs e)
		{
			switch (e.KeyCode) {
				case Keys.ShiftKey:
				case Keys.Shift:
				case Keys.LShiftKey:
				case Keys.RShiftKey:
					shiftPressed = false;
					break;
				case Keys.Alt:
				case Keys.LMenu:
				case Keys.RMenu:
					altPressed = false;
					break;
				default:
					break;
			}
		}
		
		static bool isActive = true;
		private SynchronizationContext guiContext;
		private void MouseFocusUpdateThread() {
			while(isActive) {
				guiContext.Send(delegate {
					labelXPos.Text = Cursor.Position.X.ToString();
					labelYPos.Text = Cursor.Position.Y.ToString();
					currentPointerFrame = FindCurrentPointerFrame();
					labelPointerOnScreen.Text = (currentPointerFrame + 1).ToString();
					lastPointerLocationOnScreen[currentPointerFrame] = Cursor.Position;
				}, null);
				Thread.Sleep(30);
			}
		}

		private void ReadSettings() {
			if (File.Exists(settingsFile)) {
				string nextLine;
				StreamReader sr = new StreamReader(settingsFile);
				while ((nextLine = sr.ReadLine()) != null) {
					if (nextLine.Length > 0) {
						if (!nextLine[0].Equals('#')) {
							string[] tokens = nextLine.Trim().Split(" \t".ToCharArray());
							switch (tokens[0].ToUpper()) {
								case "PLACEMENT_MODE:":
									int newMode = int.Parse(tokens[1]);
									if (newMode >= MODE_CENTER && newMode <= MODE_FRAME_RELATIVE) {
										currentMode = newMode;
									}
									break;
								case "ALLOW_KEYBOARD:":
									if (tokens[1].ToUpper().Equals("TRUE")) {
										allowKybdControl = true;
									}
									if (tokens[1].ToUpper().Equals("FALSE")) {
										allowKybdControl = false;
									}
									break;
								case "ALLOW_MOUSE:":
									if (tokens[1].ToUpper().Equals("TRUE")) {
										allowMouseXButtonControl = true;
									}
									if (tokens[1].ToUpper().Equals("FALSE")) {
										allowMouseXButtonControl = false;
									}
									break;
								case "MARK_NEW_LOCATION:":
									if (tokens[1].ToUpper().Equals("TRUE")) {
										markNewLocation = true;
									}
									if (tokens[1].ToUpper().Equals("FALSE")) {
										markNewLocation = false;
									}
									break;
								case "MOUSE_SIDE_BUTTON1:":
									int newbehavior1 = int.Parse(tokens[1]);
									if (newbehavior1 >= XB_INDEX_FORWARD && newbehavior1 <= XB_INDEX_DISABLED) {
										xButton1Behavior = newbehavior1;
									}
									break;
								case "MOUSE_SIDE_BUTTON2:":
									int newbehavior2 = int.Parse(tokens[1]);
									if (newbehavior2 >= XB_INDEX_FORWARD && newbehavior2 <= XB_INDEX_DISABLED) {
										xButton2Behavior = newbehavior2;
									}
									break;
								case "MOUSE_MIDDLE_BUTTON:":
									int newmiddlebehavior = int.Parse(tokens[1]);
									if (newmiddlebehavior >= XB_INDEX_FORWARD && newmiddlebehavior <= XB_INDEX_DISABLED) {
										middleButtonBehavior = newmiddlebehavior;
									}
									break;
								case "SOUND_WARP:":
									if (tokens[1].ToUpper().Equals("TRUE")) {
										soundWarp = true;
									}
									if (tokens[1].ToUpper().Equals("FALSE")) {
										soundWarp = false;
									}
									break;
								case "SCREEN_ORDER:":
									string order = "";
									for (int i = 1; i < tokens.Length; i++) {
										if (i != 1) {
											order += ", ";
										}
										order += tokens[i];
									}
									SetScreenOrder(order);
									break;
								default:
									break;
							}
						}
					}
				}
				sr.Close();

				// Read Startup Mode
				this.checkBoxWinStartup.Checked = GetStartupMode();
				this.checkBoxWinStartup.Update();

				UpdateGUIComponents();
			}
		}

		private void SaveSettings() {
			StreamWriter sw = new StreamWriter(settingsFile);
			sw.WriteLine("# MultiMonitorMouse Configuration File (Program Version: " + version + ")");
			sw.WriteLine("# Please do not edit this file by hand!");
			sw.WriteLine("PLACEMENT_MODE: " + currentMode);
			if (allowKybdControl == true) {
				sw.WriteLine("ALLOW_KEYBOARD: true");
			} else {
				sw.WriteLine("ALLOW_KEYBOARD: false");
			}
			if (allowMouseXButtonControl == true) {
				sw.WriteLine("ALLOW_MOUSE: true");
			} else {
				sw.WriteLine("ALLOW_MOUSE: false");
			}
			if (markNewLocation == true) {
				sw.WriteLine("MARK_NEW_LOCATION: true");
			} else {
				sw.WriteLine("MARK_NEW_LOCATION: false");
			}
			sw.WriteLine("MOUSE_SIDE_BUTTON1: " + xButton1Behavior.ToString());
			sw.WriteLine("MOUSE_SIDE_BUTTON2: " + xButton2Behavior.ToString());
			sw.WriteLine("MOUSE_MIDDLE_BUTTON: " + middleButtonBehavior.ToString());
			if (soundWarp == true) {
				sw.WriteLine("SOUND_WARP: true");
			} else {
				sw.WriteLine("SOUND_WARP: false");
			}
			sw.Write("SCREEN_ORDER: ");
			foreach (int i in screenOrder) {
				sw.Write((i+1) + " ");
			}
			sw.WriteLine();
			sw.Flush();
			sw.Close();
		}

		private void ResetSettings() {
			currentMode = MODE_FRAME_RELATIVE;
			allowKybdControl = true;
			allowMouseXButtonControl = true;
			xButton1Behavior = XB_INDEX_FORWARD;
			xButton2Behavior = XB_INDEX_REVERSE;
			middleButtonBehavior = XB_INDEX_DISABLED;
			markNewLocation = true;
			soundWarp = true;
			string defaultOrder = "";
			for (int i = 0; i < numberOfFrames; i++) {
				if (i != 0) {
					defaultOrder += ", ";
				}
				defaultOrder += (i+1);
			}
			SetScreenOrder(defaultOrder);
			UpdateGUIComponents();
			SaveSettings();
		}

		private void UpdateGUIComponents() {
			this.comboBoxXB1.SelectedIndex = xButton1Behavior;
			this.comboBoxXB1.Update();
			this.comboBoxXB2.SelectedIndex = xButton2Behavior;
			this.comboBoxXB2.Update();
			this.comboBoxMiddleButton.SelectedIndex = middleButtonBehavior;
			this.comboBoxMiddleButton.Update();
			this.comboBoxMode.SelectedIndex = currentMode;
			this.comboBoxMode.Update();
			this.checkBoxAllowKeyboardControl.Checked = allowKybdControl;
			this.checkBoxAllowKeyboardControl.Update();
			this.checkBoxAllowmouseXButtonControl.Checked = allowMouseXButtonControl;
			this.checkBoxAllowmouseXButtonControl.Update();
			this.checkBoxMarkNewLocation.Checked = markNewLocation;
			this.checkBoxMarkNewLocation.Update();
			this.checkBoxSound.Checked = soundWarp;
			this.checkBoxSound.Update();
			
			string defaultOrder = "";
			for (int i = 0; i < numberOfFrames; i++)
			{
				if (i != 0)
				{
					defaultOrder += ", ";
				}
				defaultOrder += (screenOrder[i] + 1);
			}
			this.textBoxScreenOrder.Text = defaultOrder;
			this.textBoxScreenOrder.Update();
		}

		private void SetStartupMode(bool on)
		{
			if (on)
			{
				RegistryKey rKey = Registry.CurrentUser.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Run\\", true);
				rKey.SetValue("MultiMonitorMouse", Application.ExecutablePath);
				rKey.Close();

			}
			else
			{
				RegistryKey rKey = Registry.CurrentUser.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Run\\", true);
				rKey.DeleteValue("MultiMonitorMouse");
				rKey.Close();
			}
		}

		private bool GetStartupMode()
		{
			RegistryKey rKey = Registry.CurrentUser.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Run\\", false);
			string value = (string)rKey.GetValue("MultiMonitorMouse");

			if (value == null)
			{
				return false;
			}

			return true;
		}
	}
}

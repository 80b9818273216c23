using System.Windows.Forms;
using Xunit;

namespace MultiMonitorMouseTests
{
	public class JobTests : ProgramTest
	{
		public JobTests(ProgramFixture program) : base(program)
		{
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
			OnForm(() => allow.Checked = true);
		}
	}
}

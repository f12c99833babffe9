// Stand-in for the system alert Java plugin (jp.co.meldavel.sysalert): a dialog stays open until a test presses a button.
using UnityHost;

namespace AndroidStandIn
{
	[JavaClass("jp.co.meldavel.sysalert.SysAlert")]
	public class SysAlert
	{
		static SysAlert showing;
		/// <summary>The open dialog as { message, button1, button2 }, null when none.</summary>
		public static string[] Shown;
		string objectName, method;

		public static void HostReset() {
			showing = null;
			Shown = null;
		}

		/// <summary>Test hook: press button 0 or 1 of the open dialog; the answer arrives next frame.</summary>
		public static void Press(int index) {
			var alert = showing;
			showing = null;
			Shown = null;
			Engine.UnitySendMessage(alert.objectName, alert.method, index.ToString());
		}

		public void Init(string name, string callback) {
			objectName = name;
			method = callback;
		}

		public void Show2Button(string message, string button1, string button2) {
			showing = this;
			Shown = new[] { message, button1, button2 };
		}

		public void Destroy() {
			if (showing == this) HostReset();
		}
	}
}

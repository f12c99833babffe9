// Stand-in for Unity's Android player class (com.unity3d.player.UnityPlayer): the activity and its start intent.
using UnityHost;

namespace AndroidStandIn
{
	[JavaClass("com.unity3d.player.UnityPlayer")]
	public class UnityPlayer
	{
		const string Main = "android.intent.action.MAIN";
		static string action = Main, data;

		public static Activity currentActivity { get { return new Activity(); } }

		public static void HostReset() {
			action = Main;
			data = null;
		}

		/// <summary>Test hook: the app was opened by a link (VIEW intent with this URL).</summary>
		public static void SetViewIntent(string url) {
			action = "android.intent.action.VIEW";
			data = url;
		}

		public class Activity
		{
			public Intent getIntent() {
				return new Intent();
			}
		}

		public class Intent
		{
			public string getAction() {
				return action;
			}

			public Uri getData() {
				return data == null ? null : new Uri();
			}
		}

		public class Uri
		{
			public string toString() {
				return data;
			}
		}
	}
}

// Stand-in for the clipboard Java plugin (jp.co.meldavel.pasteboardplugin): an in-memory clipboard, done at once.
using UnityHost;

namespace AndroidStandIn
{
	[JavaClass("jp.co.meldavel.pasteboardplugin.PasteBoardPlugin")]
	public class PasteBoardPlugin
	{
		/// <summary>Test hook: the device clipboard's text.</summary>
		public static string Clip = "";
		public static bool isSetFinished, isGetFinished;
		public static string strGetClip;

		public static void HostReset() {
			Clip = "";
			strGetClip = null;
			isSetFinished = isGetFinished = false;
		}

		public static bool Set(string text) {
			Clip = text;
			isSetFinished = true;
			return true;
		}

		public static void Get() {
			strGetClip = Clip;
			isGetFinished = true;
		}
	}
}

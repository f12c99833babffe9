// Stand-in for the Facebook Java plugin (jp.co.meldavel.facebookplugin): logged out; login cancels unless a test arranges a token.
using UnityHost;

namespace AndroidStandIn
{
	[JavaClass("jp.co.meldavel.facebookplugin.FacebookPlugin")]
	public class FacebookPlugin
	{
		/// <summary>Test hook: the token the next logins succeed with; null = the user cancels.</summary>
		public static string LoginToken;
		public static string AppId;
		static int loginWork;
		static string token;

		public static void HostReset() {
			LoginToken = AppId = token = null;
			loginWork = 0;
		}

		public static void init(string appId) {
			AppId = appId;
		}

		/// <summary>Ends at once: 2 (logged in) with LoginToken, else 4 (cancelled).</summary>
		public static void login(bool write) {
			token = LoginToken;
			loginWork = token == null ? 4 : 2;
		}

		public static void logout() {
			token = null;
			loginWork = 5;
		}

		public static int getLoginWork() {
			return loginWork;
		}

		public static bool isLogin() {
			return token != null;
		}

		public static string getAccessToken() {
			return token ?? "";
		}
	}
}

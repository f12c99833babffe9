// Stand-in for the push (GCM) Java plugin (jp.co.meldavel.gcmplugin): no registration id unless a test sets one.
using UnityHost;

namespace AndroidStandIn
{
	[JavaClass("jp.co.meldavel.gcmplugin.GCMPlugin")]
	public class GCMPlugin
	{
		/// <summary>Test hook: the id the device has from the push service ("" = none).</summary>
		public static string RegistrationId = "";
		public static string Receiver, SenderId;
		public static bool RegisteredOnServer;

		public static void HostReset() {
			RegistrationId = "";
			Receiver = SenderId = null;
			RegisteredOnServer = false;
		}

		public void Init(string receiver) {
			Receiver = receiver;
		}

		public string GetRegistrationId() {
			return RegistrationId;
		}

		public void Register(string senderId) {
			SenderId = senderId;
		}

		public void SetRegisteredOnServer(bool registered) {
			RegisteredOnServer = registered;
		}

		public bool IsRegisteredOnServer() {
			return RegisteredOnServer;
		}

		public void EnableLogging(bool flag) {
		}

		public void Destroy() {
			Receiver = null;
		}
	}
}

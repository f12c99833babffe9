// Stand-in for the push (GCM) Java plugin (jp.co.meldavel.gcmplugin) and the push service: Register gives the device an id computed from the sender id and the device id.
using System;
using System.Security.Cryptography;
using System.Text;
using UnityHost;

namespace AndroidStandIn
{
	[JavaClass("jp.co.meldavel.gcmplugin.GCMPlugin")]
	public class GCMPlugin
	{
		static string registrationId = "";
		public static string Receiver, SenderId;
		public static bool RegisteredOnServer;

		public static void HostReset() {
			registrationId = "";
			Receiver = SenderId = null;
			RegisteredOnServer = false;
		}

		public void Init(string receiver) {
			Receiver = receiver;
		}

		public string GetRegistrationId() {
			return registrationId;
		}

		public void Register(string senderId) {
			SenderId = senderId;
			registrationId = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(senderId + "/" + Engine.Settings.DeviceUniqueIdentifier)));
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

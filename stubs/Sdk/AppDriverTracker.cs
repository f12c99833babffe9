// Stand-in for the AppDriver offerwall SDK's Android bridge: records the calls, no network.
using System.Collections;
using System.Collections.Generic;

namespace AppDriver.Android
{
	public static class AppDriverTracker
	{
		public const string MEDIA_ID = "media_id";
		public const string IDENTIFIER = "identifier";

		/// <summary>Calls received, e.g. "requestAppDriver 0 KEY" or "openOfferwall 0 id".</summary>
		public static readonly List<string> Calls = new List<string>();

		public static void requestAppDriver(int siteId, string siteKey) {
			Calls.Add("requestAppDriver " + siteId + " " + siteKey);
		}

		public static void openOfferwall(Hashtable parameters) {
			Calls.Add("openOfferwall " + parameters[MEDIA_ID] + " " + parameters[IDENTIFIER]);
		}
	}
}

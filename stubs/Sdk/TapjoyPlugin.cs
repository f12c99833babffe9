// Stand-in for the Tapjoy SDK's Unity plugin: records what it is asked, no network.
using System.Collections.Generic;

public static class TapjoyPlugin
{
	/// <summary>False unless a test or the host sets it.</summary>
	public static bool IsEnable;
	/// <summary>Calls received, e.g. "SetUserID 12".</summary>
	public static readonly List<string> Calls = new List<string>();

	public static void SetUserID(string userId) {
		Calls.Add("SetUserID " + userId);
	}

	public static void ShowOffers() {
		Calls.Add("ShowOffers");
	}
}

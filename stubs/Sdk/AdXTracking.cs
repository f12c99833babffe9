// Stand-in for the AdX tracking SDK's Unity plugin: records the events sent, no network.
using System.Collections.Generic;

public static class AdXTracking
{
	/// <summary>Each event as { clientId, eventName, data, currency }.</summary>
	public static readonly List<string[]> Events = new List<string[]>();

	public static void SendAdXEvent(string clientId, string eventName, string data, string currency) {
		Events.Add(new[] { clientId, eventName, data, currency });
	}
}

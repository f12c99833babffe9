/*
 * Static helpers pass site and offerwall requests to AppDriver.Android.AppDriverTracker; the
 * application quit and pause callbacks on this component do nothing.
 */
using UnityEngine;
using System.Collections;

public class AppDriverManager:MonoBehaviour
{
	void OnApplicationQuit()
	{
	}

	void OnApplicationPause(bool pause) {
	}

	public static void StartAppDriver(int siteId, string siteKey)
	{
		AppDriver.Android.AppDriverTracker.requestAppDriver(siteId, siteKey);
	}

	public static void OpenWebWindow(int mediaId, string identifier)
	{
		// The two values go into a Hashtable under the tracker's own key constants, and
		// openOfferwall receives that table.
		Hashtable params1 = new Hashtable();
		params1.Add(AppDriver.Android.AppDriverTracker.MEDIA_ID, mediaId);
		params1.Add(AppDriver.Android.AppDriverTracker.IDENTIFIER, identifier);
		AppDriver.Android.AppDriverTracker.openOfferwall(params1);
	}
}

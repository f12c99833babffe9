using UnityEngine;

public static class LocalNotificationPlugin
{
	/// <summary>
	/// Actives the java object.
	/// </summary>
	/// <value>The active java object.</value>
	private static AndroidJavaObject _androidObject;
	/// <summary>
	/// Created and initialised once on first use; every public method goes through here, so Init
	/// always runs before any other Java call.
	/// </summary>
	private static AndroidJavaObject AndroidObj{
		get{
			if(_androidObject == null){
				_androidObject = new AndroidJavaObject("jp.co.meldavel.localnotificationplugin.LocalNotificationPlugin");
				_androidObject.Call("Init");
			}

			return _androidObject;
		}
	}

	/// <summary>
	/// Clears the notification.
	/// </summary>
	public static void ClearNotification(){
		AndroidObj.Call("ClearNotification");
	}

	/// <summary>
	/// Cancels the notification.
	/// </summary>
	public static void CancelNotification(){
		AndroidObj.Call("CancelNotification");
	}

	/// <summary>
	/// Schedules the notification.
	/// </summary>
	/// <param name="id">Identifier.</param>
	/// <param name="tickerText">Ticker text.</param>
	/// <param name="contentTitle">Content title.</param>
	/// <param name="contentText">Content text.</param>
	/// <param name="fireTime">Fire time.</param>
	public static void ScheduleNotification(int id, string tickerText, string contentTitle, string contentText, long fireTime){
		// Argument order and types must match the Java ScheduleNotification method; fireTime is
		// passed as a Java long.
		AndroidObj.Call("ScheduleNotification",id,tickerText,contentTitle,contentText,fireTime);
	}	

	public static void ClearBadge()
	{

	}
}

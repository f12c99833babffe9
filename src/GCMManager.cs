/*
 * Wraps a Java plugin object through static members. AndroidObj creates the object on first use
 * and calls Init on it once with the string "GCMManager". Each public member then forwards to the
 * Java method of the same name, and quitting the application calls Destroy on it.
 */
using UnityEngine;

public class GCMManager : MonoBehaviour {

    static AndroidJavaObject _androidObject;
    static AndroidJavaObject AndroidObj
    {
        get {
            if (_androidObject == null) {
                _androidObject = new AndroidJavaObject("jp.co.meldavel.gcmplugin.GCMPlugin");
                _androidObject.Call("Init", new object[] { "GCMManager" });
            }
            return _androidObject;
        }
    }

    public static string RegistrationId
    {
        get
        {
            // The value is read from Java on every access and is not cached.
            return AndroidObj.Call<string>("GetRegistrationId");
        }
    }

    private void OnApplicationQuit()
    {
        AndroidObj.Call("Destroy");
    }

    public static void Register(string senderId)
    {
        AndroidObj.Call("Register", new object[] { senderId });
    }

    public static void SetRegisteredOnServer(bool bRegistered)
    {
        AndroidObj.Call("SetRegisteredOnServer", new object[] { bRegistered });
    }

    public static bool IsRegisteredOnServer()
    {
        return AndroidObj.Call<bool>("IsRegisteredOnServer");
    }

    public static void EnableLogging(bool flag)
    {
        AndroidObj.Call("EnableLogging", new object[] { flag });
    }

	void onUnregistered(string registrationId) {
	}
}

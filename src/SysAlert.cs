/*
 * Unity component that shows a two-button alert through a Java object. The Java side reports the
 * pressed button's index as a string to this GameObject's AlertCallback, which passes it as an int
 * to Init's callback. Init must precede Show2Button.
 */
using UnityEngine;
using System;

public class SysAlert : MonoBehaviour
{
	AndroidJavaObject sysAlert;
	Action<int> callbackFunc;
	
	public void Init(Action<int> callback)
	{
		this.callbackFunc = callback;
		if (sysAlert == null) {
			sysAlert = new AndroidJavaObject("jp.co.meldavel.sysalert.SysAlert");
			sysAlert.Call("Init", this.name, "AlertCallback");
		}
	}
	
	void OnDestroy()
	{
		if (sysAlert != null) {
			sysAlert.Call("Destroy");
			sysAlert = null;
		}
	}

	public void Show2Button(string message, string button1, string button2)
	{
		sysAlert.Call("Show2Button", message, button1, button2);
	}

	void AlertCallback(string buttonIndex)
	{
		if (callbackFunc != null) {
			callbackFunc(Convert.ToInt32(buttonIndex));
		}
	}
}

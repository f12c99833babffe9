/*
 * Bridges to a Java account helper. It reads the device accounts of a given type and starts an
 * account chooser. The chooser's outcome is raised through the two public events.
 */
using UnityEngine;

public class GoogleAccount : MonoBehaviour
{
	AndroidJavaClass _jc;
	AndroidJavaClass jc
	{
		get
		{
			if (_jc == null)
			{
				// The class is created on first access and disposed in OnDestroy; any later access
				// creates a new one.
				_jc = new AndroidJavaClass("jp.co.meldavel.googleaccount.GoogleAccount");
			}
			return _jc;
		}
	}

	public event System.Action<string> ChooseAccountSucceededEvent = null;
	public event System.Action ChooseAccountFailedEvent             = null;

	void OnDestroy()
	{
		if (_jc != null)
		{
			_jc.Dispose();
			_jc = null;
		}
	}

	public string[] GetAccountByType(string type = "com.google")
	{
		return jc.CallStatic<string[]>("getAccountsByType", type);
	}

	public void NewChooseAccount(string[] accountTypes = null)
	{
		if (accountTypes == null)
		{
			accountTypes	=	new string[]{ "com.google" };
		}

		// The GameObject name is sent with the request. chooseAccountSucceeded and
		// chooseAccountFailed, which no member here calls, only forward results to subscribers.
		jc.CallStatic("newChooseAccount", gameObject.name, accountTypes);
	}

	void chooseAccountSucceeded(string accountName)
	{
		if (ChooseAccountSucceededEvent != null)
		{
			ChooseAccountSucceededEvent(accountName);
		}
	}

	void chooseAccountFailed()
	{
		if (ChooseAccountFailedEvent != null)
		{
			ChooseAccountFailedEvent();
		}
	}
}

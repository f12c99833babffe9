/*
 * Reads the URI that launched the current Android activity and pulls query parameters out of it.
 * Get returns the intent's data as a string only when the action is VIEW, and an empty string
 * otherwise. GetParam parses that string as an absolute URI and returns one decoded value, or an
 * empty string on any failure.
 */
using System;
using UnityEngine;

public static class UrlScheme
{
	public static string Get(string scheme)
	{
		string ret = string.Empty;
		using (AndroidJavaClass player = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			using (AndroidJavaObject activity = player.GetStatic<AndroidJavaObject>("currentActivity"))
			{
				using (AndroidJavaObject intent = activity.Call<AndroidJavaObject>("getIntent"))
				{
					if (intent != null)
					{
						string action = intent.Call<string>("getAction");
						if (action == "android.intent.action.VIEW")
						{
							using (AndroidJavaObject uri = intent.Call<AndroidJavaObject>("getData"))
							{
								ret = uri.Call<string>("toString");
							}
						}
					}
				}
			}
		}

		return ret;
	}

	public static string GetParam(string scheme, string key)
	{
		string url = Get(scheme);
		
		if (string.IsNullOrEmpty(url))
		{
			return string.Empty;
		}

		System.Uri uri = null;
		if (!System.Uri.TryCreate(url, System.UriKind.Absolute, out uri))
		{
			return string.Empty;
		}

		if (string.IsNullOrEmpty(uri.Query))
		{
			return string.Empty;
		}

		if (uri.Query[0] != '?')
		{
			return string.Empty;
		}

		// Splitting on both '?' and '&' leaves an empty first token. For example, "?a=1&b=x%20y"
		// yields "", "a=1" and "b=x%20y", and key b returns "x y".
		string[] tokens = uri.Query.Split('?', '&');
		foreach (var token in tokens)
		{
			string[] s = token.Split('=');
			// Tokens without exactly one '=' are skipped, such as the empty first token or
			// "a=b=c".
			if(s.Length != 2)
			{
				continue;
			}
			if(s[0] != key)
			{
				continue;
			}
			
			// With duplicate keys, the first occurrence wins.
			return System.Uri.UnescapeDataString(s[1].Trim());
		}
		
		return string.Empty;
	}

	/// <summary>
	/// スキーム文字列に対応するスキーム文字列を削除する.
	/// </summary>
	/// <param name="scheme"></param>
	public static void Remove(string scheme)
	{
		//do nothing
	}
}

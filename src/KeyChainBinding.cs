/*
 * Stores strings in PlayerPrefs under caller-chosen keys. Each value is encrypted with DesCrypt
 * using the key that Init sets, then base64-encoded so it fits a string preference. Init must run
 * first; until it does, GetItem returns null and SetItem and DeleteItem return false without
 * touching PlayerPrefs.
 */
using System;
using System.Text;
using UnityEngine;

public static class KeyChainBinding
{
	static private byte[] desKey;
	static private bool bInit;
	static KeyChainBinding()
	{
		bInit = false;
	}

	public static void Init(string _path, string _desKey, string _preferenceKey)
	{
		if (bInit)
		{
			return;
		}
		// Only the first call sets the key, so later calls keep the original key.
		bInit = true;
		desKey = Encoding.UTF8.GetBytes(_desKey);
	}

	public static string GetItem(string key)
	{
		if (desKey == null)
		{
			return null;
		}
		if (!PlayerPrefs.HasKey(key))
		{
			return null;
		}
		string item64 = PlayerPrefs.GetString(key);
		if (string.IsNullOrEmpty(item64))
		{
			return null;
		}
		byte[] item = Convert.FromBase64String(item64);
		return Encoding.UTF8.GetString(DesCrypt.Decrypt(desKey, item));
	}

	public static bool SetItem(string key, string item)
	{
		if (desKey == null)
		{
			return false;
		}
		byte[] encrypted = DesCrypt.Encrypt(desKey, Encoding.UTF8.GetBytes(item));
		string item64 = Convert.ToBase64String(encrypted);
		PlayerPrefs.SetString(key, item64);
		PlayerPrefs.Save();
		return true;
	}

	public static bool DeleteItem(string key)
	{
		if (desKey == null)
		{
			return false;
		}
		if (!PlayerPrefs.HasKey(key))
		{
			return false;
		}
		PlayerPrefs.DeleteKey(key);
		PlayerPrefs.Save();
		return true;
	}
}

// Stand-in for the Google account Java plugin (jp.co.meldavel.googleaccount): only accounts a test added.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityHost;

namespace AndroidStandIn
{
	[JavaClass("jp.co.meldavel.googleaccount.GoogleAccount")]
	public class GoogleAccount
	{
		static readonly List<string[]> accounts = new List<string[]>();

		public static void HostReset() {
			accounts.Clear();
		}

		/// <summary>Test hook: an account on the device.</summary>
		public static void AddAccount(string name, string type = "com.google") {
			accounts.Add(new[] { name, type });
		}

		public static string[] getAccountsByType(string type) {
			return accounts.Where(a => a[1] == type).Select(a => a[0]).ToArray();
		}

		/// <summary>The chooser picks the first account of the given types.</summary>
		public static void newChooseAccount(string objectName, string[] types) {
			var account = accounts.Find(a => Array.IndexOf(types, a[1]) >= 0);
			if (account != null)
				Engine.UnitySendMessage(objectName, "chooseAccountSucceeded", account[0]);
			else
				Engine.UnitySendMessage(objectName, "chooseAccountFailed", "");
		}
	}
}

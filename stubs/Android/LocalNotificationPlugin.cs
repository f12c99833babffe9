// Stand-in for the local notification Java plugin (jp.co.meldavel.localnotificationplugin): a schedule by id, shown when due.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityHost;

namespace AndroidStandIn
{
	[JavaClass("jp.co.meldavel.localnotificationplugin.LocalNotificationPlugin")]
	public class LocalNotificationPlugin
	{
		public class Notification
		{
			public int Id;
			public string Ticker, Title, Text;
			/// <summary>Unix seconds (no caller fixes the unit).</summary>
			public long FireTime;
		}

		static readonly Dictionary<int, Notification> scheduled = new Dictionary<int, Notification>();
		static readonly List<Notification> shown = new List<Notification>();

		/// <summary>Notifications waiting for their time.</summary>
		public static List<Notification> Scheduled { get { Due(); return scheduled.Values.ToList(); } }
		/// <summary>Notifications whose time has come, in the status bar until cleared.</summary>
		public static List<Notification> Shown { get { Due(); return shown.ToList(); } }

		public static void HostReset() {
			scheduled.Clear();
			shown.Clear();
		}

		static void Due() {
			long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			foreach (var n in scheduled.Values.Where(n => n.FireTime <= now).OrderBy(n => n.FireTime).ToList()) {
				scheduled.Remove(n.Id);
				shown.Add(n);
			}
		}

		public void Init() {
			Due();
		}

		public void ScheduleNotification(int id, string ticker, string title, string text, long fireTime) {
			Due();
			scheduled[id] = new Notification { Id = id, Ticker = ticker, Title = title, Text = text, FireTime = fireTime };
		}

		public void CancelNotification() {
			Due();
			scheduled.Clear();
		}

		public void ClearNotification() {
			Due();
			shown.Clear();
		}
	}
}

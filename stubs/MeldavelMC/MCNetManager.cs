// Stand-in for the maker's MCNetManager/MCNetConnection (MeldavelMC.Unity): GET requests over UnityEngine.WWW.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

namespace MeldavelMC.Unity
{
	public class MCNetManager
	{
		public static readonly MCNetManager SharedInstance = new MCNetManager();

		/// <summary>Wall-clock seconds before a request ends as a timeout.</summary>
		public static double TimeoutSeconds = 30;

		readonly List<MCNetConnection> connections = new List<MCNetConnection>();

		/// <summary>Priority and kind don't change the order. onStart fires at once, onDone once in a later frame.</summary>
		public MCNetConnection StartConnectGet(string tag, int priority, string url, string kind, Action<MCNetConnection> onDone, Action<MCNetConnection> onStart) {
			var con = new MCNetConnection { Tag = tag, WWW = new WWW(url), onDone = onDone, runner = MCCoroutineObject.Instance };
			connections.Add(con);
			if (onStart != null) onStart(con);
			MCCoroutineObject.ExecCoroutine(Watch(con));
			return con;
		}

		/// <summary>Cancels the tag's open requests; each ends with IsError.</summary>
		public void StopForTag(string tag) {
			foreach (var con in connections.ToArray()) {
				if (con.runner == null) connections.Remove(con);
				else if (con.Tag == tag) Finish(con, true, false);
			}
		}

		IEnumerator Watch(MCNetConnection con) {
			var clock = Stopwatch.StartNew();
			yield return null;
			while (connections.Contains(con)) {
				if (con.WWW.error != null) Finish(con, true, false);
				else if (con.WWW.progress >= 1f) Finish(con, false, false);
				else if (clock.Elapsed.TotalSeconds >= TimeoutSeconds) Finish(con, true, true);
				else yield return null;
			}
		}

		void Finish(MCNetConnection con, bool error, bool timeout) {
			connections.Remove(con);
			con.IsError = error;
			con.IsTimeout = timeout;
			if (error) {
				if (con.WWW.error == null) con.WWW.Dispose();
			} else {
				con.ResponseData = con.WWW.bytes;
			}
			if (con.onDone != null) con.onDone(con);
		}
	}

	public class MCNetConnection
	{
		internal Action<MCNetConnection> onDone;
		internal MCCoroutineObject runner;

		internal string Tag;
		public WWW WWW { get; internal set; }
		/// <summary>Transport error, HTTP status of 400 or more, timeout or stop.</summary>
		public bool IsError { get; internal set; }
		public bool IsTimeout { get; internal set; }
		/// <summary>The body; null when IsError.</summary>
		public byte[] ResponseData { get; internal set; }
	}
}

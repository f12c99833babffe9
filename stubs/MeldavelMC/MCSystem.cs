// Stand-in for the maker's MCSystem and MCDebug (MeldavelMC.Unity): cache folder, clocks, logging.
using System;
using System.IO;
using UnityEngine;

namespace MeldavelMC.Unity
{
	public static class MCSystem
	{
		static string cachesRoot;
		static long serverOffset;

		/// <summary>Cache folder without a trailing slash; created when read.</summary>
		public static string CachesDirectoryPath {
			get {
				var path = (cachesRoot ?? Path.Combine(Path.GetTempPath(), "talrora-caches")).TrimEnd('/', '\\');
				Directory.CreateDirectory(path);
				return path;
			}
		}

		/// <summary>Host surface: null restores the default folder.</summary>
		public static void SetCachesDirectoryPath(string path) {
			cachesRoot = path;
		}

		public static long GetUnixTimeNow() {
			return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		}

		/// <summary>Local clock plus the offset last given by SetServerTime (0 until then).</summary>
		public static ulong GetUnixTimeServerTime() {
			return (ulong)(GetUnixTimeNow() + serverOffset);
		}

		public static void SetServerTime(long unixSeconds) {
			serverOffset = unixSeconds - GetUnixTimeNow();
		}
	}

	public static class MCDebug
	{
		public static void Log(object message) {
			Debug.Log(message);
		}

		public static void LogError(object message) {
			Debug.Log("Error: " + message);
		}
	}
}

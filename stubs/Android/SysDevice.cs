// Stand-in for the device info Java plugin (jp.co.meldavel.sysdevice): real free space, an id kept in a file.
using System;
using System.Collections.Generic;
using System.IO;
using UnityHost;

namespace AndroidStandIn
{
	[JavaClass("jp.co.meldavel.sysdevice.SysDevice")]
	public class SysDevice
	{
		/// <summary>Test hook: URL schemes (e.g. "line") an installed app opens; none by default.</summary>
		public static readonly List<string> OpenableSchemes = new List<string>();
		/// <summary>File keeping the installation id, made once.</summary>
		public static string DeviceIdFile = Path.Combine(Path.GetTempPath(), "talrora-device-id");
		/// <summary>Test hook: free bytes to report instead of the real figure; null = real.</summary>
		public static long? FreeSize;

		public static void HostReset() {
			OpenableSchemes.Clear();
			FreeSize = null;
		}

		public static bool CanOpenURL(string url) {
			int colon = url.IndexOf(':');
			return colon > 0 && OpenableSchemes.Contains(url.Substring(0, colon));
		}

		/// <summary>Free bytes of the file system holding the path.</summary>
		public static long GetFreeSize(string path) {
			return FreeSize ?? new DriveInfo(Path.GetFullPath(path)).AvailableFreeSpace;
		}

		public static string GetDeviceID() {
			if (!File.Exists(DeviceIdFile)) File.WriteAllText(DeviceIdFile, Guid.NewGuid().ToString("N"));
			return File.ReadAllText(DeviceIdFile).Trim();
		}
	}
}

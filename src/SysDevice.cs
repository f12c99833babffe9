/*
 * Static wrappers over a Java class handle that is created on first use and cached. They cover
 * URL-open checks, free storage size and the device ID.
 */
using UnityEngine;
using System.IO;

public class SysDevice
{
	private static AndroidJavaClass _jcSysDevice;
	private static AndroidJavaClass SysDeviceJavaClass
	{
		get
		{
			if(_jcSysDevice == null)
				_jcSysDevice = new AndroidJavaClass("jp.co.meldavel.sysdevice.SysDevice");
			return _jcSysDevice;
		}
	}
	
	public static bool CanOpenURL(string url)
	{
		return SysDeviceJavaClass.CallStatic<bool>("CanOpenURL",url);
	}
	
	public static long GetFreeSize(string path)
	{
		// A missing directory yields 0 without calling into Java.
		if (!Directory.Exists(path))
		{
			return 0;
		}

		return SysDeviceJavaClass.CallStatic<long>("GetFreeSize",path);
	}
	
	public static string GetDeviceId()
	{
		return SysDeviceJavaClass.CallStatic<string>("GetDeviceID");
	}
}

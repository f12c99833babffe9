using UnityEngine;

public static class PasteBoardPlugin
{
	/// <summary>
	/// The java object.
	/// </summary>
	private static AndroidJavaObject _pbObj;
	/// <summary>
	/// Created once on first access; every member below calls Java statics through this instance.
	/// </summary>
	private static AndroidJavaObject pbObj{
		get{
			if(_pbObj == null){
				_pbObj = new AndroidJavaObject("jp.co.meldavel.pasteboardplugin.PasteBoardPlugin");
			}
			return _pbObj;
		}
	}
	
	/// <summary>
	/// Set text to the clipboard.
	/// </summary>
	/// <returns><c>true</c> if set, <c>false</c> otherwise.</returns>
	/// <param name="str">Contents to be set on clipboard.</param>
	public static bool Set(string str)
	{
		return pbObj.CallStatic<bool>("Set", str);
	}

	/// <summary>
	/// Set image to the clipboard.
	/// </summary>
	/// <returns>An empty string.</returns>
	/// <param name="imagePath">Path of the image to be set on clipboard.</param>
	public static string SetImage(string imagePath)
	{
		// Android非対応
		return string.Empty;
	}

	/// <summary>
	/// Determines whether this instance is set finished.
	/// </summary>
	/// <returns><c>true</c> if this instance is set finished; otherwise, <c>false</c>.</returns>
	public static bool IsSetFinished()
	{
		// Read straight from a Java static field, so it reflects the Java side's state when
		// called.
		return pbObj.GetStatic<bool>("isSetFinished");
	}

	/// <summary>
	/// Get text from text on clipboard.
	/// </summary>
	public static void Get()
	{
		// Returns nothing; the text is read afterwards from the Java static field strGetClip
		// through GetClip.
		pbObj.CallStatic("Get");
	}

	/// <summary>
	/// Determines whether this instance is get finished.
	/// </summary>
	/// <returns><c>true</c> if this instance is get finished; otherwise, <c>false</c>.</returns>
	public static bool IsGetFinished()
	{
		return pbObj.GetStatic<bool>("isGetFinished");
	}

	/// <summary>
	/// Gets the clip.
	/// </summary>
	/// <returns>The clip.</returns>
	public static string GetClip()
	{
		return pbObj.GetStatic<string>("strGetClip");
	}
}

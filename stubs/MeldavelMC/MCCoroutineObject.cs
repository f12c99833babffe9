// Stand-in for the maker's MCCoroutineObject (coroutines for plain classes on one hidden, lasting object) and MCCameraResizer2D (UI screen size).
using System.Collections;
using UnityEngine;

public class MCCoroutineObject : MonoBehaviour
{
	static MCCoroutineObject instance;

	/// <summary>The runner, made again when destroyed (e.g. by Engine.Reset).</summary>
	internal static MCCoroutineObject Instance {
		get {
			if (instance == null) {
				var go = new GameObject("MCCoroutineObject");
				go.hideFlags = HideFlags.HideAndDontSave;
				DontDestroyOnLoad(go);
				instance = go.AddComponent<MCCoroutineObject>();
			}
			return instance;
		}
	}

	public static Coroutine ExecCoroutine(IEnumerator routine) {
		return Instance.StartCoroutine(routine);
	}
}

/// <summary>The UI's virtual screen size in UI units; the screen's size until set.</summary>
public static class MCCameraResizer2D
{
	static Vector2? screenSize;

	public static Vector2 ScreenSize {
		get { return screenSize ?? new Vector2(Screen.width, Screen.height); }
		set { screenSize = value; }
	}
}

// Stand-in for the Unity engine's environment (Application, Time, Screen, SystemInfo, PlayerPrefs, Debug, Resources, attributes; UnityEngine API).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityHost;

namespace UnityEngine {
	public enum SystemLanguage {
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
		Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian,
		Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
		Ukrainian, Vietnamese, Unknown
	}

	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public sealed class Application {
		public static string loadedLevelName { get { return Engine.levelName; } }
		public static void LoadLevel(string name) { Engine.LoadScene(name); }
		public static string streamingAssetsPath { get { return Engine.Settings.StreamingAssetsPath; } }
		public static SystemLanguage systemLanguage { get { return Engine.Settings.Language; } }
		public static NetworkReachability internetReachability { get { return Engine.Settings.Reachability; } }
		/// <summary>Only records the URL (Engine.OpenedUrls).</summary>
		public static void OpenURL(string url) { Engine.OpenedUrls.Add(url); }
	}

	public sealed class Time {
		/// <summary>Sum of the step deltas.</summary>
		public static float time { get { return (float)Engine.time; } }
		/// <summary>The current step's delta; 0 in a load.</summary>
		public static float deltaTime { get { return Engine.deltaTime; } }
	}

	public sealed class Screen {
		public static int width { get { return Engine.Settings.ScreenWidth; } }
		public static int height { get { return Engine.Settings.ScreenHeight; } }
	}

	public sealed class SystemInfo {
		public static string deviceUniqueIdentifier { get { return Engine.Settings.DeviceUniqueIdentifier; } }
		public static string deviceModel { get { return Engine.Settings.DeviceModel; } }
		public static string operatingSystem { get { return Engine.Settings.OperatingSystem; } }
	}

	public sealed class Debug {
		public static void Log(object message) { Engine.Log.Add(message == null ? "Null" : message.ToString()); }
	}

	public sealed class Resources {
		/// <summary>Done at once.</summary>
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true }; }
	}

	/// <summary>Typed keys (a missing or other-typed key reads 0 or ""); Save writes the file.</summary>
	public sealed class PlayerPrefs {
		static Dictionary<string, object> data = new Dictionary<string, object>();
		static string file;

		public static string GetString(string key) { return data.TryGetValue(key, out object v) && v is string s ? s : ""; }
		public static int GetInt(string key) { return data.TryGetValue(key, out object v) && v is int i ? i : 0; }
		public static void SetString(string key, string value) { data[key] = value ?? ""; }
		public static void SetInt(string key, int value) { data[key] = value; }
		public static bool HasKey(string key) { return data.ContainsKey(key); }
		public static void DeleteKey(string key) { data.Remove(key); }
		/// <summary>
		/// Writes to the path given to Load; before any Load that path is null and
		/// File.WriteAllText throws, whereas Unity needs no setup before Save.
		/// </summary>
		public static void Save() { File.WriteAllText(file, JsonSerializer.Serialize(data)); }

		internal static void Load(string path) {
			file = path;
			data = new Dictionary<string, object>();
			if (!File.Exists(path)) return;
			foreach (KeyValuePair<string, JsonElement> kv in JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(path)))
				data[kv.Key] = kv.Value.ValueKind == JsonValueKind.Number ? (object)kv.Value.GetInt32() : kv.Value.GetString();
		}
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute {
		internal readonly Type type;
		public RequireComponent(Type requiredComponent) { type = requiredComponent; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute { }

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute {
		/// <summary>
		/// The menu path is ignored here; in Unity it places the component in the Add Component
		/// menu.
		/// </summary>
		public AddComponentMenu(string menuName) { }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }
}

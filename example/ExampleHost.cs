// The engine's host: starts the server stand-in, sets up a fresh engine and its scene builders, runs TalroraApp's start and frames, taps and reads the screen.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json;
using MeldavelMC.Unity;
using ServerStandIn;
using Talrora;
using Talrora.Net.App;
using UnityEngine;
using UnityHost;

namespace Example
{
	public class ExampleHost : IDisposable
	{
		static readonly List<GameObject> roots = new List<GameObject>();
		/// <summary>The app name analytics hits carry (GoogleAnalytics.appName, an Inspector value).</summary>
		public const string AppName = "Town Example";
		readonly bool ownCaches;

		public GameServer Server { get; private set; }
		/// <summary>The game's caches folder (and the PlayerPrefs file).</summary>
		public string Caches { get; private set; }

		/// <summary>
		/// A new server stand-in and a fresh engine pointed at it; caches null = a new temp folder,
		/// deleted by Dispose (a given folder is kept, so a second host can start on it).
		/// </summary>
		public ExampleHost(string caches = null)
		{
			ownCaches = caches == null;
			Caches = caches ?? Path.Combine(Path.GetTempPath(), "talrora-example-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Caches);
			Server = GameServer.Start();
			Engine.Reset(new EngineSettings {
				Proxy = Server.Proxy,
				StreamingAssetsPath = "http://cdn.game-host.example/streaming",
				PlayerPrefsFile = Path.Combine(Caches, "playerprefs.json"),
			});
			MCSystem.SetCachesDirectoryPath(Caches);
			Engine.AssetBundleResolver = Bundle;
			// Nothing of an earlier start in this process is left running.
			TalroraRequestManager.SharedInstance.StopRequest();
			TalroraRequestManager.SharedInstance.ClearAsyncQueue();
			roots.Clear();
			Engine.RegisterScene("Scene_GameMain", GameMainScene.Build);
			Engine.RegisterScene("Scene_MainQuest", MainQuestScene.Build);
			Engine.RegisterScene("Scene_Title", MarketScene.BuildTitle);
			Engine.RegisterScene("Scene_LoginStamp", MarketScene.BuildLoginStamp);
			Engine.RegisterScene("Scene_MarketTicket", MarketTicketScene.Build);
			Engine.RegisterScene("Scene_RewardAds", MarketTicketScene.BuildRewardAds);

			StartScene();
		}

		/// <summary>
		/// The start scene's objects: the store receiver (found by name by the billing plugin), and,
		/// kept through scene loads, the fade overlay, analytics (which keeps itself) and the store listener.
		/// </summary>
		public static void StartScene()
		{
			new GameObject("IABReceiver").AddComponent<IABReceiver>();
			GameObject.DontDestroyOnLoad(new GameObject("Fade").AddComponent<Fade>());
			new GameObject("GoogleAnalytics").AddComponent<GoogleAnalytics>().appName = AppName;
			GameObject.DontDestroyOnLoad(new GameObject("StoreKitEventListener").AddComponent<StoreKitEventListener>());
		}

		/// <summary>
		/// Runs TalroraApp's start until Scene_GameMain is up (true) or a popup waits (false).
		/// </summary>
		public bool Boot()
		{
			TalroraApp.Start();
			return RunToMainMenu();
		}

		/// <summary>
		/// Runs frames until Scene_GameMain is up (true) or a popup waits (false), tapping on
		/// through the main quest's story messages on the way.
		/// </summary>
		public bool RunToMainMenu()
		{
			Engine.RunUntil(() => {
				Tap("MainQuestViewer/MainQuest(Clone)/Balloon(Clone)");
				return MainMenuController.instance != null || PopUpWindow.Opened.Count > 0;
			});
			Frames(20);
			return MainMenuController.instance != null;
		}

		public void Frames(int n)
		{
			for (int i = 0; i < n; i++) Engine.Step();
		}

		/// <summary>Taps the button at the path (as Find takes it); false when there is none.</summary>
		public bool Tap(string path)
		{
			GameObject go = Find(path);
			UIButtonMessage button = go == null ? null : go.GetComponent<UIButtonMessage>();
			if (button == null) return false;
			button.OnClick();
			return true;
		}

		/// <summary>Drags the list panel at the path sideways by dx and lets go; false when there is none.</summary>
		public bool Drag(string path, float dx)
		{
			GameObject go = Find(path);
			UIDraggablePanel panel = go == null ? null : go.GetComponent<UIDraggablePanel>();
			if (panel == null) return false;
			panel.MoveRelative(new Vector3(dx, 0, 0));
			if (panel.onDragFinished != null) panel.onDragFinished();
			return true;
		}

		/// <summary>
		/// GameObject.Find, where a part "name#n" after the first is the n-th child of that name
		/// (Show writes the parts of same-named siblings so).
		/// </summary>
		public static GameObject Find(string path)
		{
			int cut = path.IndexOf('#') < 0 ? -1 : path.LastIndexOf('/', path.IndexOf('#'));
			if (cut < 0) return GameObject.Find(path);
			GameObject go = GameObject.Find(path.Substring(0, cut));
			foreach (string part in path.Substring(cut + 1).Split('/')) {
				if (go == null) return null;
				string[] p = part.Split('#');
				int n = p.Length > 1 && int.TryParse(p[1], out int k) ? k : 0;
				Transform next = null;
				foreach (Transform c in go.transform) if (c.name == p[0] && n-- == 0) { next = c; break; }
				go = next == null ? null : next.gameObject;
			}
			return go;
		}

		/// <summary>The scene, every active label under the scene builders' roots ("path: text", red ones marked), then the open popups.</summary>
		public List<string> Show()
		{
			List<string> lines = new List<string> { "scene " + Application.loadedLevelName };
			roots.RemoveAll(r => r == null);
			foreach (GameObject root in roots)
				foreach (UISysFontLabel label in root.GetComponentsInChildren<UISysFontLabel>())
					if (label.enabled) lines.Add(PathOf(label.transform) + ": " + label.Text + (IsRed(label) ? " (red)" : ""));
			MainMenuController menu = MainMenuController.instance;
			if (menu != null) lines.Add("menu: " + menu.mode + (menu.mode == MainMenuController.Mode.Put ? " " + PutMenuController.PutItemID.ToString("X8") : ""));
			foreach (PopUpWindow popup in PopUpWindow.Opened) {
				StringBuilder buttons = new StringBuilder();
				foreach (Transform child in popup.transform)
					if (child.GetComponent<UIButtonMessage>() != null) buttons.Append(" [tap PopUpWindow/" + child.name + "]");
				lines.Add("popup: " + popup.Text.Replace("\n", " ") + buttons);
			}
			return lines;
		}

		/// <summary>The red the market gives a price or limit the player can't meet.</summary>
		public static bool IsRed(UISysFontLabel label)
		{
			return label.color.r == 1 && label.color.g == 0 && label.color.b == 0;
		}

		public void Dispose()
		{
			Server.Dispose();
			if (ownCaches) Directory.Delete(Caches, true);
		}

		/// <summary>A scene root that Show reads; scene builders make their objects under these.</summary>
		public static GameObject Root(string name)
		{
			GameObject go = new GameObject(name);
			roots.Add(go);
			return go;
		}

		/// <summary>A child object at a slash path under parent, made where missing.</summary>
		public static GameObject Child(GameObject parent, string path)
		{
			Transform t = parent.transform;
			foreach (string part in path.Split('/')) {
				Transform next = t.Find(part);
				if (next == null) {
					next = new GameObject(part).transform;
					next.parent = t;
				}
				t = next;
			}
			return t.gameObject;
		}

		static string PathOf(Transform t)
		{
			if (t.parent == null) return t.name;
			int same = 0, index = 0;
			foreach (Transform c in t.parent) if (c.name == t.name) { if (c == t) index = same; same++; }
			return PathOf(t.parent) + "/" + t.name + (same > 1 ? "#" + index : "");
		}

		/// <summary>
		/// Bundle bytes "UNITYBUNDLE\n" + {"name", "children"} -> an inert prefab with blank child
		/// objects; an atlas bundle's root carries the UIAtlas the market reads.
		/// </summary>
		static UnityEngine.Object Bundle(byte[] bytes)
		{
			string text = Encoding.UTF8.GetString(bytes);
			if (!text.StartsWith("UNITYBUNDLE\n")) return null;
			using JsonDocument json = JsonDocument.Parse(text.Substring(12));
			string name = json.RootElement.GetProperty("name").GetString();
			List<string> children = new List<string>();
			foreach (JsonElement c in json.RootElement.GetProperty("children").EnumerateArray()) children.Add(c.GetString());
			return Engine.BuildPrefab(name, root => {
				if (name.EndsWith("Atlas")) root.AddComponent<UIAtlas>();
				foreach (string path in children) {
					GameObject child = Child(root, path);
					// A character's children are its poses, each an animation (MainQuest's CharaAnime/CharaAnimeSync).
					if (name.StartsWith("Chara_")) child.AddComponent<Animation>().AddClip(Engine.CreateClip(path, 1f, WrapMode.Once), path);
				}
			});
		}
	}
}

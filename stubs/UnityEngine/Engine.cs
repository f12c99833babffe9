// Stand-in for the Unity engine's player loop: the host surface (UnityHost.Engine) that runs frames, scenes, lifecycle and messages in memory.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityHost {
	public class EngineSettings {
		public int ScreenWidth = 960, ScreenHeight = 640;
		public SystemLanguage Language = SystemLanguage.Japanese;
		public NetworkReachability Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		/// <summary>A URL (WWW reads it) or a folder.</summary>
		public string StreamingAssetsPath = "";
		public string DeviceUniqueIdentifier = "device-0001", DeviceModel = "StandIn", OperatingSystem = "Android OS 4.4";
		/// <summary>Null: a new temp file per Reset.</summary>
		public string PlayerPrefsFile;
		public int RandomSeed = 0;
		/// <summary>Used by WWW; Reset also makes it the process default when not null.</summary>
		public System.Net.IWebProxy Proxy;
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class JavaClassAttribute : Attribute {
		public string JavaName;
		public JavaClassAttribute(string javaName) { JavaName = javaName; }
	}

	/// <summary>The engine's host side: frames, scenes, messages and what the game showed. Single-threaded except UnitySendMessage.</summary>
	public static class Engine {
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Camera> mainCameras = new List<Camera>();
		static readonly List<Behaviour> startQueue = new List<Behaviour>();
		static readonly List<Object> doomed = new List<Object>();
		static readonly List<GameObject> loadObjects = new List<GameObject>();
		static readonly List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
		static readonly Dictionary<string, Type> java = new Dictionary<string, Type>();
		/// <summary>By type and name: each method with its one parameter's type (null when it takes none).</summary>
		static readonly Dictionary<(Type, string), (MethodInfo m, Type p)[]> methods = new Dictionary<(Type, string), (MethodInfo m, Type p)[]>();
		static ConcurrentQueue<string[]> javaQueue = new ConcurrentQueue<string[]>();
		internal static bool building, loading;
		static bool inStep, inLoad;
		static string pendingLoad;
		internal static double time;
		internal static float deltaTime;
		internal static string levelName = "";
		internal static System.Random random;
		internal static HttpClient http;
		internal static readonly object net = new object();
		internal static int inFlight;

		public static EngineSettings Settings { get; private set; }
		/// <summary>Bytes to the bundle's main asset (null = unknown bytes).</summary>
		public static Func<byte[], Object> AssetBundleResolver { get; set; }
		/// <summary>Debug.Log, MCDebug.Log and engine warnings.</summary>
		public static List<string> Log { get; } = new List<string>();
		/// <summary>Exceptions caught per script callback.</summary>
		public static List<Exception> Exceptions { get; } = new List<Exception>();
		public static List<string> OpenedUrls { get; } = new List<string>();
		public static List<Vector3[]> GlLines { get; } = new List<Vector3[]>();
		public static int FrameCount { get; private set; }

		static Engine() { Reset(); }

		/// <summary>Destroys everything; clears scenes, queues, registrations and time; re-registers [JavaClass] stand-ins (calling their HostReset).</summary>
		public static void Reset(EngineSettings settings = null) {
			for (int i = 0; i < 3 && objects.Count > 0; i++) foreach (GameObject g in objects.ToArray()) DestroyNow(g);
			objects.Clear(); coroutines.Clear(); mainCameras.Clear(); startQueue.Clear(); doomed.Clear(); loadObjects.Clear(); scenes.Clear();
			javaQueue = new ConcurrentQueue<string[]>();
			building = loading = inStep = inLoad = false;
			pendingLoad = null;
			time = 0; deltaTime = 0; FrameCount = 0; levelName = "";
			Settings = settings ?? new EngineSettings();
			random = new System.Random(Settings.RandomSeed);
			if (Settings.Proxy != null) {
#pragma warning disable SYSLIB0014
				System.Net.WebRequest.DefaultWebProxy = Settings.Proxy;
#pragma warning restore SYSLIB0014
				HttpClient.DefaultProxy = Settings.Proxy;
			}
			http = new HttpClient(new HttpClientHandler { Proxy = Settings.Proxy, UseProxy = true });
			PlayerPrefs.Load(Settings.PlayerPrefsFile ?? Path.Combine(Path.GetTempPath(), "playerprefs-" + Guid.NewGuid().ToString("N") + ".json"));
			UICamera.allowInput = true;
			java.Clear();
			foreach (Type t in typeof(Engine).Assembly.GetTypes()) {
				JavaClassAttribute a = t.GetCustomAttribute<JavaClassAttribute>();
				if (a == null) continue;
				java[a.JavaName] = t;
				MethodInfo m = t.GetMethod("HostReset", BindingFlags.Public | BindingFlags.Static, Type.EmptyTypes);
				if (m != null) m.Invoke(null, null);
			}
			Log.Clear(); Exceptions.Clear(); OpenedUrls.Clear(); GlLines.Clear();
		}

		/// <summary>Build index = registration order.</summary>
		public static void RegisterScene(string name, Action build) { scenes.Add(new KeyValuePair<string, Action>(name, build)); }
		/// <summary>Now when outside Step, else at the end of the current Step (or load).</summary>
		public static void LoadScene(string name) {
			if (inStep || inLoad) pendingLoad = name;
			else DoLoad(name);
		}
		static void DoLoad(string name) {
			int index = scenes.FindIndex(s => s.Key == name);
			if (index < 0) { Log.Add("Level '" + name + "' couldn't be loaded because it has not been registered."); return; }
			inLoad = true;
			try { LoadNow(index); }
			finally { inLoad = false; }
			if (!inStep && pendingLoad != null) { string n = pendingLoad; pendingLoad = null; DoLoad(n); }
		}
		static void LoadNow(int index) {
			Flush();
			foreach (GameObject g in objects.ToArray()) if (!g.destroyed && g.tr.p == null && !g.keep) DestroyNow(g);
			levelName = scenes[index].Key;
			deltaTime = 0;
			loading = true;
			loadObjects.Clear();
			try { scenes[index].Value(); }
			finally { loading = false; }
			foreach (GameObject g in loadObjects.ToArray())
				foreach (Component c in g.components.ToArray()) if (c is Behaviour b) Activate(b);
			loadObjects.Clear();
			foreach (MonoBehaviour m in Behaviours()) Call(m, "OnLevelWasLoaded", index);
		}

		/// <summary>Time += dt; Java messages; Start; Update; coroutines; LateUpdate; destroys; pending load.
		/// While WWW requests are in flight, a step first waits up to dt real seconds for one to end.</summary>
		public static void Step(float dt = 1f / 30f) {
			lock (net) if (inFlight > 0) System.Threading.Monitor.Wait(net, TimeSpan.FromSeconds(dt));
			inStep = true;
			try {
				FrameCount++;
				deltaTime = dt;
				time += dt;
				while (javaQueue.TryDequeue(out string[] msg)) {
					GameObject g = GameObject.Find(msg[0]);
					if (g == null) Log.Add("SendMessage: object " + msg[0] + " not found!");
					else SendMessage(g, msg[1], msg[2]);
				}
				RunStarts();
				foreach (MonoBehaviour m in Behaviours()) if (m.on_ && m.started) Call(m, "Update");
				foreach (Coroutine c in coroutines.ToArray())
					if (!c.done && FrameCount >= c.readyFrame && (c.ready == null || c.ready())) Resume(c);
				coroutines.RemoveAll(c => c.done);
				foreach (MonoBehaviour m in Behaviours()) if (m.on_ && m.started) Call(m, "LateUpdate");
				Flush();
			} finally { inStep = false; }
			if (pendingLoad != null) { string n = pendingLoad; pendingLoad = null; DoLoad(n); }
		}
		/// <summary>True when done() became true within maxFrames steps.</summary>
		public static bool RunUntil(Func<bool> done, float dt = 1f / 30f, int maxFrames = 3000) {
			for (int i = 0; i < maxFrames; i++) {
				if (done()) return true;
				Step(dt);
			}
			return done();
		}
		public static void Pause(bool paused) { foreach (MonoBehaviour m in Behaviours()) Call(m, "OnApplicationPause", paused); }
		public static void Quit() {
			foreach (MonoBehaviour m in Behaviours()) Call(m, "OnApplicationQuit");
			PlayerPrefs.Save();
		}

		/// <summary>Calls the method by name (type and bases, any access) on every behaviour of target; a parameterless one drops arg. False when none has it.</summary>
		public static bool SendMessage(GameObject target, string method, object arg = null) {
			bool found = false;
			foreach (Component c in target.components.ToArray())
				if (c is MonoBehaviour m && !m.destroyed && Call(m, method, arg)) found = true;
			return found;
		}
		/// <summary>Thread-safe; delivered at the next Step to the active object so named.</summary>
		public static void UnitySendMessage(string objectName, string method, string arg) { javaQueue.Enqueue(new[] { objectName, method, arg }); }

		/// <summary>An inert template: everything created inside build is unseen by searches and never woken.</summary>
		public static GameObject BuildPrefab(string name, Action<GameObject> build) {
			bool was = building;
			building = true;
			try {
				GameObject g = new GameObject(name);
				if (build != null) build(g);
				return g;
			} finally { building = was; }
		}
		public static TextAsset CreateTextAsset(string name, string text) { return new TextAsset { nm = name, text = text }; }
		public static Texture2D CreateTexture(string name, int width, int height) { return new Texture2D { nm = name, width = width, height = height }; }
		public static AnimationClip CreateClip(string name, float length, WrapMode wrap) { return new AnimationClip { nm = name, length = length, wrapMode = wrap }; }
		public static void RegisterJavaClass(string javaName, Type type) { java[javaName] = type; }
		public static void MarkMainCamera(Camera camera) { mainCameras.Add(camera); }

		internal static Type JavaType(string name) {
			if (java.TryGetValue(name, out Type t)) return t;
			throw new Exception("java.lang.ClassNotFoundException: " + name);
		}

		// ---- object model ----
		internal static void Register(GameObject g) {
			if (!g.live) return;
			objects.Add(g);
			if (loading) loadObjects.Add(g);
		}
		internal static List<GameObject> Subtree(GameObject root) {
			List<GameObject> r = new List<GameObject> { root };
			foreach (Transform c in root.tr.children.ToArray()) r.AddRange(Subtree(c.go));
			return r;
		}
		static List<MonoBehaviour> Behaviours() {
			List<MonoBehaviour> r = new List<MonoBehaviour>();
			foreach (GameObject g in objects.ToArray())
				if (!g.destroyed && g.activeInHierarchy)
					foreach (Component c in g.components) if (c is MonoBehaviour m && m.awoken && !m.destroyed) r.Add(m);
			return r;
		}
		/// <summary>Awakes a behaviour on a live active object, then switches OnEnable/OnDisable; coroutines stop when the object goes inactive.</summary>
		internal static void Activate(Behaviour b) {
			if (b.destroyed) return;
			if (!loading && b.go.live && b.go.activeInHierarchy && !b.awoken) {
				b.awoken = true;
				Call(b, "Awake");
			}
			Refresh(b);
			if (!b.go.activeInHierarchy) StopCoroutines(b);
		}
		internal static void RefreshTree(GameObject root) {
			foreach (GameObject g in Subtree(root))
				foreach (Component c in g.components.ToArray()) if (c is Behaviour b) Activate(b);
		}
		internal static void Refresh(Behaviour b) {
			bool want = b.awoken && b.en && !b.destroyed && !b.go.destroyed && b.go.live && b.go.activeInHierarchy;
			if (want == b.on_) return;
			b.on_ = want;
			if (want) {
				b.EngineEnable();
				Call(b, "OnEnable");
				if (!b.started && !startQueue.Contains(b)) startQueue.Add(b);
			} else {
				b.EngineDisable();
				Call(b, "OnDisable");
			}
		}
		static void RunStarts() {
			while (startQueue.Count > 0) {
				Behaviour[] list = startQueue.ToArray();
				startQueue.Clear();
				foreach (Behaviour b in list)
					if (!b.started && b.on_ && !Doomed(b)) {
						b.started = true;
						Call(b, "Start");
					}
			}
		}
		static bool Doomed(Component c) {
			if (doomed.Contains(c)) return true;
			for (Transform t = c.go.tr; t != null; t = t.p) if (doomed.Contains(t.go)) return true;
			return false;
		}

		internal static void Destroy(Object o, bool now) {
			if (o == null) return;
			if (now) DestroyNow(o);
			else if (!doomed.Contains(o)) doomed.Add(o);
		}
		static void Flush() {
			while (doomed.Count > 0) {
				Object[] list = doomed.ToArray();
				doomed.Clear();
				foreach (Object o in list) DestroyNow(o);
			}
		}
		/// <summary>OnDisable, then OnDestroy (awoken only), on the object and its children; a component goes alone.</summary>
		static void DestroyNow(Object o) {
			if (o == null || o is Transform) return;
			List<Component> comps = new List<Component>();
			List<GameObject> gos = o is GameObject go ? Subtree(go) : new List<GameObject>();
			foreach (GameObject g in gos) comps.AddRange(g.components);
			if (o is Component one) comps.Add(one);
			foreach (Component c in comps)
				if (c is Behaviour b && b.on_) { b.on_ = false; b.EngineDisable(); Call(b, "OnDisable"); }
			foreach (Component c in comps)
				if (c is MonoBehaviour m && m.awoken && !m.destroyed) Call(m, "OnDestroy");
			foreach (Component c in comps) {
				c.destroyed = true;
				if (c is MonoBehaviour m) StopCoroutines(m);
				if (ReferenceEquals(o, c)) c.go.components.Remove(c);
			}
			foreach (GameObject g in gos) { g.destroyed = true; objects.Remove(g); }
			if (gos.Count > 0 && gos[0].tr.p != null) gos[0].tr.p.children.Remove(gos[0].tr);
			o.destroyed = true;
		}

		/// <summary>Deep clone named "&lt;name&gt;(Clone)": references into the source (also in arrays and lists) point into the clone; woken before returning when active.</summary>
		internal static Object Clone(Object original) {
			if (!(original is GameObject src)) throw new NotSupportedException("Instantiate supports GameObjects only.");
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject root = CloneTree(src, null, map);
			root.nm = src.nm + "(Clone)";
			foreach (KeyValuePair<Object, Object> kv in map)
				if (kv.Key is Component c && !(c is Transform)) CopyFields(c, (Component)kv.Value, map);
			RefreshTree(root);
			return root;
		}
		static GameObject CloneTree(GameObject s, Transform parent, Dictionary<Object, Object> map) {
			GameObject g = new GameObject(s.nm) { self = s.self, layer = s.layer };
			Transform st = s.tr, t = g.tr;
			map[s] = g; map[st] = t;
			t.lp = st.lp; t.le = st.le; t.ls = st.ls;
			if (parent != null) { t.p = parent; parent.children.Add(t); }
			foreach (Component c in s.components.ToArray())
				if (!(c is Transform) && !c.destroyed) {
					Component n = (Component)Activator.CreateInstance(c.GetType());
					n.go = g;
					g.components.Add(n);
					map[c] = n;
				}
			foreach (Transform c in st.children.ToArray()) CloneTree(c.go, t, map);
			return g;
		}
		/// <summary>Game types: public and [SerializeField] fields (not delegates); stand-in types: all their fields.</summary>
		static void CopyFields(Component from, Component to, Dictionary<Object, Object> map) {
			for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType) {
				bool stub = t.Assembly == typeof(Engine).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (stub || (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly && !typeof(Delegate).IsAssignableFrom(f.FieldType))
						f.SetValue(to, Remap(f.GetValue(from), map));
			}
			if (from is Behaviour b) ((Behaviour)to).en = b.en;
		}
		static object Remap(object v, Dictionary<Object, Object> map) {
			if (v is Object o) return map.TryGetValue(o, out Object n) ? n : o;
			if (v is Array a && a.Rank == 1) {
				Array r = (Array)a.Clone();
				for (int i = 0; i < r.Length; i++) r.SetValue(Remap(r.GetValue(i), map), i);
				return r;
			}
			if (v is IList l && v.GetType().IsGenericType) {
				IList r = (IList)Activator.CreateInstance(v.GetType());
				foreach (object x in l) r.Add(Remap(x, map));
				return r;
			}
			return v;
		}

		// ---- coroutines ----
		internal static void Resume(Coroutine c) {
			object y;
			try {
				if (!c.it.MoveNext()) { Finish(c); return; }
				y = c.it.Current;
			} catch (Exception e) {
				Report(e);
				Finish(c);
				return;
			}
			if (c.done) return;
			c.readyFrame = FrameCount + 1;
			c.ready = null;
			if (y is WaitForSeconds w) { double until = time + w.seconds; c.ready = () => time >= until; }
			else if (y is Coroutine n && !n.done) { n.waiters.Add(c); c.ready = () => n.done; }
			else if (y is WWW www) c.ready = () => www.isDone;
			else if (y is AsyncOperation op) c.ready = () => op.isDone;
		}
		static void Finish(Coroutine c) {
			c.done = true;
			foreach (Coroutine w in c.waiters) if (!w.done && w.ready != null && w.ready()) Resume(w);
		}
		internal static void StopCoroutines(MonoBehaviour m) { foreach (Coroutine c in coroutines) if (c.owner == (object)m) c.done = true; }
		static void StopCoroutines(Behaviour b) { if (b is MonoBehaviour m) StopCoroutines(m); }

		// ---- messages ----
		/// <summary>Invokes a method by name; exceptions go to Exceptions. False when the type has no such method.</summary>
		internal static bool Call(object target, string name, object arg = null) {
			if (!(target is MonoBehaviour)) return false;
			Type type = target.GetType();
			if (!methods.TryGetValue((type, name), out var found)) {
				var l = new List<(MethodInfo, Type)>();
				for (Type t = type; t != typeof(MonoBehaviour); t = t.BaseType)
					foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
						ParameterInfo[] ps = mi.Name == name ? mi.GetParameters() : null;
						if (ps != null && ps.Length <= 1) l.Add((mi, ps.Length == 0 ? null : ps[0].ParameterType));
					}
				methods[(type, name)] = found = l.ToArray();
			}
			var hit = Array.Find(found, x => x.p != null && Accepts(x.p, arg) && arg != null);
			if (hit.m == null) hit = Array.Find(found, x => x.p == null);
			if (hit.m == null) hit = Array.Find(found, x => Accepts(x.p, arg));
			if (hit.m == null) return false;
			try { hit.m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, hit.p == null ? null : new[] { arg }, null); }
			catch (Exception e) { Report(e); }
			return true;
		}
		static bool Accepts(Type p, object arg) { return arg == null ? !p.IsValueType : p.IsInstanceOfType(arg); }
		static void Report(Exception e) {
			Exceptions.Add(e);
			Log.Add("Exception: " + e.GetType().Name + ": " + e.Message);
		}
	}
}

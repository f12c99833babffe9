// Stand-in for the Unity engine's Object, Component, Behaviour and MonoBehaviour (UnityEngine API), in-memory.
using System;
using System.Collections;
using UnityHost;

namespace UnityEngine {
	public enum HideFlags { None = 0, HideAndDontSave = 13 }

	public class Object {
		internal bool destroyed;
		internal string nm = "";
		public virtual string name { get { Check(); return nm; } set { Check(); nm = value; } }
		public HideFlags hideFlags { get; set; }

		internal void Check() {
			// Unity throws MissingReferenceException with this message; here it is an
			// InvalidOperationException, so handlers catching the Unity type do not match.
			if (destroyed) throw new InvalidOperationException("The object of type '" + GetType().Name + "' has been destroyed but you are still trying to access it.");
		}
		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public static bool operator ==(Object a, Object b) { bool an = IsNull(a), bn = IsNull(b); return an || bn ? an && bn : ReferenceEquals(a, b); }
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return o is Object ob ? this == ob : o == null && destroyed; }
		public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
		public override string ToString() { return destroyed ? "null" : name + " (" + GetType().FullName + ")"; }

		/// <summary>Destroys at the end of the frame (OnDisable, OnDestroy, then == null).</summary>
		public static void Destroy(Object obj) { Engine.Destroy(obj, false); }
		public static void DestroyImmediate(Object obj) { Engine.Destroy(obj, true); }
		public static void DontDestroyOnLoad(Object target) {
			GameObject go = target is Component c ? c.go : target as GameObject;
			if (go != null) go.keep = true;
		}
		public static Object Instantiate(Object original) { return Engine.Clone(original); }
		public static Object FindObjectOfType(Type type) {
			foreach (GameObject g in Engine.objects.ToArray())
				if (!g.destroyed && g.activeInHierarchy && g.GetComponent(type) is Component c) return c;
			return null;
		}
	}

	public class Component : Object {
		internal GameObject go;
		public GameObject gameObject { get { Check(); return go; } }
		public Transform transform { get { return gameObject.transform; } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
	}

	public class Behaviour : Component {
		internal bool on_, awoken, started, en = true;
		public bool enabled { get { return en; } set { if (en == value) return; en = value; Engine.Refresh(this); } }
		internal virtual void EngineEnable() { }
		internal virtual void EngineDisable() { }
	}

	public class MonoBehaviour : Behaviour {
		/// <summary>Runs to the first yield now; null (logged) when the object is inactive or destroyed.</summary>
		public Coroutine StartCoroutine(IEnumerator routine) {
			if (destroyed || go.destroyed || !go.live || !go.activeInHierarchy) {
				Engine.Log.Add("Coroutine couldn't be started because the game object '" + go.nm + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine { owner = this, it = routine };
			Engine.coroutines.Add(c);
			Engine.Resume(c);
			return c;
		}
		public void StopAllCoroutines() { Engine.StopCoroutines(this); }
	}
}

// Stand-in for the Unity engine's GameObject and Transform (UnityEngine API), in-memory.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityHost;

namespace UnityEngine {
	public sealed class GameObject : Object {
		internal readonly List<Component> components = new List<Component>();
		internal bool self = true, live, keep;
		internal readonly Transform tr;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) {
			nm = name;
			live = !Engine.building;
			tr = new Transform { go = this };
			components.Add(tr);
			Engine.Register(this);
		}
		public Transform transform { get { Check(); return tr; } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		/// <summary>
		/// Any value is stored here; Unity accepts only layers 0 to 31 and logs an error otherwise.
		/// </summary>
		public int layer { get; set; }
		internal bool activeInHierarchy { get { return self && (tr.p == null || tr.p.go.activeInHierarchy); } }

		public void SetActive(bool value) {
			Check();
			if (self == value) return;
			self = value;
			Engine.RefreshTree(this);
		}
		public T GetComponent<T>() {
			Check();
			return (T)(object)GetComponent(typeof(T));
		}
		internal Component GetComponent(Type type) {
			foreach (Component c in components) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}
		/// <summary>Self, then descendants depth-first; active objects only.</summary>
		public T GetComponentInChildren<T>() {
			T[] all = GetComponentsInChildren<T>();
			return all.Length > 0 ? all[0] : default(T);
		}
		public T[] GetComponentsInChildren<T>() {
			Check();
			List<T> r = new List<T>();
			foreach (GameObject g in Engine.Subtree(this))
				if (g.activeInHierarchy)
					foreach (Component c in g.components) if (!c.destroyed && c is T x) r.Add(x);
			return r.ToArray();
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		internal Component AddComponent(Type type) {
			Check();
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(rc.type) == null) AddComponent(rc.type);
			Component c = (Component)Activator.CreateInstance(type);
			c.go = this;
			components.Add(c);
			if (c is Behaviour b) Engine.Activate(b);
			return c;
		}
		/// <summary>Active objects only; "a/b" may start at any depth.</summary>
		public static GameObject Find(string name) {
			int i = name.IndexOf('/');
			string first = i < 0 ? name : name.Substring(0, i);
			foreach (GameObject g in Engine.objects.ToArray()) {
				if (g.destroyed || g.nm != first || !g.activeInHierarchy) continue;
				Transform x = i < 0 ? g.tr : g.tr.Find(name.Substring(i + 1));
				if (x != null && x.go.activeInHierarchy) return x.go;
			}
			return null;
		}
	}

	public sealed class Transform : Component, IEnumerable {
		internal Transform p;
		internal readonly List<Transform> children = new List<Transform>();
		internal Vector3 lp, le, ls = Vector3.one;

		internal Transform() { }
		public Vector3 localPosition { get { Check(); return lp; } set { Check(); lp = value; } }
		public Vector3 localScale { get { Check(); return ls; } set { Check(); ls = value; } }
		public Vector3 localEulerAngles { get { Check(); return le; } set { Check(); le = value; } }
		public Vector3 position { get { return localToWorldMatrix.MultiplyPoint(Vector3.zero); } }
		public Matrix4x4 localToWorldMatrix {
			get { Check(); Matrix4x4 m = Matrix4x4.TRS(lp, le, ls); return p == null ? m : Matrix4x4.Mul(p.localToWorldMatrix, m); }
		}
		internal Matrix4x4 worldToLocal {
			get { Matrix4x4 m = Matrix4x4.InverseTRS(lp, le, ls); return p == null ? m : Matrix4x4.Mul(m, p.worldToLocal); }
		}
		/// <summary>Setting keeps the world pose.</summary>
		public Transform parent {
			get { Check(); return p; }
			set {
				Check();
				if (ReferenceEquals(p, value)) return;
				Matrix4x4 w = localToWorldMatrix;
				if (p != null) p.children.Remove(this);
				p = value;
				if (value != null) value.children.Add(this);
				(value == null ? w : Matrix4x4.Mul(value.worldToLocal, w)).Decompose(out lp, out le, out ls);
				Engine.RefreshTree(go);
			}
		}
		/// <summary>Relative path; inactive children too; null on a miss.</summary>
		public Transform Find(string name) {
			Check();
			Transform x = this;
			foreach (string part in name.Split('/')) {
				x = x.children.Find(c => c.go.nm == part);
				if (x == null) return null;
			}
			return x;
		}
		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
	}
}

// Stand-in for the Unity engine's rendering data (meshes, renderers, materials, cameras, animation, GL; UnityEngine API): plain holders, no renderer.
using System;
using System.Collections.Generic;
using UnityHost;

namespace UnityEngine {
	public enum WrapMode { Default = 0, Once = 1, Loop = 2 }

	/// <summary>Arrays copy in and out; an array whose length does not fit the vertices is rejected (logged).</summary>
	public sealed class Mesh : Object {
		Vector3[] v = new Vector3[0];
		Vector2[] u = new Vector2[0];
		int[] t = new int[0];
		BoneWeight[] bw = new BoneWeight[0];
		Matrix4x4[] bp = new Matrix4x4[0];
		Color[] c = new Color[0];

		public Mesh() { }
		public Vector3[] vertices {
			get { return (Vector3[])v.Clone(); }
			set { if (Array.Exists(t, i => i >= value.Length)) Reject("vertices"); else v = (Vector3[])value.Clone(); }
		}
		public Vector2[] uv { get { return (Vector2[])u.Clone(); } set { if (Fits(value, "uv")) u = (Vector2[])value.Clone(); } }
		public int[] triangles {
			get { return (int[])t.Clone(); }
			set { if (value.Length % 3 != 0 || Array.Exists(value, i => i < 0 || i >= v.Length)) Reject("triangles"); else t = (int[])value.Clone(); }
		}
		public BoneWeight[] boneWeights { get { return (BoneWeight[])bw.Clone(); } set { if (Fits(value, "boneWeights")) bw = (BoneWeight[])value.Clone(); } }
		public Matrix4x4[] bindposes { get { return (Matrix4x4[])bp.Clone(); } set { bp = (Matrix4x4[])value.Clone(); } }
		public Color[] colors { get { return (Color[])c.Clone(); } set { if (Fits(value, "colors")) c = (Color[])value.Clone(); } }
		public Color32[] colors32 {
			get { return Array.ConvertAll(c, x => (Color32)x); }
			set { if (Fits(value, "colors32")) c = Array.ConvertAll(value, x => new Color(x.r / 255f, x.g / 255f, x.b / 255f, x.a / 255f)); }
		}
		public void Optimize() { }
		bool Fits(Array a, string what) {
			if (a.Length == v.Length) return true;
			Reject(what);
			return false;
		}
		void Reject(string what) { Engine.Log.Add("Mesh." + what + " is out of bounds. The supplied array does not fit the vertices."); }
		internal Bounds Box() {
			if (v.Length == 0) return new Bounds();
			Vector3 lo = v[0], hi = v[0];
			foreach (Vector3 p in v) {
				lo = new Vector3(Math.Min(lo.x, p.x), Math.Min(lo.y, p.y), Math.Min(lo.z, p.z));
				hi = new Vector3(Math.Max(hi.x, p.x), Math.Max(hi.y, p.y), Math.Max(hi.z, p.z));
			}
			return new Bounds { center = new Vector3((lo.x + hi.x) / 2, (lo.y + hi.y) / 2, (lo.z + hi.z) / 2) };
		}
	}

	public sealed class MeshFilter : Component {
		public Mesh mesh;
	}

	public class Renderer : Component {
		public bool enabled = true, castShadows = true, receiveShadows = true;
		public Material sharedMaterial;
	}

	public class MeshRenderer : Renderer { }

	public class SkinnedMeshRenderer : Renderer {
		public Mesh sharedMesh;
		public Transform[] bones = new Transform[0];
		/// <summary>Box around the shared mesh's vertices.</summary>
		public Bounds localBounds { get { return sharedMesh == null ? new Bounds() : sharedMesh.Box(); } }
	}

	public sealed class Shader : Object {
		/// <summary>
		/// Any name gives a new shader here; Unity returns null when no shader of that name exists.
		/// </summary>
		public static Shader Find(string name) { return new Shader { nm = name }; }
	}

	public class Material : Object {
		public Texture mainTexture;
		public Shader shader;
		public Material(Shader shader) { this.shader = shader; }
		public Material(string contents) { shader = new Shader { nm = contents }; }
		public bool SetPass(int pass) { return true; }
	}

	public class Texture : Object {
		public int width { get; internal set; }
		public int height { get; internal set; }
	}

	public sealed class Texture2D : Texture { }

	public class TextAsset : Object {
		public string text { get; internal set; }
	}

	public sealed class AnimationClip : Object {
		internal float length;
		internal WrapMode wrapMode;
	}

	/// <summary>Clips play on Time.time; the first clip plays on enable. wrapMode (the clip's if Default) rules running clips.</summary>
	public sealed class Animation : Behaviour {
		List<string> names = new List<string>();
		List<AnimationClip> clips = new List<AnimationClip>();
		List<double> starts = new List<double>();
		public WrapMode wrapMode;

		public void AddClip(AnimationClip clip, string newName) {
			int i = names.IndexOf(newName);
			if (i >= 0) { clips[i] = clip; return; }
			names.Add(newName); clips.Add(clip); starts.Add(double.NaN);
		}
		/// <summary>Stops the others and starts the clip at 0; false for an unknown name.</summary>
		public bool Play(string animation) {
			int i = names.IndexOf(animation);
			if (i < 0) return false;
			for (int j = 0; j < starts.Count; j++) starts[j] = double.NaN;
			starts[i] = Engine.time;
			return true;
		}
		/// <summary>Starts the clip unless running, keeping the others.</summary>
		public void Blend(string animation, float targetWeight, float fadeLength) {
			// targetWeight and fadeLength are ignored here; Unity fades the clip's weight toward
			// targetWeight over fadeLength seconds.
			int i = names.IndexOf(animation);
			if (i >= 0 && !Running(i)) starts[i] = Engine.time;
		}
		public bool IsPlaying(string name) { int i = names.IndexOf(name); return i >= 0 && Running(i); }
		public bool isPlaying { get { for (int i = 0; i < names.Count; i++) if (Running(i)) return true; return false; } }
		bool Running(int i) {
			if (double.IsNaN(starts[i])) return false;
			WrapMode w = wrapMode != WrapMode.Default ? wrapMode : clips[i].wrapMode;
			return w == WrapMode.Loop || Engine.time - starts[i] < clips[i].length;
		}
		internal override void EngineEnable() { if (names.Count > 0) Play(names[0]); }
		internal override void EngineDisable() { for (int j = 0; j < starts.Count; j++) starts[j] = double.NaN; }
	}

	public sealed class BoxCollider : Component {
		public Vector3 center, size;
	}

	/// <summary>Orthographic: screen points from the pose, orthographicSize, rect and screen size.</summary>
	public sealed class Camera : Behaviour {
		public float orthographicSize = 5f;
		public Rect rect = new Rect(0f, 0f, 1f, 1f);
		/// <summary>The first enabled, active camera the host marked (Engine.MarkMainCamera).</summary>
		public static Camera main { get { return Engine.mainCameras.Find(c => c.on_); } }

		public Vector3 WorldToScreenPoint(Vector3 position) {
			Matrix4x4 m = transform.localToWorldMatrix;
			Vector3 o = m.Column(3);
			Vector3 d = new Vector3(position.x - o.x, position.y - o.y, position.z - o.z);
			float lx = Dot(m.Column(0), d), ly = Dot(m.Column(1), d), lz = Dot(m.Column(2), d);
			float sw = Screen.width * rect.width, sh = Screen.height * rect.height, h = orthographicSize;
			return new Vector3(Screen.width * rect.x + (0.5f + lx / (2f * h * sw / sh)) * sw, Screen.height * rect.y + (0.5f + ly / (2f * h)) * sh, lz);
		}
		static float Dot(Vector3 axis, Vector3 d) { float l = Matrix4x4.Len(axis); return (axis.x * d.x + axis.y * d.y + axis.z * d.z) / l; }
	}

	/// <summary>Records line vertices into Engine.GlLines.</summary>
	public static class GL {
		public const int LINES = 1;
		static List<Vector3> cur;
		public static void Begin(int mode) { cur = new List<Vector3>(); }
		/// <summary>
		/// The colour is ignored here; Unity applies it to the vertices that follow.
		/// </summary>
		public static void Color(Color c) { }
		public static void Vertex3(float x, float y, float z) { if (cur != null) cur.Add(new Vector3(x, y, z)); }
		public static void End() { if (cur != null) Engine.GlLines.Add(cur.ToArray()); cur = null; }
	}
}

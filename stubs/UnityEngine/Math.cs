// Stand-in for the Unity engine's math types (Vector, Color, Rect, Matrix4x4, Mathf, Random; UnityEngine API).
using System;
using UnityHost;

namespace UnityEngine {
	public struct Vector2 {
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
		public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
		public override string ToString() { return "(" + x.ToString("F1") + ", " + y.ToString("F1") + ")"; }
	}

	public struct Vector3 {
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public Vector3(float x, float y) : this(x, y, 0f) { }
		public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
		public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }
		public override string ToString() { return "(" + x.ToString("F1") + ", " + y.ToString("F1") + ", " + z.ToString("F1") + ")"; }
	}

	public struct Vector4 {
		public float x, y, z, w;
		public Vector4(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
	}

	public struct Color {
		public float r, g, b, a;
		public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }
		/// <summary>t is clamped to 0..1.</summary>
		public static Color Lerp(Color a, Color b, float t) {
			t = Mathf.Clamp01(t);
			return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
		}
		/// <summary>Approximate, as the engine's (squared distance under 1e-10).</summary>
		public static bool operator ==(Color l, Color r) {
			float dr = l.r - r.r, dg = l.g - r.g, db = l.b - r.b, da = l.a - r.a;
			return dr * dr + dg * dg + db * db + da * da < 9.99999944E-11f;
		}
		public static bool operator !=(Color l, Color r) { return !(l == r); }
		public override bool Equals(object o) { return o is Color c && r == c.r && g == c.g && b == c.b && a == c.a; }
		public override int GetHashCode() { return HashCode.Combine(r, g, b, a); }
		/// <summary>Clamps, scales by 255 and truncates.</summary>
		public static implicit operator Color32(Color c) {
			return new Color32((byte)(Mathf.Clamp01(c.r) * 255f), (byte)(Mathf.Clamp01(c.g) * 255f), (byte)(Mathf.Clamp01(c.b) * 255f), (byte)(Mathf.Clamp01(c.a) * 255f));
		}
		public override string ToString() { return "RGBA(" + r.ToString("F3") + ", " + g.ToString("F3") + ", " + b.ToString("F3") + ", " + a.ToString("F3") + ")"; }
	}

	public struct Color32 {
		public byte r, g, b, a;
		public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
	}

	public struct Rect {
		public float x, y, width, height;
		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
		public float xMin { get { return x; } }
		public float yMin { get { return y; } }
		public float xMax { get { return x + width; } }
		public float yMax { get { return y + height; } }
		public static bool operator ==(Rect l, Rect r) { return l.x == r.x && l.y == r.y && l.width == r.width && l.height == r.height; }
		public static bool operator !=(Rect l, Rect r) { return !(l == r); }
		public override bool Equals(object o) { return o is Rect r && this == r; }
		public override int GetHashCode() { return HashCode.Combine(x, y, width, height); }
	}

	public struct BoneWeight {
		public int boneIndex0, boneIndex1, boneIndex2, boneIndex3;
		public float weight0, weight1, weight2, weight3;
	}

	public struct Bounds {
		public Vector3 center;
	}

	/// <summary>Row-major 4x4; a default value is all zero.</summary>
	public struct Matrix4x4 {
		internal float[] m;
		float this[int r, int c] { get { return m == null ? 0f : m[r * 4 + c]; } }

		public Vector3 MultiplyPoint(Vector3 v) {
			float w = this[3, 0] * v.x + this[3, 1] * v.y + this[3, 2] * v.z + this[3, 3];
			return new Vector3(Row(0, v) / w, Row(1, v) / w, Row(2, v) / w);
		}
		float Row(int r, Vector3 v) { return this[r, 0] * v.x + this[r, 1] * v.y + this[r, 2] * v.z + this[r, 3]; }

		internal static Matrix4x4 Mul(Matrix4x4 a, Matrix4x4 b) {
			float[] r = new float[16];
			for (int i = 0; i < 4; i++)
				for (int j = 0; j < 4; j++)
					r[i * 4 + j] = a[i, 0] * b[0, j] + a[i, 1] * b[1, j] + a[i, 2] * b[2, j] + a[i, 3] * b[3, j];
			return new Matrix4x4 { m = r };
		}
		/// <summary>Rotation applied Z, then X, then Y (R = Ry Rx Rz), degrees.</summary>
		static float[] Rot(Vector3 e) {
			double d = Math.PI / 180.0, sx = Math.Sin(e.x * d), cx = Math.Cos(e.x * d), sy = Math.Sin(e.y * d), cy = Math.Cos(e.y * d), sz = Math.Sin(e.z * d), cz = Math.Cos(e.z * d);
			return new float[] {
				(float)(cy * cz + sy * sx * sz), (float)(-cy * sz + sy * sx * cz), (float)(sy * cx),
				(float)(cx * sz), (float)(cx * cz), (float)(-sx),
				(float)(-sy * cz + cy * sx * sz), (float)(sy * sz + cy * sx * cz), (float)(cy * cx) };
		}
		internal static Matrix4x4 TRS(Vector3 p, Vector3 e, Vector3 s) {
			float[] R = Rot(e), sc = { s.x, s.y, s.z }, pos = { p.x, p.y, p.z }, r = new float[16];
			for (int i = 0; i < 3; i++) {
				for (int j = 0; j < 3; j++) r[i * 4 + j] = R[i * 3 + j] * sc[j];
				r[i * 4 + 3] = pos[i];
			}
			r[15] = 1f;
			return new Matrix4x4 { m = r };
		}
		/// <summary>Inverse of TRS: S^-1 R^T T(-p).</summary>
		internal static Matrix4x4 InverseTRS(Vector3 p, Vector3 e, Vector3 s) {
			float[] R = Rot(e), sc = { s.x, s.y, s.z }, pos = { p.x, p.y, p.z }, r = new float[16];
			for (int i = 0; i < 3; i++) {
				for (int j = 0; j < 3; j++) r[i * 4 + j] = R[j * 3 + i] / sc[i];
				r[i * 4 + 3] = -(r[i * 4] * pos[0] + r[i * 4 + 1] * pos[1] + r[i * 4 + 2] * pos[2]);
			}
			r[15] = 1f;
			return new Matrix4x4 { m = r };
		}
		internal Vector3 Column(int c) { return new Vector3(this[0, c], this[1, c], this[2, c]); }
		internal void Decompose(out Vector3 pos, out Vector3 euler, out Vector3 scale) {
			pos = Column(3);
			Vector3 c0 = Column(0), c1 = Column(1), c2 = Column(2);
			float sx = Len(c0), sy = Len(c1), sz = Len(c2);
			float det = c0.x * (c1.y * c2.z - c1.z * c2.y) - c1.x * (c0.y * c2.z - c0.z * c2.y) + c2.x * (c0.y * c1.z - c0.z * c1.y);
			if (det < 0) sx = -sx;
			scale = new Vector3(sx, sy, sz);
			double r02 = c2.x / sz, r12 = c2.y / sz, r22 = c2.z / sz, r10 = c0.y / sx, r11 = c1.y / sy, r00 = c0.x / sx, r20 = c0.z / sx, k = 180.0 / Math.PI;
			double x = Math.Asin(Math.Max(-1.0, Math.Min(1.0, -r12))), y, z;
			if (Math.Abs(r12) < 0.99999) { y = Math.Atan2(r02, r22); z = Math.Atan2(r10, r11); }
			else { y = Math.Atan2(-r20, r00); z = 0; }
			euler = new Vector3(Deg(x * k), Deg(y * k), Deg(z * k));
		}
		static float Deg(double a) { a = Math.Round(a, 4) % 360.0; return (float)(a < 0 ? a + 360.0 : a); }
		internal static float Len(Vector3 v) { return (float)Math.Sqrt(v.x * v.x + v.y * v.y + v.z * v.z); }
	}

	public static class Mathf {
		public static float Abs(float f) { return Math.Abs(f); }
		public static float Clamp(float value, float min, float max) { return value < min ? min : value > max ? max : value; }
		public static float Clamp01(float value) { return Clamp(value, 0f, 1f); }
	}

	public static class Random {
		/// <summary>[min, max); min when max &lt;= min. Seeded by EngineSettings.RandomSeed.</summary>
		public static int Range(int min, int max) { return max <= min ? min : Engine.random.Next(min, max); }
	}
}

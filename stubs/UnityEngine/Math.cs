// Stand-in for Unity's math types (Vector2/3/4, Quaternion, Color, Color32, Rect, Mathf, Random, AnimationCurve, Keyframe, LayerMask) with real math.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine {
	public struct Vector2 : IEquatable<Vector2> {
		public float x, y;
		public Vector2 (float x, float y) { this.x = x; this.y = y; }
		public static Vector2 zero => new Vector2 (0, 0);
		public static Vector2 one => new Vector2 (1, 1);
		public static Vector2 up => new Vector2 (0, 1);
		public static Vector2 down => new Vector2 (0, -1);
		public static Vector2 left => new Vector2 (-1, 0);
		public static Vector2 right => new Vector2 (1, 0);
		public float sqrMagnitude => x * x + y * y;
		public float magnitude => (float)Math.Sqrt (sqrMagnitude);
		public Vector2 normalized { get { float m = magnitude; return m > 1e-5f ? this / m : zero; } }
		public static float Distance (Vector2 a, Vector2 b) => (a - b).magnitude;
		public static float Dot (Vector2 a, Vector2 b) => a.x * b.x + a.y * b.y;
		public static Vector2 Lerp (Vector2 a, Vector2 b, float t) { t = Mathf.Clamp01 (t); return a + (b - a) * t; }
		public static Vector2 MoveTowards (Vector2 c, Vector2 t, float d) { Vector2 v = t - c; float m = v.magnitude; return m <= d || m == 0 ? t : c + v / m * d; }
		public static Vector2 operator + (Vector2 a, Vector2 b) => new Vector2 (a.x + b.x, a.y + b.y);
		public static Vector2 operator - (Vector2 a, Vector2 b) => new Vector2 (a.x - b.x, a.y - b.y);
		public static Vector2 operator - (Vector2 a) => new Vector2 (-a.x, -a.y);
		public static Vector2 operator * (Vector2 a, float d) => new Vector2 (a.x * d, a.y * d);
		public static Vector2 operator * (float d, Vector2 a) => a * d;
		public static Vector2 operator / (Vector2 a, float d) => new Vector2 (a.x / d, a.y / d);
		public static bool operator == (Vector2 a, Vector2 b) => (a - b).sqrMagnitude < 9.99999944E-11f;
		public static bool operator != (Vector2 a, Vector2 b) => !(a == b);
		public static implicit operator Vector2 (Vector3 v) => new Vector2 (v.x, v.y);
		public static implicit operator Vector3 (Vector2 v) => new Vector3 (v.x, v.y, 0);
		public bool Equals (Vector2 o) => x.Equals (o.x) && y.Equals (o.y);
		public override bool Equals (object o) => o is Vector2 v && Equals (v);
		public override int GetHashCode () => HashCode.Combine (x, y);
		public override string ToString () => string.Format (CultureInfo.InvariantCulture, "({0:F1}, {1:F1})", x, y);
	}

	public struct Vector3 : IEquatable<Vector3> {
		public float x, y, z;
		public Vector3 (float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public Vector3 (float x, float y) { this.x = x; this.y = y; z = 0; }
		public static Vector3 zero => new Vector3 (0, 0, 0);
		public static Vector3 one => new Vector3 (1, 1, 1);
		public static Vector3 up => new Vector3 (0, 1, 0);
		public static Vector3 down => new Vector3 (0, -1, 0);
		public static Vector3 left => new Vector3 (-1, 0, 0);
		public static Vector3 right => new Vector3 (1, 0, 0);
		public static Vector3 forward => new Vector3 (0, 0, 1);
		public static Vector3 back => new Vector3 (0, 0, -1);
		public float sqrMagnitude => x * x + y * y + z * z;
		public float magnitude => (float)Math.Sqrt (sqrMagnitude);
		public Vector3 normalized { get { float m = magnitude; return m > 1e-5f ? this / m : zero; } }
		public static float Distance (Vector3 a, Vector3 b) => (a - b).magnitude;
		public static float Dot (Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
		public static Vector3 Cross (Vector3 a, Vector3 b) => new Vector3 (a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
		public static Vector3 Scale (Vector3 a, Vector3 b) => new Vector3 (a.x * b.x, a.y * b.y, a.z * b.z);
		public static Vector3 Lerp (Vector3 a, Vector3 b, float t) { t = Mathf.Clamp01 (t); return a + (b - a) * t; }
		public static Vector3 MoveTowards (Vector3 c, Vector3 t, float d) { Vector3 v = t - c; float m = v.magnitude; return m <= d || m == 0 ? t : c + v / m * d; }
		public static Vector3 operator + (Vector3 a, Vector3 b) => new Vector3 (a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator - (Vector3 a, Vector3 b) => new Vector3 (a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator - (Vector3 a) => new Vector3 (-a.x, -a.y, -a.z);
		public static Vector3 operator * (Vector3 a, float d) => new Vector3 (a.x * d, a.y * d, a.z * d);
		public static Vector3 operator * (float d, Vector3 a) => a * d;
		public static Vector3 operator / (Vector3 a, float d) => new Vector3 (a.x / d, a.y / d, a.z / d);
		public static bool operator == (Vector3 a, Vector3 b) => (a - b).sqrMagnitude < 9.99999944E-11f;
		public static bool operator != (Vector3 a, Vector3 b) => !(a == b);
		public bool Equals (Vector3 o) => x.Equals (o.x) && y.Equals (o.y) && z.Equals (o.z);
		public override bool Equals (object o) => o is Vector3 v && Equals (v);
		public override int GetHashCode () => HashCode.Combine (x, y, z);
		public override string ToString () => string.Format (CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", x, y, z);
	}

	public struct Vector4 : IEquatable<Vector4> {
		public float x, y, z, w;
		public Vector4 (float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
		public Vector4 (float x, float y, float z) : this (x, y, z, 0) { }
		public static Vector4 zero => new Vector4 (0, 0, 0, 0);
		public static Vector4 one => new Vector4 (1, 1, 1, 1);
		public float sqrMagnitude => x * x + y * y + z * z + w * w;
		public float magnitude => (float)Math.Sqrt (sqrMagnitude);
		public Vector4 normalized { get { float m = magnitude; return m > 1e-5f ? this / m : zero; } }
		public static float Distance (Vector4 a, Vector4 b) => (a - b).magnitude;
		public static float Dot (Vector4 a, Vector4 b) => a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
		public static Vector4 Lerp (Vector4 a, Vector4 b, float t) { t = Mathf.Clamp01 (t); return a + (b - a) * t; }
		public static Vector4 MoveTowards (Vector4 c, Vector4 t, float d) { Vector4 v = t - c; float m = v.magnitude; return m <= d || m == 0 ? t : c + v / m * d; }
		public static Vector4 operator + (Vector4 a, Vector4 b) => new Vector4 (a.x + b.x, a.y + b.y, a.z + b.z, a.w + b.w);
		public static Vector4 operator - (Vector4 a, Vector4 b) => new Vector4 (a.x - b.x, a.y - b.y, a.z - b.z, a.w - b.w);
		public static Vector4 operator - (Vector4 a) => new Vector4 (-a.x, -a.y, -a.z, -a.w);
		public static Vector4 operator * (Vector4 a, float d) => new Vector4 (a.x * d, a.y * d, a.z * d, a.w * d);
		public static Vector4 operator * (float d, Vector4 a) => a * d;
		public static Vector4 operator / (Vector4 a, float d) => new Vector4 (a.x / d, a.y / d, a.z / d, a.w / d);
		public static bool operator == (Vector4 a, Vector4 b) => (a - b).sqrMagnitude < 9.99999944E-11f;
		public static bool operator != (Vector4 a, Vector4 b) => !(a == b);
		public static implicit operator Vector4 (Vector3 v) => new Vector4 (v.x, v.y, v.z, 0);
		public static implicit operator Vector3 (Vector4 v) => new Vector3 (v.x, v.y, v.z);
		public bool Equals (Vector4 o) => x.Equals (o.x) && y.Equals (o.y) && z.Equals (o.z) && w.Equals (o.w);
		public override bool Equals (object o) => o is Vector4 v && Equals (v);
		public override int GetHashCode () => HashCode.Combine (x, y, z, w);
		public override string ToString () => string.Format (CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1}, {3:F1})", x, y, z, w);
	}

	public struct Quaternion {
		public float x, y, z, w;
		public Quaternion (float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
		public static Quaternion identity => new Quaternion (0, 0, 0, 1);
		// Unity's order: Z, then X, then Y (q = qy * qx * qz), angles in degrees.
		public static Quaternion Euler (float ex, float ey, float ez) {
			float hx = ex * Mathf.Deg2Rad / 2, hy = ey * Mathf.Deg2Rad / 2, hz = ez * Mathf.Deg2Rad / 2;
			return new Quaternion (0, (float)Math.Sin (hy), 0, (float)Math.Cos (hy)) * new Quaternion ((float)Math.Sin (hx), 0, 0, (float)Math.Cos (hx)) * new Quaternion (0, 0, (float)Math.Sin (hz), (float)Math.Cos (hz));
		}
		public static Quaternion Euler (Vector3 e) => Euler (e.x, e.y, e.z);
		public Vector3 eulerAngles {
			get {
				float sx = Mathf.Clamp (2 * (w * x - y * z), -1, 1);
				float ax = (float)Math.Asin (sx), ay = (float)Math.Atan2 (2 * (x * z + w * y), 1 - 2 * (x * x + y * y)), az = (float)Math.Atan2 (2 * (x * y + w * z), 1 - 2 * (x * x + z * z));
				return new Vector3 (Mathf.Repeat (ax * Mathf.Rad2Deg, 360), Mathf.Repeat (ay * Mathf.Rad2Deg, 360), Mathf.Repeat (az * Mathf.Rad2Deg, 360));
			}
			set { this = Euler (value); }
		}
		public static Quaternion operator * (Quaternion a, Quaternion b) => new Quaternion (
			a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y, a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
			a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x, a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		public static Vector3 operator * (Quaternion q, Vector3 v) {
			Vector3 u = new Vector3 (q.x, q.y, q.z), t = Vector3.Cross (u, v) * 2;
			return v + t * q.w + Vector3.Cross (u, t);
		}
		public override string ToString () => string.Format (CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1}, {3:F1})", x, y, z, w);
	}

	public struct Color {
		public float r, g, b, a;
		public Color (float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public Color (float r, float g, float b) : this (r, g, b, 1) { }
		public static Color white => new Color (1, 1, 1, 1);
		public static Color black => new Color (0, 0, 0, 1);
		public static Color gray => new Color (0.5f, 0.5f, 0.5f, 1);
		public static Color grey => gray;
		public static Color red => new Color (1, 0, 0, 1);
		public static Color green => new Color (0, 1, 0, 1);
		public static Color blue => new Color (0, 0, 1, 1);
		public static Color cyan => new Color (0, 1, 1, 1);
		public static Color yellow => new Color (1, 0.921568632f, 0.0156862754f, 1);
		public static Color magenta => new Color (1, 0, 1, 1);
		public static Color clear => new Color (0, 0, 0, 0);
		public static Color Lerp (Color a, Color b, float t) { t = Mathf.Clamp01 (t); return a + (b - a) * t; }
		public static Color operator + (Color a, Color b) => new Color (a.r + b.r, a.g + b.g, a.b + b.b, a.a + b.a);
		public static Color operator - (Color a, Color b) => new Color (a.r - b.r, a.g - b.g, a.b - b.b, a.a - b.a);
		public static Color operator * (Color a, Color b) => new Color (a.r * b.r, a.g * b.g, a.b * b.b, a.a * b.a);
		public static Color operator * (Color a, float d) => new Color (a.r * d, a.g * d, a.b * d, a.a * d);
		public static Color operator * (float d, Color a) => a * d;
		public static Color operator / (Color a, float d) => new Color (a.r / d, a.g / d, a.b / d, a.a / d);
		public static bool operator == (Color a, Color b) => a.r == b.r && a.g == b.g && a.b == b.b && a.a == b.a;
		public static bool operator != (Color a, Color b) => !(a == b);
		public override bool Equals (object o) => o is Color c && this == c;
		public override int GetHashCode () => HashCode.Combine (r, g, b, a);
		public override string ToString () => string.Format (CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
	}

	public struct Color32 {
		public byte r, g, b, a;
		public Color32 (byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public static implicit operator Color32 (Color c) => new Color32 (B (c.r), B (c.g), B (c.b), B (c.a));
		public static implicit operator Color (Color32 c) => new Color (c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
		static byte B (float v) => (byte)Math.Round (Mathf.Clamp01 (v) * 255f);
		public override string ToString () => $"RGBA({r}, {g}, {b}, {a})";
	}

	public struct Rect {
		public float x, y, width, height;
		public Rect (float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
		public float xMin { get => x; set { width += x - value; x = value; } }
		public float yMin { get => y; set { height += y - value; y = value; } }
		public float xMax { get => x + width; set => width = value - x; }
		public float yMax { get => y + height; set => height = value - y; }
		public Vector2 position { get => new Vector2 (x, y); set { x = value.x; y = value.y; } }
		public Vector2 size { get => new Vector2 (width, height); set { width = value.x; height = value.y; } }
		public Vector2 center => new Vector2 (x + width / 2, y + height / 2);
		public bool Contains (Vector2 p) => p.x >= Math.Min (xMin, xMax) && p.x < Math.Max (xMin, xMax) && p.y >= Math.Min (yMin, yMax) && p.y < Math.Max (yMin, yMax);
		public bool Contains (Vector3 p) => Contains ((Vector2)p);
		public static bool operator == (Rect a, Rect b) => a.x == b.x && a.y == b.y && a.width == b.width && a.height == b.height;
		public static bool operator != (Rect a, Rect b) => !(a == b);
		public override bool Equals (object o) => o is Rect r && this == r;
		public override int GetHashCode () => HashCode.Combine (x, y, width, height);
		public override string ToString () => string.Format (CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", x, y, width, height);
	}

	public struct Mathf {
		public const float PI = (float)Math.PI;
		public const float Infinity = float.PositiveInfinity;
		public const float NegativeInfinity = float.NegativeInfinity;
		public static readonly float Epsilon = float.Epsilon;
		public const float Deg2Rad = PI / 180f;
		public const float Rad2Deg = 180f / PI;
		public static float Abs (float f) => Math.Abs (f);
		public static int Abs (int v) => Math.Abs (v);
		public static float Min (float a, float b) => a < b ? a : b;
		public static int Min (int a, int b) => a < b ? a : b;
		public static float Min (params float[] v) { if (v.Length == 0) return 0; float m = v[0]; foreach (float f in v) if (f < m) m = f; return m; }
		public static int Min (params int[] v) { if (v.Length == 0) return 0; int m = v[0]; foreach (int f in v) if (f < m) m = f; return m; }
		public static float Max (float a, float b) => a > b ? a : b;
		public static int Max (int a, int b) => a > b ? a : b;
		public static float Max (params float[] v) { if (v.Length == 0) return 0; float m = v[0]; foreach (float f in v) if (f > m) m = f; return m; }
		public static int Max (params int[] v) { if (v.Length == 0) return 0; int m = v[0]; foreach (int f in v) if (f > m) m = f; return m; }
		public static float Clamp (float v, float min, float max) => v < min ? min : v > max ? max : v;
		public static int Clamp (int v, int min, int max) => v < min ? min : v > max ? max : v;
		public static float Clamp01 (float v) => Clamp (v, 0f, 1f);
		public static float Lerp (float a, float b, float t) => a + (b - a) * Clamp01 (t);
		public static float Floor (float f) => (float)Math.Floor (f);
		public static float Ceil (float f) => (float)Math.Ceiling (f);
		public static float Round (float f) => (float)Math.Round (f);
		public static int FloorToInt (float f) => (int)Math.Floor (f);
		public static int CeilToInt (float f) => (int)Math.Ceiling (f);
		public static int RoundToInt (float f) => (int)Math.Round (f);
		public static float Sqrt (float f) => (float)Math.Sqrt (f);
		public static float Sin (float f) => (float)Math.Sin (f);
		public static float Cos (float f) => (float)Math.Cos (f);
		public static float Tan (float f) => (float)Math.Tan (f);
		public static float Atan2 (float y, float x) => (float)Math.Atan2 (y, x);
		public static float Pow (float f, float p) => (float)Math.Pow (f, p);
		public static float Sign (float f) => f >= 0f ? 1f : -1f;
		public static bool Approximately (float a, float b) => Math.Abs (b - a) < Math.Max (1E-06f * Math.Max (Math.Abs (a), Math.Abs (b)), Epsilon * 8f);
		public static float MoveTowards (float c, float t, float d) => Math.Abs (t - c) <= d ? t : c + Sign (t - c) * d;
		public static float Repeat (float t, float length) => Clamp (t - Floor (t / length) * length, 0f, length);
	}

	public static class Random {
		static System.Random rng = Create ();
		static System.Random Create () {
			string s = Environment.GetEnvironmentVariable ("APP_RANDOM_SEED");
			return new System.Random (int.TryParse (s, out int seed) ? seed : Environment.TickCount);
		}
		public static void InitState (int seed) { rng = new System.Random (seed); }
		public static int Range (int min, int max) => min < max ? rng.Next (min, max) : min;
		public static float Range (float min, float max) => min + (float)rng.NextDouble () * (max - min);
		public static float value => (float)rng.NextDouble ();
	}

	[Serializable] public struct Keyframe {
		public float time { get; set; }
		public float value { get; set; }
		public float inTangent { get; set; }
		public float outTangent { get; set; }
		public Keyframe (float time, float value) : this (time, value, 0, 0) { }
		public Keyframe (float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
	}

	[Serializable] public class AnimationCurve {
		readonly List<Keyframe> list = new List<Keyframe> ();
		public AnimationCurve () { }
		public AnimationCurve (params Keyframe[] keys) { this.keys = keys; }
		public Keyframe[] keys {
			get => list.ToArray ();
			set { list.Clear (); if (value != null) list.AddRange (value); list.Sort ((a, b) => a.time.CompareTo (b.time)); }
		}
		public int length => list.Count;
		public Keyframe this [int i] => list[i];
		public int AddKey (Keyframe k) {
			int i = 0;
			while (i < list.Count && list[i].time < k.time) i++;
			if (i < list.Count && list[i].time == k.time) return -1;
			list.Insert (i, k);
			return i;
		}
		public int AddKey (float time, float value) => AddKey (new Keyframe (time, value));
		// Cubic Hermite between neighbouring keys using outTangent/inTangent; clamped outside the keys.
		public float Evaluate (float t) {
			int n = list.Count;
			if (n == 0) return 0;
			if (t <= list[0].time) return list[0].value;
			if (t >= list[n - 1].time) return list[n - 1].value;
			int i = 1;
			while (list[i].time <= t) i++;
			Keyframe k0 = list[i - 1], k1 = list[i];
			if (float.IsInfinity (k0.outTangent) || float.IsInfinity (k1.inTangent)) return k0.value;
			float dt = k1.time - k0.time, s = (t - k0.time) / dt, s2 = s * s, s3 = s2 * s;
			return (2 * s3 - 3 * s2 + 1) * k0.value + (s3 - 2 * s2 + s) * dt * k0.outTangent + (-2 * s3 + 3 * s2) * k1.value + (s3 - s2) * dt * k1.inTangent;
		}
		public static AnimationCurve Linear (float t0, float v0, float t1, float v1) {
			float tan = t1 == t0 ? 0 : (v1 - v0) / (t1 - t0);
			return new AnimationCurve (new Keyframe (t0, v0, 0, tan), new Keyframe (t1, v1, tan, 0));
		}
		public static AnimationCurve EaseInOut (float t0, float v0, float t1, float v1) => new AnimationCurve (new Keyframe (t0, v0), new Keyframe (t1, v1));
	}

	public struct LayerMask {
		static readonly Dictionary<string, int> layers = new Dictionary<string, int> {
			{ "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 },
			{ "SceneOnUILayer", 8 }, { "SceneOnUIFore", 9 }
		};
		public int value;
		public static int NameToLayer (string name) => name != null && layers.TryGetValue (name, out int l) ? l : -1;
		public static implicit operator int (LayerMask m) => m.value;
		public static implicit operator LayerMask (int v) => new LayerMask { value = v };
	}
}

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
		public static Vector2 operator + (Vector2 a, Vector2 b) => new Vector2 (a.x + b.x, a.y + b.y);
		public static Vector2 operator - (Vector2 a, Vector2 b) => new Vector2 (a.x - b.x, a.y - b.y);
		public static Vector2 operator * (Vector2 a, float d) => new Vector2 (a.x * d, a.y * d);
		public static Vector2 operator / (Vector2 a, float d) => new Vector2 (a.x / d, a.y / d);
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
		public static Vector3 Scale (Vector3 a, Vector3 b) => new Vector3 (a.x * b.x, a.y * b.y, a.z * b.z);
		public static Vector3 operator + (Vector3 a, Vector3 b) => new Vector3 (a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator - (Vector3 a, Vector3 b) => new Vector3 (a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator - (Vector3 a) => new Vector3 (-a.x, -a.y, -a.z);
		public static Vector3 operator * (Vector3 a, float d) => new Vector3 (a.x * d, a.y * d, a.z * d);
		public bool Equals (Vector3 o) => x.Equals (o.x) && y.Equals (o.y) && z.Equals (o.z);
		public override bool Equals (object o) => o is Vector3 v && Equals (v);
		public override int GetHashCode () => HashCode.Combine (x, y, z);
		public override string ToString () => string.Format (CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", x, y, z);
	}

	public struct Vector4 : IEquatable<Vector4> {
		public float x, y, z, w;
		public bool Equals (Vector4 o) => x.Equals (o.x) && y.Equals (o.y) && z.Equals (o.z) && w.Equals (o.w);
		public override bool Equals (object o) => o is Vector4 v && Equals (v);
		public override int GetHashCode () => HashCode.Combine (x, y, z, w);
		public override string ToString () => string.Format (CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1}, {3:F1})", x, y, z, w);
	}

	public struct Quaternion {
		public float x, y, z, w;
		public Quaternion (float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
		public static Quaternion identity => new Quaternion (0, 0, 0, 1);
		public override string ToString () => string.Format (CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1}, {3:F1})", x, y, z, w);
	}

	public struct Color {
		public float r, g, b, a;
		public Color (float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public static Color white => new Color (1, 1, 1, 1);
		public static Color black => new Color (0, 0, 0, 1);
		public static Color gray => new Color (0.5f, 0.5f, 0.5f, 1);
		public static Color red => new Color (1, 0, 0, 1);
		public static Color green => new Color (0, 1, 0, 1);
		public static Color cyan => new Color (0, 1, 1, 1);
		/// <summary>
		/// Each channel is compared exactly; Unity's Color == counts two colours as equal when they
		/// differ by only a tiny amount.
		/// </summary>
		public static bool operator == (Color a, Color b) => a.r == b.r && a.g == b.g && a.b == b.b && a.a == b.a;
		public static bool operator != (Color a, Color b) => !(a == b);
		public override bool Equals (object o) => o is Color c && this == c;
		public override int GetHashCode () => HashCode.Combine (r, g, b, a);
		public override string ToString () => string.Format (CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
	}

	public struct Color32 {
		public byte r, g, b, a;
		public override string ToString () => $"RGBA({r}, {g}, {b}, {a})";
	}

	public struct Rect {
		public float x, y, width, height;
		public Rect (float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
		public static bool operator == (Rect a, Rect b) => a.x == b.x && a.y == b.y && a.width == b.width && a.height == b.height;
		public static bool operator != (Rect a, Rect b) => !(a == b);
		public override bool Equals (object o) => o is Rect r && this == r;
		public override int GetHashCode () => HashCode.Combine (x, y, width, height);
		public override string ToString () => string.Format (CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", x, y, width, height);
	}

	public struct Mathf {
		public const float PI = (float)Math.PI;
		public static float Abs (float f) => Math.Abs (f);
		public static int Abs (int v) => Math.Abs (v);
		public static float Min (float a, float b) => a < b ? a : b;
		public static int Min (int a, int b) => a < b ? a : b;
		public static float Max (float a, float b) => a > b ? a : b;
		public static int Max (int a, int b) => a > b ? a : b;
		public static float Clamp (float v, float min, float max) => v < min ? min : v > max ? max : v;
		public static int Clamp (int v, int min, int max) => v < min ? min : v > max ? max : v;
		public static float Clamp01 (float v) => Clamp (v, 0f, 1f);
		public static float Lerp (float a, float b, float t) => a + (b - a) * Clamp01 (t);
		public static float Ceil (float f) => (float)Math.Ceiling (f);
		public static int CeilToInt (float f) => (int)Math.Ceiling (f);
		public static int RoundToInt (float f) => (int)Math.Round (f);
		public static float Tan (float f) => (float)Math.Tan (f);
		public static float Sign (float f) => f >= 0f ? 1f : -1f;
	}

	public static class Random {
		static System.Random rng = Create ();
		static System.Random Create () {
			string s = Environment.GetEnvironmentVariable ("APP_RANDOM_SEED");
			return new System.Random (int.TryParse (s, out int seed) ? seed : Environment.TickCount);
		}
		public static void InitState (int seed) { rng = new System.Random (seed); }
		public static int Range (int min, int max) => min < max ? rng.Next (min, max) : min;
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
		public int AddKey (Keyframe k) {
			int i = 0;
			while (i < list.Count && list[i].time < k.time) i++;
			if (i < list.Count && list[i].time == k.time) return -1;
			list.Insert (i, k);
			return i;
		}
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
	}

	public struct LayerMask {
		/// <summary>
		/// Names resolve only through this fixed table; Unity also gives -1 for unknown names but
		/// reads user layers, such as 8 and 9, from the project's layer settings.
		/// </summary>
		static readonly Dictionary<string, int> layers = new Dictionary<string, int> {
			{ "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 },
			{ "SceneOnUILayer", 8 }, { "SceneOnUIFore", 9 }
		};
		public static int NameToLayer (string name) => name != null && layers.TryGetValue (name, out int l) ? l : -1;
	}
}

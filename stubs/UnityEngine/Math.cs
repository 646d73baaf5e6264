// Stand-in for Unity's engine, written from this project's calls: vectors, rotations, colours,
// Mathf and Random.
using System;

namespace UnityEngine {
	public struct Vector2 {
		public float x, y;
	}

	public struct Vector3 {
		public float x, y, z;

		public Vector3 (float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

		public static Vector3 zero { get { return new Vector3 (0, 0, 0); } }
		public static Vector3 up { get { return new Vector3 (0, 1, 0); } }
		public static Vector3 forward { get { return new Vector3 (0, 0, 1); } }
		public float magnitude { get { return (float)Math.Sqrt (x * x + y * y + z * z); } }
		public Vector3 normalized { get { return Normalize (this); } }

		public static Vector3 Normalize (Vector3 v) { return v.magnitude > 1e-5f ? v / v.magnitude : zero; }
		public static float Distance (Vector3 a, Vector3 b) { return (a - b).magnitude; }
		public static Vector3 Lerp (Vector3 a, Vector3 b, float t) { return a + (b - a) * Mathf.Clamp01 (t); }
		public static Vector3 Cross (Vector3 a, Vector3 b) { return new Vector3 (a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x); }

		public static Vector3 operator + (Vector3 a, Vector3 b) { return new Vector3 (a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator - (Vector3 a, Vector3 b) { return new Vector3 (a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator * (Vector3 v, float f) { return new Vector3 (v.x * f, v.y * f, v.z * f); }
		public static Vector3 operator * (float f, Vector3 v) { return v * f; }
		public static Vector3 operator / (Vector3 v, float f) { return v * (1f / f); }

		public override string ToString () { return string.Format ("({0:F1}, {1:F1}, {2:F1})", x, y, z); }
	}

	public struct Quaternion {
		public float x, y, z, w;

		public Quaternion (float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

		public static Quaternion identity { get { return new Quaternion (0, 0, 0, 1); } }

		public static Quaternion AngleAxis (float angle, Vector3 axis) {
			float half = angle * Mathf.Deg2Rad / 2f;
			var v = axis.normalized * Mathf.Sin (half);
			return new Quaternion (v.x, v.y, v.z, Mathf.Cos (half));
		}

		/// <summary>Yaw about the vertical axis, then pitch; the up vector is always Vector3.up.</summary>
		public static Quaternion LookRotation (Vector3 forward) {
			var f = forward.normalized;
			float pitch = (float)Math.Asin (Mathf.Clamp (-f.y, -1f, 1f)) * Mathf.Rad2Deg;
			return AngleAxis (Mathf.Atan2 (f.x, f.z) * Mathf.Rad2Deg, Vector3.up) * AngleAxis (pitch, new Vector3 (1, 0, 0));
		}

		public static Quaternion Inverse (Quaternion q) { return new Quaternion (-q.x, -q.y, -q.z, q.w); }

		public static Quaternion Slerp (Quaternion a, Quaternion b, float t) {
			t = Mathf.Clamp01 (t);
			float dot = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w, sign = dot < 0 ? -1f : 1f;
			float angle = (float)Math.Acos (Math.Min (1f, dot * sign));
			float wa = 1f - t, wb = t * sign;
			if (angle > 1e-3f) {
				wa = Mathf.Sin (wa * angle) / Mathf.Sin (angle);
				wb = sign * Mathf.Sin (t * angle) / Mathf.Sin (angle);
			}
			return new Quaternion (wa * a.x + wb * b.x, wa * a.y + wb * b.y, wa * a.z + wb * b.z, wa * a.w + wb * b.w);
		}

		public static Quaternion operator * (Quaternion a, Quaternion b) {
			return new Quaternion (a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
				a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}

		public static Vector3 operator * (Quaternion q, Vector3 v) {
			var u = new Vector3 (q.x, q.y, q.z);
			var t = 2f * Vector3.Cross (u, v);
			return v + q.w * t + Vector3.Cross (u, t);
		}
	}

	public struct Color {
		public float r, g, b, a;

		public Color (float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
	}

	public static class Mathf {
		public const float PI = (float)Math.PI, Deg2Rad = PI / 180f, Rad2Deg = 180f / PI;

		public static float Abs (float f) { return Math.Abs (f); }
		public static float Sin (float f) { return (float)Math.Sin (f); }
		public static float Cos (float f) { return (float)Math.Cos (f); }
		public static float Atan2 (float y, float x) { return (float)Math.Atan2 (y, x); }
		public static float Clamp (float value, float min, float max) { return value < min ? min : value > max ? max : value; }
		public static float Clamp01 (float value) { return Clamp (value, 0f, 1f); }
		public static float Lerp (float a, float b, float t) { return a + (b - a) * Clamp01 (t); }
		public static int FloorToInt (float f) { return (int)Math.Floor (f); }
		public static float DeltaAngle (float current, float target) {
			float delta = (target - current) % 360f;
			return delta > 180f ? delta - 360f : delta < -180f ? delta + 360f : delta;
		}
	}

	public static class Random {
		static System.Random generator = new System.Random ();

		/// <summary>
		/// Draws come from System.Random, so a seed gives a different sequence than the same seed
		/// in Unity.
		/// </summary>
		public static void InitState (int seed) { generator = new System.Random (seed); }
		/// <summary>max is exclusive.</summary>
		public static int Range (int min, int max) { return generator.Next (min, max); }
		/// <summary>max is inclusive.</summary>
		public static float Range (float min, float max) { return min + (max - min) * (float)(generator.Next (int.MaxValue) / (double)(int.MaxValue - 1)); }
	}
}

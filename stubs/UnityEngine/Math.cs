// Stand-in for the engine: the math that the scripts call (vectors, quaternions, matrices, Mathf, Random, Color).
using System;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x;
		public float y;

		public Vector2(float x, float y)
		{
			this.x = x;
			this.y = y;
		}

		public static Vector2 zero => new Vector2(0f, 0f);
		public float magnitude => Mathf.Sqrt(x * x + y * y);

		public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
		public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
		public static Vector2 operator *(Vector2 a, float f) => new Vector2(a.x * f, a.y * f);
		public static Vector2 operator /(Vector2 a, float f) => new Vector2(a.x / f, a.y / f);

		public void Normalize()
		{
			float m = magnitude;
			this = m > 1e-5f ? this / m : zero;
		}

		public static Vector2 MoveTowards(Vector2 current, Vector2 target, float max_delta)
		{
			Vector2 d = target - current;
			float m = d.magnitude;
			return m <= max_delta ? target : current + d / m * max_delta;
		}

		public override string ToString() => $"({x:F2}, {y:F2})";
	}

	public struct Vector3
	{
		public float x;
		public float y;
		public float z;

		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 zero => new Vector3(0f, 0f, 0f);
		public static Vector3 one => new Vector3(1f, 1f, 1f);
		public static Vector3 up => new Vector3(0f, 1f, 0f);
		public static Vector3 down => new Vector3(0f, -1f, 0f);
		public static Vector3 right => new Vector3(1f, 0f, 0f);
		public static Vector3 left => new Vector3(-1f, 0f, 0f);
		public static Vector3 forward => new Vector3(0f, 0f, 1f);
		public static Vector3 back => new Vector3(0f, 0f, -1f);

		public float sqrMagnitude => x * x + y * y + z * z;
		public float magnitude => Mathf.Sqrt(sqrMagnitude);

		public Vector3 normalized
		{
			get
			{
				float m = magnitude;
				return m > 1e-5f ? this / m : zero;
			}
		}

		public void Normalize()
		{
			this = normalized;
		}

		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
		public static Vector3 operator *(Vector3 a, float f) => new Vector3(a.x * f, a.y * f, a.z * f);
		public static Vector3 operator *(float f, Vector3 a) => a * f;
		public static Vector3 operator /(Vector3 a, float f) => new Vector3(a.x / f, a.y / f, a.z / f);

		public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
		public static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
		public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;

		public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
	}

	public struct Vector4
	{
		public float x;
		public float y;
		public float z;
		public float w;

		public Vector4(float x, float y, float z, float w)
		{
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		public static implicit operator Vector4(Vector3 v) => new Vector4(v.x, v.y, v.z, 0f);

		public override string ToString() => $"({x:F2}, {y:F2}, {z:F2}, {w:F2})";
	}

	public struct Quaternion
	{
		public float x;
		public float y;
		public float z;
		public float w;

		public Quaternion(float x, float y, float z, float w)
		{
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);

		public static Quaternion AngleAxis(float angle, Vector3 axis)
		{
			float half = angle * Mathf.Deg2Rad * 0.5f;
			Vector3 v = axis.normalized * Mathf.Sin(half);
			return new Quaternion(v.x, v.y, v.z, Mathf.Cos(half));
		}

		// Turns about z first, then x, then y.
		public static Quaternion Euler(Vector3 euler)
		{
			return AngleAxis(euler.y, Vector3.up) * AngleAxis(euler.x, Vector3.right) * AngleAxis(euler.z, Vector3.forward);
		}

		public static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);

		public static Quaternion operator *(Quaternion a, Quaternion b)
		{
			return new Quaternion(
				a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
				a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}

		public static Vector3 operator *(Quaternion q, Vector3 v)
		{
			Vector3 u = new Vector3(q.x, q.y, q.z);
			Vector3 t = 2f * Vector3.Cross(u, v);
			return v + q.w * t + Vector3.Cross(u, t);
		}

		public override string ToString() => $"({x:F2}, {y:F2}, {z:F2}, {w:F2})";
	}

	// Row-major 4x4 matrix.
	public struct Matrix4x4
	{
		/// <summary>
		/// A default Matrix4x4 here has no array, so any use of it throws; in Unity the default is
		/// the zero matrix.
		/// </summary>
		private float[] m;

		public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b)
		{
			var r = new float[16];
			for(int i = 0; i < 4; i++)
			{
				for(int j = 0; j < 4; j++)
				{
					for(int k = 0; k < 4; k++)
					{
						r[i * 4 + j] += a.m[i * 4 + k] * b.m[k * 4 + j];
					}
				}
			}
			return new Matrix4x4 { m = r };
		}

		public Vector3 MultiplyVector(Vector3 v)
		{
			return new Vector3(
				m[0] * v.x + m[1] * v.y + m[2] * v.z,
				m[4] * v.x + m[5] * v.y + m[6] * v.z,
				m[8] * v.x + m[9] * v.y + m[10] * v.z);
		}

		public Vector3 MultiplyPoint3x4(Vector3 p) => MultiplyVector(p) + new Vector3(m[3], m[7], m[11]);

		// Translation, then rotation, then scale, as a transform's own matrix.
		internal static Matrix4x4 TRS(Vector3 position, Quaternion rotation, Vector3 scale)
		{
			Vector3 ax = rotation * new Vector3(scale.x, 0f, 0f);
			Vector3 ay = rotation * new Vector3(0f, scale.y, 0f);
			Vector3 az = rotation * new Vector3(0f, 0f, scale.z);
			return new Matrix4x4 { m = new float[] {
				ax.x, ay.x, az.x, position.x,
				ax.y, ay.y, az.y, position.y,
				ax.z, ay.z, az.z, position.z,
				0f, 0f, 0f, 1f } };
		}
	}

	public static class Mathf
	{
		public const float PI = (float)Math.PI;
		public const float Deg2Rad = PI / 180f;

		public static float Sqrt(float f) => (float)Math.Sqrt(f);
		public static float Sin(float f) => (float)Math.Sin(f);
		public static float Cos(float f) => (float)Math.Cos(f);
		public static float Abs(float f) => Math.Abs(f);
		/// <summary>
		/// An empty list throws here, through Enumerable.Max and Min; Unity's Mathf.Max and Min
		/// return 0 for no values.
		/// </summary>
		public static float Max(params float[] values) => System.Linq.Enumerable.Max(values);
		public static float Min(params float[] values) => System.Linq.Enumerable.Min(values);
		public static float Clamp01(float f) => Math.Clamp(f, 0f, 1f);
		/// <summary>
		/// Uses a fixed absolute tolerance of 1e-6; Unity's Approximately widens its tolerance with
		/// the size of the values, so large, nearly equal floats can compare unequal here.
		/// </summary>
		public static bool Approximately(float a, float b) => Math.Abs(a - b) < 1e-6f;

		public static float MoveTowards(float current, float target, float max_delta)
		{
			return Math.Abs(target - current) <= max_delta ? target : current + Math.Sign(target - current) * max_delta;
		}

		// The short way round.
		public static float MoveTowardsAngle(float current, float target, float max_delta)
		{
			float delta = ((target - current) % 360f + 540f) % 360f - 180f;
			return Math.Abs(delta) <= max_delta ? target : MoveTowards(current, current + delta, max_delta);
		}
	}

	public static class Random
	{
		private static System.Random generator = new System.Random();

		/// <summary>
		/// max is never returned here, since NextDouble stays below 1; Unity's float Range includes
		/// both ends.
		/// </summary>
		public static float Range(float min, float max) => min + (float)generator.NextDouble() * (max - min);

		public static Vector3 onUnitSphere
		{
			get
			{
				float z = Range(-1f, 1f);
				float angle = Range(0f, 2f * Mathf.PI);
				float r = Mathf.Sqrt(1f - z * z);
				return new Vector3(r * Mathf.Cos(angle), r * Mathf.Sin(angle), z);
			}
		}
	}

	public struct Color
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public Color(float r, float g, float b, float a)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public static Color blue => new Color(0f, 0f, 1f, 1f);
		public static Color green => new Color(0f, 1f, 0f, 1f);
	}
}

/*
 * Float wrappers over System.Math and a shared Random, plus helpers for the row-vector 4x3 matrix
 * and the vector structs. Matrix helpers write into the matrix's array, so every struct copy
 * sharing that array sees the change.
 */
using System;

namespace GarnoLio
{
	public static class OEMaths
	{
		public const float PI = (float)Math.PI;
		public const float OE_HALFPI = (float)(Math.PI / 2.0);
		public const float OE_DEG_TO_RAD = (float)(Math.PI / 180.0);

		private static Random m_pRandom = new Random();

		/// <summary>
		/// Gives a value in [0, 1); IRand gives 0 to int.MaxValue - 1.
		/// </summary>
		public static float Rand()
		{
			return (float)m_pRandom.NextDouble();
		}

		public static int IRand()
		{
			return m_pRandom.Next();
		}

		public static float Sin(float a)
		{
			return (float)Math.Sin(a);
		}

		public static float Cos(float a)
		{
			return (float)Math.Cos(a);
		}

		public static float Sqrt(float v)
		{
			return (float)Math.Sqrt(v);
		}

		public static float Abs(float v)
		{
			return Math.Abs(v);
		}

		public static float ATan2(float y, float x)
		{
			return (float)Math.Atan2(y, x);
		}

		public static void Matrix43_SetIdentity(ref OEMatrix43 m)
		{
			// Allocates when the array is missing, so a default-constructed struct can be reset
			// here.
			if (m.M == null)
			{
				m.M = new float[4, 3];
			}
			Array.Clear(m.M);
			m.M[0, 0] = m.M[1, 1] = m.M[2, 2] = 1.0f;
		}

		public static void Matrix43_SetPosition(ref OEMatrix43 m, OEVector3 pos)
		{
			// Writes row 3 only; the array must already be allocated.
			m.M[3, 0] = pos.x;
			m.M[3, 1] = pos.y;
			m.M[3, 2] = pos.z;
		}

		public static void Matrix43_SetPosition(ref OEMatrix43 m, ref OEVector3 pos)
		{
			Matrix43_SetPosition(ref m, pos);
		}

		public static void Matrix43_SetPosition(ref OEMatrix43 m, OEVector2 pos)
		{
			Matrix43_SetPosition(ref m, new OEVector3(pos.x, pos.y, 0.0f));
		}

		// Replaces the axes with a rotation about Z, keeps the translation
		public static void Matrix43_RotateZ(ref OEMatrix43 m, float radians)
		{
			// Example: 90 degrees gives X axis (0,1) and Y axis (-1,0), so point (1,0) maps to
			// (0,1), counter-clockwise with y up. Any earlier scale is lost.
			float c = Cos(radians);
			float s = Sin(radians);
			Matrix43_SetAxes(ref m, c, s, -s, c, 1.0f);
		}

		// Replaces the axes with a scale, keeps the translation
		public static void Matrix43_ComputeScale(ref OEMatrix43 m, float sx, float sy, float sz)
		{
			Matrix43_SetAxes(ref m, sx, 0.0f, 0.0f, sy, sz);
		}

		private static void Matrix43_SetAxes(ref OEMatrix43 m, float xx, float xy, float yx, float yy, float zz)
		{
			m.M[0, 0] = xx;
			m.M[0, 1] = xy;
			m.M[0, 2] = 0.0f;
			m.M[1, 0] = yx;
			m.M[1, 1] = yy;
			m.M[1, 2] = 0.0f;
			m.M[2, 0] = 0.0f;
			m.M[2, 1] = 0.0f;
			m.M[2, 2] = zz;
		}

		// result = a then b (a local to b)
		public static void Matrix43_MultMatrix43(ref OEMatrix43 result, OEMatrix43 a, OEMatrix43 b)
		{
			// r is a fresh array, so result may share its array with a or b without corrupting the
			// inputs mid-product.
			float[,] r = new float[4, 3];
			for (int i = 0; i < 4; ++i)
			{
				for (int j = 0; j < 3; ++j)
				{
					// Row 3 is a's translation sent through b, and b's translation is added after.
					// Example: a moves by (5,0,0) and b rotates 90 degrees about Z, so the result
					// moves by (0,5,0).
					r[i, j] = a.M[i, 0] * b.M[0, j] + a.M[i, 1] * b.M[1, j] + a.M[i, 2] * b.M[2, j];
				}
			}
			for (int j = 0; j < 3; ++j)
			{
				r[3, j] += b.M[3, j];
			}
			if (result.M == null)
			{
				result.M = r;
			}
			else
			{
				Array.Copy(r, result.M, 12);
			}
		}

		public static void Matrix43_ApplyVector2(OEMatrix43 m, ref OEVector2 v)
		{
			// Treats v as a point at z = 0: rows 0 and 1 rotate and scale it, row 3 translates it,
			// and z terms are dropped.
			float x = v.x * m.M[0, 0] + v.y * m.M[1, 0] + m.M[3, 0];
			float y = v.x * m.M[0, 1] + v.y * m.M[1, 1] + m.M[3, 1];
			v.Set(x, y);
		}

		public static OEVector3 Vector3_Cross(OEVector3 a, OEVector3 b)
		{
			return new OEVector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
		}

		public static void Vector3_Normalize(ref OEVector3 v)
		{
			float len = Sqrt(v.x * v.x + v.y * v.y + v.z * v.z);
			// A zero vector is left as it is rather than divided by zero.
			if (len > 0.0f)
			{
				v = v * (1.0f / len);
			}
		}

		public static float Vector3_Dist2(OEVector3 a, OEVector3 b)
		{
			OEVector3 d = a - b;
			return d.x * d.x + d.y * d.y + d.z * d.z;
		}

		public static OEVector3 Vector3_Neg(OEVector3 v)
		{
			return new OEVector3(-v.x, -v.y, -v.z);
		}

		public static void Vector2_Normalize(ref OEVector2 v)
		{
			float len = Sqrt(Vector2_Length2(v));
			if (len > 0.0f)
			{
				v = v / len;
			}
		}

		public static float Vector2_Length2(OEVector2 v)
		{
			return v.x * v.x + v.y * v.y;
		}

		public static float Vector2_Dist2(OEVector2 a, OEVector2 b)
		{
			return Vector2_Length2(a - b);
		}
	}
}

// Stand-in for the PSM runtime: Sce.PlayStation.Core math types (column-major, column vectors, as the device).
// The vectors are only built to be handed to the (non-rendering) device, so they keep nothing.
using System.Runtime.CompilerServices;

namespace Sce.PlayStation.Core
{
	[InlineArray(16)]
	internal struct Floats16
	{
		private float m_e;
	}

	public struct Matrix4
	{
		private Floats16 m_m;	// element [column * 4 + row]

		public Matrix4(float m11, float m12, float m13, float m14, float m21, float m22, float m23, float m24,
			float m31, float m32, float m33, float m34, float m41, float m42, float m43, float m44)
		{
			m_m[0] = m11; m_m[1] = m12; m_m[2] = m13; m_m[3] = m14;
			m_m[4] = m21; m_m[5] = m22; m_m[6] = m23; m_m[7] = m24;
			m_m[8] = m31; m_m[9] = m32; m_m[10] = m33; m_m[11] = m34;
			m_m[12] = m41; m_m[13] = m42; m_m[14] = m43; m_m[15] = m44;
		}

		public static Matrix4 Identity
		{
			get { return new Matrix4(1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1); }
		}

		public static Matrix4 Ortho(float left, float right, float bottom, float top, float near, float far)
		{
			return new Matrix4(2 / (right - left), 0, 0, 0, 0, 2 / (top - bottom), 0, 0, 0, 0, -2 / (far - near), 0,
				-(right + left) / (right - left), -(top + bottom) / (top - bottom), -(far + near) / (far - near), 1);
		}

		public static Matrix4 operator *(Matrix4 a, Matrix4 b)
		{
			Matrix4 r = new Matrix4();
			for (int c = 0; c < 4; c++)
			{
				for (int row = 0; row < 4; row++)
				{
					float s = 0;
					for (int k = 0; k < 4; k++)
					{
						s += a.m_m[k * 4 + row] * b.m_m[c * 4 + k];
					}
					r.m_m[c * 4 + row] = s;
				}
			}
			return r;
		}
	}

	public struct Vector2
	{
		/// <summary>
		/// The arguments are dropped and the struct has no members, unlike PSM's Vector2, which
		/// stores them in its X and Y fields.
		/// </summary>
		public Vector2(float x, float y)
		{
		}
	}

	public struct Vector3
	{
		public Vector3(float x, float y, float z)
		{
		}
	}

	public struct Vector4
	{
		public Vector4(float x, float y, float z, float w)
		{
		}
	}
}

/*
 * Small value types for 2D, 3D and homogeneous vectors and RGBA colours, with componentwise
 * operators. As structs they are copied on assignment and passing, so Set on a copy leaves the
 * original unchanged.
 */
namespace GarnoLio
{
	public struct OEVector2
	{
		public float x;
		public float y;

		public void Set(float X, float Y)
		{
			x = X;
			y = Y;
		}

		public static OEVector2 operator +(OEVector2 a, OEVector2 b)
		{
			// a is a copy, so changing it here leaves the caller's vector untouched.
			a.x += b.x;
			a.y += b.y;
			return a;
		}

		public static OEVector2 operator -(OEVector2 a, OEVector2 b)
		{
			a.x -= b.x;
			a.y -= b.y;
			return a;
		}

		public static OEVector2 operator *(OEVector2 a, float s)
		{
			a.x *= s;
			a.y *= s;
			return a;
		}

		public static OEVector2 operator /(OEVector2 a, float s)
		{
			a.x /= s;
			a.y /= s;
			return a;
		}
	}

	public struct OEVector3
	{
		public float x;
		public float y;
		public float z;

		public OEVector3(float X, float Y, float Z)
		{
			x = X;
			y = Y;
			z = Z;
		}

		public void Set(float X, float Y, float Z)
		{
			x = X;
			y = Y;
			z = Z;
		}

		public static OEVector3 operator +(OEVector3 a, OEVector3 b)
		{
			return new OEVector3(a.x + b.x, a.y + b.y, a.z + b.z);
		}

		public static OEVector3 operator -(OEVector3 a, OEVector3 b)
		{
			return new OEVector3(a.x - b.x, a.y - b.y, a.z - b.z);
		}

		public static OEVector3 operator *(OEVector3 a, float s)
		{
			return new OEVector3(a.x * s, a.y * s, a.z * s);
		}
	}

	public struct OEVector4
	{
		public float x;
		public float y;
		public float z;
		public float w;

		public OEVector4(float X, float Y, float Z)
		{
			x = X;
			y = Y;
			z = Z;
			// w starts at 1, the usual value for a point.
			w = 1.0f;
		}

		public void Set(float X, float Y, float Z, float W)
		{
			x = X;
			y = Y;
			z = Z;
			w = W;
		}

		public static OEVector4 operator /(OEVector4 a, float s)
		{
			// All four components are divided, w included, so dividing by w brings w back to 1:
			// (4,6,2,2)/2 = (2,3,1,1).
			a.Set(a.x / s, a.y / s, a.z / s, a.w / s);
			return a;
		}
	}

	/// <summary>
	/// a is the alpha that GameObject.SetAlpha changes and the sprite hit test checks.
	/// </summary>
	public struct OEColor4
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public void Set(float R, float G, float B, float A)
		{
			r = R;
			g = G;
			b = B;
			a = A;
		}

		public static OEColor4 White()
		{
			OEColor4 col = new OEColor4();
			col.Set(1.0f, 1.0f, 1.0f, 1.0f);
			return col;
		}

		public static OEColor4 Black()
		{
			OEColor4 col = new OEColor4();
			col.Set(0.0f, 0.0f, 0.0f, 1.0f);
			return col;
		}
	}
}

/*
 * Static helpers with no shared state. The Matrix43 overloads pass local and parent to
 * OEMaths.Matrix43_MultMatrix43 and store the product in a GameObject through Matrix43Set, or
 * straight into a UIPanel's m_mat. The Matrix44 routines index the 4x4 M array directly and
 * multiply points on the left. SetIdentity, MultMatrix44, Invert and the projection builders
 * create M when it is null, but SetPosition, the rotations and the Apply methods need M to exist
 * already.
 */
using System;
using Sce.PlayStation.Core;
using GarnoLio;

namespace TractorTrails
{
	// Game helpers: panel/object matrix plumbing, Matrix44 maths (row vectors, translation in row 3), tweens, platform bits
	public static class Utils
	{
		//********** OEMatrix43 **********
		public static void Matrix43_MultMatrix43(ref OEMatrix43 mat, OEMatrix43 local, OEMatrix43 parent)
		{
			OEMaths.Matrix43_MultMatrix43(ref mat, local, parent);
		}

		// Sets the object's matrix to local * parent
		public static void Matrix43_MultMatrix43(GameObject pObject, OEMatrix43 local, OEMatrix43 parent)
		{
			OEMatrix43 mat = new OEMatrix43();
			OEMaths.Matrix43_MultMatrix43(ref mat, local, parent);
			pObject.Matrix43Set(mat);
		}

		public static void Matrix43_MultMatrix43(GameObject pObject, OEMatrix43 local, ref OEMatrix43 parent)
		{
			Matrix43_MultMatrix43(pObject, local, parent);
		}

		public static void Matrix43_MultMatrix43(GameObject pObject, ref OEMatrix43 local, ref OEMatrix43 parent)
		{
			Matrix43_MultMatrix43(pObject, local, parent);
		}

		// Sets a child panel's matrix to local * parent
		public static void Matrix43_MultMatrix43(UIPanel pPanel, OEMatrix43 local, OEMatrix43 parent)
		{
			OEMaths.Matrix43_MultMatrix43(ref pPanel.m_mat, local, parent);
		}

		/// <summary>
		/// Point transform with row vectors: rows 0-2 weight x, y and z, and row 3 adds the
		/// translation. With identity rows and row 3 = (5, 0, 0), the point (1, 2, 3) becomes (6,
		/// 2, 3). The inputs are copied first because x is overwritten while y and z still need its
		/// old value.
		/// </summary>
		public static void Matrix43_ApplyFloat3(OEMatrix43 mat, ref float x, ref float y, ref float z)
		{
			float[,] m = mat.M;
			float px = x, py = y, pz = z;
			x = px * m[0, 0] + py * m[1, 0] + pz * m[2, 0] + m[3, 0];
			y = px * m[0, 1] + py * m[1, 1] + pz * m[2, 1] + m[3, 1];
			z = px * m[0, 2] + py * m[1, 2] + pz * m[2, 2] + m[3, 2];
		}

		public static OEMatrix43 GetUIMatrix43()
		{
			return new OEMatrix43(true);
		}

		//********** Matrix44 **********
		public static void Matrix44_SetIdentity(ref Matrix44 mat)
		{
			if (mat.M == null)
			{
				mat.M = new float[4, 4];
			}
			Array.Clear(mat.M);
			mat.M[0, 0] = mat.M[1, 1] = mat.M[2, 2] = mat.M[3, 3] = 1.0f;
		}

		public static void Matrix44_SetPosition(ref Matrix44 mat, OEVector3 pos)
		{
			mat.M[3, 0] = pos.x;
			mat.M[3, 1] = pos.y;
			mat.M[3, 2] = pos.z;
		}

		public static void Matrix44_GetPosition(ref Matrix44 mat, out OEVector3 pos)
		{
			pos = new OEVector3(mat.M[3, 0], mat.M[3, 1], mat.M[3, 2]);
		}

		// Replace the 3x3 part with a rotation, keep the translation
		public static void Matrix44_RotateX(ref Matrix44 mat, float angle)
		{
			// Rows 1 and 2 become (0, c, s) and (0, -s, c), so at angle PI/2 the point (0, 1, 0)
			// maps to (0, 0, 1). Column 3 of rows 0-2 is left as it was.
			float c = OEMaths.Cos(angle), s = OEMaths.Sin(angle);
			Matrix44_SetAxes(ref mat, 1.0f, 0.0f, 0.0f, 0.0f, c, s, 0.0f, -s, c);
		}

		public static void Matrix44_RotateY(ref Matrix44 mat, float angle)
		{
			float c = OEMaths.Cos(angle), s = OEMaths.Sin(angle);
			Matrix44_SetAxes(ref mat, c, 0.0f, -s, 0.0f, 1.0f, 0.0f, s, 0.0f, c);
		}

		public static void Matrix44_RotateZ(ref Matrix44 mat, float angle)
		{
			float c = OEMaths.Cos(angle), s = OEMaths.Sin(angle);
			Matrix44_SetAxes(ref mat, c, s, 0.0f, -s, c, 0.0f, 0.0f, 0.0f, 1.0f);
		}

		private static void Matrix44_SetAxes(ref Matrix44 mat, params float[] axes)
		{
			// The nine values fill rows 0-2 and columns 0-2 in row order, so value 5 goes to M[1,
			// 2].
			for (int i = 0; i < 9; i++)
			{
				mat.M[i / 3, i % 3] = axes[i];
			}
		}

		// mat = a * b (a applied first); mat may be a or b
		public static void Matrix44_MultMatrix44(ref Matrix44 mat, Matrix44 a, Matrix44 b)
		{
			// The product is built in its own array because, when mat is a or b, writing into
			// mat.M during the loop would change entries that later sums still read.
			float[,] r = new float[4, 4];
			for (int i = 0; i < 4; i++)
			{
				for (int j = 0; j < 4; j++)
				{
					r[i, j] = a.M[i, 0] * b.M[0, j] + a.M[i, 1] * b.M[1, j] + a.M[i, 2] * b.M[2, j] + a.M[i, 3] * b.M[3, j];
				}
			}
			if (mat.M == null)
			{
				mat.M = r;
			}
			else
			{
				Array.Copy(r, mat.M, 16);
			}
		}

		// Gauss-Jordan with partial pivoting; leaves mat unchanged when m is singular
		public static void Matrix44_Invert(ref Matrix44 mat, Matrix44 m)
		{
			float[,] a = (float[,])m.M.Clone();
			Matrix44 inv = new Matrix44(true);
			for (int c = 0; c < 4; c++)
			{
				// Partial pivoting picks the row at or below c with the largest absolute value in
				// column c. This limits the growth of rounding error.
				int p = c;
				for (int r = c + 1; r < 4; r++)
				{
					if (Math.Abs(a[r, c]) > Math.Abs(a[p, c])) p = r;
				}
				if (a[p, c] == 0.0f)
				{
					return;
				}
				for (int j = 0; j < 4; j++)
				{
					float t = a[c, j]; a[c, j] = a[p, j]; a[p, j] = t;
					t = inv.M[c, j]; inv.M[c, j] = inv.M[p, j]; inv.M[p, j] = t;
				}
				float d = 1.0f / a[c, c];
				for (int j = 0; j < 4; j++)
				{
					a[c, j] *= d;
					inv.M[c, j] *= d;
				}
				// Column c is cleared in every other row, above as well as below. After the fourth
				// column, a is the identity and inv holds the inverse. For diag(2, 2, 2, 1) the
				// result is diag(0.5, 0.5, 0.5, 1).
				for (int r = 0; r < 4; r++)
				{
					float f = a[r, c];
					if (r == c || f == 0.0f) continue;
					for (int j = 0; j < 4; j++)
					{
						a[r, j] -= f * a[c, j];
						inv.M[r, j] -= f * inv.M[c, j];
					}
				}
			}
			if (mat.M == null)
			{
				mat.M = inv.M;
			}
			else
			{
				Array.Copy(inv.M, mat.M, 16);
			}
		}

		// Point transform (w = 1)
		public static void Matrix44_ApplyFloat3(Matrix44 mat, ref float x, ref float y, ref float z)
		{
			float[,] m = mat.M;
			float px = x, py = y, pz = z;
			x = px * m[0, 0] + py * m[1, 0] + pz * m[2, 0] + m[3, 0];
			y = px * m[0, 1] + py * m[1, 1] + pz * m[2, 1] + m[3, 1];
			z = px * m[0, 2] + py * m[1, 2] + pz * m[2, 2] + m[3, 2];
		}

		public static void Matrix44_ApplyVector3(Matrix44 mat, ref OEVector3 v)
		{
			Matrix44_ApplyFloat3(mat, ref v.x, ref v.y, ref v.z);
		}

		public static void Matrix44_ApplyVector4(Matrix44 mat, ref OEVector4 v)
		{
			float[,] m = mat.M;
			// All four sums are evaluated from the old components before Set runs, so none of them
			// sees an updated x or y.
			v.Set(v.x * m[0, 0] + v.y * m[1, 0] + v.z * m[2, 0] + v.w * m[3, 0],
				v.x * m[0, 1] + v.y * m[1, 1] + v.z * m[2, 1] + v.w * m[3, 1],
				v.x * m[0, 2] + v.y * m[1, 2] + v.z * m[2, 2] + v.w * m[3, 2],
				v.x * m[0, 3] + v.y * m[1, 3] + v.z * m[2, 3] + v.w * m[3, 3]);
		}

		// Row-major rows of the row-vector matrix are the columns Matrix4 is built from (as PSSUtils.OEMatrix43toMatrix4)
		public static Matrix4 Matrix44toMatrix4(Matrix44 m)
		{
			return new Matrix4(
				m.M[0, 0], m.M[0, 1], m.M[0, 2], m.M[0, 3],
				m.M[1, 0], m.M[1, 1], m.M[1, 2], m.M[1, 3],
				m.M[2, 0], m.M[2, 1], m.M[2, 2], m.M[2, 3],
				m.M[3, 0], m.M[3, 1], m.M[3, 2], m.M[3, 3]);
		}

		// Right-handed perspective (camera looks down -z, clip z in -1..1, w = -z); fov is vertical
		public static void BuildPerspProjMat(ref Matrix44 mat, float fov, float aspect, float nearZ, float farZ)
		{
			// f is the cotangent of half the field of view. fov = PI/2 gives f = 1, and with
			// aspect 960/544 the x scale is about 0.567.
			float f = 1.0f / (float)Math.Tan(fov * 0.5f);
			Matrix44_SetIdentity(ref mat);
			mat.M[0, 0] = f / aspect;
			mat.M[1, 1] = f;
			// After dividing by w, these two terms map z = -nearZ to -1 and z = -farZ to +1. With
			// near 1 and far 3 they are -2 and -3, so z = -3 gives (6 - 3) / 3 = 1.
			mat.M[2, 2] = (farZ + nearZ) / (nearZ - farZ);
			mat.M[2, 3] = -1.0f;
			mat.M[3, 2] = (2.0f * farZ * nearZ) / (nearZ - farZ);
			mat.M[3, 3] = 0.0f;
		}

		public static void BuildInvPerspProjMat(ref Matrix44 mat, float fov, float aspect, float nearZ, float farZ)
		{
			// Undoes the projection term by term. Clip x and y are scaled back by aspect / f and 1
			// / f, z comes out as -w, and the new w is (clip z + c * clip w) / d, so the result
			// must still be divided by its w. With near 1 and far 3, clip (0, 0, -1, 1) gives the
			// point (0, 0, -1). nearZ must be nonzero and must differ from farZ.
			float f = 1.0f / (float)Math.Tan(fov * 0.5f);
			float c = (farZ + nearZ) / (nearZ - farZ);
			float d = (2.0f * farZ * nearZ) / (nearZ - farZ);
			Matrix44_SetIdentity(ref mat);
			mat.M[0, 0] = aspect / f;
			mat.M[1, 1] = 1.0f / f;
			mat.M[2, 2] = 0.0f;
			mat.M[2, 3] = 1.0f / d;
			mat.M[3, 2] = -1.0f;
			mat.M[3, 3] = c / d;
		}

		//********** Vectors **********
		// Intersection of the segment start-end with a plane; hit is left as it is when they are parallel
		public static void IntersectPlane(OEVector3 start, OEVector3 end, OEVector3 planePoint, OEVector3 planeNormal, ref OEVector3 hit)
		{
			OEVector3 dir = end - start;
			float denom = Vector3_Dot(dir, planeNormal);
			if (denom != 0.0f)
			{
				// The factor is not clamped, so the hit can lie on the line beyond start or end.
				// For start (0, 0, 0), end (0, 2, 0) and the plane y = 1, the factor is 0.5 and
				// the hit is (0, 1, 0).
				hit = start + dir * (Vector3_Dot(planePoint - start, planeNormal) / denom);
			}
		}

		public static void GetNearestPoint(OEVector2 a, OEVector2 b, OEVector2 p, out OEVector2 nearest, bool clampToSegment)
		{
			OEVector2 ab = b - a;
			float len2 = OEMaths.Vector2_Length2(ab);
			float t = 0.0f;
			if (len2 > 0.0f)
			{
				// t is the projection of p onto ab as a fraction of its length, and a zero-length
				// segment keeps t = 0 and returns a. For a (0, 0), b (2, 0) and p (3, 1), t is
				// 1.5, which gives (3, 0), or (2, 0) when clamped.
				t = ((p.x - a.x) * ab.x + (p.y - a.y) * ab.y) / len2;
			}
			if (clampToSegment)
			{
				t = Math.Clamp(t, 0.0f, 1.0f);
			}
			nearest = a + ab * t;
		}

		// Signed angle (radians, -PI..PI) from a to b, counter-clockwise about normal
		public static float GetAngleBetweenToVectors(OEVector3 a, OEVector3 b, OEVector3 normal)
		{
			// The cross product projected on normal serves as the sine term and the dot product as
			// the cosine term, so the vector lengths cancel in Atan2. a = (1, 0, 0) and b = (0, 1,
			// 0) with normal (0, 0, 1) give PI/2; swapping a and b gives -PI/2.
			return (float)Math.Atan2(Vector3_Dot(OEMaths.Vector3_Cross(a, b), normal), Vector3_Dot(a, b));
		}

		private static float Vector3_Dot(OEVector3 a, OEVector3 b)
		{
			return a.x * b.x + a.y * b.y + a.z * b.z;
		}

		//********** Misc **********
		// Penner quadratic ease in/out: t in 0..duration, from start to start + change
		public static float QuadEaseInOutTween(float t, float duration, float start, float change)
		{
			// t is rescaled to half-durations, running 0..2: the first half accelerates and the
			// second decelerates. With duration 2, start 0 and change 10, t = 1 gives 5 and t = 2
			// gives 10. duration must be nonzero, and t is not clamped.
			t /= duration * 0.5f;
			if (t < 1.0f)
			{
				return change * 0.5f * t * t + start;
			}
			t -= 1.0f;
			return -change * 0.5f * (t * (t - 2.0f) - 1.0f) + start;
		}

		// m:ss, or h:mm:ss with longFormat
		public static void GetStringFromTime(double seconds, out string text, bool longFormat = false)
		{
			TimeSpan time = TimeSpan.FromSeconds(Math.Max(0.0, seconds));
			if (longFormat)
			{
				// Hours are TotalHours truncated, so they run past 24; 3725 seconds gives 1:02:05.
				text = string.Format("{0}:{1:00}:{2:00}", (int)time.TotalHours, time.Minutes, time.Seconds);
			}
			else
			{
				// Minutes are not capped at 59, so 3725 seconds gives 62:05.
				text = string.Format("{0}:{1:00}", (int)time.TotalMinutes, time.Seconds);
			}
		}

		// Word-wraps text over the first lineCount text objects
		public static void SetTextWithWidth(GameObjectText[] pLines, int lineCount, float maxWidth, string text)
		{
			// pLines needs at least lineCount entries, and lineCount must be at least 1, since the
			// first entry is measured regardless.
			for (int i = 0; i < lineCount; i++)
			{
				pLines[i].SetText("");
			}

			int line = 0;
			string current = "";
			float width = 0.0f, height = 0.0f;
			foreach (string word in text.Split(' '))
			{
				string next = (current.Length > 0) ? current + " " + word : word;
				pLines[line].GetTextDimension(next, ref width, ref height);
				// A word that alone is wider than maxWidth still gets a line of its own, because
				// current is empty at that point.
				if (width > maxWidth && current.Length > 0)
				{
					pLines[line].SetText(current);
					// When the lines run out, the remaining words are dropped.
					if (++line >= lineCount)
					{
						return;
					}
					next = word;
				}
				current = next;
			}
			pLines[line].SetText(current);
		}

		public static ulong GetUTCRaw()
		{
			return (ulong)DateTime.UtcNow.Ticks;
		}

		public static void GCCollect()
		{
			GC.Collect();
			GC.WaitForPendingFinalizers();
		}
	}
}

/*
 * Converts engine vectors and 4x3 matrices into the platform's vector and 4x4 matrix types.
 */
using Sce.PlayStation.Core;
using GarnoLio;

namespace GarnoLio
{
	public static class PSSUtils
	{
		public static Vector2 OEVector2toVector2(OEVector2 v)
		{
			return new Vector2 (v.x, v.y);
		}

		public static Vector3 OEVector3toVector3(OEVector3 v)
		{
			return new Vector3 (v.x, v.y, v.z);
		}
		/// <summary>
		/// Copies the twelve values of the 4x3 matrix into the first three columns, row by row.
		/// </summary>
		public static Matrix4 OEMatrix43toMatrix4(OEMatrix43 m)
		{
			//NOTE: Have hardcoded homogenous coordinate row
			Matrix4 mat4 = new Matrix4 (
				m.M [0, 0], m.M [0, 1], m.M [0, 2], 0.0f,
				m.M [1, 0], m.M [1, 1], m.M [1, 2], 0.0f,
				m.M [2, 0], m.M [2, 1], m.M [2, 2], 0.0f,
				m.M [3, 0], m.M [3, 1], m.M [3, 2], 1.0f
			);
			return mat4;
		}
	}
}

namespace GarnoLio
{
	// Rows 0-2: the X, Y and Z axes; row 3: the translation (row vectors: p' = p * M)
	public struct OEMatrix43
	{
		public float[,] M;

		public OEMatrix43(bool bIdentity)
		{
			M = new float[4, 3];
			if (bIdentity)
			{
				// Row 3, the translation, stays zero; without bIdentity every element is zero.
				M[0, 0] = M[1, 1] = M[2, 2] = 1.0f;
			}
		}

		// As Matrix4: a * b applies b first, then a
		public static OEMatrix43 operator *(OEMatrix43 a, OEMatrix43 b)
		{
			OEMatrix43 result = new OEMatrix43(false);
			OEMaths.Matrix43_MultMatrix43(ref result, b, a);
			return result;
		}
	}
}

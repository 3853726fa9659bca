/*
 * Wraps a 4x4 float array, zero-filled or set to identity.
 */
namespace TractorTrails
{
	public struct Matrix44
	{
		public float[,] M;

		public Matrix44(bool bIdentity)
		{
			M = new float[4, 4];
			
			if (bIdentity)
			{
				M[0, 0] = M[1, 1] = M[2, 2] = M[3, 3] = 1;
			}
		}
	}
	
}

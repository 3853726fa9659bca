/*
 * Holds two corner vectors and tests rays against them; Set stores the corners exactly as given.
 */
using GarnoLio;

namespace TractorTrails
{
	// Axis-aligned bounding box
	public class Box
	{
		protected OEVector3 m_min = new OEVector3();
		protected OEVector3 m_max = new OEVector3();

		public void Dispose()
		{
		}

		public void Set(OEVector3 min, OEVector3 max)
		{
			m_min = min;
			m_max = max;
		}

		// Slab test: does the ray hit the box for a t in tMin..tMax
		public bool Intersect(Ray pRay, float tMin, float tMax)
		{
			float[] origin = { pRay.origin.x, pRay.origin.y, pRay.origin.z };
			float[] dir = { pRay.direction.x, pRay.direction.y, pRay.direction.z };
			float[] min = { m_min.x, m_min.y, m_min.z };
			float[] max = { m_max.x, m_max.y, m_max.z };

			for (int i = 0; i < 3; i++)
			{
				// A component of 0 means the ray runs parallel to this pair of planes: it hits
				// only if the origin lies between them, and no division is done.
				if (dir[i] == 0.0f)
				{
					if (origin[i] < min[i] || origin[i] > max[i])
					{
						return false;
					}
					continue;
				}
				float t0 = (min[i] - origin[i]) / dir[i];
				float t1 = (max[i] - origin[i]) / dir[i];
				if (t0 > t1)
				{
					float t = t0; t0 = t1; t1 = t;
				}
				if (t0 > tMin) tMin = t0;
				if (t1 < tMax) tMax = t1;
				// Example: origin x 0, direction x 2, box x 2..4 gives t 1..2; once the running
				// interval is empty the test fails.
				if (tMin > tMax)
				{
					return false;
				}
			}
			return true;
		}
	}
}

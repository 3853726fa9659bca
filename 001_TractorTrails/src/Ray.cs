/*
 * A ray as origin and direction, as Box.Intersect tests it.
 */
using GarnoLio;

namespace TractorTrails
{
	public class Ray
	{
		public OEVector3 origin = new OEVector3();
		public OEVector3 direction = new OEVector3();
	}
}

/*
 * A larger bird: Bird's behaviour with its own three animation ids, its own object type and a 48
 * by 48 size.
 */
using GarnoLio;

namespace TractorTrails
{
	public class Crow : Bird
	{
		public Crow()
		{
			m_animIdle = 110;
			m_animPeck = 111;
			m_animFly = 112;
		}

		public override WorldObjectType GetWorldObjectType()
		{
			return WorldObjectType.Crow;
		}

		public override float GetRealWidth()
		{
			return 48.0f;
		}

		public override float GetRealHeight()
		{
			return 48.0f;
		}
	}
}

/*
 * Static 24 by 24 decoration; its idle sets one still frame, 128 plus a random value modulo 3,
 * instead of playing an animation.
 */
using GarnoLio;

namespace TractorTrails
{
	public class Grass : Furniture
	{
		public Grass()
		{
		}

		public override WorldObjectType GetWorldObjectType()
		{
			return WorldObjectType.Grass;
		}

		public override float GetRealWidth()
		{
			return 24.0f;
		}

		public override float GetRealHeight()
		{
			return 24.0f;
		}

		public override int GetTexture()
		{
			return 11;
		}

		public override void PlayAnimIdle()
		{
			m_pAnimController.SetFrameID(128 + OEMaths.IRand() % 3);
		}
	}
}

/*
 * Static 24 by 24 decoration; instead of playing an animation, its idle sets one still frame, 131
 * plus a random value modulo 3.
 */
using GarnoLio;

namespace TractorTrails
{
	public class Flower : Furniture
	{
		public Flower()
		{
		}

		public override WorldObjectType GetWorldObjectType()
		{
			return WorldObjectType.Flower;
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
			m_pAnimController.SetFrameID(131 + OEMaths.IRand() % 3);
		}
	}
}

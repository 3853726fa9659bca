/*
 * Static 16 by 16 decoration that never sways; its idle always shows the same still frame, 134, so
 * unlike Grass and Flower no random choice is made.
 */
using GarnoLio;

namespace TractorTrails
{
	public class Mushroom : Furniture
	{
		public Mushroom()
		{
		}

		public override WorldObjectType GetWorldObjectType()
		{
			return WorldObjectType.Mushroom;
		}

		public override float GetRealWidth()
		{
			return 16.0f;
		}

		public override float GetRealHeight()
		{
			return 16.0f;
		}

		public override int GetTexture()
		{
			return 11;
		}

		public override void PlayAnimIdle()
		{
			m_pAnimController.SetFrameID(134);
		}

		public override bool CanSway()
		{
			return false;
		}
	}
}

/*
 * Decorative butterfly that remembers where it was placed when Create ran, then every update sets
 * its position to an offset from that spot: a cosine and sine path of different rates, 24 units
 * across, 16 deep, hovering between 18 and 30 above it. The random start time keeps butterflies
 * out of step with each other.
 */
using GarnoLio;

namespace TractorTrails
{
	public class Butterfly : Furniture
	{
		protected OEVector3 m_origin = new OEVector3();
		protected float m_flutterTime;

		public Butterfly()
		{
			m_origin.Set(0.0f, 0.0f, 0.0f);
			m_flutterTime = OEMaths.Rand() * 10.0f;
		}

		public override void Create()
		{
			base.Create();

			GetPosition(out m_origin);
		}

		public override void Update(float TElapse)
		{
			// flutter around where it was placed
			m_flutterTime += TElapse;
			// Starting from the stored origin each frame keeps the offsets from adding up.
			OEVector3 position = m_origin;
			position.x += OEMaths.Cos(m_flutterTime * 0.7f) * 24.0f;
			position.y += OEMaths.Sin(m_flutterTime * 1.1f) * 16.0f;
			position.z += 24.0f + OEMaths.Sin(m_flutterTime * 3.0f) * 6.0f;
			SetPosition(position);

			base.Update(TElapse);
		}

		public override WorldObjectType GetWorldObjectType()
		{
			return WorldObjectType.Butterfly;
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

		public override bool CanSway()
		{
			return false;
		}

		public override void PlayAnimIdle()
		{
			PlayAnim(59);
		}
	}
}

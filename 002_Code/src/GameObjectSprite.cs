/*
 * Sprite that shows one texture region at a chosen size and hit-tests points against a box centred
 * on its position.
 */
namespace GarnoLio
{
	public class GameObjectSprite : GameObject
	{
		protected float m_Width;
		protected float m_Height;
		protected int m_DisplayedRegion;
		protected bool m_bHalfTexelFix = true;
		protected bool m_bClickable = true;

		public GameObjectSprite()
		{
			m_Type = eObjectType.Sprite;
		}

		public DataTexture Texture
		{
			get
			{
				return m_Tex;
			}
		}

		public void SetTexture(DataTexture tex)
		{
			m_Tex = tex;
		}

		/// <summary>
		/// Auto size uses the region's untrimmed source size. A bad region index gives 0x0, and a
		/// null texture keeps the old size.
		/// </summary>
		public void SetDisplayedRegion(int region, bool bAutoSize = true)
		{
			m_DisplayedRegion = region;
			if (bAutoSize && m_Tex != null)
			{
				SetSize(m_Tex.GetRegionSourceWidth(region), m_Tex.GetRegionSourceHeight(region));
			}
		}

		public void SetSize(float width, float height)
		{
			m_Width = width;
			m_Height = height;
		}

		public void SetApplyHalfTexelFix(bool apply)
		{
			m_bHalfTexelFix = apply;
		}

		public void SetClickable(bool clickable)
		{
			m_bClickable = clickable;
		}

		// Hit test of MelbeTor.UIObjectGetFromPoint (screen pixels, y up)
		public bool IsClickedAt(OEVector2 pos)
		{
			// Unclickable or fully transparent sprites never hit. Example: a 100x40 sprite at
			// (200,300) hits x 150..250 and y 280..320, edges included; rotation and scale in the
			// matrix are ignored.
			if (!m_bClickable || m_Color.a <= 0.0f)
			{
				return false;
			}
			OEVector3 position = GetPosition();
			return OEMaths.Abs(pos.x - position.x) <= m_Width / 2 && OEMaths.Abs(pos.y - position.y) <= m_Height / 2;
		}
	}
}

/*
 * Renders the touch button through a quad it owns. Each Draw rebuilds the quad's vertices from the
 * current texture region, size and half-texel setting, then applies the object's matrix and
 * colour. Dispose frees the quad before the base class.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace GarnoLio
{
	public class GameObjectSpriteBtnPSS : GameObjectSpriteBtn
	{
		private PSSGfxQuad m_Quad;
		
		public GameObjectSpriteBtnPSS() : base()
		{
			m_Quad = new PSSGfxQuad();
		}
		
		public override void Dispose()
		{
			if (m_Quad != null)
			{
				m_Quad.Dispose();
				m_Quad = null;
			}
			base.Dispose();
		}
		
		public override void Draw()
		{
			base.Draw();
			if (m_Tex != null)
			{
				m_Quad.AutoSetVertexBufferData(m_Tex, m_DisplayedRegion, m_Width, m_Height, m_bHalfTexelFix);
				
				m_Quad.SetMatrix(PSSUtils.OEMatrix43toMatrix4(m_Matrix));
				m_Quad.SetColor(m_Color);
				m_Quad.Draw();
			}
		}
		
		public override void Update(float TElapse)
		{
			base.Update (TElapse);
		}
	}
}

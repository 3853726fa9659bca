/*
 * Draws a sprite through one quad it owns: each Draw refills the quad's vertices from the current
 * texture, displayed region, size and half-texel flag, then sets its matrix and colour and draws
 * it, unless the texture is missing or alpha is zero or less.
 */
namespace GarnoLio
{
	public class GameObjectSpritePSS : GameObjectSprite
	{
		private PSSGfxQuad			m_Quad;
		
		public GameObjectSpritePSS (DataTexture tex)
		{
			m_Quad = new PSSGfxQuad();
			SetTexture(tex);
		}
		
		public override void Dispose()
		{
			if(m_Quad != null)
			{
				m_Quad.Dispose();
				m_Quad = null;
			}
			
			base.Dispose();
		}
		
		public override void Draw()
		{
			base.Draw();
			
			if(m_Tex == null)
			{
				return;
			}
			if(m_Color.a <= 0.0f)
			{
				return;
			}
			
			m_Quad.AutoSetVertexBufferData(m_Tex, m_DisplayedRegion, m_Width, m_Height, m_bHalfTexelFix);
			m_Quad.SetMatrix(PSSUtils.OEMatrix43toMatrix4(m_Matrix));
			m_Quad.SetColor(m_Color);
			
			m_Quad.Draw();
		}
		public override void Update(float  TElapse)
		{
			base.Update(TElapse);
		}
	}
}

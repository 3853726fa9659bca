/*
 * Draws text by baking the whole string into one vertex buffer, with one textured quad per
 * character. Each overridden setter runs the base logic first, so truncation and the start offset
 * are current, then rebuilds the buffer. Draw only submits that buffer with the object's matrix
 * and colour. It skips drawing when there is no texture, when the colour is fully transparent, or
 * when the text is empty. The texture passed to the constructor must be a platform texture for the
 * Texture property's cast to work.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace GarnoLio
{
	public class GameObjectTextPSS : GameObjectText
	{
		private VertexBuffer m_VertexBuffer;
		
		public GameObjectTextPSS(DataTexture tex)
		{
			m_Tex = tex;
		}
		
		public override void Dispose()
		{
			if (m_VertexBuffer != null)
			{
				m_VertexBuffer.Dispose();
				m_VertexBuffer = null;
			}
			base.Dispose();
		}
		
		public override void SetText(String text)
		{
			base.SetText(text);
			UpdateVertexBuffer();
		}
		
		public override void SetCharSize(float x, float y)
		{
			base.SetCharSize(x, y);
			UpdateVertexBuffer();
		}
		
		public override void SetJustification(eTextJustifyType newJustification)
		{
			base.SetJustification(newJustification);
			UpdateVertexBuffer();
		}
		
		public override void SetMaxLength(int NumCharsMax)
		{
			base.SetMaxLength(NumCharsMax);
			UpdateVertexBuffer();
		}
		public override void Draw()
		{
			base.Draw();
			if (m_Tex == null)
			{
				return;
			}
			
			if (m_Color.a <= 0.0f)
			{
				return;
			}
			
			int numChars = m_Text.Length;
			if (numChars == 0)
			{
				return;
			}
			
			if (m_VertexBuffer != null)
			{
				MelbeTorPSS.GfxContext.DrawTexTriangles(PSSUtils.OEMatrix43toMatrix4(m_Matrix), m_VertexBuffer, Texture, m_Color, 0, false, false, false);
			}
		}
		
		public override void Update(float TElapse)
		{
			base.Update (TElapse);
		}
		
		public Texture2D Texture
		{
			get {
				return ((DataTexturePSS)m_Tex).Tex2D;
			}
		}
		
		void UpdateVertexBuffer()
		{
			if (m_VertexBuffer != null)
			{
				// A buffer that fails this check against the text length is freed, and a new one
				// is created further down.
				if (m_Text.Length != m_VertexBuffer.VertexCount * 4)
				{
					m_VertexBuffer.Dispose();
					m_VertexBuffer = null;
				}
			}
			
			// Empty text leaves no buffer, and Draw then returns early.
			if (m_Text.Length <= 0)
			{
				return;
			}
			
			int numChars = m_Text.Length;
			// Per character: 4 vertices of 3 floats, 4 texture coordinates of 2 floats, and 6
			// indices for two triangles.
			float[] verts = new float[3 * 4 * numChars];
			float[] texcoords = new float[2 * 4 * numChars];
			UInt16[] indices = new UInt16[3 * 2 * numChars];
			
			float[] coords = new float[8];
			
			float halfTexelOffsetX;
			float halfTexelOffsetY;
			
			// Starts left of the origin by the rounded start offset, so right-justified text ends
			// near x 0 and centred text straddles it.
			float xpos = -((float) Math.Round(m_StartOffset));
			
			if (m_VertexBuffer == null)
			{
				m_VertexBuffer = new VertexBuffer(4 * numChars, 6 * numChars, VertexFormat.Float3, VertexFormat.Float2);
			}
			
			for (int i = 0; i < numChars; i++)
			{
				int region = GetRegionFromChar(m_Text[i]);
				if (m_Tex.GetRegionCoords(region, coords))
				{
					float w = m_Tex.GetRegionWidth(region) * m_CharWidth;
					// Half height, so each glyph is centred on y 0; a region 16 high at scale 1
					// spans -8 to 8.
					float h = m_Tex.GetRegionHeight(region) * m_CharHeight / 2.0f;
					
					verts[i * 12] = xpos;
					verts[i * 12 + 1] = -h;
					verts[i * 12 + 2] = 0;
					verts[i * 12 + 3] = xpos + w;
					verts[i * 12 + 4] = -h;
					verts[i * 12 + 5] = 0;
					verts[i * 12 + 6] = xpos;
					verts[i * 12 + 7] = h;
					verts[i * 12 + 8] = 0;
					verts[i * 12 + 9] = xpos + w;
					verts[i * 12 + 10] = h;
					verts[i * 12 + 11] = 0;
					
					xpos += w;
					
					// Shifts each corner's texture coordinate by half a texel, which is 0.5/256 on
					// a texture 256 wide.
					if (m_bHalfTexelFix)
					{
						halfTexelOffsetX = 0.5f / m_Tex.GetWidth();
						halfTexelOffsetY = 0.5f / m_Tex.GetHeight();
						coords[0] += halfTexelOffsetX;
						coords[1] -= halfTexelOffsetY;
						coords[2] -= halfTexelOffsetX;
						coords[3] -= halfTexelOffsetY;
						coords[4] += halfTexelOffsetX;
						coords[5] += halfTexelOffsetY;
						coords[6] -= halfTexelOffsetX;
						coords[7] += halfTexelOffsetY;
					}
					
					for (int j = 0; j < 8; j++)
					{
						texcoords[i * 8 + j] = coords[j];
					}
					
					// Two triangles per quad, (0,1,2) and (3,2,1), over the four corners in the
					// order written above.
					indices[i * 6] = (UInt16)(i * 4);
					indices[i * 6 + 1] = (UInt16)(i * 4 + 1);
					indices[i * 6 + 2] = (UInt16)(i * 4 + 2);
					indices[i * 6 + 3] = (UInt16)(i * 4 + 3);
					indices[i * 6 + 4] = (UInt16)(i * 4 + 2);
					indices[i * 6 + 5] = (UInt16)(i * 4 + 1);
				}
				else
				{
					OEUtils.Log("Can't find character region " + region + " in texture!");
				}
			}
			
			m_VertexBuffer.SetVertices(0, verts);
			m_VertexBuffer.SetVertices(1, texcoords);
			m_VertexBuffer.SetIndices(indices);
			
		}
	}
}

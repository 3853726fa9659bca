/*
 * Holds one textured quad for the platform renderer: a four-vertex buffer of positions and texture
 * coordinates, plus the texture, matrix, colour and alpha-test flag. The graphics context reads
 * these back through the properties when Draw hands it the quad. Set a platform texture, usually
 * through AutoSetVertexBufferData, before Draw, because the Texture property casts it.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace GarnoLio
{
	public class PSSGfxQuad
	{
		private VertexBuffer m_Vertices;
		private DataTexture m_Tex;
		private Matrix4 m_Matrix;
		private OEColor4 m_Color;
		
		private bool m_AlphaTestEnabled;
		
		public PSSGfxQuad()
        {
			m_Vertices = new VertexBuffer(4, VertexFormat.Float3, VertexFormat.Float2);
			m_AlphaTestEnabled = false;
        }

		public void Dispose()
		{
			if (m_Vertices != null)
			{
				m_Vertices.Dispose();
				m_Vertices = null;
			}
		}
		
		/// <summary>
		/// Scales the region so that its source size becomes width by height, and places it at its
		/// pixel offset scaled the same way. Example: source width 64, region width 48 and width
		/// 128 give a scale of 2 and a quad 96 wide.
		/// </summary>
		public void AutoSetVertexBufferData(DataTexture tex, int region, float width, float height, bool bHalfTexelFix)
		{
			m_Tex = tex;
			
			float[] coords = new float[8];
			m_Tex.GetRegionCoords(region, coords);
			// Shifts each corner's texture coordinate by half a texel, in the same pattern the
			// text renderer uses.
			if (bHalfTexelFix)
			{
				float halfTexelOffsetX = 0.5f / m_Tex.GetWidth();
				float halfTexelOffsetY = 0.5f / m_Tex.GetHeight();
				coords[0] += halfTexelOffsetX;
				coords[1] -= halfTexelOffsetY;
				coords[2] -= halfTexelOffsetX;
				coords[3] -= halfTexelOffsetY;
				coords[4] += halfTexelOffsetX;
				coords[5] += halfTexelOffsetY;
				coords[6] -= halfTexelOffsetX;
				coords[7] += halfTexelOffsetY;
			}
			
			m_Vertices.SetVertices(1, coords);
			
			float regionWidth = m_Tex.GetRegionWidth(region);
			float regionHeight = m_Tex.GetRegionHeight(region);
			
			float scaleX = width / m_Tex.GetRegionSourceWidth(region);
			float scaleY = height / m_Tex.GetRegionSourceHeight(region);
			OEVector2 pixelOffset = m_Tex.GetRegionOffset(region);
			
			float x = pixelOffset.x * scaleX;
			float y = pixelOffset.y * scaleY;
			
			// Half extents, so the quad is centred on the scaled offset.
			float w = (float) regionWidth * scaleX / 2f;
			float h = (float) regionHeight * scaleY / 2f;
			
			m_Vertices.SetVertices(0, new float[] {
				x - w, y - h, 0,
				x + w, y - h, 0,
				x - w, y + h, 0,
				x + w, y + h, 0
			});
			
		}

		public void SetTexCoords(float[] texcoords)
		{
			m_Vertices.SetVertices(1, texcoords);
		}

		public void SetVerts(float[] verts)
		{
			m_Vertices.SetVertices(0, verts);
		}
		
		public void SetColor(OEColor4 col)
		{
			m_Color = col;
		}
		
		public void SetMatrix(Matrix4 mat)
		{
			m_Matrix = mat;
		}
		
		public void SetTexture(DataTexture tex)
		{
			m_Tex = tex;
		}
		
		
		public void EnableAlphaTest(bool enable)
		{
			m_AlphaTestEnabled = enable;
		}
		
		/// <summary>
		/// Hands this quad to the graphics context, which reads the current vertices, texture,
		/// matrix, colour and alpha-test flag through the properties.
		/// </summary>
		public void Draw()
		{
			MelbeTorPSS.GfxContext.DrawQuad(this);
		}

		public VertexBuffer Vertices 
		{
			get {
				return m_Vertices;
			}	
		}

		public Texture2D Texture
		{
			get {
				return ((DataTexturePSS) m_Tex).Tex2D;
			}
		}

		public Matrix4 Matrix
		{
			get {
				return m_Matrix;
			}
		}
		
		public OEColor4 Color
		{
			get {
				return m_Color;
			}
		}

		public bool AlphaTestEnabled
		{
			get {
				return m_AlphaTestEnabled;
			}
		}
	}
}

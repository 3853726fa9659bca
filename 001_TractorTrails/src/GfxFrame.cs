/*
 * Draws one textured triangle list from a vertex buffer with position, texture-coordinate and
 * colour streams, using a texture and a transform set by the caller.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Graphics;
using GarnoLio;

namespace TractorTrails
{
	public class GfxFrame
	{
		private VertexBuffer	m_vertices;
		private Texture2D		m_texture;
		private	Matrix4			m_matrix;

		public GfxFrame()
		{
			// Holds 54 vertices. Stream 0 is two floats of position, stream 1 is two floats of UV
			// and stream 2 is four floats of RGBA colour. The arrays passed in should therefore
			// hold 108, 108 and 216 floats.
			m_vertices = new VertexBuffer( 6 * 9, 
												  VertexFormat.Float2, 	// 座標
												  VertexFormat.Float2,  // テクスチャ座標
                                                  VertexFormat.Float4 );// 色
			m_texture = null;
			m_matrix = new Matrix4();
		}
	
		public void Dispose()
		{
			// Only the vertex buffer is released. The texture reference is left as it is.
			if ( m_vertices != null )
			{
				m_vertices.Dispose();
				m_vertices = null;
			}
		}
		
		public void SetVertices( float[] verts )
		{
			m_vertices.SetVertices( 0, verts );
		}
		
		public void SetTexCoords( float[] texCoords )
		{
			m_vertices.SetVertices( 1, texCoords );
		}
		
		public void SetTexColor( float[] texColor )
		{
			m_vertices.SetVertices( 2, texColor );
		}
		
		public void SetDataTexture( DataTexture texture )
		{
			// The texture must be a DataTexturePSS, or the cast throws InvalidCastException.
			m_texture = ( (DataTexturePSS)texture ).Tex2D;
		}
		
		public void SetMatrix43( OEMatrix43 matrix )
		{
			m_matrix = PSSUtils.OEMatrix43toMatrix4( matrix );
		}
		
		public void Draw()
		{
			// Nothing is drawn while there is no graphics context.
			PSSGfxContext context = MelbeTorPSS.GfxContext;
			if ( context == null )
			{
				return;
			}
			
			context.DrawTexTriangles( m_matrix, m_vertices, m_texture, 0, false );
		}	
	}
}

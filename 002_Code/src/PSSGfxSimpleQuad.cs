/*
 * Holds an untextured quad: four vertices, each with a position and an RGBA colour, plus a matrix,
 * drawn by the graphics context. SetVerts takes 12 floats of positions.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace GarnoLio
{
	public class PSSGfxSimpleQuad
	{
		private VertexBuffer m_Vertices;
		private Matrix4 m_Matrix;
		
		public PSSGfxSimpleQuad()
		{
			m_Vertices = new VertexBuffer(4, VertexFormat.Float3, VertexFormat.Float4);
		}

		public void Dispose()
		{
			if (m_Vertices != null)
			{
				m_Vertices.Dispose();
				m_Vertices = null;
			}
		}

		public void SetVerts(float[] verts)
		{
			m_Vertices.SetVertices(0, verts);
		}
		
		/// <summary>
		/// Writes the same colour to all four vertices, so the quad has one uniform colour.
		/// </summary>
		public void SetColor(OEColor4 col)
		{
			m_Vertices.SetVertices(1, new float[] {
				col.r, col.g, col.b, col.a,
				col.r, col.g, col.b, col.a,
				col.r, col.g, col.b, col.a,
				col.r, col.g, col.b, col.a
			});
		}
		
		public void SetMatrix(Matrix4 mat)
		{
			m_Matrix = mat;
		}
		
		public void Draw()
		{
			MelbeTorPSS.GfxContext.DrawSimpleQuad(this);
		}
		
		public VertexBuffer Vertices 
		{
			get {
				return m_Vertices;
			}	
		}

		public Matrix4 Matrix
		{
			get {
				return m_Matrix;
			}
		}
	}
}

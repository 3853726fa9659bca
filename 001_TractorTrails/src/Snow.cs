/*
 * Draws a drifting snow layer as one textured grid of 100 quads whose opacity wanders at random.
 * The constructor allocates a 600-vertex buffer with position and texture-coordinate streams.
 * Update eases the alpha toward a randomly chosen target, slides and wraps the offset kept in
 * m_mat, then rebuilds both streams, and Draw renders the buffer tinted white at m_alpha. Update
 * and Draw skip their work while the snow texture is absent from the shared asset store.
 */
using Sce.PlayStation.Core;                 
using Sce.PlayStation.Core.Graphics;        
using Sce.PlayStation.Core.Environment;     
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Input;

using GarnoLio;

namespace TractorTrails
{
    public class Snow
    {
        // members
        protected float m_UScroll;
        /// <summary>
        /// With m_UScroll, the per-axis rate, multiplied by 1000 and the frame time: -0.025 gives
        /// -25 units per second in both x and y.
        /// </summary>
        protected float m_VScroll;
        protected float m_tick;
        /// <summary>
        /// m_alpha is the live tint alpha, m_alphaTo its current target, and m_speedChangeTime the
        /// seconds until a new target is drawn.
        /// </summary>
        protected float m_alpha;
        protected float m_alphaTo;
        protected float m_speedChangeTime;

        /// <summary>
        /// Entries [3,0] and [3,1] hold the grid offset that Update advances and wraps before Draw
        /// passes the matrix on.
        /// </summary>
        protected Matrix44 m_mat;

        /// <summary>
        /// 10 by 10 quads of six vertices: 600 x 3 = 1800 position floats and 600 x 2 = 1200
        /// texture floats.
        /// </summary>
        protected float[] m_verts = new float[1800];
        protected float[] m_texCoords = new float[1200];
        protected Sce.PlayStation.Core.Graphics.VertexBuffer     m_pVertBuffer;           

        // functions
        public Snow()
        {
            int i;
            for(i = 0; i < 1200; i++)
            {
                m_texCoords[i] = 0.0f;
            }

            m_UScroll = -0.025f;
            m_VScroll = -0.025f;
            m_tick = 0.0f;
            m_alpha = 0.0f;
            m_alphaTo = 0.75f;
            // The first new target is chosen after 1 second; until then the alpha climbs from 0
            // toward 0.75.
            m_speedChangeTime = 1.0f;

            m_mat = new Matrix44(true);

            // Stream 0 holds Float3 positions and stream 1 Float2 texture coordinates, matching
            // the SetVertices indices in Update.
            m_pVertBuffer = new Sce.PlayStation.Core.Graphics.VertexBuffer( 600, new VertexFormat[] { VertexFormat.Float3, VertexFormat.Float2 } );     
        }

        public virtual void Dispose()
        {
			// The buffer is null after this, and Update writes to it without a check, so no Update
			// may follow.
			if(m_pVertBuffer != null)
			{
				m_pVertBuffer.Dispose();
				m_pVertBuffer = null;
			}
        }

        public void Create()
        {
        }

        public void Update(float TElapse)
        {
            DataTexture pAsset = Globals.g_pAsset.GetTexture(AssetDefines.Texture.Snow);
            if(pAsset == null) return;

            m_speedChangeTime -= TElapse;
            // Every 2 + Rand()*5 seconds the target becomes Rand()*0.75.
            if(m_speedChangeTime <= 0.0f)
            {
                m_speedChangeTime = 2.0f + OEMaths.Rand()*5.0f;
                m_alphaTo = 0.00f + OEMaths.Rand()*0.75f;
            }
            // Moves a TElapse fraction of the gap each frame: at alpha 0, target 0.75 and TElapse
            // 0.05, the alpha becomes 0.0375.
            m_alpha += (m_alphaTo - m_alpha) * TElapse;

            float left, top;
            float size = 400f;
            float sizeh = 400f;

            float scrollW = 10*size;
            float scrollH = 10*sizeh;

            float scrollWH = scrollW*0.5f;
            float scrollHH = scrollH*0.5f;

            m_mat.M[3,0] += TElapse * m_UScroll * 1000f;
            m_mat.M[3,1] += TElapse * m_VScroll * 1000f;

            // x is held within -2000..0 and y within 0..2000; both move negatively, so x wraps up
            // from below -2000 and y jumps from below 0 to about 2000, each by five whole 400-unit
            // tiles so the repeated pattern lines up.
            if(m_mat.M[3, 0] > 0)
            {
                m_mat.M[3, 0] -= scrollWH;
            }
            else if(m_mat.M[3, 0] < -scrollWH)
            {
                m_mat.M[3, 0] += scrollWH;
            }

            if(m_mat.M[3, 1] < 0)
            {
                m_mat.M[3, 1] += scrollHH;
            }
            else if(m_mat.M[3, 1] > scrollHH)
            {
                m_mat.M[3, 1] -= scrollHH;
            }

            // The grid runs from x -400 to 3600 and y -4000 to 0 at depth 16, one row per 400
            // units downward.
            top = -sizeh;
            int v = 0;
            for(int y = 0; y < 10; y++)
            {
                left = -size;
                for(int x = 0; x < 10; x++)
                {
                    m_verts[v + 0] = left;
                    m_verts[v + 1] = top;
                    m_verts[v + 2] = 16.0f; // z
                    m_verts[v + 3] = left + size;
                    m_verts[v + 4] = top;
                    m_verts[v + 5] = 16.0f; // z
                    m_verts[v + 6] = left;
                    m_verts[v + 7] = top + sizeh;
                    m_verts[v + 8] = 16.0f; // z
                    m_verts[v + 9] = left + size;
                    m_verts[v + 10] = top + sizeh;
                    m_verts[v + 11] = 16.0f; // z
                    m_verts[v + 12] = left;
                    m_verts[v + 13] = top + sizeh;
                    m_verts[v + 14] = 16.0f; // z
                    m_verts[v + 15] = left + size;
                    m_verts[v + 16] = top;
                    m_verts[v + 17] = 16.0f; // z

                    v += 18;

                    left += size;
                }

                top -= sizeh;
            }

            m_pVertBuffer.SetVertices(0, m_verts);

            if(pAsset != null)
            {
                // Region 0's eight floats are written into the shared scratch array and copied out
                // at once.
                pAsset.GetRegionCoords(0,Globals.g_textureCoords);
                int t = 0;
                for(int y = 0; y < 10; y++)
                {
                    for(int x = 0; x < 10; x++)
                    {
                        m_texCoords[t + 0] = Globals.g_textureCoords[0];
                        m_texCoords[t + 1] = Globals.g_textureCoords[1];
                        m_texCoords[t + 2] = Globals.g_textureCoords[2];
                        m_texCoords[t + 3] = Globals.g_textureCoords[3];
                        m_texCoords[t + 4] = Globals.g_textureCoords[4];
                        m_texCoords[t + 5] = Globals.g_textureCoords[5];
                        m_texCoords[t + 6] = Globals.g_textureCoords[6];
                        m_texCoords[t + 7] = Globals.g_textureCoords[7];

                        // The second triangle takes pairs 3, 2, 1 for (left+size, top+sizeh),
                        // (left, top+sizeh), (left+size, top), agreeing with the first triangle on
                        // the shared corners.
                        m_texCoords[t + 8] = Globals.g_textureCoords[4];
                        m_texCoords[t + 9] = Globals.g_textureCoords[5];
                        m_texCoords[t + 10] = Globals.g_textureCoords[2];
                        m_texCoords[t + 11] = Globals.g_textureCoords[3];

                        t += 12;
                    }
                }
                m_pVertBuffer.SetVertices(1, m_texCoords);
            }
        }
        
        public void Draw()
        {
            PSSGfxContext context = MelbeTorPSS.GfxContext;
            if(context == null) return;

            DataTexture pAsset = Globals.g_pAsset.GetTexture(AssetDefines.Texture.Snow);
            if(pAsset != null)
            {
                OEColor4 color = new OEColor4();
                // Only alpha changes, so how strongly the snow shows follows m_alpha.
                color.Set(1.0f, 1.0f, 1.0f, m_alpha);
                context.DrawTexTriangles( Utils.Matrix44toMatrix4(m_mat), m_pVertBuffer, ((DataTexturePSS)pAsset).Tex2D, color, 0, false, false, false);
            }
        }
    }
}

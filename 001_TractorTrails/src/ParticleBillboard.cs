/*
 * Drives two screen effects: a pool of fading, drifting light shafts and camera-facing textured
 * particles. SunRayManager fills up to 16 SunRay slots in Create and advances each ray in Update,
 * optionally running its vertices through an external matrix. Its Draw then packs every ray's six
 * vertices into one shared vertex buffer and issues a single textured triangle draw. A
 * ParticleBillboard copies a ParticleBillboardData template in SetData, takes its start position
 * and velocity in Create, and on each Update interpolates between keyed states and rebuilds a quad
 * facing the camera. SetData must come before Create, and Create before Update.
 */
using System.Xml.Schema;
using System.Xml.Xsl;
using System.Xml.XPath;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Graphics;
using GarnoLio;

namespace TractorTrails
{
    /// <summary>
    /// One slanted light shaft drawn as two triangles whose bottom edge sits on the screen's bottom
    /// row. A small timer state machine drives it: it fades in, stays, fades out, waits, and then
    /// rerolls its random parameters.
    /// </summary>
    public class SunRay
    {
        /// <summary>
        /// Asset texture index passed to Globals.g_pAsset.GetTexture. The value -1 marks a ray that
        /// has no texture assigned yet.
        /// </summary>
        public int m_texture;
        protected int m_region;

        /// <summary>
        /// Zeroes every parameter. The ray has no size, speed or timing until FirstWait or Generate
        /// fills them with random values.
        /// </summary>
        public SunRay()
        {
            m_texture = -1;
            m_region = -1;
            m_startX = 0.0f;
            m_speed = 0.0f;
            m_stayTimeMax = 0.0f;
            m_waitTimeMax = 0.0f;
            m_width = 0.0f;
            m_height = 0.0f;
            m_heightMinus = 0.0f;
            m_minHeight = 0.0f;
            m_maxDist = 0.0f;
            m_alphaMax = 0.0f;
            m_state = 0;
            m_on = false;
            m_alpha = 0.0f;
            m_startX = 0.0f;
            m_speed = 0.0f;
            m_position.Set(0.0f, 0.0f);
            m_time = 0.0f;
            m_timeMax = 0.0f;
            for (int i = 0; i < 3 * 6; ++i)
            {
                m_verts[i] = 0.0f;
            }
            for (int i = 0; i < 2 * 6; ++i)
            {
                m_texCoords[i] = 0.0f;
            }
            for (int i = 0; i < 4 * 6; ++i)
            {
                m_colors[i] = 0.0f;
            }
        }
        public virtual void Dispose()
        {
        }
        /// <summary>
        /// Both values are read again on every Update to fetch the region's texture coordinates. A
        /// change here therefore shows up on the next frame.
        /// </summary>
        public void SetTextureRegion(int texture, int region)
        {
            m_texture = texture;
            m_region = region;
        }
        /// <summary>
        /// Only x carries the ray's state. Update overwrites y with the screen height every frame.
        /// </summary>
        protected OEVector2 m_position = new OEVector2();
        protected float m_startX;
        protected float m_speed;
        protected float m_stayTimeMax;
        protected float m_waitTimeMax;
        protected float m_width;
        protected float m_height;
        protected float m_heightMinus;
        protected float m_minHeight;
        protected float m_maxDist;
        protected float m_alphaMax;
        /// <summary>
        /// Timer phase: 0 is the 0.5 s fade-in window, 1 is the stay time, 2 is the 2.5 s fade-out,
        /// and 3 is the wait before reappearing.
        /// </summary>
        protected int m_state;
        /// <summary>
        /// Sets the direction of the alpha ramp. While on, m_alpha rises by one unit per second up
        /// to 1; while off, it falls to 0.
        /// </summary>
        protected bool m_on;
        protected float m_alpha;
        protected float m_time;
        protected float m_timeMax;

        /// <summary>
        /// Rerolls the ray's look and timing, scaling pixel sizes by the screen scale factor. For
        /// example, with scale 1 and Rand() returning 0.5: startX = -32 + 240 = 208, speed = 0,
        /// stay = 2.5 s, wait = 0.375 s, width = 64, alphaMax = 0.275.
        /// </summary>
        public void Generate()
        {
            float scl = GameUtils.GetScreenScaleFactor();
            m_startX = (-32.0f + OEMaths.Rand() * 480.0f) * scl;
            m_speed = (-8.0f + OEMaths.Rand() * 16.0f) * scl;
            m_stayTimeMax = 1.0f + OEMaths.Rand() * 3.0f;
            m_waitTimeMax = 0.25f + OEMaths.Rand() * 0.25f;
            m_width = (32.0f + OEMaths.Rand() * 64.0f) * scl;
            // The random extra height shrinks as the start x grows. With scale 1 and startX 208,
            // the height is 64 + Rand() * 272 * 0.75, which is at most 268.
            m_height = (64.0f + OEMaths.Rand() * (480.0f - m_startX) * 0.75f) * scl;
            m_heightMinus = 8.0f * scl;
            m_minHeight = 32.0f * scl;
            m_maxDist = 600.0f * scl;
            m_alphaMax = 0.075f + OEMaths.Rand() * 0.4f;
        }
        /// <summary>
        /// Places a new ray in the wait state with up to Rand() * 4 extra seconds added. Rays
        /// created in the same frame therefore appear at spread-out times.
        /// </summary>
        public void FirstWait()
        {
            Generate();
            m_on = false;
            m_alpha = 0.0f;
            m_time = 0.0f;
            m_timeMax = m_waitTimeMax + OEMaths.Rand() * 4.0f;
            m_state = 3;
        }
        /// <summary>
        /// Each call ramps alpha, advances the phase timer, moves and shrinks the ray, and then
        /// rebuilds all six vertices, their texture coordinates and their colours from scratch.
        /// Because nothing is accumulated in the vertex array, callers may transform m_verts in
        /// place after this call.
        /// </summary>
        public void Update(float TElapse)
        {
            OEConfig config = MelbeTor.Config;
            if (m_on)
            {
                m_alpha += TElapse;
                if (m_alpha > 1.0f)
                {
                    m_alpha = 1.0f;
                }
            }
            else
            {
                m_alpha -= TElapse;
                if (m_alpha < 0.0f)
                {
                    m_alpha = 0.0f;
                }
            }
            m_time += TElapse;
            // When the timer passes its limit, it restarts at zero and the phase advances once.
            // Time left over beyond the limit is dropped.
            if (m_time > m_timeMax)
            {
                m_time = 0.0f;
                if (m_state == 0)
                {
                    m_timeMax = m_stayTimeMax;
                    m_state = 1;
                }
                else if (m_state == 1)
                {
                    m_on = false;
                    m_timeMax = 2.5f;
                    m_state = 2;
                }
                else if (m_state == 2)
                {
                    Generate();
                    m_time = 0.0f;
                    m_timeMax = m_waitTimeMax;
                    m_state = 3;
                }
                else if (m_state == 3)
                {
                    // Turning on starts the alpha ramp upward. x snaps back to the start position
                    // only here, so the ray keeps drifting through fade-out and wait.
                    m_on = true;
                    m_timeMax = 0.5f;
                    m_position.x = m_startX;
                    m_state = 0;
                }
            }

            // Drift applies in every phase, including while the ray is invisible.
            m_position.x += TElapse * m_speed;
            m_position.y = config.screenHeight;
            // Height shrinks by m_heightMinus per second until it reaches zero or below. During
            // the stay phase, dropping under m_minHeight sets the timer to its limit, so the ray
            // begins fading out on a later frame.
            if (m_height > 0)
            {
                m_height -= TElapse * m_heightMinus;
                if (m_height < m_minHeight && m_state == 1)
                {
                    m_time = m_timeMax;
                }
            }

            // The top edge is offset by the height upward and by a quarter of the height sideways,
            // which slants the shaft. For example, at (50, 544) with height 100, the top-left
            // corner lands at (75, 444).
            OEVector2 pTrans = new OEVector2();
            pTrans.Set(0.25f, -1.0f);

            // Vertex order is top-left, top-right, bottom-left, then bottom-right, bottom-left,
            // top-right. These form two triangles that share the diagonal.
            m_verts[0 + 0] = m_position.x + (pTrans.x * m_height);
            m_verts[0 + 1] = m_position.y + (pTrans.y * m_height);
            m_verts[0 + 2] = 0.0f;
            m_verts[3 + 0] = m_verts[0 + 0] + m_width;
            m_verts[3 + 1] = m_verts[0 + 1];
            m_verts[3 + 2] = 0.0f;
            m_verts[6 + 0] = m_position.x;
            m_verts[6 + 1] = m_position.y;
            m_verts[6 + 2] = 0.0f;
            m_verts[9 + 0] = m_verts[6 + 0] + m_width;
            m_verts[9 + 1] = m_verts[6 + 1];
            m_verts[9 + 2] = 0.0f;
            m_verts[12 + 0] = m_position.x;
            m_verts[12 + 1] = m_position.y;
            m_verts[12 + 2] = 0.0f;
            m_verts[15 + 0] = m_verts[0 + 0] + m_width;
            m_verts[15 + 1] = m_verts[0 + 1];
            m_verts[15 + 2] = 0.0f;

            DataTexture pTexture = Globals.g_pAsset.GetTexture(m_texture);
            if (pTexture != null)
            {
                // Globals.g_textureCoords is a shared scratch buffer. Its eight values, four
                // corners of two floats each, are copied out at once. Corners 2 and 1 are repeated
                // for the second triangle so the UVs follow the vertex order. If the texture is
                // missing, the previous coordinates stay in place.
                pTexture.GetRegionCoords(m_region, Globals.g_textureCoords);
                m_texCoords[0] = Globals.g_textureCoords[0];
                m_texCoords[1] = Globals.g_textureCoords[1];
                m_texCoords[2] = Globals.g_textureCoords[2];
                m_texCoords[3] = Globals.g_textureCoords[3];
                m_texCoords[4] = Globals.g_textureCoords[4];
                m_texCoords[5] = Globals.g_textureCoords[5];
                m_texCoords[6] = Globals.g_textureCoords[6];
                m_texCoords[7] = Globals.g_textureCoords[7];
                m_texCoords[8] = Globals.g_textureCoords[4];
                m_texCoords[9] = Globals.g_textureCoords[5];
                m_texCoords[10] = Globals.g_textureCoords[2];
                m_texCoords[11] = Globals.g_textureCoords[3];
            }
            // Fades rays with larger x: distc = 1 - min(x / maxDist, 1). With x = 300 and maxDist
            // = 600, distc is 0.5. Negative x is not clamped, so distc can exceed 1 there.
            float distc = m_position.x / m_maxDist;
            if (distc > 1.0f)
            {
                distc = 1.0f;
            }
            distc = 1.0f - distc;
            // All vertices are white. Only the bottom vertices (2, 3 and 4) carry alpha, so the
            // shaft fades out toward its top. For example, m_alpha 1, alphaMax 0.2 and distc 0.5
            // give a bottom alpha of 0.1.
            m_colors[0 + 0] = m_colors[0 + 1] = m_colors[0 + 2] = 1.0f; m_colors[0 + 3] = 0.0f;
            m_colors[4 + 0] = m_colors[4 + 1] = m_colors[4 + 2] = 1.0f; m_colors[4 + 3] = 0.0f;
            m_colors[8 + 0] = m_colors[8 + 1] = m_colors[8 + 2] = 1.0f; m_colors[8 + 3] = m_alpha * m_alphaMax * distc;
            m_colors[12 + 0] = m_colors[12 + 1] = m_colors[12 + 2] = 1.0f; m_colors[12 + 3] = m_alpha * m_alphaMax * distc;
            m_colors[16 + 0] = m_colors[16 + 1] = m_colors[16 + 2] = 1.0f; m_colors[16 + 3] = m_alpha * m_alphaMax * distc;
            m_colors[20 + 0] = m_colors[20 + 1] = m_colors[20 + 2] = 1.0f; m_colors[20 + 3] = 0.0f;
        }
        /// <summary>
        /// Has no body. SunRayManager draws rays straight from the public arrays below.
        /// </summary>
        public void Draw()
        {
        }

        /// <summary>
        /// Per-vertex streams for six vertices: 3 position floats, 2 UV floats and 4 RGBA floats
        /// each. Their layout matches the three streams of the manager's vertex buffer.
        /// </summary>
        public float[] m_verts = new float[3 * 6];
        public float[] m_texCoords = new float[2 * 6];
        public float[] m_colors = new float[4 * 6];
    }

    /// <summary>
    /// Owns a fixed pool of 16 rays plus one vertex buffer large enough for all of them, so every
    /// ray goes out in a single draw call.
    /// </summary>
    public class SunRayManager
    {
        public SunRayManager()
        {
            m_pRay = new SunRay[16];
            m_externalMat = new OEMatrix43(true);
            // Holds 16 * 6 vertices with stream 0 as Float3 position, stream 1 as Float2 UV and
            // stream 2 as Float4 colour. These match the SunRay arrays.
            m_pVertBuffer = new VertexBuffer(16*6, VertexFormat.Float3, VertexFormat.Float2, VertexFormat.Float4);
            // Default texture and region. These are copied into each ray only when Create builds
            // it, so SetTextureRegion must be called before Create to take effect.
            m_texture = (int)AssetDefines.Texture.Generic;
            m_region = 12;
            int i;
            for (i = 0; i < 16; ++i)
            {
                m_pRay[i] = null;
            }
            // Bounds every loop over m_pRay and must not exceed the array's length of 16.
            m_rayCount = 16;
            m_hasExternalMat = false;
            OEMaths.Matrix43_SetIdentity(ref m_externalMat);
        }
        /// <summary>
        /// Disposes every live ray and the vertex buffer, and nulls them so that a second call does
        /// nothing.
        /// </summary>
        public virtual void Dispose()
        {
            for (int i = 0; i < 16; ++i)
            {
                if (m_pRay[i] != null)
                {
                    m_pRay[i].Dispose();
                    m_pRay[i] = null;
                }
            }
            if (m_pVertBuffer != null)
            {
                m_pVertBuffer.Dispose();
                m_pVertBuffer = null;
            }
        }
        /// <summary>
        /// Affects only rays built by a later Create. Rays that already exist keep their old
        /// texture and region.
        /// </summary>
        public void SetTextureRegion(int texture, int region)
        {
            m_texture = texture;
            m_region = region;
        }
        protected SunRay[] m_pRay;
        protected int m_texture;
        protected int m_region;
        protected int m_rayCount;
        protected OEMatrix43 m_externalMat;
        protected bool m_hasExternalMat;
        protected VertexBuffer m_pVertBuffer;
        protected int m_vertBufferCount;

        /// <summary>
        /// Fills only empty slots, so calling it again leaves running rays untouched. Each new ray
        /// starts in its randomized first wait.
        /// </summary>
        public void Create()
        {
            for (int i = 0; i < m_rayCount; ++i)
            {
                if (m_pRay[i] == null)
                {
                    m_pRay[i] = new SunRay();
                    m_pRay[i].SetTextureRegion(m_texture, m_region);
                    m_pRay[i].FirstWait();
                }
            }
        }
        /// <summary>
        /// Each ray rebuilds its vertices before the external matrix is applied to them in place.
        /// The transform is therefore applied exactly once per frame and never compounds across
        /// frames.
        /// </summary>
        public void Update(float TElapse)
        {
            for (int i = 0; i < m_rayCount; ++i)
            {
                if (m_pRay[i] != null)
                {
                    m_pRay[i].Update(TElapse);

                    if (m_hasExternalMat)
                    {
                        for (int j = 0; j < m_pRay[i].m_verts.Length; j += 3)
                        {
                            Utils.Matrix43_ApplyFloat3(m_externalMat, ref m_pRay[i].m_verts[j + 0], ref m_pRay[i].m_verts[j + 1], ref m_pRay[i].m_verts[j + 2]);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Copies ray i's six vertices into the buffer at offset 6 * i for all three streams, then
        /// draws them all at once. Every slot up to m_rayCount is read without a null check, so
        /// Create must run first.
        /// </summary>
        public void Draw()
        {
            PSSGfxContext pContext = MelbeTorPSS.GfxContext;
            if (pContext == null)
            {
                return;
            }

		    DataTexture pTexture = null;
		    m_vertBufferCount = 0;
		    for (int i = 0; i < m_rayCount; ++i)
            {
                m_pVertBuffer.SetVertices(0, m_pRay[i].m_verts, m_vertBufferCount, 0, 6);
                m_pVertBuffer.SetVertices(1, m_pRay[i].m_texCoords, m_vertBufferCount, 0, 6);
                m_pVertBuffer.SetVertices(2, m_pRay[i].m_colors, m_vertBufferCount, 0, 6);
                m_vertBufferCount += 6;
                // The single draw uses the texture of the last ray in the loop. This fits because
                // Create gives every ray the same texture.
                pTexture = Globals.g_pAsset.GetTexture(m_pRay[i].m_texture);
            }
            if (pTexture != null)
            {
                if (m_vertBufferCount > 0)
                {
                    Globals.g_color = OEColor4.White();
                    // Uses the identity matrix because ray vertices are already in final
                    // coordinates, with any external transform already applied in Update.
                    pContext.DrawTexTriangles(Utils.Matrix44toMatrix4(Globals.g_idenMat), m_pVertBuffer, ((DataTexturePSS)pTexture).Tex2D, m_vertBufferCount, true);
                }
            }
        }

        /// <summary>
        /// Turns on the per-frame transform in Update. This class has no path that turns it off
        /// again.
        /// </summary>
        public void SetExternalMatrix(OEMatrix43 pMat)
        {
            m_hasExternalMat = true;
            m_externalMat = pMat;
        }
    }

    /// <summary>
    /// Base particle with a link back to its manager, a slot index, and an alive flag where 0 means
    /// alive and 1 means killed.
    /// </summary>
    public class Particle : Entity
    {
        protected ParticleManager m_pParticleManager;
        protected int m_index;
        public int m_aliveState;

        /// <summary>
        /// Init is virtual, so a subclass override runs here instead. The subclass's field
        /// initializers have already run by then, so the override can use its own fields.
        /// </summary>
        public Particle()
        {
            Init();
        }
        public override void Dispose()
        {
            base.Dispose();
        }
        public virtual void Init()
        {
            m_pParticleManager = null;
            m_index = -1;
            m_aliveState = 0;
        }
        public virtual void Create()
        {
        }
        public virtual void Update(float TElapse)
        {
        }
        public virtual void Draw()
        {
        }
        public virtual void Draw2D(int layer)
        {
        }
        /// <summary>
        /// The manager's Cleanup runs first, before this particle's state changes to 1.
        /// </summary>
        public virtual void Kill()
        {
            if (m_pParticleManager != null)
            {
                m_pParticleManager.Cleanup();
            }
            m_aliveState = 1;
        }
        public void SetParticleManager(ParticleManager pParticleManager)
        {
            m_pParticleManager = pParticleManager;
        }
        public void SetIndex(int index)
        {
             m_index = index;
        }
    }

    /// <summary>
    /// One keyframe. Size coefficient, rotation and alpha are interpolated toward the next keyframe
    /// over timeToNextState seconds. velocity replaces the particle's velocity when this keyframe
    /// begins.
    /// </summary>
    public class ParticleBillboardStateData
    {
        public OEVector3 velocity = new OEVector3();
        public OEVector2 sizeCoef = new OEVector2();
        public float rotation;
        public float alpha;
        public float timeToNextState;
    }

    /// <summary>
    /// Template for a billboard particle, with up to four keyframes. stateCount defaults to 2,
    /// which gives one interpolated segment.
    /// </summary>
    public class ParticleBillboardData
    {
        public ParticleBillboardData()
        {
            for (int i = 0; i < 4; ++i)
            {
                state[i] = new ParticleBillboardStateData();
            }
            Init();
        }
        public void Init()
        {
            stateCount = 2;
            texture = -1;
            region = -1;
            additive = false;
            position.Set(0.0f, 0.0f, 0.0f);
            gravity.Set(0.0f, 0.0f, 0.0f);
            size.Set(0.0f, 0.0f);
            for (int i = 0; i < 4; ++i)
            {
                state[i].velocity.Set(0.0f, 0.0f, 0.0f);
                state[i].sizeCoef.Set(0.0f, 0.0f);
                state[i].rotation = 0.0f;
                state[i].alpha = 0.0f;
                state[i].timeToNextState = 0.0f;
            }
        }

        /// <summary>
        /// Allocates fresh state entries on every call, so this instance never shares a state
        /// object with pData. Scalar fields are copied by value.
        /// </summary>
        public void CopyFrom(ParticleBillboardData pData)
        {
            stateCount = pData.stateCount;
            texture = pData.texture;
            region = pData.region;
            additive = pData.additive;
            position = pData.position;
            gravity = pData.gravity;
            size = pData.size;
            for (int i = 0; i < 4; ++i)
            {
                state[i] = new ParticleBillboardStateData();
                state[i].velocity = pData.state[i].velocity;
                state[i].sizeCoef = pData.state[i].sizeCoef;
                state[i].rotation = pData.state[i].rotation;
                state[i].alpha = pData.state[i].alpha;
                state[i].timeToNextState = pData.state[i].timeToNextState;
            }
        }

        public int stateCount;
        public int texture;
        public int region;
        public bool additive;
        public OEVector3 position = new OEVector3();
        public OEVector3 gravity = new OEVector3();
        public OEVector2 size = new OEVector2();
        public ParticleBillboardStateData[] state = new ParticleBillboardStateData[4];
    }

    /// <summary>
    /// A camera-facing textured quad. It moves under gravity and interpolates size, rotation and
    /// alpha through its data's keyframes, then kills itself after the last segment.
    /// </summary>
    public class ParticleBillboard : Particle
    {

        /// <summary>
        /// Init runs twice: once through the base constructor and once here. The quad is created
        /// lazily in Create.
        /// </summary>
        public ParticleBillboard()
        {
            Init();
            m_gfxQuad = null;
        }
        public override void Dispose()
        {
            if (m_gfxQuad != null)
            {
                m_gfxQuad.Dispose();
                m_gfxQuad = null;
            }
            base.Dispose();
        }
        public override void Init()
        {
            m_update = true;
            m_updateTexture = false;
            m_objRight.Set(0.0f, 0.0f, 0.0f);
            m_objIn.Set(0.0f, 0.0f, 0.0f);
            m_objUp.Set(0.0f, 0.0f, 0.0f);
            m_stateCount = 0;
            m_time = 0.0f;
            m_position.Set(0.0f, 0.0f, 0.0f);
            m_velocity.Set(0.0f, 0.0f, 0.0f);
            m_sizeCoef.Set(0.0f, 0.0f);
            m_alpha = 0.0f;
            m_rotation = 0.0f;
            m_textureRegion = -1;
        }
        /// <summary>
        /// Starts the particle from the template set by SetData, so SetData must be called first. A
        /// stateCount of 0 kills the particle at once. With a stateCount of 1, Update's keyframe
        /// branch never runs, so the particle neither animates nor kills itself.
        /// </summary>
        public override void Create()
        {
            m_textureRegion = m_data.region;
            m_updateTexture = true;
            m_position = m_data.position;
            m_velocity = m_data.state[0].velocity;
            if (m_gfxQuad == null)
            {
                m_gfxQuad = new PSSGfxQuad();
                m_gfxQuad.SetMatrix(Utils.Matrix44toMatrix4(Globals.g_idenMat));
            }
            if (m_data.stateCount == 0)
            {
                Kill();
            }
        }
        /// <summary>
        /// On each frame, the current segment's progress stateCoef = time / timeToNextState blends
        /// keyframe k toward k+1. For example, alpha going from 1 to 0 over 2 s gives 0.75 at 0.5
        /// s. Time is clamped to the segment length, so the transition frame lands exactly on the
        /// next keyframe. A zero-length segment keeps stateCoef at 0 and ends on its first update.
        /// </summary>
        public override void Update(float TElapse)
        {
            float stateCoef = 0;
            bool nextState = false;
            if (m_stateCount < m_data.stateCount - 1)
            {
                m_time += TElapse;
                if (m_time > m_data.state[m_stateCount].timeToNextState)
                {
                    m_time = m_data.state[m_stateCount].timeToNextState;
                    nextState = true;
                }
                if (m_data.state[m_stateCount].timeToNextState > 0.0f)
                {
                    stateCoef = m_time / m_data.state[m_stateCount].timeToNextState;
                }
                // Velocity is updated before position, so this frame's gravity already moves the
                // particle. Moving to a new keyframe later overwrites the velocity, which drops
                // any speed gathered from gravity.
                m_velocity += m_data.gravity * TElapse;
                m_position += m_velocity * TElapse;
                m_sizeCoef = m_data.state[m_stateCount].sizeCoef + (m_data.state[m_stateCount + 1].sizeCoef - m_data.state[m_stateCount].sizeCoef) * stateCoef;
                m_rotation = m_data.state[m_stateCount].rotation + (m_data.state[m_stateCount + 1].rotation - m_data.state[m_stateCount].rotation) * stateCoef;
                m_alpha = m_data.state[m_stateCount].alpha + (m_data.state[m_stateCount + 1].alpha - m_data.state[m_stateCount].alpha) * stateCoef;
                m_update = true;
                if (nextState)
                {
                    m_time = 0.0f;
                    m_stateCount++;
                    // Reaching the last keyframe ends the particle. For example, with stateCount
                    // 2, the particle is killed as soon as segment 0→1 completes.
                    if(m_stateCount >= (m_data.stateCount - 1))
                    {
                        Kill();
                    }
                    else
                    {   
                        m_velocity = m_data.state[m_stateCount].velocity;
                    }
                }

            }
            // A camera move forces a geometry rebuild even after the particle has stopped
            // animating.
            Camera pCamera = Globals.LevelManager_GetCamera();
            if (pCamera != null)
            {
                if (pCamera.IsUpdated())
                {
                    m_update = true;
                }
            }

            if (m_update)
            {
                m_update = false;

                // Builds a billboard basis. The facing point is row 3 of the camera's inverse
                // model matrix. The rough up vector comes from the rotation; rotation 0 gives
                // sin(π), -cos(π), which is (0, 1, 0). Right is up × in, and up is rebuilt as in ×
                // right, making it perpendicular to both.
                if (pCamera != null)
                {
                    Matrix44 invMat = pCamera.GetInvModelMatrix();
                    OEVector3 targetPos = new OEVector3();
                    OEVector3 objUp = new OEVector3();
                    targetPos.x = invMat.M[3, 0];
                    targetPos.y = invMat.M[3, 1];
                    targetPos.z = invMat.M[3, 2];
                    objUp.x = OEMaths.Sin(-m_rotation + 3.1415926535897f);
                    objUp.y = -OEMaths.Cos(-m_rotation + 3.1415926535897f);
                    objUp.z = 0.0f;
                    m_objIn = targetPos - m_position;
                    OEMaths.Vector3_Normalize(ref m_objIn);
                    m_objRight = OEMaths.Vector3_Cross(objUp, m_objIn);
                    m_objUp = OEMaths.Vector3_Cross(m_objIn, m_objRight);
                }
                // Half extents scale the world size by the region's share of its source size. For
                // example, size.x 2, coefficient 1, and a region 48 wide out of 64 give xcn = 48 *
                // (2 / 64) * 0.5 = 0.75.
                float sxo = 0.0f;
                float syo = 0.0f;
                float sxo2 = 0.0f;
                float syo2 = 0.0f;
                if ((m_data.texture > -1) && (m_textureRegion > -1))
                {
                    DataTexture pTex = Globals.g_pAsset.GetTexture(m_data.texture);
                    if (pTex != null)
                    {
                        sxo = (float)(pTex.GetRegionWidth(m_textureRegion));
                        syo = (float)(pTex.GetRegionHeight(m_textureRegion));
                        sxo2 = (float)(pTex.GetRegionSourceWidth(m_textureRegion));
                        syo2 = (float)(pTex.GetRegionSourceHeight(m_textureRegion));
                    }
                }
                float sx = m_data.size.x * m_sizeCoef.x;
                float sy = m_data.size.y * m_sizeCoef.y;
                float xc = sx / sxo2;
                float yc = sy / syo2;
                float xcn = sxo * xc * 0.5f;
                float ycn = syo * yc * 0.5f;
                // The four corners, in order, are (-right, -up), (+right, -up), (-right, +up) and
                // (+right, +up). They are built in the shared Globals.g_verts scratch array, which
                // the quad copies from.
                Globals.g_verts[0] = m_position.x + m_objRight.x * -xcn + m_objUp.x * -ycn;
                Globals.g_verts[1] = m_position.y + m_objRight.y * -xcn + m_objUp.y * -ycn;
                Globals.g_verts[2] = m_position.z + m_objRight.z * -xcn + m_objUp.z * -ycn;
                Globals.g_verts[3] = m_position.x + m_objRight.x * xcn + m_objUp.x * -ycn;
                Globals.g_verts[4] = m_position.y + m_objRight.y * xcn + m_objUp.y * -ycn;
                Globals.g_verts[5] = m_position.z + m_objRight.z * xcn + m_objUp.z * -ycn;
                Globals.g_verts[6] = m_position.x + m_objRight.x * -xcn + m_objUp.x * ycn;
                Globals.g_verts[7] = m_position.y + m_objRight.y * -xcn + m_objUp.y * ycn;
                Globals.g_verts[8] = m_position.z + m_objRight.z * -xcn + m_objUp.z * ycn;
                Globals.g_verts[9] = m_position.x + m_objRight.x * xcn + m_objUp.x * ycn;
                Globals.g_verts[10] = m_position.y + m_objRight.y * xcn + m_objUp.y * ycn;
                Globals.g_verts[11] = m_position.z + m_objRight.z * xcn + m_objUp.z * ycn;
                if (m_gfxQuad != null)
                {
                    m_gfxQuad.SetVerts(Globals.g_verts);
                }
            }
            // Runs once after each Create. Each corner's UV is pulled half a texel inward to keep
            // neighbouring atlas regions from bleeding in. For example, a 256-wide texture with a
            // max U of 1 gives tx ≈ 0.00195.
            if (m_updateTexture)
            {
                m_updateTexture = false;
                if ((m_data.texture > -1) && (m_textureRegion > -1))
                {
                    DataTexture pTex = Globals.g_pAsset.GetTexture(m_data.texture);
                    if (pTex != null)
                    {
                        pTex.GetRegionCoords(m_textureRegion, Globals.g_textureCoords);
                        float tx = 0.0f;
                        float ty = 0.0f;
                        tx = 0.5f / pTex.GetWidth() * pTex.GetMaxU();
                        ty = 0.5f / pTex.GetHeight() * pTex.GetMaxU();
                        Globals.g_textureCoords[0] += tx;
                        Globals.g_textureCoords[1] -= ty;
                        Globals.g_textureCoords[2] -= tx;
                        Globals.g_textureCoords[3] -= ty;
                        Globals.g_textureCoords[4] += tx;
                        Globals.g_textureCoords[5] += ty;
                        Globals.g_textureCoords[6] -= tx;
                        Globals.g_textureCoords[7] += ty;

                        if (m_gfxQuad != null)
                        {
                            m_gfxQuad.SetTexture(pTex);
                            m_gfxQuad.SetTexCoords(Globals.g_textureCoords);
                        }
                    }
                }
            }
            // Alpha is pushed to the quad on every frame, including frames that skip the geometry
            // rebuild. Globals.g_color is reused as scratch for this.
            if (m_gfxQuad != null)
            {
                Globals.g_color.Set(1.0f, 1.0f, 1.0f, m_alpha);
                m_gfxQuad.SetColor(Globals.g_color);
            }
        }
        /// <summary>
        /// Registers with the world's entity drawer and draws nothing directly. The quad itself is
        /// drawn in DrawVerts.
        /// </summary>
        public override void Draw()
        {
            World pWorld = Globals.LevelManager_GetWorld();
            if (pWorld != null)
            {
                EntityDrawer pEntityDrawer = pWorld.GetEntityDrawer();
                if (pEntityDrawer != null)
                {
                    pEntityDrawer.RegisterEntity(this);
                }
            }
        }
        /// <summary>
        /// Returns the squared distance to the camera's position, taken from the same matrix row
        /// used for facing. It returns 0 when there is no camera.
        /// </summary>
        public override float GetSortingValue()
        {
            float ret = 0.0f;
            Camera pCam = Globals.LevelManager_GetCamera();
            if (pCam != null)
            {
                Matrix44 invMat = pCam.GetInvModelMatrix();
                OEVector3 autoPos = new OEVector3();
                autoPos.x = invMat.M[3, 0];
                autoPos.y = invMat.M[3, 1];
                autoPos.z = invMat.M[3, 2];
                ret = OEMaths.Vector3_Dist2(autoPos, m_position);
            }
            return ret;
        }
        /// <summary>
        /// Skips drawing when the template's texture can't be fetched, even if the quad exists.
        /// </summary>
        public override void DrawVerts()
        {
            DataTexture pTex = Globals.g_pAsset.GetTexture(m_data.texture);
            if (pTex != null)
            {
                if (m_gfxQuad != null)
                {
                    m_gfxQuad.Draw();
                }
            }
        }
        /// <summary>
        /// Copies the template and caps stateCount at the four keyframe slots. There is no lower
        /// bound here; a count of 0 is handled in Create.
        /// </summary>
        public void SetData(ParticleBillboardData pData)
        {
            m_data.CopyFrom(pData);
            if (m_data.stateCount > 4)
            {
                m_data.stateCount = 4;
            }
        }

        /// <summary>
        /// Dirty flags. m_update triggers a rebuild of the quad corners, and m_updateTexture
        /// triggers a reload of the region's UVs.
        /// </summary>
        protected bool m_update;
        protected bool m_updateTexture;
        /// <summary>
        /// Index of the current keyframe, not a count. It runs from 0 up to m_data.stateCount - 1.
        /// </summary>
        protected int m_stateCount;
        protected float m_time;
        protected float m_alpha;
        protected float m_rotation;
        protected int m_textureRegion;
        protected ParticleBillboardData m_data = new ParticleBillboardData();
        protected OEVector3 m_objRight = new OEVector3();
        protected OEVector3 m_objIn = new OEVector3();
        protected OEVector3 m_objUp = new OEVector3();
        protected OEVector3 m_position = new OEVector3();
        protected OEVector3 m_velocity = new OEVector3();
        protected OEVector2 m_sizeCoef = new OEVector2();

        private PSSGfxQuad m_gfxQuad;
    }

/// <summary>
/// Keyframe for a fire-track particle. It has a size coefficient, alpha and duration, but no
/// per-state velocity or rotation.
/// </summary>
public class ParticleFireTrackStateData
{
    public OEVector2 sizeCoef = new OEVector2();
    public float alpha;
    public float timeToNextState;
}

/// <summary>
/// Template for a fire-track particle. It uses the same keyframe layout and defaults as
/// ParticleBillboardData, with an added fireDirection vector.
/// </summary>
public class ParticleFireTrackData
{
    public ParticleFireTrackData()
    {
        for (int i = 0; i < 4; ++i)
        {
            state[i] = new ParticleFireTrackStateData();
        }
        Init();
    }
    public void Init()
    {
        stateCount = 2;
        texture = -1;
        region = -1;
        additive = false;
        position.Set(0.0f, 0.0f, 0.0f);
        gravity.Set(0.0f, 0.0f, 0.0f);
        size.Set(0.0f, 0.0f);
        fireDirection.Set(0.0f, 0.0f, 0.0f);
        for (int i = 0; i < 4; ++i)
        {
            state[i].sizeCoef.Set(0.0f, 0.0f);
            state[i].alpha = 0.0f;
            state[i].timeToNextState = 0.0f;
        }
    }

    /// <summary>
    /// Like the billboard template copy, this allocates new state entries each call, so no state
    /// object is shared with pData.
    /// </summary>
    public void CopyFrom(ParticleFireTrackData pData)
    {
        stateCount = pData.stateCount;
        texture = pData.texture;
        region = pData.region;
        additive = pData.additive;
        position = pData.position;
        gravity = pData.gravity;
        size = pData.size;
        fireDirection = pData.fireDirection;
        for (int i = 0; i < 4; ++i)
        {
            state[i] = new ParticleFireTrackStateData();
            state[i].sizeCoef = pData.state[i].sizeCoef;
            state[i].alpha = pData.state[i].alpha;
            state[i].timeToNextState = pData.state[i].timeToNextState;
        }
    }

    public int stateCount;
    public int texture;
    public int region;
    public bool additive;
    public OEVector3 position = new OEVector3();
    public OEVector3 gravity = new OEVector3();
    public OEVector2 size = new OEVector2();
    public OEVector3 fireDirection = new OEVector3();
    public ParticleFireTrackStateData[] state = new ParticleFireTrackStateData[4];
};

}

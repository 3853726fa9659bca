/*
 * Animates one raindrop falling for 0.75 seconds from a point offset from its own position, then
 * spawns a splash particle and kills itself. Update moves m_rainPosition toward the object's
 * position. It turns the quad to match the on-screen fall direction and rebuilds the quad's
 * texture coordinates and camera-facing vertices in shared Globals buffers. The world's entity
 * drawer registers the drop, and the sorting value is its squared distance from the camera.
 */
using System.Linq;

namespace TractorTrails
{
    public class RainDrop : WorldObject
    {
        /// <summary>
        /// m_dropTime holds the seconds fallen, up to m_dropTimeMax. The splash flag makes sure
        /// only one splash spawns.
        /// </summary>
        protected float						m_dropTime;
        protected float						m_dropTimeMax;
        protected bool						m_hasSpawnedSpash;

        /// <summary>
        /// Flags that request a vertex rebuild and a texture-coordinate rebuild. Both start set.
        /// </summary>
        protected bool						m_rainUpdate;
        protected bool						m_rainUpdateTexture;

        protected int						m_rainTexture;
        protected int						m_rainTextureRegion;

		/// <summary>
		/// Holds the quad's Z rotation and the current fall position, and is applied to the
		/// vertices.
		/// </summary>
		protected Matrix44					m_rainMat = new Matrix44(true);

        protected GarnoLio.OEVector3	m_objRight = new GarnoLio.OEVector3();
        protected GarnoLio.OEVector3	m_objIn = new GarnoLio.OEVector3();
        protected GarnoLio.OEVector3	m_objUp = new GarnoLio.OEVector3();

		/// <summary>
		/// Start point of the fall, current interpolated position, and the last computed screen
		/// angle.
		/// </summary>
		protected GarnoLio.OEVector3	m_rainFrom = new GarnoLio.OEVector3();		protected GarnoLio.OEVector3	m_rainPosition = new GarnoLio.OEVector3();		protected float m_rainAngle;
		private GarnoLio.PSSGfxQuad	m_gfxQuad;

        public RainDrop()
        {
            m_dropTime = 0.0f;
            m_dropTimeMax = 0.0f;

            m_rainUpdate = true;
            m_rainUpdateTexture = true;

            m_hasSpawnedSpash = false;

			Utils.Matrix44_SetIdentity(ref m_rainMat);

            m_rainTexture = 0;
            m_rainTextureRegion = 0;

            m_objRight.Set(0.0f, 0.0f, 0.0f);
            m_objIn.Set(0.0f, 0.0f, 0.0f);
            m_objUp.Set(0.0f, 0.0f, 0.0f);

			m_rainFrom.Set(0.0f, 0.0f, 0.0f);

			m_rainPosition.Set(0.0f, 0.0f, 0.0f);

			m_rainAngle = 0.0f;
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

        public override void Create()
        {
            base.Create();

            GarnoLio.OEVector3 v3Pos = new GarnoLio.OEVector3();
            GetPosition(out v3Pos);

            m_dropTime = 0.0f;
            m_dropTimeMax = 0.75f;
            // The fall starts 256, 128 and 512 units away on x, y and z from the object's
            // position.
            m_rainTexture = (int)AssetDefines.Texture.Generic;
            m_rainTextureRegion = 14;
            m_rainFrom = v3Pos;
			m_rainFrom.x += 256.0f;
			m_rainFrom.y += 128.0f;
			m_rainFrom.z += 512.0f;
        }

        public override void Update(float TElapse)
        {
            base.Update(TElapse);

            Camera pCamera = Globals.LevelManager_GetCamera();

            // Time advances only while the fall is unfinished. On reaching the end, time clamps,
            // the splash spawns once and Kill runs, but the drop is still placed this frame at
            // lerp 1, its own position.
            if (m_dropTime < m_dropTimeMax)
            {
                m_dropTime += TElapse;
                if (m_dropTime >= m_dropTimeMax)
                {
                    m_dropTime = m_dropTimeMax;

                    if (!m_hasSpawnedSpash)
                    {
                        SpawnRainSplash();

                        m_hasSpawnedSpash = true;
                    }

                    Kill();
                }

                GarnoLio.OEVector3 v3WorldPos = new GarnoLio.OEVector3();
                GetPosition(out v3WorldPos);

                // For example, after 0.3 s the lerp is 0.4, so the drop sits at the object's
                // position plus 0.6 times (256,128,512).
                float lerp = m_dropTime / m_dropTimeMax;
                m_rainPosition = m_rainFrom + (v3WorldPos - m_rainFrom) * lerp;

                {
                    // lets compute angle from camera
    				GarnoLio.OEVector3 from = new GarnoLio.OEVector3();
    				from.x = 0.0f;
    				from.y = 1.0f;
    				from.z = 0.0f;

    				GarnoLio.OEVector3 in2 = new GarnoLio.OEVector3();
    				in2.x = 0.0f;
    				in2.y = 0.0f;
    				in2.z = 1.0f;

                    // The angle between screen-up (0,1,0) and the on-screen fall direction,
                    // measured about z. When either screen component is zero, the previous angle
                    // (initially 0) is kept.
                    if (pCamera != null)
                    {
                        // default angle
                        GarnoLio.OEVector2 v2From = new GarnoLio.OEVector2();
                        pCamera.ConvertWorldToScreen(m_rainFrom, out v2From);

                        GarnoLio.OEVector2 v2WorldPos = new GarnoLio.OEVector2();
                        pCamera.ConvertWorldToScreen(v3WorldPos, out v2WorldPos);

                        GarnoLio.OEVector2 to = new GarnoLio.OEVector2();
                        to = v2WorldPos - v2From;

                        if (to.x != 0.0f && to.y != 0.0f)
                        {
                            GarnoLio.OEMaths.Vector2_Normalize(ref to);

                            GarnoLio.OEVector3 to2 = new GarnoLio.OEVector3();
                            to2.x = to.x;
                            to2.y = to.y;
                            to2.z = 0.0f;

                            m_rainAngle = Utils.GetAngleBetweenToVectors(from, to2, in2);
                        }
                    }

					Utils.Matrix44_RotateZ(ref m_rainMat, m_rainAngle);
                    // Position changes every frame during the fall, so m_rainUpdate forces a
                    // vertex rebuild.
                    Utils.Matrix44_SetPosition(ref m_rainMat, m_rainPosition);
                    m_rainUpdate = true;
                }
            }

            if (pCamera != null)
            {
                if (pCamera.IsUpdated())
                {
                    m_rainUpdate = true;
                }
            }

    		// TEXTURE UPDATE ////////////////////////
    		if (m_rainUpdateTexture)
    		{
    			// Uses the same half-texel inset as the other quads: half a texel scaled by max U,
    			// moving each corner's (u,v) pair.
    			GarnoLio.DataTexture pTexture = Globals.g_pAsset.GetTexture(m_rainTexture);
    			if (pTexture != null)
    			{
    				m_updateTexture = false;
    
    				if (m_rainTextureRegion > -1)
    				{
    					pTexture.GetRegionCoords(m_rainTextureRegion, Globals.g_textureCoords);
    
    					// compute half texel ratio
    					float deltaU = 0.0f;
    					float deltaV = 0.0f;
    
    					deltaU = (1.0f / pTexture.GetWidth()) * 0.5f * pTexture.GetMaxU();
    					deltaV = (1.0f / pTexture.GetHeight()) * 0.5f * pTexture.GetMaxU();
    					
    					Globals.g_textureCoords[0] += deltaU;
    					Globals.g_textureCoords[1] -= deltaV;
    
    					Globals.g_textureCoords[2] -= deltaU;
    					Globals.g_textureCoords[3] -= deltaV;
    
    					Globals.g_textureCoords[4] += deltaU;
    					Globals.g_textureCoords[5] += deltaV;
    					
    					Globals.g_textureCoords[6] -= deltaU;
    					Globals.g_textureCoords[7] += deltaV;

    					if (m_gfxQuad == null)
    					{
    						// The quad is created once with a white color, an identity matrix and
    						// alpha testing.
    						m_gfxQuad = new GarnoLio.PSSGfxQuad();
    						m_gfxQuad.SetTexture(pTexture);
								m_gfxQuad.SetColor(GarnoLio.OEColor4.White());
								m_gfxQuad.SetMatrix(Utils.Matrix44toMatrix4(Globals.g_idenMat));
								m_gfxQuad.EnableAlphaTest(true);
    					}

    					if (m_gfxQuad != null)
    					{
    						m_gfxQuad.SetTexCoords(Globals.g_textureCoords);
    					}
    				}
    			}
    		}

            // UPDATE ////////////////////////////////
            if (m_rainUpdate)
            {
                m_rainUpdate = false;

				if (pCamera != null)
				{
					// Row 3 of the inverse model matrix is the camera position and row 1 is up.
					// These yield the camera-facing right and up axes, which stay zero while no
					// camera exists.
					Matrix44 invMat = pCamera.GetInvModelMatrix();

					GarnoLio.OEVector3 v3ObjPos;
					GarnoLio.OEVector3 v3CamPos;
					GarnoLio.OEVector3 v3CamUp;
					GetPosition(out v3ObjPos);
					v3CamPos = new GarnoLio.OEVector3() { x = invMat.M[3, 0], y = invMat.M[3, 1], z = invMat.M[3, 2] };
					v3CamUp = new GarnoLio.OEVector3() { x = invMat.M[1, 0], y = invMat.M[1, 1], z = invMat.M[1, 2] };

					m_objIn = v3CamPos - v3ObjPos;
					GarnoLio.OEMaths.Vector3_Normalize(ref m_objIn);

					m_objRight = GarnoLio.OEMaths.Vector3_Cross(v3CamUp, m_objIn);
					m_objUp = GarnoLio.OEMaths.Vector3_Cross(m_objIn, m_objRight);
				}

				GarnoLio.OEVector3 v3RainPosition = new GarnoLio.OEVector3();           	GarnoLio.OEVector2 v2RainSize = new GarnoLio.OEVector2();           
				v3RainPosition.Set(0.0f, 0.0f, 0.0f);           	v2RainSize.Set(0.0f, 0.0f);           
				float rainWidth = 0.0f;           	float rainHeight = 0.0f;            
    			GarnoLio.DataTexture pTexture = Globals.g_pAsset.GetTexture(m_rainTexture);     
				// Real size of 12 by 32 over the source size, with no screen-scale division. For
				// example, a source of 24 by 64 with a region of 20 by 60 gives half sizes of 5
				// and 15.
				if (pTexture != null && m_rainTextureRegion > -1)             	{             		GarnoLio.OEVector2 v2RainOffset = pTexture.GetRegionOffset(m_rainTextureRegion);             		v3RainPosition.Set(v2RainOffset.x, v2RainOffset.y, 0.0f);             		v2RainSize.x = pTexture.GetRegionWidth(m_rainTextureRegion);             		v2RainSize.y = pTexture.GetRegionHeight(m_rainTextureRegion);             		rainWidth = (float)pTexture.GetRegionSourceWidth(m_rainTextureRegion);             		rainHeight = (float)pTexture.GetRegionSourceHeight(m_rainTextureRegion);           	}            	float rainRealWidth = 12.0f;           	float rainRealHeight = 32.0f;            	float rainRatioWidth = rainRealWidth / rainWidth;           	float rainRatioHeight = rainRealHeight / rainHeight;            
				float rainHalfWidth = (v2RainSize.x * rainRatioWidth) * 0.5f;				// HALF       
				float rainHalfHeight = (v2RainSize.y * rainRatioHeight) * 0.5f;		// HALF       
				v3RainPosition.x = v3RainPosition.x * rainRatioWidth;        
				v3RainPosition.y = v3RainPosition.y * rainRatioHeight;         
				// Corners are spread along m_objRight and m_objUp so the quad lies in the
				// camera-facing plane, in the order (-right,-up), (+right,-up), (-right,+up),
				// (+right,+up).
				Globals.g_verts[0] = v3RainPosition.x + m_objRight.x * -rainHalfWidth + m_objUp.x * -rainHalfHeight;
				Globals.g_verts[1] = v3RainPosition.y + m_objRight.y * -rainHalfWidth + m_objUp.y * -rainHalfHeight;
				Globals.g_verts[2] = v3RainPosition.z + m_objRight.z * -rainHalfWidth + m_objUp.z * -rainHalfHeight;            
				Globals.g_verts[3] = v3RainPosition.x + m_objRight.x * rainHalfWidth + m_objUp.x * -rainHalfHeight;
				Globals.g_verts[4] = v3RainPosition.y + m_objRight.y * rainHalfWidth + m_objUp.y * -rainHalfHeight;
				Globals.g_verts[5] = v3RainPosition.z + m_objRight.z * rainHalfWidth + m_objUp.z * -rainHalfHeight;            
				Globals.g_verts[6] = v3RainPosition.x + m_objRight.x * -rainHalfWidth + m_objUp.x * rainHalfHeight;
				Globals.g_verts[7] = v3RainPosition.y + m_objRight.y * -rainHalfWidth + m_objUp.y * rainHalfHeight;
				Globals.g_verts[8] = v3RainPosition.z + m_objRight.z * -rainHalfWidth + m_objUp.z * rainHalfHeight;            
				Globals.g_verts[9] = v3RainPosition.x + m_objRight.x * rainHalfWidth + m_objUp.x * rainHalfHeight;
				Globals.g_verts[10] = v3RainPosition.y + m_objRight.y * rainHalfWidth + m_objUp.y * rainHalfHeight;
				Globals.g_verts[11] = v3RainPosition.z + m_objRight.z * rainHalfWidth + m_objUp.z * rainHalfHeight;
				// m_rainMat then rotates and places each corner before the buffer goes to the
				// quad.
				for (int i = 0; i < 12; i += 3)             	{             		Utils.Matrix44_ApplyFloat3(m_rainMat, ref Globals.g_verts[i + 0], ref Globals.g_verts[i + 1], ref Globals.g_verts[i + 2]);             	}            	            	if (m_gfxQuad != null)            	{            		m_gfxQuad.SetVerts(Globals.g_verts);            	}
            }
        }

        public override void Draw()
        {
			base.Draw();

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

        public override void DrawDebug()
        {
			base.DrawDebug();
        }

		public override void DrawVerts()
		{
			// Draws only when the texture is found and the quad has been created.
			base.DrawVerts();

			GarnoLio.DataTexture pTexture = Globals.g_pAsset.GetTexture(m_rainTexture);

			if (pTexture != null && m_gfxQuad != null)
			{
				m_gfxQuad.Draw();
			}
		}

		public override float GetSortingValue()
		{
			// Stays 0 without a camera; otherwise it is the squared distance from the camera to
			// the drop's current position.
			float sortingValue = 0.0f;

			Camera pCamera = Globals.LevelManager_GetCamera();
			if (pCamera != null)
			{
				Matrix44 invMat = pCamera.GetInvModelMatrix();

				sortingValue = GarnoLio.OEMaths.Vector3_Dist2(new GarnoLio.OEVector3() { x = invMat.M[3, 0], y = invMat.M[3, 1], z = invMat.M[3, 2] }, m_rainPosition);
			}

			return sortingValue;
		}

        public override WorldObjectType GetWorldObjectType()
        {
            return WorldObjectType.RainDrop;
        }

		protected void SpawnRainSplash()
		{
			ParticleManager pParticleManager = null;

			World pWorld = Globals.LevelManager_GetWorld();
			if (pWorld != null)
			{
				pParticleManager = pWorld.GetParticleManager();
			}

			if (pParticleManager != null)
			{
				GarnoLio.OEVector3 v3Position = new GarnoLio.OEVector3();

				GetPosition(out v3Position);

				// Reuses the shared Globals particle record, reset by Init before each fill.
				ParticleBillboardData particleData = Globals.g_particleBillboardData;

				particleData.Init();
				particleData.stateCount = 2;
				particleData.texture = (int)AssetDefines.Texture.Generic;
				particleData.region = 15;
				particleData.position = v3Position;
				particleData.gravity.Set(0.0f, 0.0f, 0.0f);
				particleData.size.Set(32.0f, 32.0f);

				// State 0 starts at 0.4 of the 32-unit size, fully opaque, and lasts 0.2 s. State
				// 1 has a size coefficient of 0.8 and an alpha of 0.
				particleData.state[0].sizeCoef.Set(0.4f, 0.4f);
				particleData.state[0].alpha = 1.0f;
				particleData.state[0].velocity.Set(0.0f, 0.0f, 0.0f);
				particleData.state[0].rotation = 0.0f;
				particleData.state[0].timeToNextState = 0.2f;

				particleData.state[1].sizeCoef.Set(0.8f, 0.8f);
				particleData.state[1].alpha = 0.0f;

				pParticleManager.SpawnBillboard(particleData);
			}
		}
    }
}

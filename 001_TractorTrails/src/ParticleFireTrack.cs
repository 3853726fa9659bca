namespace TractorTrails
{
	public class ParticleFireTrack : Particle
	{
		protected bool m_update;
		protected bool m_updateTexture;
		
		protected int m_stateCount;
		protected float m_time;
		
		protected float m_alpha;
		
		protected float m_rotation;
		protected int m_textureRegion;
		protected float m_tick;
		
		protected float m_swaySpeed;
		protected float m_swaySpeedTime;
		
		protected float m_heightCoef;
		protected float m_fireDirectionPower;
		
		protected ParticleFireTrackData m_data = new ParticleFireTrackData();
		
		protected GarnoLio.OEVector3 m_objRight = new GarnoLio.OEVector3();
		protected GarnoLio.OEVector3 m_objIn = new GarnoLio.OEVector3();
		protected GarnoLio.OEVector3 m_objUp = new GarnoLio.OEVector3();
		
		protected GarnoLio.OEVector3 m_position = new GarnoLio.OEVector3();
		protected GarnoLio.OEVector3 m_velocity = new GarnoLio.OEVector3();
		protected GarnoLio.OEVector2 m_sizeCoef = new GarnoLio.OEVector2();
		
#if PLATFORM_PSS
		private GarnoLio.PSSGfxQuad m_gfxQuad;
#endif
		
		public ParticleFireTrack()
		{
			Init();
			
#if PLATFORM_PSS
			m_gfxQuad = null;
#endif
		}
	
		public override void Dispose()
		{
#if PLATFORM_PSS
			if (m_gfxQuad != null) {
				m_gfxQuad.Dispose();
				m_gfxQuad = null;
			}
#endif
			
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
			
			m_tick = 0.0f;
			
			m_swaySpeed = 0.0f;
			m_swaySpeedTime = 0.0f;
			
			m_heightCoef = 0.0f;
			m_fireDirectionPower = 0.0f;
		}
		
		public override void Create()
		{
			m_textureRegion = m_data.region;
			m_updateTexture = true;

			m_position = m_data.position;
			
			m_swaySpeed = 8 + GarnoLio.OEMaths.Rand() * 16;
			m_swaySpeedTime = GarnoLio.OEMaths.Rand() * 0.05f;

			m_heightCoef = 1;
			m_fireDirectionPower = GarnoLio.OEMaths.Rand() * 8;
			
#if PLATFORM_PSS
			if (m_gfxQuad == null) {
				m_gfxQuad = new GarnoLio.PSSGfxQuad();
				
				m_gfxQuad.SetMatrix(Utils.Matrix44toMatrix4(Globals.g_idenMat));
			}
#endif
			
			if (m_data.stateCount == 0) {
				Kill();
			}
		}
		
		public override void Update(float TElapse)
		{
			float perc = 0.0f;
			bool maxTimeReached = false;
			
			if (m_stateCount < m_data.stateCount - 1) {
				m_time += TElapse;
				
				if (m_time > m_data.state[m_stateCount].timeToNextState) {
					m_time = m_data.state[m_stateCount].timeToNextState;
					maxTimeReached = true;
				}
				
				if (m_data.state[m_stateCount].timeToNextState > 0) {
					perc = m_time/m_data.state[m_stateCount].timeToNextState;
				}
				
				m_velocity += m_data.gravity * TElapse;
				m_position += m_velocity * TElapse;
				
				m_sizeCoef = m_data.state[m_stateCount].sizeCoef + (m_data.state[m_stateCount+1].sizeCoef - m_data.state[m_stateCount].sizeCoef) * perc;
				m_alpha = m_data.state[m_stateCount].alpha + (m_data.state[m_stateCount+1].alpha - m_data.state[m_stateCount].alpha) * perc;
				
				m_update = true;
				
				if (maxTimeReached) {
					m_time = 0;
					m_stateCount++;
					
					if (m_stateCount >= m_data.stateCount - 1) {
						Kill();
					}
				}
			}
			
			GarnoLio.OEVector3 sway = new GarnoLio.OEVector3();
			sway.Set(0, 0, 0);
			
			m_swaySpeedTime -= TElapse;
			if (m_swaySpeedTime <= 0) {
				m_swaySpeedTime = GarnoLio.OEMaths.Rand() * 0.05f;
				m_swaySpeed = 8 + GarnoLio.OEMaths.Rand() * 16;
				m_fireDirectionPower = GarnoLio.OEMaths.Rand() * 8;
			}
			
			m_tick += TElapse * m_swaySpeed;
			float tickCoef = GarnoLio.OEMaths.Sin(m_tick);
			
			sway.x = tickCoef * 4 + m_data.fireDirection.x * m_fireDirectionPower;
			sway.y = tickCoef * 4 + m_data.fireDirection.y * m_fireDirectionPower;
			sway.z = 0;
				
			m_heightCoef -= TElapse * 0.25f;
			if (m_heightCoef <= 0) {
				m_heightCoef = 0;
			}
			
			Camera camera = Globals.LevelManager_GetCamera();
			if (camera != null && camera.IsUpdated()) {
				m_update = true;
			}
			
			if (m_update) {
				m_update = false;
				
				if (camera != null) {
					Matrix44 m = camera.GetInvModelMatrix();
					GarnoLio.OEVector3 camPos = new GarnoLio.OEVector3();
					GarnoLio.OEVector3 up = new GarnoLio.OEVector3();
					
					camPos.x = m.M[3,0];
					camPos.y = m.M[3,1];
					camPos.z = m.M[3,2];
					
					up.x = GarnoLio.OEMaths.Sin(3.1415927f - m_rotation);
					up.y = -GarnoLio.OEMaths.Cos(3.1415927f - m_rotation);
					up.z = 0;
					
					m_objIn = camPos - m_position;
					GarnoLio.OEMaths.Vector3_Normalize(ref m_objIn);
					m_objRight = GarnoLio.OEMaths.Vector3_Cross(up, m_objIn);
					m_objUp = GarnoLio.OEMaths.Vector3_Cross(m_objIn, m_objRight);
				}
				
				float texW = 0.0f;
				float texH = 0.0f;
				float sourceW = 0.0f;
				float sourceH = 0.0f;
				
				if (m_data.texture > -1 && m_textureRegion > -1) {
					GarnoLio.DataTexture pTexture = Globals.g_pAsset.GetTexture(m_data.texture);
					if (pTexture != null) {
						texW = pTexture.GetRegionWidth(m_textureRegion);
						texH = pTexture.GetRegionHeight(m_textureRegion);
						sourceW = pTexture.GetRegionSourceWidth(m_textureRegion);
						sourceH = pTexture.GetRegionSourceHeight(m_textureRegion);
					}
				}
				
				float width = m_data.size.x * m_sizeCoef.x;
				float height = m_data.size.y * m_sizeCoef.y;
				float sizeCoefX = width / sourceW;
				float sizeCoefY = height / sourceH;
				
				float w = texW * sizeCoefX * 0.5f;
				float h = m_heightCoef * texH * sizeCoefY;
				
				Globals.g_verts[0] = m_position.x + m_objRight.x * -w + m_objUp.x;
				Globals.g_verts[1] = m_position.y + m_objRight.y * -w + m_objUp.y;
				Globals.g_verts[2] = m_position.z + m_objRight.z * -w + m_objUp.z;
				Globals.g_verts[3] = m_position.x + m_objRight.x * w + m_objUp.x;
				Globals.g_verts[4] = m_position.y + m_objRight.y * w + m_objUp.y;
				Globals.g_verts[5] = m_position.z + m_objRight.z * w + m_objUp.z;
				Globals.g_verts[6] = m_position.x + m_objRight.x * -w + m_objUp.x * h + m_objRight.x * sway.x;
				Globals.g_verts[7] = m_position.y + m_objRight.y * -w + m_objUp.y * h + m_objRight.y * sway.y;
				Globals.g_verts[8] = m_position.z + m_objRight.z * -w + m_objUp.z * h + m_objRight.z * sway.z;
				Globals.g_verts[9] = m_position.x + m_objRight.x * w + m_objUp.x * h + m_objRight.x * sway.x;
				Globals.g_verts[10] = m_position.y + m_objRight.y * w + m_objUp.y * h + m_objRight.y * sway.y;
				Globals.g_verts[11] = m_position.z + m_objRight.z * w + m_objUp.z * h + m_objRight.z * sway.z;
				
#if PLATFORM_PSS
				if (m_gfxQuad != null) {
					m_gfxQuad.SetVerts(Globals.g_verts);
				}
#endif
			}

			if (m_updateTexture) {
				m_updateTexture = false;
				
				if (m_data.texture > -1 && m_textureRegion > -1) {
					GarnoLio.DataTexture pTexture = Globals.g_pAsset.GetTexture(m_data.texture);
					if (pTexture != null) {
						pTexture.GetRegionCoords(m_textureRegion, Globals.g_textureCoords);
						
						float halfPixelW = 0;
						float halfPixelH = 0;
						
						halfPixelW = 0.5f / pTexture.GetWidth() * pTexture.GetMaxU();
						halfPixelH = 0.5f / pTexture.GetHeight() * pTexture.GetMaxU();
						
						Globals.g_textureCoords[0] += halfPixelW;
						Globals.g_textureCoords[1] -= halfPixelH;
						Globals.g_textureCoords[2] -= halfPixelW;
						Globals.g_textureCoords[3] -= halfPixelH;
						Globals.g_textureCoords[4] += halfPixelW;
						Globals.g_textureCoords[5] += halfPixelH;
						Globals.g_textureCoords[6] -= halfPixelW;
						Globals.g_textureCoords[7] += halfPixelH;
						
#if PLATFORM_PSS
						if (m_gfxQuad != null) {
							m_gfxQuad.SetTexture(pTexture);
							m_gfxQuad.SetTexCoords(Globals.g_textureCoords);
						}
#endif
					}
				}
			}
			
#if PLATFORM_PSS
			if (m_gfxQuad != null) {
				Globals.g_color.Set(1, 1, 1, m_alpha);
				m_gfxQuad.SetColor(Globals.g_color);
			}
#endif
		}
		
		public override void Draw()
		{
			World world = Globals.LevelManager_GetWorld();
			if (world != null) {
				EntityDrawer pDrawer = world.GetEntityDrawer();
				if(pDrawer != null) {
					pDrawer.RegisterEntity(this);
				}
			}
		}
		
		public override float GetSortingValue()
		{
			float store = 0;
			Camera camera = Globals.LevelManager_GetCamera();
			if (camera != null) {
				Matrix44 m = camera.GetInvModelMatrix();
				store = GarnoLio.OEMaths.Vector3_Dist2(new GarnoLio.OEVector3() {x = m.M[3,0], y = m.M[3,1], z = m.M[3,2]}, m_position);
			}
		
			return store;
		}
		
		public override void DrawVerts()
		{
			GarnoLio.DataTexture pTexture = Globals.g_pAsset.GetTexture(m_data.texture);
			if (pTexture != null){			
#if PLATFORM_PSS
				if (m_gfxQuad != null) {
					m_gfxQuad.Draw();
				}
#endif
			}
		}
		
		public void SetData(ParticleFireTrackData pData)
		{
			m_data.CopyFrom(pData);
			
			if (m_data.stateCount > 4)
			{
				m_data.stateCount = 4;
			}
		}
	}
}

namespace TractorTrails
{
	public class ParticleFlatData
	{
		public int stateCount;
		public int layer;
		public int texture;
		public int region;
		
		public GarnoLio.OEVector2 position = new GarnoLio.OEVector2();
		public GarnoLio.OEVector2 gravity = new GarnoLio.OEVector2();
		
		public float[] timeMax = new float[3];
		
		public GarnoLio.OEVector2[] velocity = new GarnoLio.OEVector2[3];
		public GarnoLio.OEVector2[] size = new GarnoLio.OEVector2[4];
		public float[] rotation = new float[4];
		public float[] alpha = new float[4];

		public ParticleFlatData()
		{
			Init();
		}

		public void Init()
		{
			stateCount = 2;
			layer = 0;
			texture = -1;
			region = -1;
			
			position.Set(0, 0);
			gravity.Set(0, 0);
			
			for (int i=0; i<3; i++)
			{
				timeMax[i] = 0;
				velocity[i].Set(0, 0);
			}
			
			for (int i=0; i<4; i++)
			{
				size[i].Set(0, 0);
				rotation[i] = 0;
				alpha[i] = 0;
			}
		}

		public void CopyFrom(ParticleFlatData pData)
		{
			stateCount = pData.stateCount;
			layer = pData.layer;
			texture = pData.texture;
			region = pData.region;

			position = pData.position;
			gravity = pData.gravity;
			
			for (int i = 0; i < 3; i++)
			{
				timeMax[i] = pData.timeMax[i];
				velocity[i] = pData.velocity[i];
			}

			for (int i = 0; i < 4; i++)
			{
				size[i] = pData.size[i];
				rotation[i] = pData.rotation[i];
				alpha[i] = pData.alpha[i];
			}
		}
	}

	public class ParticleFlat : Particle
	{
		protected bool m_update;
		protected bool m_updateTexture;
		
		protected int m_stateCount;
		protected float m_time;
		
		protected float m_alpha;
		
		protected float m_rotation;
		protected int m_textureRegion;
		
		protected bool m_hasExternalMat;
		
		protected ParticleFlatData m_data = new ParticleFlatData();
		
		protected GarnoLio.OEVector2 m_position = new GarnoLio.OEVector2();
		protected GarnoLio.OEVector2 m_velocity = new GarnoLio.OEVector2();
		protected GarnoLio.OEVector2 m_size = new GarnoLio.OEVector2();
		protected GarnoLio.OEMatrix43 m_externalMat = new GarnoLio.OEMatrix43(true);
		
#if PLATFORM_PSS
		private GarnoLio.PSSGfxQuad m_gfxQuad;
#endif
		
		public ParticleFlat()
		{
			Init();
			
#if PLATFORM_PSS
			m_gfxQuad = null;
#endif
		}
	
		public override void Dispose()
		{
			base.Dispose();
		}
		
		public override void Init()
		{
			m_update = true;
			m_updateTexture = false;
			
			m_stateCount = 0;
			m_time = 0;
			
			m_position.Set(0, 0);
			m_velocity.Set(0, 0);
			m_size.Set(0, 0);
			
			m_alpha = 0;
			
			m_rotation = 0;
			m_textureRegion = -1;
			
			GarnoLio.OEMaths.Matrix43_SetIdentity(ref m_externalMat);
			m_hasExternalMat = false;
		}
		
		public override void Create()
		{
			m_textureRegion = m_data.region;
			m_updateTexture = true;
			
			m_position = m_data.position;
			m_velocity = m_data.velocity[0];
			
#if PLATFORM_PSS
			if (m_gfxQuad == null) {
				m_gfxQuad = new GarnoLio.PSSGfxQuad();
				
				m_gfxQuad.SetMatrix(Utils.Matrix44toMatrix4(Globals.g_idenMat));
			}
#endif
		}
		
		public override void Update(float TElapse)
		{
			float perc = 0.0f;
			bool maxTimeReached = false;
			
			if (m_stateCount < m_data.stateCount - 1) {
				m_time += TElapse;
				
				if (m_time > m_data.timeMax[m_stateCount]) {
					m_time = m_data.timeMax[m_stateCount];
					maxTimeReached = true;
				}
				
				if (m_data.timeMax[m_stateCount] > 0) {
					perc = m_time/m_data.timeMax[m_stateCount];
				}
				
				m_velocity += m_data.gravity * TElapse;
				m_position += m_velocity * TElapse;
				
				m_size = m_data.size[m_stateCount] + (m_data.size[m_stateCount+1] - m_data.size[m_stateCount]) * perc;
				m_rotation = m_data.rotation[m_stateCount] + (m_data.rotation[m_stateCount+1] - m_data.rotation[m_stateCount]) * perc;
				m_alpha = m_data.alpha[m_stateCount] + (m_data.alpha[m_stateCount+1] - m_data.alpha[m_stateCount]) * perc;
				
				m_update = true;
				
				if (maxTimeReached) {
					m_time = 0;
					m_stateCount++;
					
					if (m_stateCount >= m_data.stateCount - 1) {
						Kill();
					} else {
						m_velocity = m_data.velocity[m_stateCount];
					}
				}
			}
			
			if (m_update) {
				m_update = false;
				
				float screenScaleFactor = GameUtils.GetScreenScaleFactor();
				
				float texW = 0.0f;
				float texH = 0.0f;
				
				if (m_data.texture > -1 && m_textureRegion > -1) {
					GarnoLio.DataTexture pTexture = Globals.g_pAsset.GetTexture(m_data.texture);
					if (pTexture != null) {
						texW = pTexture.GetRegionWidth(m_textureRegion) / screenScaleFactor;
						texH = pTexture.GetRegionHeight(m_textureRegion) / screenScaleFactor;
					}
				}
				
				float w = m_size.x * texW * 0.5f;
				float h = m_size.y * texH * 0.5f;
								
				Globals.g_verts[0] = -w;
				Globals.g_verts[1] = -h;
				Globals.g_verts[2] = 0;
				Globals.g_verts[3] = w;
				Globals.g_verts[4] = -h;
				Globals.g_verts[5] = 0;
				Globals.g_verts[6] = -w;
				Globals.g_verts[7] = h;
				Globals.g_verts[8] = 0;
				Globals.g_verts[9] = w;
				Globals.g_verts[10] = h;
				Globals.g_verts[11] = 0;
				
				GarnoLio.OEMatrix43 addMat = new GarnoLio.OEMatrix43(true);
				
				if (m_hasExternalMat) {
					GarnoLio.OEMatrix43 flatMat = new GarnoLio.OEMatrix43(true);
					GarnoLio.OEMaths.Matrix43_RotateZ(ref flatMat, m_rotation);
					GarnoLio.OEMaths.Matrix43_SetPosition(ref flatMat, m_position);
					Utils.Matrix43_MultMatrix43(ref addMat, m_externalMat, flatMat);
				} else {
					GarnoLio.OEMaths.Matrix43_RotateZ(ref addMat, m_rotation);
					GarnoLio.OEMaths.Matrix43_SetPosition(ref addMat, m_position);
				}
				
				for (int i=0; i<12; i+=3){					
					Utils.Matrix43_ApplyFloat3(addMat,ref Globals.g_verts[i],ref Globals.g_verts[i+1],ref Globals.g_verts[i+2]);
				}
				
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
							m_gfxQuad.SetTexCoords(Globals.g_textureCoords);
						}
#endif
					}
				}
			}
			
#if PLATFORM_PSS
			if (m_gfxQuad != null) {
				GarnoLio.OEColor4 color = new GarnoLio.OEColor4();
				color.Set(1, 1, 1, m_alpha);
				m_gfxQuad.SetColor(color);
			}
#endif
		}
		
		public override void Draw2D(int layer)
		{
			if (layer == m_data.layer) {
				GarnoLio.DataTexture pTexture = Globals.g_pAsset.GetTexture(m_data.texture);
				if (pTexture != null){
#if PLATFORM_PSS
					if (m_gfxQuad != null) {
						m_gfxQuad.SetTexture(pTexture);
						
						m_gfxQuad.Draw();
					}
#endif
				}
			}
		}
		
		public void SetData(ParticleFlatData pData)
		{
			m_data.CopyFrom(pData);
			
			if (m_data.stateCount > 4)
			{
				m_data.stateCount = 4;
			}
		}
		
		public void SetExternalMatrix(GarnoLio.OEMatrix43 pMat)
		{
			m_externalMat = pMat;
			m_hasExternalMat = true;
		}
	}
}

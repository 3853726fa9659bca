/*
 * Animates drifting cloud particles for the profile screen through the frontend particle manager,
 * tracking at most four clouds by particle index. Update counts down a spawn timer and spawns one
 * cloud into a free slot once it reaches zero, cycling through three cloud texture regions. Each
 * frame it then pins the live clouds to this panel's matrix, frees slots whose particle has gone,
 * and finds the next free slot. Dispose kills any clouds still alive.
 */
using GarnoLio;

namespace TractorTrails
{
	public class ProfileCloudPanel : UIPanel
	{
		public ProfileCloudPanel() 
		{
			// A value of -1 marks an empty slot. Starting with m_particleHead at 0 lets the first
			// cloud spawn on the first Update.
			for (int i = 0; i < 4; ++i) 
			{
				m_particleIdx[i] = -1;
			}
			
	        m_particleHead = 0;
			m_spawnTime = 0.0f;
			m_cloudRegion = 0;
		}

		public override void Dispose()
		{
			FrontendManager frontendManager = Globals.g_pFrontendManager;
			if (frontendManager != null) 
			{
				ParticleManager partMan = frontendManager.GetParticleManager();
				if (partMan != null) 
				{
					for (int i = 0; i < 4; ++i) 
					{
						// Only slots that still hold an index are killed, so clouds do not outlive
						// the panel.
						if (m_particleIdx[i] > -1)
						{
							ParticleFlat part = (ParticleFlat)partMan.GetParticle(m_particleIdx[i]);
							if (part != null) 
							{
								part.Kill();
							}
						}
					}
				}
			}
			
			base.Dispose();
		}

		public override void Create()
		{
		}
		
		public override void Update(float TElapse)
		{
			base.Update(TElapse);
			
			float fScreenScaleFactor = GameUtils.GetScreenScaleFactor();
			
			FrontendManager frontendManager = Globals.g_pFrontendManager;
			if (frontendManager == null)
				return;			
			
			ParticleManager partMan = frontendManager.GetParticleManager();
			if (partMan == null)
				return;

			// The timer is clamped at zero rather than going negative. If all four slots are full,
			// it waits at zero, and the next cloud spawns on the first frame a slot frees up.
			m_spawnTime -= TElapse;

			if (m_spawnTime <= 0.0f) 
			{
				m_spawnTime = 0.0f;
			}
			if ((m_particleHead != -1) && m_spawnTime == 0.0f) 
			{
				m_spawnTime = 5.0f;
				
				ParticleFlatData partData = Globals.g_particleFlatData;
				
				// The particle data is a shared global, so it is reset with Init before each spawn
				// to clear values left over from earlier uses.
				partData.Init();	
				
				partData.layer = GameDefines.LAYER_UI_FOREGOUND1;
				
				int[] region = new int[3]
				{
					(int)AssetDefines.UIFrontendA_TextureRegion.Cloud1,
					(int)AssetDefines.UIFrontendA_TextureRegion.Cloud2,
					(int)AssetDefines.UIFrontendA_TextureRegion.Cloud3,
				};
				
				partData.stateCount = 4;
				partData.texture = (int)AssetDefines.Texture.UIFrontendA;
				partData.region = region[m_cloudRegion];
				
				// The region index cycles 0, 1, 2, 0, so consecutive clouds use different cloud
				// images.
				m_cloudRegion = ((m_cloudRegion + 1) % 3);
				
				if (m_pParent != null) 
				{
					// With Rand() at 0.5 and a scale of 1, x comes to -32 + 128 = 96. For y, with
					// a parent height of 960 and Rand() at 0.25, the cloud lands at 960 - 160 + 40
					// = 840, inside the top 160-unit band.
					partData.position.x = (-32.0f + (256.0f * OEMaths.Rand())) * fScreenScaleFactor;
					partData.position.y = m_pParent.GetHeight() - 160.0f * fScreenScaleFactor + OEMaths.Rand()* (160.0f * fScreenScaleFactor);
				}
				
				// With Rand() at 0.5, the horizontal velocity is 8 + 8 = 16. The same velocity is
				// applied to every state, so the cloud drifts at a steady speed.
				float clouldVeloX = 8.0f + (OEMaths.Rand() * 16.0f);

				partData.gravity.Set(0.0f, 0.0f);
					
				partData.size[0].Set(1.0f * fScreenScaleFactor, 1.0f * fScreenScaleFactor);
				// Across the four states, alpha runs 0, 1, 1, 0: a short fade in, a long 16 to 32
				// second hold, a short fade out, then invisible. The last state's time is left as
				// Init set it.
				partData.alpha[0] = 0.0f;
				partData.timeMax[0] = 1.0f + OEMaths.Rand() * 1.0f;
				partData.velocity[0].x = clouldVeloX;
				
				partData.size[1].Set(1.0f * fScreenScaleFactor, 1.0f * fScreenScaleFactor);
				partData.alpha[1] = 1.0f;
				partData.timeMax[1] = 16.0f + OEMaths.Rand() * 16.0f;
				partData.velocity[1].x = clouldVeloX;
				
				partData.size[2].Set(1.0f * fScreenScaleFactor, 1.0f * fScreenScaleFactor);
				partData.alpha[2] = 1.0f;
				partData.timeMax[2] = 1.0f + OEMaths.Rand() * 1.0f;
				partData.velocity[2].x = clouldVeloX;
				
				partData.size[3].Set(1.0f * fScreenScaleFactor, 1.0f * fScreenScaleFactor);
				partData.alpha[3] = 0.0f;
					
				m_particleIdx[m_particleHead] = partMan.SpawnFlat(partData);
				// The head is set to -1 after each spawn and is searched for again at the end of
				// this Update.
				m_particleHead = -1;
			}
						
			for (int i = 0; i < 4; ++i) 
			{
				if (m_particleIdx[i] > -1)
				{
					ParticleFlat part = (ParticleFlat)partMan.GetParticle(m_particleIdx[i]);
					if (part != null)  
					{
						// The external matrix is set again every frame so the clouds follow any
						// movement of this panel.
						part.SetExternalMatrix(m_mat);
					} else {
						// The manager no longer returns a particle for this index, so the slot is
						// treated as free.
						m_particleIdx[i] = -1;
					}
				}
			}
			
			if (m_particleHead == -1) 
			{
				// The first empty slot becomes the next spawn target. If none is empty, the head
				// stays at -1 and spawning pauses.
				for (int i = 0; i < 4; ++i) 
				{
					if (m_particleIdx[i] == -1) 
					{
						m_particleHead = i;
						break;
					}
				}
			}
		}
		
		public override void UpdateMatrix()
		{
			// update local model matrix
			OEVector3 pos = new OEVector3();
			pos.Set(0.0f, 0.0f, 0.0f);
			OEMatrix43 tempMat = new OEMatrix43(true);
			if (m_pParent != null) 
			{
				// The offset is zero, so the clouds are placed in the parent's own space.
				OEMaths.Matrix43_SetPosition(ref tempMat, pos);
				Utils.Matrix43_MultMatrix43(ref m_mat, tempMat, m_pParent.GetMatrix());
			}		
		}

		/// <summary>
		/// Holds the index of the next free slot, or -1 while all slots are full or a spawn has
		/// just happened.
		/// </summary>
		protected int m_particleHead;
		protected int[] m_particleIdx = new int[4];
		/// <summary>
		/// Counts down the seconds until the next cloud may spawn. It is reset to 5 on every spawn.
		/// </summary>
		protected float m_spawnTime;
		protected int m_cloudRegion;		
	}
}

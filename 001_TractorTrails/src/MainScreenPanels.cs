/*
 * Drives two panels of the main screen. MainTitlePanel shows one title sprite at 25% of the
 * parent's width and 80% of its height. It eases toward a target position, moves its scale toward
 * 1 or 0.75, and adds a short sine pulse. The first pulse starts after 2 seconds and the pulse
 * repeats every 10 seconds. MainCloudPanel spawns a flat cloud particle every 5 seconds into a
 * free slot, cycling through three texture regions. Each frame it hands its matrix to every live
 * particle. Both panels form their matrix as a translation times the parent's matrix.
 */
using GarnoLio;

namespace TractorTrails
{
	/**********/
	/* TITLE */
	/**********/
	public class MainTitlePanel : UIPanel
	{
		protected GameObjectSprite			m_pTitle;

		protected OEVector3					m_currentPosition;
		protected OEVector3					m_moveTo;

		protected bool						m_bigScale;
		protected float						m_scale;

		/// <summary>
		/// Seconds until the next pulse starts; starts at 2.0 and resets to 10.0 each time it runs
		/// out.
		/// </summary>
		protected float						m_bounceTimeDelay;
		protected bool						m_bounceOn;
		protected float						m_tick;
		/// <summary>
		/// Pulse strength from 0 to 1, which scales the sine wobble. It starts at 0.1, so the panel
		/// first fades that small amount out.
		/// </summary>
		protected float						m_bounceCoef;

		public MainTitlePanel():
			base()
		{
			m_pTitle = null;
			m_currentPosition.Set(0.0f, 0.0f, 0.0f);
			m_moveTo.Set(0.0f, 0.0f, 0.0f);

			m_bigScale=true;
			m_scale=1.0f;

			m_bounceTimeDelay=2.0f;
			m_bounceOn=false;
			m_tick=0;
			m_bounceCoef=0.1f;
		}
		public override void Dispose()
		{
			if(m_pTitle!=null)
			{
				MelbeTor.Engine.ObjectDestroy(m_pTitle);
				m_pTitle=null;
			}

			base.Dispose();
		}

		public override void Create()
		{
			if(m_pTitle==null)
			{
				m_pTitle = MelbeTor.Engine.ObjectSpawnSprite(Globals.g_pAsset.GetTexture(Constants.TEXTURE_MAIN), eObjectCategory.UI, Constants.TOUCHABLE_FLAG_ANY, 0);
				m_pTitle.SetDisplayedRegion(Constants.TITLE_ADDICTIVE_WATER, true);

				m_pTitle.SetApplyHalfTexelFix( true );

				GameUtils.ApplyGameObjectSpriteToScaleFactor(m_pTitle, Constants.TITLE_ADDICTIVE_WATER, 1.0f);
			}

			if(m_pParent!=null)
			{
				m_currentPosition.x = m_moveTo.x = m_pParent.GetWidth()*0.25f;
				m_currentPosition.y = m_moveTo.y = m_pParent.GetHeight()*0.8f;
			}

		}

		public override void Update(float TElapse)
		{
			// The countdown only runs while positive, and on expiry it resets to 10. This gives a
			// pulse trigger every 10 seconds after the first one at 2 seconds.
			if(m_bounceTimeDelay>0.0f)
			{
				m_bounceTimeDelay-=TElapse;
				if(m_bounceTimeDelay<=0.0f)
				{
					m_bounceTimeDelay=10.0f;
					m_bounceOn=true;
				}
			}

			// The sine phase advances at 20 radians per second.
			m_tick+=TElapse*20.0f;
			if(m_bounceOn==true)
			{
				// The strength rises at 2 per second up to 1, which takes 0.5 s from 0, then
				// switches off and falls at 2 per second back to 0.
				if(m_bounceCoef<1.0f)
				{
					m_bounceCoef+=TElapse*2.0f;
					if(m_bounceCoef>=1.0f)
					{
						m_bounceCoef=1.0f;
						m_bounceOn=false;
					}
					m_update=true;
				}
			}
			else
			{
				if(m_bounceCoef>0.0f)
				{
					m_bounceCoef-=TElapse*2.0f;
					if(m_bounceCoef<=0.0f) m_bounceCoef=0.0f;
					m_update=true;
				}
			}

			if(m_bigScale==true)
			{
				if(m_scale<1.0f)
				{
					m_scale+=TElapse;
					if(m_scale>=1.0f) m_scale=1.0f;
				}
			}
			else
			{
				if(m_scale>0.75f)
				{
					m_scale-=TElapse;
					if(m_scale<=0.75f) m_scale=0.75f;
				}
			}

			// Each frame covers a TElapse fraction of the remaining gap. At TElapse 0.016 that is
			// 1.6%, giving an exponential ease. Create sets both points equal, so the panel only
			// moves if m_moveTo changes.
			m_currentPosition = m_currentPosition+(m_moveTo-m_currentPosition)*TElapse;
			m_update=true;

			base.Update(TElapse);
		}
		public override void UpdateMatrix()
		{
			float screenScale = GameUtils.GetScreenScaleFactor();

			OEVector3 pos = new OEVector3();
			pos.Set(0.0f, 0.0f, 0.0f);

			OEMatrix43 matTran = new OEMatrix43(true);

			// Update mat
			if(m_pParent!=null)
			{
				OEMaths.Matrix43_SetPosition(ref matTran, m_currentPosition);

				Utils.Matrix43_MultMatrix43(ref m_mat, matTran, m_pParent.GetMatrix());
			}

			// Scale fix
			{
    			float sin = OEMaths.Sin(m_tick)*m_bounceCoef*0.015f;
    			float scale = 1.0f+sin;

    			// Overwrites the diagonal of m_mat, replacing whatever scale the parent product
    			// put there. Example: m_scale 1, coefficient 1 and sin 1 give 1.015.
    			m_mat.M[0,0]=m_mat.M[1,1]=scale*m_scale;
			}

			if(m_pTitle!=null)
			{
				// Update logo
				pos.x = 0.0f*screenScale;
				pos.y = 0.0f*screenScale;

				OEMaths.Matrix43_SetPosition(ref matTran, pos);
				Utils.Matrix43_MultMatrix43(m_pTitle, matTran, m_mat);
			}
		}
	}

	public class MainCloudPanel : UIPanel
	{
		/// <summary>
		/// Slot to fill on the next spawn, or -1 when no free slot has been chosen yet.
		/// </summary>
		protected int								m_particleHead;
		/// <summary>
		/// Particle-manager indices of the spawned clouds; -1 marks an empty slot.
		/// </summary>
		protected int[] 							m_particleIdx = new int[Constants.PARTICLE_MENU_PARTICLE_MAX];
		protected float								m_spawnTime;
		protected int								m_cloudRegion;

		public MainCloudPanel():
		base()
		{
			for(int i=0; i<Constants.PARTICLE_MENU_PARTICLE_MAX; i++)
			{
				m_particleIdx[i]=-1;
			}
			m_particleHead=0;
			m_spawnTime=0.0f;
			m_cloudRegion=0;
		}

		public override void Dispose()
		{
			FrontendManager frontend = Globals.g_pFrontendManager;
			if(frontend!=null)
			{
				ParticleManager particleManager = frontend.GetParticleManager();
				if(particleManager!=null)
				{
					for(int i=0; i<Constants.PARTICLE_MENU_PARTICLE_MAX; i++)
					{
						// Kills every cloud still alive so none outlives the panel.
						if(m_particleIdx[i]>-1)
						{
							ParticleFlat p = (ParticleFlat) particleManager.GetParticle( m_particleIdx[i] );
							if(p!=null) p.Kill();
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

			float screenScale = GameUtils.GetScreenScaleFactor();

			FrontendManager frontend = Globals.g_pFrontendManager;
			if(frontend==null) return;

			ParticleManager particleManager = frontend.GetParticleManager();
			if(particleManager==null) return;

			m_spawnTime-=TElapse;
			// Clamped to exactly zero so the equality test below can fire.
			if(m_spawnTime<=0.0f) m_spawnTime=0.0f;

			if( (m_particleHead!=-1) && m_spawnTime==0.0f)
			{
				m_spawnTime=5.0f;

				ParticleFlatData pData = Globals.g_particleFlatData;
				// The particle data object is shared through Globals, so Init clears values left
				// by the previous user before filling it.
				pData.Init();

				pData.layer = Constants.UI_LAYER_MENU_BG;
				int[] regions = { 36, 37, 38 };
				pData.stateCount = Constants.PARTICLE_MENU_PARTICLE_STATES;
				pData.texture = Constants.TEXTURE_MAIN;
				pData.region = regions[m_cloudRegion];
				// Cycles through region index 0, 1, 2, 0.
				m_cloudRegion = (m_cloudRegion+1)%3;

				if(m_pParent!=null)
				{
					// For a Rand value r: x = (-32 + 200r)·s and y = height − 100·s·(1 − r). So r
					// = 0.5 gives x = 68·s.
					pData.position.x = (-32.0f+(300.0f-100.0f)*OEMaths.Rand())*screenScale;
					pData.position.y = m_pParent.GetHeight()-100*screenScale+OEMaths.Rand()*(100.0f*screenScale);
				}

				float vel = (8.0f+OEMaths.Rand()*16.0f);
				pData.gravity.Set(0.0f, 0.0f);;

				pData.size[0].Set(1.0f * screenScale, 1.0f * screenScale);
				// Four states: fade in over 1–2 s (1 plus Rand), hold at full alpha for 8–16 s,
				// fade out over 1–2 s, ending at alpha 0. The horizontal speed is the same in
				// every state.
				pData.alpha[0] = 0.0f;
				pData.timeMax[0] = 1.0f + OEMaths.Rand() * 1.0f;
				pData.velocity[0].x = vel;

				pData.size[1].Set(1.0f * screenScale, 1.0f * screenScale);
				pData.alpha[1] = 1.0f;
				pData.timeMax[1] = 8.0f + OEMaths.Rand() * 8.0f;
				pData.velocity[1].x = vel;

				pData.size[2].Set(1.0f * screenScale, 1.0f * screenScale);
				pData.alpha[2] = 1.0f;
				pData.timeMax[2] = 1.0f + OEMaths.Rand() * 1.0f;
				pData.velocity[2].x = vel;

				pData.size[3].Set(1.0f * screenScale, 1.0f * screenScale);
				pData.alpha[3] = 0.0f;

				m_particleIdx[m_particleHead] = particleManager.SpawnFlat( pData );
				// After a spawn the head is cleared, and the scan below picks the next free slot.
				m_particleHead=-1;
			}

			for(int i=0; i<Constants.PARTICLE_MENU_PARTICLE_MAX; i++)
			{
				if(m_particleIdx[i]>-1)
				{
					ParticleFlat p = (ParticleFlat) particleManager.GetParticle(m_particleIdx[i]);
					// A null result means the particle has finished, so its slot is freed for
					// reuse.
					if(p!=null) 	p.SetExternalMatrix(m_mat);
					else 			m_particleIdx[i]=-1;
				}
			}

			if(m_particleHead==-1)
			{
				for(int i=0; i<Constants.PARTICLE_MENU_PARTICLE_MAX; i++)
				{
					if(m_particleIdx[i]==-1)
					{
						m_particleHead=i;
						break;
					}
				}
			}
		}

		public override void UpdateMatrix()
		{
			OEVector3 pos = new OEVector3();
			pos.Set(0.0f, 0.0f, 0.0f);
			OEMatrix43 matTran = new OEMatrix43(true);

			if(m_pParent!=null)
			{
				OEMaths.Matrix43_SetPosition(ref matTran, pos);
				Utils.Matrix43_MultMatrix43(ref m_mat, matTran, m_pParent.GetMatrix());
			}
		}
	}
}

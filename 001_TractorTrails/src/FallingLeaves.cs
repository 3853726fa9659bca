/*
 * Spawns a single falling-leaf particle at random intervals through the world's particle manager.
 * Create chooses the texture region by level pack, Update counts down the timer and calls
 * SpawnLeaf when it expires, and SpawnLeaf fills the shared particle description and hands it
 * over.
 */
using Sce.PlayStation.Core;                 
using Sce.PlayStation.Core.Graphics;        
using Sce.PlayStation.Core.Environment;     
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Input;

using GarnoLio;

namespace TractorTrails
{
    public class FallingLeaves
    {
        // members
        protected float m_spawnTime;
        /// <summary>
        /// Region index in the Generic texture used for each leaf; 0 until Create sets 9, or 22 for
        /// packs 2 and 5.
        /// </summary>
        protected int m_region;

        // functions
        public FallingLeaves()
        {
            m_spawnTime = 5.0f + OEMaths.Rand() * 1.5f;
            m_region = 0;
        }

        public virtual void Dispose()
        {
        }

        public void Create()
        {
            m_region = 9;
            LevelConfig levConfig = Globals.g_pGameManager.GetLevelConfig();
            if(levConfig != null)
            {
                if(levConfig.packIndex == 2 ||
                   levConfig.packIndex == 5)
                {
                    m_region = 22;
                }
            }
        }

        public void Update(float TElapse)
        {
            m_spawnTime -= TElapse;
            // The timer is reset to 5 + Rand()*1.5 seconds before spawning, so a frame with no
            // world or particle manager simply loses that leaf.
            if(m_spawnTime <= 0.0f)
            {
                m_spawnTime = 5.0f + OEMaths.Rand() * 1.5f;

                SpawnLeaf();
            }
        }

        protected void SpawnLeaf()
        {
            OEConfig oeConfig = MelbeTor.Config;
            float scr = GameUtils.GetScreenScaleFactor();

            ParticleManager pParticleManager = null;
            World pWorld = Globals.LevelManager_GetWorld();
            if(pWorld != null)
            {
                pParticleManager = pWorld.GetParticleManager();
            }
            if(pParticleManager != null)
            {
                // Globals.g_particleFlatData is a shared scratch record; Init clears it before
                // this leaf's values are written, and SpawnFlat reads it at the end.
                ParticleFlatData particleFlatData = Globals.g_particleFlatData;
                particleFlatData.Init();

                particleFlatData.layer = 4;
                // Three states: the first two each last 5 + Rand()*5 seconds with their own drift
                // and rotation, and the third sets only size and alpha.
                particleFlatData.stateCount = 3;

                particleFlatData.texture = (int)AssetDefines.Texture.Generic;
                particleFlatData.region = m_region;

                particleFlatData.gravity.Set(0.0f, 0.0f);

                // x is Rand() times the screen width, shifted left by 128 scaled units; y starts
                // 16 units beyond the screen height.
                particleFlatData.position.x = (OEMaths.Rand()*oeConfig.screenWidth) - (128.0f * scr);
                particleFlatData.position.y = oeConfig.screenHeight + 16.0f;

                float size = 1.0f*scr;

                particleFlatData.size[0].Set(size, size);
                particleFlatData.alpha[0] = 1.0f;
                particleFlatData.timeMax[0] = 5.0f + OEMaths.Rand() * 5.0f;
                particleFlatData.velocity[0].x = (8.0f + OEMaths.Rand()*32.0f);
                // Vertical speed is 32 + Rand()*32 scaled by the screen factor and negated so the
                // leaf moves toward lower y; the horizontal 8 + Rand()*32 is not scaled.
                particleFlatData.velocity[0].y = -( (32.0f + OEMaths.Rand()*32.0f)*scr );
                // A random starting angle in radians, up to a full turn.
                particleFlatData.rotation[0] = OEMaths.Rand() * 6.2831855f;

                particleFlatData.size[1].Set(size, size);
                particleFlatData.alpha[1] = 1.0f;
                particleFlatData.timeMax[1] = 5.0f + OEMaths.Rand() * 5.0f;
                particleFlatData.velocity[1].x = (8.0f + OEMaths.Rand()*32.0f);
                particleFlatData.velocity[1].y = -( (32.0f + OEMaths.Rand()*32.0f)*scr );
                particleFlatData.rotation[1] = OEMaths.Rand() * 6.2831855f;

                particleFlatData.size[2].Set(size, size);
                particleFlatData.alpha[2] = 1.0f;

                pParticleManager.SpawnFlat(particleFlatData);
            }
            
        }
    }
}

/*
 * Emits drifting mist billboards at random points across the object's width-by-height area every
 * few seconds. It records the particle indices of up to 16 of them in a ring, so that Dispose can
 * kill those still recorded. Update counts m_spawnTime down to trigger SpawnMist, which places
 * each particle and sets it up.
 */
using GarnoLio;

namespace TractorTrails
{
    public class Mist : WorldObject
    {
        protected float m_spawnTime;
        protected int m_slotCount;
        /// <summary>
        /// Ring of particle indices where -1 means empty. m_slotCount is the next write position,
        /// not the number of indices stored.
        /// </summary>
        protected int[] m_slotIdx;

        public Mist()
        {
            m_spawnTime = 0;

            m_slotIdx = new int[16];
            for( int xx = 0; xx < 16; ++xx )
                m_slotIdx[xx] = -1;

            m_slotCount = 0;
        }

        public override void Dispose()
        {
            World world = Globals.LevelManager_GetWorld();

            if( world != null )
            {
                ParticleManager particleManager = world.GetParticleManager();

                if( particleManager != null )
                {
                    for( int xx = 0; xx < 16; ++xx )
                    {
                        // Entries of -1, including never-filled slots, are skipped.
                        if( m_slotIdx[xx] > -1 )
                        {
                            Particle pParticle = particleManager.GetParticle( m_slotIdx[xx] );
                            if( pParticle != null )
                            {
                                pParticle.Kill();
                            }
                        }
                    }
                }
            }

            base.Dispose();
        }

        public override WorldObjectType GetWorldObjectType()
        {
            return WorldObjectType.Mist;
        }

        public override void Update( float TElapse )
        {
            base.Update( TElapse );

            m_spawnTime -= TElapse;
            if( m_spawnTime <= 0 )
            {
                // The first spawn happens on the first update, since m_spawnTime starts at 0;
                // later spawns are rescheduled by 2 plus twice a random value.
                m_spawnTime = 2 + OEMaths.Rand() * 2;
                SpawnMist();
            }

        }

        protected void SpawnMist()
        {
            ParticleManager particleManager = null;
            World world = Globals.LevelManager_GetWorld();
            if( world != null )
            {
                particleManager = world.GetParticleManager();
            }

            if( particleManager != null )
            {
                OEVector3 pos;
                GetPosition( out pos );
                // The spawn point is centred on the object, spread over its width and height, and
                // raised 32 units.
                pos.x += -m_width * 0.5f + OEMaths.Rand() * m_width;
                pos.y += -m_height * 0.5f + OEMaths.Rand() * m_height;
                pos.z += 32.0f;

                ParticleBillboardData data = Globals.g_particleBillboardData;
                data.Init();

                float bigSize = 2 + OEMaths.Rand() * 2;

                OEVector3 velocity = new OEVector3();
                // Drifts toward negative x and y, using the same velocity in every state.
                velocity.x = -4.0f - OEMaths.Rand() * 4.0f;
                velocity.y = -2.0f - OEMaths.Rand() * 2.0f;
                velocity.z = 0.0f;

                data.stateCount = 4;
                data.texture = (int)AssetDefines.Texture.Generic;
                data.region = 23; // Mist is Region 23;
                data.position = pos;
                data.gravity.Set( 0, 0, 0.0f );
                data.size.Set( 32, 32 );
                // The states fade in from alpha 0, hold at 0.85 for 8 s plus up to 5 random
                // seconds, fade out, and end at alpha 0 in state 3.
                data.state[0].sizeCoef.Set( bigSize, bigSize ); data.state[0].alpha = 0.0f; data.state[0].velocity = velocity; data.state[0].rotation = 0.0f; data.state[0].timeToNextState = 0.8f + OEMaths.Rand() * 0.8f;
                data.state[1].sizeCoef.Set( bigSize, bigSize ); data.state[1].alpha = 0.85f; data.state[1].velocity = velocity; data.state[1].rotation = 0.0f; data.state[1].timeToNextState = 8.0f + OEMaths.Rand() * 5.0f;
                data.state[2].sizeCoef.Set( bigSize, bigSize ); data.state[2].alpha = 0.85f; data.state[2].velocity = velocity; data.state[2].rotation = 0.0f; data.state[2].timeToNextState = 0.8f + OEMaths.Rand() * 0.8f;
                data.state[3].sizeCoef.Set( bigSize, bigSize ); data.state[3].alpha = 0.0f;

                // After 16 spawns the index wraps and overwrites the oldest entry, which Dispose
                // then no longer tracks.
                m_slotIdx[m_slotCount] = particleManager.SpawnBillboard( data );
                ++m_slotCount;
                if( m_slotCount >= 16 )
                    m_slotCount = 0;
            }
        }

    }
}

/*
 * A camera-facing star sprite that, once MoveOut activates it, scales up, circles around its own
 * position on a radius that expands and then contracts, eases toward the world's vehicle and
 * trails sparkle particles. Update does all of this each frame. It advances the growth, the
 * circular motion and the texture animation. When a texture refresh is pending it insets the
 * texture coordinates on a quad that it creates on first use. It then rebuilds the billboard
 * vertices from the camera basis. Draw only registers the star with the world's entity drawer, and
 * DrawVerts submits the prepared quad. Until MoveOut is called, all three return early apart from
 * the base class work.
 */
using GarnoLio;

namespace TractorTrails
{
    public class FloatingStar : WorldObject
    {
        /// <summary>
        /// Angle in radians fed to Cos and Sin. It grows by 6 per second, so the star goes once
        /// round its circle in about 1.05 s (2π / 6).
        /// </summary>
        protected float m_rotateTick;
        public bool m_moveOut;
        /// <summary>
        /// Circle radius in world units, which Update keeps between 0 and 100.
        /// </summary>
        public float m_radius;
        /// <summary>
        /// True from MoveOut until m_scale reaches 1.
        /// </summary>
        protected bool m_grow;
        /// <summary>
        /// Multiplies the quad's half width and height, so at 0 the star has no size and at 1 it is
        /// full size.
        /// </summary>
        protected float m_scale;
        /// <summary>
        /// Set when growth finishes and never cleared here, so the star keeps chasing the vehicle
        /// from then on.
        /// </summary>
        protected bool m_moveToVehicle;
        
        /// <summary>
        /// Offset on the circle, added to every vertex before the m_mat transform and to each
        /// sparkle's spawn position.
        /// </summary>
        protected OEVector3 m_floatPos = new OEVector3();

        /// <summary>
        /// Billboard basis, rebuilt from the camera whenever the vertices are refreshed.
        /// </summary>
        protected OEVector3 m_objRight = new OEVector3();
        protected OEVector3 m_objIn = new OEVector3();
        protected OEVector3 m_objUp = new OEVector3();

        /// <summary>
        /// Countdown to the next sparkle burst.
        /// </summary>
        protected float m_sparkleTime;

        protected TextureAnimController m_pAnimController;
        /// <summary>
        /// Starts at -1 so the controller's first frame always counts as a change and triggers
        /// SetTexture.
        /// </summary>
        protected int m_lastFrameID;

        protected bool m_active;

        /// <summary>
        /// Stays null until the first texture refresh that has a region, so DrawVerts draws nothing
        /// before then.
        /// </summary>
        PSSGfxQuad m_gfxQuad;


        public FloatingStar()
        {
            m_floatPos.Set( 0, 0, 0 );
            m_rotateTick = 0;
            m_moveOut = false;
            m_radius = 0;
            m_grow = false;
            m_scale = 0;
            m_moveToVehicle = false;
            m_sparkleTime = 0;
            m_objRight.Set( 0, 0, 0 );
            m_objIn.Set( 0, 0, 0 );
            m_objUp.Set( 0, 0, 0 );
            m_pAnimController = new TextureAnimController();
            m_lastFrameID = -1;
            m_active = false;
            m_gfxQuad = null;
        }

        public override void Dispose()
        {
            if( m_pAnimController != null )
            {
                m_pAnimController.Dispose();
                m_pAnimController = null;
            }

            if( m_gfxQuad != null )
            {
                m_gfxQuad.Dispose();
                m_gfxQuad = null;
            }

            base.Dispose();
        }

        public override void Create()
        {
            base.Create();

            SetTexture( 11, 0 );
        }

        public override void Update( float TElapse )
        {
            base.Update( TElapse );

            // Inactive stars skip all motion, texture, vertex and sparkle work, although
            // base.Update has already run.
            if( !m_active )
                return;

            if( m_grow )
            {
                // At 4 per second, scale goes from 0 to 1 in 0.25 s. With TElapse 0.1 it reads
                // 0.4, then 0.8, then 1.2 clamped to 1, and that third frame also hands over to
                // vehicle chasing.
                m_scale += TElapse * 4.0f;
                if( m_scale >= 1.0f )
                {
                    m_scale = 1.0f;
                    m_grow = false;
                    m_moveToVehicle = true;
                }
            }

            if( m_moveOut )
            {
                // At 64 units per second the radius reaches 100 after about 1.56 s. The else
                // branch then pulls it back at the same speed, so one out-and-back takes about 3.1
                // s.
                m_radius += TElapse * 64.0f;
                if( m_radius >= 100.0f )
                {
                    m_radius = 100.0f;
                    m_moveOut = false;
                }
            }
            else
            {
                m_radius -= TElapse * 64.0f;
                // Once shrunk, the radius stays clamped at 0 and the star sits on the object's own
                // position.
                if( m_radius < 0 )
                {
                    m_radius = 0;
                }
            }
            m_rotateTick += TElapse * 6f;

            m_floatPos.x = OEMaths.Cos( m_rotateTick ) * m_radius;
            m_floatPos.y = OEMaths.Sin( m_rotateTick ) * m_radius;
            m_floatPos.z = 0;

            // This is set on every active frame, so the vertex rebuild below runs every frame
            // whatever the camera check finds.
            m_update = true;

            if( m_moveToVehicle )
            {
                World world = Globals.LevelManager_GetWorld();
                if( world != null )
                {
                    Vehicle pVehicle = world.GetVehicle();
                    if( pVehicle != null )
                    {
                        OEVector3 vehiclePos = new OEVector3();
                        OEVector3 pos;
                        GetPosition( out pos );
                        pVehicle.GetPosition( out vehiclePos );
                        vehiclePos.z = 16.0f;
                        // Each frame closes a 5 * TElapse fraction of the remaining gap to the
                        // vehicle, with the target height fixed at 16. At TElapse 0.02 the gap
                        // shrinks by 10% per frame, an exponential approach.
                        pos += ( vehiclePos - pos ) * TElapse * 5.0f;
                        SetPosition( pos );
                    }
                }
            }

            if( m_pAnimController != null )
            {
                m_pAnimController.Update( TElapse );
                int frameID = m_pAnimController.GetFrameID();
                // The texture is only re-applied when the animation frame actually changes.
                if( m_lastFrameID != frameID )
                {
                    m_lastFrameID = frameID;
                    SetTexture( m_texture, frameID );
                }
            }

            Camera camera = Globals.LevelManager_GetCamera();
            if( camera != null )
            {
                if( camera.IsUpdated() )
                {
                    m_update = true;
                }
            }

            if( m_updateTexture )
            {
                DataTexture pTexture = Globals.g_pAsset.GetTexture( m_texture );
                if( pTexture != null )
                {
                    m_updateTexture = false;
                    m_update = true;

                    // A region of -1 leaves both the coordinates and the quad untouched.
                    if( m_textureRegion > -1 )
                    {
                        pTexture.GetRegionCoords( m_textureRegion, Globals.g_textureCoords );

                        float XPU = 0;
                        float XPV = 0;

                        // Half a texel in UV units, scaled by GetMaxU. With width 128 and max U 1
                        // this gives 0.5 / 128 ≈ 0.0039. The signs below pull each of the four UV
                        // pairs toward the region's centre, so sampling stays inside the region's
                        // edges.
                        XPU = ( 0.5f / pTexture.GetWidth() ) * pTexture.GetMaxU();
                        XPV = ( 0.5f / pTexture.GetHeight() ) * pTexture.GetMaxU();

                        Globals.g_textureCoords[0] += XPU;
                        Globals.g_textureCoords[1] -= XPV;

                        Globals.g_textureCoords[2] -= XPU;
                        Globals.g_textureCoords[3] -= XPV;

                        Globals.g_textureCoords[4] += XPU;
                        Globals.g_textureCoords[5] += XPV;

                        Globals.g_textureCoords[6] -= XPU;
                        Globals.g_textureCoords[7] += XPV;

                        // The quad is built once, with the texture present at that time. Later
                        // refreshes only replace its coordinates.
                        if( m_gfxQuad == null )
                        {
                            m_gfxQuad = new PSSGfxQuad();
                            m_gfxQuad.SetTexture( pTexture );
                            m_gfxQuad.SetColor( OEColor4.White() );
                            m_gfxQuad.SetMatrix( Utils.Matrix44toMatrix4( Globals.g_idenMat ) );
                            m_gfxQuad.EnableAlphaTest( true );
                        }

                        if( m_gfxQuad != null )
                        {
                            m_gfxQuad.SetTexCoords( Globals.g_textureCoords );
                        }
                    }
                }
            }

            if( m_update )
            {
                m_update = false;

                if( camera != null )
                {
                    // From the inverse model matrix, row 3 is read as the camera position and row
                    // 1 as the camera up vector.
                    Matrix44 mat = camera.GetInvModelMatrix();
                    OEVector3 pos = new OEVector3();
                    OEVector3 camPos = new OEVector3();
                    OEVector3 camUp = new OEVector3();
                    GetPosition( out pos );

                    camPos.x = mat.M[3, 0];
                    camPos.y = mat.M[3, 1];
                    camPos.z = mat.M[3, 2];

                    camUp.x = mat.M[1, 0];
                    camUp.y = mat.M[1, 1];
                    camUp.z = mat.M[1, 2];

                    // objIn points from the star to the camera. The cross products give right = up
                    // × in and then up = in × right, a basis whose plane faces the camera.
                    m_objIn = camPos - pos;
                    OEMaths.Vector3_Normalize( ref m_objIn );

                    m_objRight = OEMaths.Vector3_Cross( camUp, m_objIn );

                    m_objUp = OEMaths.Vector3_Cross( m_objIn, m_objRight );
                }

                OEVector3 regionOffset = new OEVector3();
                OEVector2 regionSize = new OEVector2();
                regionOffset.Set( 0, 0, 0 );
                regionSize.Set( 0, 0 );
                float sourceWidth = 0;
                float sourceHeight = 0;
                DataTexture pTexture = Globals.g_pAsset.GetTexture( m_texture );
                // Without a texture or region, the sizes and source dimensions all stay 0.
                if( pTexture != null && m_textureRegion > -1 )
                {
                    OEVector2 offset = pTexture.GetRegionOffset( m_textureRegion );
                    regionOffset.Set( offset.x, offset.y, 0 );
                    regionSize.x = pTexture.GetRegionWidth( m_textureRegion );
                    regionSize.y = pTexture.GetRegionHeight( m_textureRegion );
                    sourceWidth = pTexture.GetRegionSourceWidth( m_textureRegion );
                    sourceHeight = pTexture.GetRegionSourceHeight( m_textureRegion );
                }

                // pixel to world dimensions ratio.
                float worldWidth = 32;
                float worldHeight = 32;
                // The full source image maps to 32 world units. A 64 px source gives 0.5 units per
                // pixel, so a 48 px wide region has hWidth 48 * 0.5 * 0.5 = 12 at scale 1.
                float pixel2WorldX = worldWidth / sourceWidth;
                float pixel2WorldY = worldHeight / sourceHeight;

                float hWidth = regionSize.x * pixel2WorldX * 0.5f * m_scale;
                float hHeight = regionSize.y * pixel2WorldY * 0.5f * m_scale;

                // Raises the quad along objUp by a quarter of the source height. This value is
                // taken straight from source pixels without the pixel2World scaling, so a 64 px
                // source gives 16.
                float offset2 = sourceHeight * 0.25f;

                // Converts the region offset into world units; z stays 0.
                regionOffset.x *= pixel2WorldX;
                regionOffset.y *= pixel2WorldY;

                // Top Left.
                Globals.g_verts[0] = m_floatPos.x + regionOffset.x + ( m_objRight.x * ( -hWidth ) ) + ( m_objUp.x * ( -hHeight ) ) + ( m_objUp.x * offset2 );
                Globals.g_verts[1] = m_floatPos.y + regionOffset.y + ( m_objRight.y * ( -hWidth ) ) + ( m_objUp.y * ( -hHeight ) ) + ( m_objUp.y * offset2 );
                Globals.g_verts[2] = m_floatPos.z + regionOffset.z + ( m_objRight.z * ( -hWidth ) ) + ( m_objUp.z * ( -hHeight ) ) + ( m_objUp.z * offset2 );

                // Top Right.
                Globals.g_verts[3] = m_floatPos.x + regionOffset.x + ( m_objRight.x * ( hWidth ) ) + ( m_objUp.x * ( -hHeight ) ) + ( m_objUp.x * offset2 );
                Globals.g_verts[4] = m_floatPos.y + regionOffset.y + ( m_objRight.y * ( hWidth ) ) + ( m_objUp.y * ( -hHeight ) ) + ( m_objUp.y * offset2 );
                Globals.g_verts[5] = m_floatPos.z + regionOffset.z + ( m_objRight.z * ( hWidth ) ) + ( m_objUp.z * ( -hHeight ) ) + ( m_objUp.z * offset2 );

                // Bottom Left.
                Globals.g_verts[6] = m_floatPos.x + regionOffset.x + ( m_objRight.x * ( -hWidth ) ) + ( m_objUp.x * ( hHeight ) ) + ( m_objUp.x * offset2 );
                Globals.g_verts[7] = m_floatPos.y + regionOffset.y + ( m_objRight.y * ( -hWidth ) ) + ( m_objUp.y * ( hHeight ) ) + ( m_objUp.y * offset2 );
                Globals.g_verts[8] = m_floatPos.z + regionOffset.z + ( m_objRight.z * ( -hWidth ) ) + ( m_objUp.z * ( hHeight ) ) + ( m_objUp.z * offset2 );

                // Bottom Right.
                Globals.g_verts[9] = m_floatPos.x + regionOffset.x + ( m_objRight.x * ( hWidth ) ) + ( m_objUp.x * ( hHeight ) ) + ( m_objUp.x * offset2 );
                Globals.g_verts[10] = m_floatPos.y + regionOffset.y + ( m_objRight.y * ( hWidth ) ) + ( m_objUp.y * ( hHeight ) ) + ( m_objUp.y * offset2 );
                Globals.g_verts[11] = m_floatPos.z + regionOffset.z + ( m_objRight.z * ( hWidth ) ) + ( m_objUp.z * ( hHeight ) ) + ( m_objUp.z * offset2 );

                // The four corners, written into the shared Globals.g_verts as x,y,z triples in
                // top-left, top-right, bottom-left, bottom-right order, are transformed in place
                // by m_mat three floats at a time.
                for( int xx = 0; xx < 12; xx += 3 )
                {
                    Utils.Matrix44_ApplyFloat3( m_mat, ref Globals.g_verts[xx], ref Globals.g_verts[xx + 1], ref Globals.g_verts[xx + 2] );
                }

                if( m_gfxQuad != null )
                {
                    m_gfxQuad.SetVerts( Globals.g_verts );
                }
            }

            m_sparkleTime -= TElapse;
            // Bursts come every 0.1 s, and the first fires on the first active frame because
            // m_sparkleTime starts at 0.
            if( m_sparkleTime <= 0 )
            {
                m_sparkleTime = 0.1f;
                SpawnSparkle();
            }
        }

        public override void Draw()
        {
            if( !m_active )
                return;

            base.Draw();

            World pWorld = Globals.LevelManager_GetWorld();
            if( pWorld != null )
            {
                EntityDrawer pDrawer = pWorld.GetEntityDrawer();
                if( pDrawer != null )
                {
                    // This only registers the star; the quad itself is submitted in DrawVerts.
                    pDrawer.RegisterEntity( this );
                }
            }
        }

        public override void DrawDebug()
        {
            base.DrawDebug();
        }

        public override void DrawVerts()
        {
            if( !m_active )
                return;

            // Drawing needs both the texture asset and a quad that has been created.
            DataTexture pTexture = Globals.g_pAsset.GetTexture( m_texture );
            if( pTexture != null )
            {
                if( m_gfxQuad != null )
                {
                    m_gfxQuad.Draw();
                }
            }
        }

        public override WorldObjectType GetWorldObjectType()
        {
            return WorldObjectType.FloatingStar;
        }

        public void PlayAnimIdle()
        {
            if( m_pAnimController != null )
            {
                m_pAnimController.SetDataTextureAnim( Globals.g_pAsset.GetTextureAnim( 49 ), 49 );
                m_pAnimController.Play();
            }
        }

        public void MoveOut()
        {
            // Activation starts growth and outward motion together; vehicle chasing only begins
            // once growth completes in Update.
            PlayAnimIdle();
            m_moveOut = true;
            m_grow = true;
            m_active = true;
        }

        protected void SpawnSparkle()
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

                // The global billboard data is shared and reused, and Init resets it before these
                // fields are filled.
                ParticleBillboardData data = Globals.g_particleBillboardData;
                data.Init();
                data.stateCount = 2;
                data.texture = (int)AssetDefines.Texture.Generic;
                data.region = 20;
                data.additive = true;
                data.gravity.Set( 0, 0, -64 );
                data.position = pos + m_floatPos;
                data.size.Set( 64, 64 );
                for( int xx = 0; xx < 2; ++xx )
                {
                    // The jitter accumulates across both iterations, so the second sparkle is
                    // offset from the first one's position rather than from the base.
                    data.position.x += ( -1 + OEMaths.Rand() * 2 ) * 16;
                    data.position.y += ( -1 + OEMaths.Rand() * 2 ) * 16;
                    float sizeCoef = 0.1f + OEMaths.Rand() * 0.25f;

                    data.state[0].sizeCoef.Set( sizeCoef, sizeCoef );
                    data.state[0].alpha = 0.35f;
                    data.state[0].rotation = 0.0f + OEMaths.Rand() * ( 6.2831855f );
                    // Each sparkle starts at alpha 0.35 with a random rotation and its own size,
                    // then fades to alpha 0 in state 1.
                    data.state[0].timeToNextState = 0.5f + OEMaths.Rand() * 1.0f;

                    data.state[1].sizeCoef.Set( sizeCoef, sizeCoef );
                    data.state[1].alpha = 0.0f;

                    particleManager.SpawnBillboard( data );
                }
            }
        }
    }
}

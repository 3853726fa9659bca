/*
 * Plays the end-of-level banner: a track of repeated textured quads is revealed across the screen,
 * then a message sprite drops in and bounces, then the track fades away. ShowLevelCleared or
 * ShowGameOver pick the sprite region, reset state through SetupMessage and SetupTrack, and set
 * m_showTrack. Update then drives three phases in order through flags, and each phase switches on
 * the next one. UpdateMatrix rebuilds the track geometry into m_trackVerts and m_trackCoords,
 * which UIDraw submits on layer 3 with alpha m_trackAlpha. Mud particles spawn along the same
 * track line while it is being revealed.
 */
using GarnoLio;

namespace TractorTrails
{
    public class LevelUIMessagePanel : UIPanel
    {
        protected GameObjectSprite m_pMessage;

        protected float        m_trackAlpha;
        protected bool         m_showMessage;
        protected float        m_messageShowCoef;
        protected float        m_messageY;
        protected float        m_messageAcc;
        protected float        m_messageAccMax;
        protected int          m_messageBounceCount;
        protected LevelUIMessageType m_messageType;
        /// <summary>
        /// Track geometry: 32 steps, each with two quads (one above and one below the track line),
        /// six vertices per quad and three floats per vertex, giving 1152 floats.
        /// </summary>
        protected float[]      m_trackVerts = new float[32*2*6*3];
        /// <summary>
        /// Texture coordinates matching m_trackVerts, two floats per vertex, giving 768 floats.
        /// </summary>
        protected float[]      m_trackCoords = new float[32*2*4*3];
        protected bool         m_showTrack;
        /// <summary>
        /// Last step passed to ShowTrack. UIDraw draws m_showTrackIndex*12 vertices, so 0 draws
        /// nothing.
        /// </summary>
        protected int          m_showTrackIndex;
        protected OEVector3    m_trackFrom = new OEVector3();
        protected OEVector3    m_trackTo = new OEVector3();
        protected bool         m_canFadeOutTrack;
        protected bool         m_fadeOutTrack;
        protected float        m_fadeOutTrackDelay;
        /// <summary>
        /// Held at 1 during the reveal and counted down to 0 over one second during the fade-out;
        /// it is copied into m_trackAlpha.
        /// </summary>
        protected float        m_trackShowCoef;
        protected float        m_trackSpawnTime;
        /// <summary>
        /// Next step index handed to ShowTrack during the reveal. It advances by four on each spawn
        /// tick.
        /// </summary>
        protected int          m_trackHead;
        protected float        m_mudTime;

        public LevelUIMessagePanel()
        {
            m_pMessage = null;

            for ( int i = 0; i < (32*2*3*3); i++ )
            {
                m_trackVerts[i] = 0.0f;
            }

            for ( int i = 0; i < (32*2*4*3); i++ )
            {
                m_trackCoords[i] = 0.0f;
            }

            m_trackAlpha = 0.0f;
            m_showMessage = false;
            m_messageY = 0.0f;
            m_messageAcc = 0.0f;
            m_messageAccMax = 0.0f;
            m_messageBounceCount = 0;
            m_trackFrom.Set(0,0,0);
            m_trackTo.Set(0,0,0);
            m_showTrack = false;
            m_showTrackIndex = 0;
            m_canFadeOutTrack = false;
            m_fadeOutTrack = false;
            m_fadeOutTrackDelay = 0.0f;
            m_trackShowCoef = 0.0f;
            m_trackSpawnTime = 0.0f;
            m_trackHead = 0;
            m_mudTime = 0.0f;
        }

        public override void Dispose()
        {
            if ( m_pMessage != null )
            {
                MelbeTor.Engine.ObjectDestroy(m_pMessage);
                m_pMessage = null;
            }

            base.Dispose();
        }

        /// <summary>
        /// The sprite is spawned only once and reused; later calls only reset the animation state.
        /// </summary>
        public override void Create()
        {
            if ( m_pMessage == null )
            {
                m_pMessage = MelbeTor.Engine.ObjectSpawnSprite(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UICommon), eObjectCategory.UI, GameDefines.LAYER_UI_MID2, 0);
                m_pMessage.SetDisplayedRegion(66, true);
                m_pMessage.SetApplyHalfTexelFix(true);
                GameUtils.ApplyGameObjectSpriteToScaleFactor(m_pMessage, 66, 1.0f);
            }

            SetupMessage();
            SetupTrack();
        }

        public override void Update(float TElapse)
        {
            if ( m_showTrack )
            {
                m_trackShowCoef = 1.0f;
                // The first batch waits for the 0.3 s set by SetupTrack, and then a batch follows
                // every 0.03 s. Each batch reveals four steps, so the head reaches 32 after eight
                // batches, about 0.51 s after the start.
                m_trackSpawnTime -= TElapse;
                if ( m_trackSpawnTime <= 0.0f )
                {
                    m_trackSpawnTime = 0.03f;
                    ShowTrack(m_trackHead++);
                    ShowTrack(m_trackHead++);
                    ShowTrack(m_trackHead++);
                    ShowTrack(m_trackHead++);
                }
                // Reveal finished. The message phase is started once, the music is lowered to 40%
                // of the saved music volume, and the result sound is chosen by m_messageType.
                if ( m_trackHead >= 32 )
                {
                    m_showTrack = false;

                    if ( !m_showMessage )
                    {
                        m_showMessage = true;
                        GameData gameData = Globals.g_pGameManager.GetGameData();
                        if ( gameData != null )
                        {
                            MelbeTor.Engine.MusicSetVolume(gameData.musicVolume*0.4f);
                        }

                        LevelSoundManager sndMan = Globals.g_pGameManager.GetLevelSoundManager();
                        if ( sndMan != null )
                        {
                            if ( m_messageType == LevelUIMessageType.Win )
                            {
                                sndMan.Play(LevelSoundType.UICleared);
                            }
                            else if ( m_messageType == LevelUIMessageType.GameOver )
                            {
                                sndMan.Play(LevelSoundType.UIGameOver);
                            }
                        }
                    }
                }

                m_update = true;

                // Mud keeps spawning every 0.03 s only while the reveal phase is active and at
                // least one step has been shown.
                if ( m_trackHead > 0 )
                {
                    m_mudTime -= TElapse;
                    if ( m_mudTime <= 0.0f )
                    {
                        m_mudTime = 0.03f;
                        SpawnMud();
                    }
                }
            }

            if ( m_showMessage )
            {
                // Fades the message in over 1/8 s (a rate of 8 per second). UpdateMatrix maps the
                // same coefficient to a scale from 0.75 to 1.0.
                if ( m_messageShowCoef < 1.0f )
                {
                    m_messageShowCoef += TElapse*8.0f;
                    if ( m_messageShowCoef >= 1.0f )
                    {
                        m_messageShowCoef = 1.0f;
                    }
                }
                // m_messageAcc is an upward push that decays at 512 per second against a constant
                // -400 gravity. With the 512 start from SetupMessage, the sprite first rises from
                // y = 64 and then falls.
                if ( m_messageAcc > 0.0f )
                {
                    m_messageAcc -= 512.0f*TElapse;
                    if ( m_messageAcc <= 0.0f )
                    {
                        m_messageAcc = 0.0f;
                    }
                }
                float gravity = -400.0f;
                m_messageY += (m_messageAcc+gravity)*TElapse;
                // On each landing the push is reset to m_messageAccMax divided by the landing
                // count: 512, 256, about 171, then 128, so each bounce is lower. On the fourth
                // landing the message phase ends, and when m_canFadeOutTrack is set the track fade
                // is armed with a 0.3 s delay.
                if ( m_messageY <= 0.0f )
                {
                    m_messageY = 0.0f;
                    m_messageBounceCount += 1;
                    m_messageAcc = m_messageAccMax/m_messageBounceCount;
                    if ( m_messageBounceCount > 3 )
                    {
                        m_showMessage = false;

                        if ( m_canFadeOutTrack )
                        {
                            m_fadeOutTrack = true;
                            m_fadeOutTrackDelay = 0.3f;
                        }
                    }
                }

                if ( m_pMessage != null )
                {
                    m_pMessage.SetAlpha(m_messageShowCoef);
                }

                m_update = true;
            }

            // Waits out the delay, then lowers m_trackShowCoef by TElapse so the track fades over
            // one second. The exact 0.0f test works because the delay is clamped to 0.
            if ( m_fadeOutTrack )
            {
                if ( m_fadeOutTrackDelay > 0.0f )
                {
                    m_fadeOutTrackDelay -= TElapse;
                    if ( m_fadeOutTrackDelay <= 0.0f )
                    {
                        m_fadeOutTrackDelay = 0.0f;
                    }
                }

                if ( m_fadeOutTrackDelay == 0.0f
                     && m_trackShowCoef > 0.0f )
                {
                    m_trackShowCoef -= TElapse;
                    if ( m_trackShowCoef <= 0.0f )
                    {
                        m_trackShowCoef = 0.0f;
                        m_fadeOutTrack = false;
                    }
                    m_trackAlpha = m_trackShowCoef*1.0f;
                }
            }

            base.Update(TElapse);

        }

        public override void UpdateMatrix()
        {
            // The panel matrix, the message sprite matrix and all track vertices are recomputed
            // here from the current animation values.
            OEConfig conf = MelbeTor.Config;
            float scaleFactor = GameUtils.GetScreenScaleFactor();

            OEVector3 pos;
            pos = new OEVector3();
            pos.Set(0,0,0);
            OEMatrix43 mat = new OEMatrix43(true);
            OEMaths.Matrix43_SetIdentity(ref mat);
            // The panel origin is the parent's centre combined with the parent's matrix. Without a
            // parent, m_mat is left as it was.
            if ( m_pParent != null )
            {
                pos.x = m_pParent.GetWidth()*0.5f;
                pos.y = m_pParent.GetHeight()*0.5f;
                OEMaths.Matrix43_SetPosition(ref mat, pos);
                Utils.Matrix43_MultMatrix43(ref m_mat, mat, m_pParent.GetMatrix());
            }

            if ( m_pMessage != null )
            {
                // The message sits horizontally on the panel origin, raised by the bounce height
                // times the screen scale, and is scaled by 0.75 + 0.25*m_messageShowCoef.
                pos.x = 0.0f*scaleFactor;
                pos.y = m_messageY*scaleFactor;
                OEMaths.Matrix43_SetPosition(ref mat, pos);
                float scale = 0.75f + 0.25f*m_messageShowCoef;
                mat.M[0,0] = scale;
                mat.M[1,1] = scale;
                Utils.Matrix43_MultMatrix43(m_pMessage, mat, m_mat);
            }

            OEVector3[] pointsUp = new OEVector3[2];
            OEVector3 pointUp;
            pointUp = new OEVector3();
            // The two track rows sit 64*scaleFactor above and below m_trackFrom. Subtracting half
            // the screen size recentres the track ends, which SetupTrack measures from the
            // screen's zero corner, on the screen middle before m_mat is applied.
            pointsUp[0].x = m_trackFrom.x - conf.screenWidth*0.5f;
            pointsUp[0].y = (m_trackFrom.y + (64.0f)*scaleFactor) - conf.screenHeight*0.5f;
            pointsUp[0].z = 0;
            pointsUp[1].x = m_trackFrom.x - conf.screenWidth*0.5f;
            pointsUp[1].y = (m_trackFrom.y - (64.0f)*scaleFactor) - conf.screenHeight*0.5f;
            pointsUp[1].z = 0;
            pointUp = m_trackTo - m_trackFrom;
            OEMaths.Vector3_Normalize(ref pointUp);
            OEVector3 xAxisUp;
            xAxisUp = new OEVector3();
            OEVector3 zAxisUp;
            zAxisUp = new OEVector3();
            xAxisUp.Set(1,0,0);
            zAxisUp.Set(0,0,1);
            // Angle of the track direction from +x, measured about the z axis, used to rotate
            // every quad along the track.
            float angleUp = Utils.GetAngleBetweenToVectors(xAxisUp, pointUp, zAxisUp);
            float texWidth = 0.0f;
            float texHeight = 0.0f;
            DataTexture asset = Globals.g_pAsset.GetTexture(AssetDefines.Texture.UICommon);
            if ( asset != null )
            {
                texWidth = asset.GetRegionSourceWidth(39);
                texHeight = asset.GetRegionSourceHeight(39);
            }
            int upVertIndex = 0;
            // Half-extents of each quad are 15% of region 39's source size times the screen scale,
            // so each quad is 0.3 of that region's size.
            float dx = texWidth*0.15f*scaleFactor;
            float dy = texHeight*0.15f*scaleFactor;
            // Each step places two quads 28*scaleFactor further along the track. Each quad is two
            // triangles built in the shared scratch array Globals.g_vertsTri, rotated, positioned,
            // taken through m_mat and then copied out, so step i fills floats 36*i to 36*i+35.
            for ( int i = 0; i < 32; i++ )
            {
                pos = pointsUp[0] + pointUp*(i*28.0f*scaleFactor);
                OEMaths.Matrix43_SetPosition(ref mat, pos);
                OEMaths.Matrix43_RotateZ(ref mat, angleUp);
                OEMaths.Matrix43_MultMatrix43(ref Globals.g_mat, mat, m_mat);
                // Corner order is (-dx,-dy), (dx,-dy), (-dx,dy), then (dx,dy), (-dx,dy), (dx,-dy).
                // The texture coordinates below follow this same order.
                Globals.g_vertsTri[0] = -dx;
                Globals.g_vertsTri[1] = -dy;
                Globals.g_vertsTri[2] = 0.0f;
                Globals.g_vertsTri[3] = dx;
                Globals.g_vertsTri[4] = -dy;
                Globals.g_vertsTri[5] = 0.0f;
                Globals.g_vertsTri[6] = -dx;
                Globals.g_vertsTri[7] = +dy;
                Globals.g_vertsTri[8] = 0.0f;
                Globals.g_vertsTri[9] = dx;
                Globals.g_vertsTri[10] = +dy;
                Globals.g_vertsTri[11] = 0.0f;
                Globals.g_vertsTri[12] = -dx;
                Globals.g_vertsTri[13] = +dy;
                Globals.g_vertsTri[14] = 0.0f;
                Globals.g_vertsTri[15] = dx;
                Globals.g_vertsTri[16] = -dy;
                Globals.g_vertsTri[17] = 0.0f;
                for ( int j = 0; j < (2*3*3); j += 3 )
                {
                    Utils.Matrix43_ApplyFloat3(Globals.g_mat, ref Globals.g_vertsTri[j+0], ref Globals.g_vertsTri[j+1], ref Globals.g_vertsTri[j+2]);
                }
                for ( int j = 0; j < (2*3*3); j += 1 )
                {
                    m_trackVerts[upVertIndex+j] = Globals.g_vertsTri[j];
                }
                upVertIndex += 2*3*3;

                // The second row repeats the same transform from the lower start point.
                pos = pointsUp[1] + pointUp*(i*28.0f*scaleFactor);
                OEMaths.Matrix43_SetPosition(ref mat, pos);
                OEMaths.Matrix43_RotateZ(ref mat, angleUp);
                OEMaths.Matrix43_MultMatrix43(ref Globals.g_mat, mat, m_mat);
                Globals.g_vertsTri[0] = -dx;
                Globals.g_vertsTri[1] = -dy;
                Globals.g_vertsTri[2] = 0.0f;
                Globals.g_vertsTri[3] = dx;
                Globals.g_vertsTri[4] = -dy;
                Globals.g_vertsTri[5] = 0.0f;
                Globals.g_vertsTri[6] = -dx;
                Globals.g_vertsTri[7] = +dy;
                Globals.g_vertsTri[8] = 0.0f;
                Globals.g_vertsTri[9] = dx;
                Globals.g_vertsTri[10] = +dy;
                Globals.g_vertsTri[11] = 0.0f;
                Globals.g_vertsTri[12] = -dx;
                Globals.g_vertsTri[13] = +dy;
                Globals.g_vertsTri[14] = 0.0f;
                Globals.g_vertsTri[15] = dx;
                Globals.g_vertsTri[16] = -dy;
                Globals.g_vertsTri[17] = 0.0f;
                for ( int j = 0; j < (2*3*3); j += 3 )
                {
                    Utils.Matrix43_ApplyFloat3(Globals.g_mat, ref Globals.g_vertsTri[j+0], ref Globals.g_vertsTri[j+1], ref Globals.g_vertsTri[j+2]);
                }
                for ( int j = 0; j < (2*3*3); j += 1 )
                {
                    m_trackVerts[upVertIndex+j] = Globals.g_vertsTri[j];
                }
                upVertIndex += 2*3*3;
            }

            // The four u,v corners of region 39 are laid out per quad as corners 0,1,2 then 3,2,1
            // to match the vertex order, and 24 floats per step cover both quads. Without the
            // texture, the coordinates keep their previous values.
            if ( asset != null )
            {
                asset.GetRegionCoords(39, Globals.g_textureCoords);
                int upIndext = 0;
                for ( int i = 0; i < 32; i++ )
                {
                    m_trackCoords[upIndext+0] = Globals.g_textureCoords[0];
                    m_trackCoords[upIndext+1] = Globals.g_textureCoords[1];
                    m_trackCoords[upIndext+2] = Globals.g_textureCoords[2];
                    m_trackCoords[upIndext+3] = Globals.g_textureCoords[3];
                    m_trackCoords[upIndext+4] = Globals.g_textureCoords[4];
                    m_trackCoords[upIndext+5] = Globals.g_textureCoords[5];
                    m_trackCoords[upIndext+6] = Globals.g_textureCoords[6];
                    m_trackCoords[upIndext+7] = Globals.g_textureCoords[7];
                    m_trackCoords[upIndext+8] = Globals.g_textureCoords[4];
                    m_trackCoords[upIndext+9] = Globals.g_textureCoords[5];
                    m_trackCoords[upIndext+10] = Globals.g_textureCoords[2];
                    m_trackCoords[upIndext+11] = Globals.g_textureCoords[3];
                    m_trackCoords[upIndext+12] = Globals.g_textureCoords[0];
                    m_trackCoords[upIndext+13] = Globals.g_textureCoords[1];
                    m_trackCoords[upIndext+14] = Globals.g_textureCoords[2];
                    m_trackCoords[upIndext+15] = Globals.g_textureCoords[3];
                    m_trackCoords[upIndext+16] = Globals.g_textureCoords[4];
                    m_trackCoords[upIndext+17] = Globals.g_textureCoords[5];
                    m_trackCoords[upIndext+18] = Globals.g_textureCoords[6];
                    m_trackCoords[upIndext+19] = Globals.g_textureCoords[7];
                    m_trackCoords[upIndext+20] = Globals.g_textureCoords[4];
                    m_trackCoords[upIndext+21] = Globals.g_textureCoords[5];
                    m_trackCoords[upIndext+22] = Globals.g_textureCoords[2];
                    m_trackCoords[upIndext+23] = Globals.g_textureCoords[3];
                    upIndext += 24;
                }
            }
        }

        public override void UIDraw(int layer)
        {
            // The track is drawn only on layer 3 and only while m_trackAlpha is non-zero, so Hide
            // or a finished fade stops it. Both buffers are loaded with all 384 vertices, and
            // m_showTrackIndex*12 (two six-vertex quads per step) is passed to the draw call,
            // which produces the step-by-step reveal.
            if ( layer == 3 )
            {
                PSSGfxContext gfx = MelbeTorPSS.GfxContext;
                if ( gfx == null )
                {
                    return;
                }
                if ( m_trackAlpha == 0.0f )
                {
                    return;
                }
                DataTexturePSS texture = (DataTexturePSS)Globals.g_pAsset.GetTexture(AssetDefines.Texture.UICommon);
                if ( texture != null )
                {
                    Globals.g_color.Set(1.0f, 1.0f, 1.0f, m_trackAlpha);
                    Globals.g_pVertBuffer.SetVertices(0, m_trackVerts, 0, 0, (32*2)*6);
                    Globals.g_pVertBuffer.SetVertices(1, m_trackCoords, 0, 0, (32*2)*6);
                    // The vertices were already fully transformed in UpdateMatrix, so they are
                    // drawn with the identity matrix.
                    gfx.DrawTexTriangles(Utils.Matrix44toMatrix4(Globals.g_idenMat),
                                         Globals.g_pVertBuffer,
                                         texture.Tex2D,
                                         Globals.g_color,
                                         m_showTrackIndex*6*2,
                                         false,
                                         false,
                                         false);
                }
            }
        }

        /// <summary>
        /// Stops all phases at once; zero m_trackAlpha makes UIDraw skip the track. Animation
        /// values are left as they are, because each Show call resets them through SetupMessage and
        /// SetupTrack.
        /// </summary>
        public void Hide()
        {
            if ( m_pMessage != null )
            {
                m_pMessage.SetAlpha(0.0f);
            }
            m_showTrackIndex = 0;
            m_trackAlpha = 0.0f;
            m_showMessage = false;
            m_showTrack = false;
            m_fadeOutTrack = false;
        }

        public void ShowLevelCleared(bool show)
        {
            if ( show )
            {
                if ( m_pMessage != null )
                {
                    LevelManager lvlMan = Globals.g_pLevelManager;
                    World world = Globals.LevelManager_GetWorld();
                    if ( lvlMan != null && world != null )
                    {
                        // Region 38 is used only when every field tile is blocked and the level
                        // was cleared in time; otherwise region 120 is used, both at scale 1.25.
                        if ( world.AreAllFieldTilesBlocked()
                             && lvlMan.DidClearInTime() )
                        {
                            m_pMessage.SetDisplayedRegion(38, true);
                            GameUtils.ApplyGameObjectSpriteToScaleFactor(m_pMessage, 38, 1.25f);
                        }
                        else
                        {
                            m_pMessage.SetDisplayedRegion(120, true);
                            GameUtils.ApplyGameObjectSpriteToScaleFactor(m_pMessage, 120, 1.25f);
                        }
                    }
                }
                // Resets both animations and starts with the track phase. The message waits until
                // the reveal completes in Update.
                SetupMessage();
                SetupTrack();
                m_showMessage = false;
                m_showTrack = true;
                m_canFadeOutTrack = true;
                m_messageType = LevelUIMessageType.Win;

                LevelSoundManager sndMan = Globals.g_pGameManager.GetLevelSoundManager();
                if ( sndMan != null )
                {
                    sndMan.Play(LevelSoundType.UITractorPass);
                }
            }
            else
            {
                // Hiding only clears the message. A track that is being revealed or is fading
                // keeps running.
                if ( m_pMessage != null )
                {
                    m_pMessage.SetAlpha(0.0f);
                }
                m_showMessage = false;
            }
        }

        /// <summary>
        /// Same sequence as ShowLevelCleared, using region 37; the GameOver sound is chosen later
        /// in Update from m_messageType.
        /// </summary>
        public void ShowGameOver(bool show)
        {
            if ( show )
            {
                if ( m_pMessage != null )
                {
                    m_pMessage.SetDisplayedRegion(37, true);
                    GameUtils.ApplyGameObjectSpriteToScaleFactor(m_pMessage, 37, 1.25f);
                }
                SetupMessage();
                SetupTrack();
                m_showMessage = false;
                m_showTrack = true;
                m_canFadeOutTrack = true;
                m_messageType = LevelUIMessageType.GameOver;

                LevelSoundManager sndMan = Globals.g_pGameManager.GetLevelSoundManager();
                if ( sndMan != null )
                {
                    sndMan.Play(LevelSoundType.UITractorPass);
                }
            }
            else
            {
                if ( m_pMessage != null )
                {
                    m_pMessage.SetAlpha(0.0f);
                }
                m_showMessage = false;
            }
        }

        /// <summary>
        /// The message starts 64 units up with the full 512 push, so the first motion is upward.
        /// </summary>
        public void SetupMessage()
        {
            m_messageShowCoef = 0.0f;
            m_messageY = 64.0f;
            m_messageAccMax = 512.0f;
            m_messageAcc = m_messageAccMax;
            m_messageBounceCount = 0;
        }

        public void SetupTrack()
        {
            OEConfig conf = MelbeTor.Config;
            float scaleFactor = GameUtils.GetScreenScaleFactor();
            // The start offset is -64 + rnd*128 and the end offset is its mirror. For example,
            // with rnd 0.25 and scale 1, from.y is h/2 - 32 and to.y is h/2 + 32, so the track
            // always crosses the screen middle at its midpoint while spanning x from 0 to the
            // screen width.
            float rnd = OEMaths.Rand();
            m_trackFrom.x = 0;
            m_trackFrom.y = (conf.screenHeight*0.5f) + (-64.0f + rnd*128.0f)*scaleFactor;
            m_trackFrom.z = 0.0f;
            m_trackTo.x = conf.screenWidth;
            m_trackTo.y = (conf.screenHeight*0.5f) + (-64.0f + (1.0f-rnd)*128.0f)*scaleFactor;
            m_trackTo.z = 0.0f;

            m_trackShowCoef = 0.0f;
            m_fadeOutTrack = false;
            m_trackSpawnTime = 0.3f;
            m_trackHead = 0;
        }

        /// <summary>
        /// Indices outside 0..31 are ignored. Any valid index makes the track fully opaque and sets
        /// how many steps UIDraw shows.
        /// </summary>
        public void ShowTrack(int index)
        {
            if ( index < 0
                 || index >= 32 )
            {
                return;
            }

            m_trackAlpha = 1.0f;
            m_showTrackIndex = index;
        }

        public void SpawnMud()
        {
            float scaleFactor = GameUtils.GetScreenScaleFactor();

            World world = Globals.LevelManager_GetWorld();
            if ( world != null )
            {
                ParticleManager pMan = world.GetParticleManager();
                if ( pMan != null )
                {
                    // The shared global particle description is reinitialised on each call,
                    // because SpawnFlat receives that same object every time.
                    ParticleFlatData pData = Globals.g_particleFlatData;
                    pData.Init();
                    pData.layer = 4;
                    pData.stateCount = 4;
                    pData.texture = (int)AssetDefines.Texture.Generic;
                    pData.region = 42;
                    OEVector2 trackFrom;
                    trackFrom = new OEVector2();
                    OEVector2 trackTo;
                    trackTo = new OEVector2();
                    trackFrom.x = m_trackFrom.x;
                    trackFrom.y = m_trackFrom.y;
                    trackTo.x = m_trackTo.x;
                    trackTo.y = m_trackTo.y;
                    OEVector2 trackDelta;
                    trackDelta = new OEVector2();
                    trackDelta = trackTo - trackFrom;
                    float trackLen = OEMaths.Sqrt(OEMaths.Vector2_Length2(trackDelta));
                    OEVector2 trackAxis;
                    trackAxis = new OEVector2();
                    trackAxis = trackDelta;
                    OEMaths.Vector2_Normalize(ref trackAxis);
                    // A random point along the track line, shifted up or down by up to
                    // 100*scaleFactor.
                    pData.position = trackFrom + trackAxis*(trackLen*OEMaths.Rand());
                    pData.position.y += (-100.0f + 200.0f*OEMaths.Rand())*scaleFactor;
                    pData.gravity.Set(0.0f, 0.0f);
                    // Only the random part of the size is scaled by the screen factor; the first
                    // state uses half of this size.
                    float size0 = 0.75f + OEMaths.Rand()*2.5f*scaleFactor;
                    float size1 = size0*0.5f;
                    pData.size[0].Set(size1, size1);
                    // The four states fade in while growing, hold, drift down at 16 per second,
                    // and end transparent and stretched vertically (0.75 by 1.25 of the half
                    // size).
                    pData.alpha[0] = 0.0f;
                    pData.timeMax[0] = 0.125f + OEMaths.Rand()*0.125f;
                    pData.velocity[0].Set(0.0f, 0.0f);
                    pData.size[1].Set(size0, size0);
                    pData.alpha[1] = 1.0f;
                    pData.timeMax[1] = 0.25f + OEMaths.Rand()*0.75f;
                    pData.velocity[1].Set(0.0f, 0.0f);
                    pData.size[2].Set(size0, size0);
                    pData.alpha[2] = 1.0f;
                    pData.timeMax[2] = 0.5f + OEMaths.Rand()*0.5f;
                    pData.velocity[2].x = 0.0f;
                    pData.velocity[2].y = -16.0f;
                    pData.size[3].Set(size1*0.75f, size1*1.25f);
                    pData.alpha[3] = 0.0f;
                    pMan.SpawnFlat(pData);
                }
            }
        }
    }
}

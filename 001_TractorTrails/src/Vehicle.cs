/*
 * Runs one vehicle and the passenger sprite that rides on it across a tile grid. Directions are
 * queued and used up one tile step at a time, and each arrival is checked for ponds, mud, blocked
 * tiles and the end of the level before results go to the world, sounds, particles and
 * achievements. Update runs once per frame: it calls the current state's handler, advances both
 * texture animation controllers, rebuilds the camera-facing quads when something changed, then
 * ramps engine volume and pitch. The SetState methods set the timers and animations that the
 * matching UpdateState method then uses up. Move does nothing until Create or OnReadyToPlay has
 * taken the state out of WaitForReady.
 */
using System;
using System.Xml;
using GarnoLio;

namespace TractorTrails
{
    /// <summary>
    /// Vehicle extends Entity and overrides Dispose, GetSortingValue and DrawVerts. Dispose
    /// releases the vehicle's own controllers, tile lists and quads before calling the base
    /// Dispose.
    /// </summary>
    public class Vehicle : Entity
    {
        /// <summary>
        /// Animation ID lookup for the vehicle sprite. The row index is (int)VehicleAnimType and
        /// the column is (int)m_moveDirectionType, as used by PlayAnim. It has eleven rows, none
        /// holding -1, so PlayAnim's "animID &gt; -1" check passes for every entry. Rows four and
        /// five repeat row one.
        /// </summary>
        private int[,] g_vehicleAnimTable = new int[,]
        {
            // DirectionType.North
            // DirectionType.East
            // DirectionType.South
            // DirectionType.West
            {  1,  2,  3,  4 },
            {  5,  6,  7,  8 },
            {  9, 10, 11, 12 },
            {  1,  2,  3,  4 },
            {  1,  2,  3,  4 },
            { 13, 14, 15, 16 },
            { 22, 23, 24, 21 },
            { 20, 17, 18, 19 },
            { 25, 25, 25, 25 },
            { 26, 26, 26, 26 },
            { 27, 27, 27, 27 }
        };

        /// <summary>
        /// Animation ID lookup for the passenger sprite, indexed like the vehicle table by
        /// (int)ChickAnimType and (int)m_moveDirectionType. It has twelve rows. A -1 entry means no
        /// animation exists for that row, and PlayChickAnim responds to it by hiding the passenger
        /// quad through m_drawChick.
        /// </summary>
        private int[,] g_chickAnimTable = new int[,]
        {
            // DirectionType.North
            // DirectionType.East
            // DirectionType.South
            // DirectionType.West
            { 106, 107, 108, 109 },
            {  94,  95,  96,  97 },
            { 102, 103, 104, 105 },
            {  -1,  -1,  -1,  -1 },
            {  -1,  -1,  -1,  -1 },
            {  -1,  -1,  -1,  -1 },
            {  -1,  -1,  -1,  -1 },
            {  -1,  -1,  -1,  -1 },
            {  -1,  -1,  -1,  -1 },
            {  -1,  -1,  -1,  -1 },
            {  98,  99, 100, 101 },
            {  90,  91,  92,  93 }
        };

        /// <summary>
        /// Dirty flag for the vertex rebuild in Update. SetPosition, a camera update and a fresh
        /// texture lookup set it, and Update clears it once it has recomputed both quads' vertices.
        /// </summary>
        protected bool m_update = true;

        /// <summary>
        /// Sets every field to a known starting value. Texture and region IDs start at -1, so the
        /// first SetTexture call always counts as a change and Update builds no quad until then.
        /// </summary>
        public Vehicle()
        {
            // An identity matrix puts the vehicle at the origin until SetPosition or SetFirstTile
            // stores a real tile position.
            Utils.Matrix44_SetIdentity(ref m_mat);
            for (int i = 0; i < 12; i += 1)
            {
                m_verts[i] = 0;
            }
            for (int i = 0; i < 8; i += 1)
            {
                m_texCoords[i] = 0;
            }
            for (int i = 0; i < 12; i += 1)
            {
                m_chickVerts[i] = 0;
            }
            for (int i = 0; i < 8; i += 1)
            {
                m_chickTexCoords[i] = 0;
            }
            // The update flags start true but are ignored until the matching texture and region
            // indices become non-negative, which happens in Create through SetTexture and
            // PlayChickAnimIdle.
            m_updateTexture = true;
            m_texture = -1;
            m_textureRegion = -1;
            m_updateChickTexture = true;
            m_chickTexture = -1;
            m_chickTextureRegion = -1;
            m_objRight.Set(0, 0, 0);
            m_objIn.Set(0, 0, 0);
            m_objUp.Set(0, 0, 0);
            m_type = VehicleType.Straight;
            m_state = VehicleState.WaitForReady;
            m_pFirstTile = null;
            m_pCurrentTile = null;
            m_pNextTile = null;
            // Both controllers report to the same OnAnim handler, which tells them apart only by
            // the IDs it receives.
            m_pAnimController = new TextureAnimController();
            m_pAnimController.SetOnAnimDelegate(new OnAnimDelegate(OnAnim));
            m_lastFrameID = -1;
            // Seconds of idling before the idle-look animation plays. UpdateStateIdle counts this
            // down, and SetStateMove, Reset and the countdown itself put it back to 25.
            m_vehicleIdleAnimTime = 25;
            m_canBeep = false;
            m_beepTime = 0;
            m_pChickAnimController = new TextureAnimController();
            m_pChickAnimController.SetOnAnimDelegate(new OnAnimDelegate(OnAnim));
            m_lastChickFrameID = -1;
            m_chickSpitTime = 0;
            // Seconds between random passenger idle animations while idling, counted down in
            // UpdateStateIdle.
            m_chickIdleAnimTime = 7.5f;
            m_drawChick = false;
            // The direction queue is a 64-slot ring buffer. Head, tail and count all start at
            // zero, which means the queue is empty.
            for (int i = 0; i < 64; i += 1)
            {
                m_dirQueue[i] = DirectionType.North;
            }
            m_dirQueueCount = 0;
            m_dirQueueHead = 0;
            m_dirQueueTail = 0;
            m_moveTo.Set(0, 0, 0);
            m_moving = false;
            m_moveDirectionType = DirectionType.South;
            m_direction.Set(0, 1, 0);
            m_moveTime = 0;
            m_moveTimeMax = 0;
            m_moveStart.Set(0, 0, 0);
            m_moveEnd.Set(0, 0, 0);
            m_moveHalfReached = false;
            m_pTempVisitedTiles = new TileList();
            m_pVisitedTiles = new TileList();
            m_sinkTime = 0;
            m_sinkTimeMax = 0;
            m_waitToPopOut = false;
            m_popTime = 0;
            m_popTimeMax = 0;
            m_popInSoundTime = 0;
            m_popHeight = 0;
            m_dropDir = 0;
            m_bounceCount = 0;
            m_popOutDelay = 0;
            m_crashState = 0;
            // The exhaust countdown has to start above zero, because Update only counts it down
            // and re-arms it while it is still positive.
            m_exhaustSmokeTime = 0.5f;
            m_leafTime = 0;
            m_pEngineSound = null;
            m_pEngineIdleSound = null;
            m_engineVolume = 0;
            // Cached values of -1 can never equal a ramped value in the 0..1 range, so the first
            // Update with sounds present always pushes volume and pitch to the sound objects.
            m_cachedEngineVolume = -1;
            m_engineOn = false;
            m_enginePitch = 0;
            m_cachedEnginePitch = -1;
            m_enginePitchOn = false;
            m_engineIdlePitch = 0;
            m_cachedEngineIdlePitch = -1;
            m_engineIdlePitchOn = false;
            m_canDraw = false;
            m_hotRodUnlocked = false;
            m_stopCounter = 0;
            m_historyStateMoveDirectionType = DirectionType.South;
            m_historyStatePosition.Set(0, 0, 0);
            m_historyStateFirstTileIndexX = 0;
            m_historyStateFirstTileIndexY = 0;
            m_historyStateDirection.Set(0, 0, 0);

            // Quads are created lazily in Update the first time their texture asset resolves.
            m_gfxQuad = null;
            m_chickGfxQuad = null;
        }

        /// <summary>
        /// Disposes and nulls each owned object, so a second call finds nulls and skips them.
        /// Engine sound objects are not touched here. They are stopped and dropped in the sink,
        /// level-end and pop-out paths.
        /// </summary>
        public override void Dispose()
        {
            if (m_pAnimController != null)
            {
                m_pAnimController.Dispose();
                m_pAnimController = null;
            }
            if (m_pChickAnimController != null)
            {
                m_pChickAnimController.Dispose();
                m_pChickAnimController = null;
            }
            if (m_pTempVisitedTiles != null)
            {
                m_pTempVisitedTiles.Dispose();
                m_pTempVisitedTiles = null;
            }
            if (m_pVisitedTiles != null)
            {
                m_pVisitedTiles.Dispose();
                m_pVisitedTiles = null;
            }

            if (m_gfxQuad != null)
            {
                m_gfxQuad.Dispose();
                m_gfxQuad = null;
            }
            if (m_chickGfxQuad != null)
            {
                m_chickGfxQuad.Dispose();
                m_chickGfxQuad = null;
            }

            base.Dispose();
        }

        /// <summary>
        /// Returns the per-run state to its starting values for a new attempt or a history load. It
        /// leaves unchanged the first tile, the textures, m_type, m_canDraw, m_hotRodUnlocked,
        /// m_stopCounter, the exhaust and leaf timers and any engine sound objects. Because of
        /// this, a tile placed with SetFirstTile survives a reset.
        /// </summary>
        public void Reset()
        {
            m_state = VehicleState.WaitForReady;
            m_pCurrentTile = null;
            m_pNextTile = null;
            // Empties the direction queue, so no turn entered before the reset is replayed.
            ResetDirectionQueue();
            m_moveTo.Set(0, 0, 0);
            m_moving = false;
            m_moveDirectionType = DirectionType.South;
            m_direction.Set(0, 1, 0);
            m_moveTime = 0;
            m_moveTimeMax = 0;
            m_moveStart.Set(0, 0, 0);
            m_moveEnd.Set(0, 0, 0);
            m_moveHalfReached = false;
            m_lastFrameID = -1;
            m_lastChickFrameID = -1;
            m_vehicleIdleAnimTime = 25;
            m_canBeep = false;
            m_beepTime = 0;
            m_chickIdleAnimTime = 7.5f;
            // Both visited-tile lists are re-initialised instead of replaced, so later code can
            // keep using the same TileList objects.
            if (m_pTempVisitedTiles != null)
            {
                m_pTempVisitedTiles.Init();
            }
            if (m_pVisitedTiles != null)
            {
                m_pVisitedTiles.Init();
            }
            m_sinkTime = 0;
            m_sinkTimeMax = 0;
            m_waitToPopOut = false;
            m_popTime = 0;
            m_popTimeMax = 0;
            m_popInSoundTime = 0;
            m_popHeight = 0;
            // m_dropDir and m_bounceCount must be zero before a pop-in, because SetStatePopIn does
            // not set them and UpdateStatePopIn relies on them starting at zero.
            m_dropDir = 0;
            m_bounceCount = 0;
            m_popOutDelay = 0;
            m_crashState = 0;
            // The engine ramp values return to zero while the sound objects stay, so the next
            // Update fades the volume in from silence.
            m_engineVolume = 0;
            m_cachedEngineVolume = -1;
            m_engineOn = false;
            m_enginePitch = 0;
            m_cachedEnginePitch = -1;
            m_enginePitchOn = false;
            m_engineIdlePitch = 0;
            m_cachedEngineIdlePitch = -1;
            m_engineIdlePitchOn = false;
        }

        /// <summary>
        /// Prepares the vehicle for a level: Reset, the initial sprite region and idle animations,
        /// then the hot-rod flag read from the game manager. For pack index 1, level index 0 the
        /// vehicle is placed on its first tile, made idle and made drawable at once. Every other
        /// level stays in WaitForReady, hidden, until OnReadyToPlay.
        /// </summary>
        public void Create()
        {
            Reset();

            // Texture asset 10 is the same texture Update passes whenever an animation frame
            // changes, so animation only switches regions inside it.
            SetTexture(10, 0+1);
            PlayAnim(VehicleAnimType.Idle);
            PlayChickAnimIdle();
            // Cached once per level. It changes the animation speed in Update, the exhaust effect
            // and the move duration from GetMaxMoveTimeMax.
            m_hotRodUnlocked = Globals.g_pGameManager.IsHotRodUnlocked();

            LevelConfig pLevelConfig = Globals.g_pGameManager.GetLevelConfig();
            if (pLevelConfig != null)
            {
                if (pLevelConfig.packIndex == 1 && pLevelConfig.levelIndex == 0)
                {
                    m_moveDirectionType = DirectionType.South;
                    if (m_pFirstTile != null)
                    {
                        OEVector3 tilePosition;
                        m_pFirstTile.GetPosition(out tilePosition);
                        SetPosition(tilePosition);
                    }
                    SetStateIdle();
                    m_canDraw = true;
                }
            }
        }

        /// <summary>
        /// Per-frame tick, with TElapse in seconds. The order matters: the state handler moves the
        /// vehicle first, so its SetPosition marks m_update before the vertex rebuild later in the
        /// same call.
        /// </summary>
        public void Update(float TElapse)
        {
            if (m_state == VehicleState.Idle)
            {
                UpdateStateIdle(TElapse);
            }
            else if (m_state == VehicleState.Move)
            {
                UpdateStateMove(TElapse);
            }
            else if (m_state == VehicleState.Dead)
            {
                UpdateStateDead(TElapse);
            }
            else if (m_state == VehicleState.SinkWater)
            {
                UpdateStateSinkWater(TElapse);
            }
            else if (m_state == VehicleState.SinkSand)
            {
                UpdateStateSinkSand(TElapse);
            }
            else if (m_state == VehicleState.Jump)
            {
                UpdateStateJump(TElapse);
            }
            else if (m_state == VehicleState.PopIn)
            {
                UpdateStatePopIn(TElapse);
            }
            else if (m_state == VehicleState.PopOut)
            {
                UpdateStatePopOut(TElapse);
            }
            else if (m_state == VehicleState.Crash)
            {
                UpdateStateCrash(TElapse);
            }

            // Animation speed factor, which is one plus the item increments and does not depend on
            // how many items are owned. For example, increments of 0.1 for speed and 0.2 for the
            // hot rod would run animations 1.3 times faster with the hot rod unlocked and 1.1
            // times faster without it.
            float tempElapse = 1;
            if (m_hotRodUnlocked)
            {
                tempElapse = 1 + GameDefines.g_itemInfoList.list[(int)ItemType.VehicleSpeed].increment + GameDefines.g_itemInfoList.list[(int)ItemType.HotRod].increment;
            }
            else
            {
                tempElapse = 1 + GameDefines.g_itemInfoList.list[(int)ItemType.VehicleSpeed].increment;
            }

            if (m_pAnimController != null)
            {
                // The scaled time advances the animation, and the controller's current frame ID is
                // used directly as the region index within texture 10.
                m_pAnimController.Update(TElapse * tempElapse);

                int curFrameID = m_pAnimController.GetFrameID();
                // The region is pushed only when the frame changes. SetTexture also ignores
                // repeated values, so an unchanged frame causes no quad rebuild.
                if (m_lastFrameID != curFrameID)
                {
                    m_lastFrameID = curFrameID;

                    int animID = m_pAnimController.GetAnimID();
                    if (animID == 9 || animID == 10 || animID == 11 || animID == 12 || animID == 26 || animID == 25)
                    {
                        SetTexture(10, curFrameID);
                    }
                    else
                    {
                        SetTexture(10, curFrameID);
                    }
                }
            }

            if (m_pChickAnimController != null)
            {
                // The passenger controller runs at the same scaled speed, and its frame ID becomes
                // the passenger's region within texture 10.
                m_pChickAnimController.Update(TElapse * tempElapse);

                int curFrameID = m_pChickAnimController.GetFrameID();
                if (m_lastChickFrameID != curFrameID)
                {
                    m_lastChickFrameID = curFrameID;
                    SetChickTexture(10, curFrameID);
                }

                // One-second cooldown for seed spawning. It counts down and clamps at exactly
                // zero, which is the value the check below needs.
                if (m_chickSpitTime > 0)
                {
                    m_chickSpitTime -= TElapse;
                    if (m_chickSpitTime <= 0)
                    {
                        m_chickSpitTime = 0;
                    }
                }
                // A seed burst starts when the passenger shows one of the four listed frame IDs
                // and the cooldown is zero. The cooldown then stops a frame that lasts several
                // updates from spawning again on each update, for up to a second.
                if (m_chickSpitTime == 0)
                {
                    switch (curFrameID)
                    {
                        case 189 + 0:
                        case 189 + 1 * 12:
                        case 189 + 2 * 12:
                        case 189 + 3 * 12:
                            m_chickSpitTime = 1;
                            SpawnSeed();
                            break;
                    }
                }
            }

            Camera pCamera = Globals.LevelManager_GetCamera();
            if (pCamera != null)
            {
                // A moved camera needs new billboard axes, so the quads are rebuilt even when the
                // vehicle itself did not move.
                if (pCamera.IsUpdated())
                {
                    m_update = true;
                }
            }

            // Texture data is applied only once the asset lookup succeeds. If the asset is
            // missing, m_updateTexture stays set and the lookup is retried next frame.
            if (m_updateTexture)
            {
                if (m_texture > -1 && m_textureRegion > -1)
                {
                    DataTexture texture = Globals.g_pAsset.GetTexture(m_texture);
                    if (texture != null)
                    {
                        m_updateTexture = false;
                        m_update = true;
                        texture.GetRegionCoords(m_textureRegion, m_texCoords);

                        // Moves each corner half a texel toward the middle of the region, so
                        // sampling does not reach neighbouring atlas pixels. For example, with
                        // width 256 and max U 1.0 the U offset is 0.5 / 256 ≈ 0.00195. Even
                        // indices are U and odd indices are V for the four corners.
                        float textureUOffset = 0;
                        float textureVOffset = 0;
                        textureUOffset = (0.5f / texture.GetWidth()) * texture.GetMaxU();
                        textureVOffset = (0.5f / texture.GetHeight()) * texture.GetMaxU();
                        m_texCoords[0] += textureUOffset; m_texCoords[1] -= textureVOffset;
                        m_texCoords[2] -= textureUOffset; m_texCoords[3] -= textureVOffset;
                        m_texCoords[4] += textureUOffset; m_texCoords[5] += textureVOffset;
                        m_texCoords[6] -= textureUOffset; m_texCoords[7] += textureVOffset;

                        // The quad gets an identity matrix because its vertices are already moved
                        // to world space with m_mat during the rebuild below.
                        if (m_gfxQuad == null)
                        {
                            m_gfxQuad = new PSSGfxQuad();
                            m_gfxQuad.SetColor(OEColor4.White());
                            m_gfxQuad.SetMatrix(Utils.Matrix44toMatrix4(Globals.g_idenMat));
                        }
                        if (m_gfxQuad != null)
                        {
                            m_gfxQuad.SetTexture(texture);
                            m_gfxQuad.SetTexCoords(m_texCoords);
                        }
                    }
                }
            }

            // Same deferred refresh as the vehicle texture, using the passenger's own texture,
            // region and coordinate arrays.
            if (m_updateChickTexture)
            {
                if (m_chickTexture > -1 && m_chickTextureRegion > -1)
                {
                    DataTexture texture = Globals.g_pAsset.GetTexture(m_chickTexture);
                    if (texture != null)
                    {
                        m_updateChickTexture = false;
                        m_update = true;
                        texture.GetRegionCoords(m_chickTextureRegion, m_chickTexCoords);

                        float textureUOffset = 0;
                        float textureVOffset = 0;
                        textureUOffset = (0.5f / texture.GetWidth()) * texture.GetMaxU();
                        textureVOffset = (0.5f / texture.GetHeight()) * texture.GetMaxU();
                        m_chickTexCoords[0] += textureUOffset; m_chickTexCoords[1] -= textureVOffset;
                        m_chickTexCoords[2] -= textureUOffset; m_chickTexCoords[3] -= textureVOffset;
                        m_chickTexCoords[4] += textureUOffset; m_chickTexCoords[5] += textureVOffset;
                        m_chickTexCoords[6] -= textureUOffset; m_chickTexCoords[7] += textureVOffset;

                        if (m_chickGfxQuad == null)
                        {
                            m_chickGfxQuad = new PSSGfxQuad();
                            m_chickGfxQuad.SetColor(OEColor4.White());
                            m_chickGfxQuad.SetMatrix(Utils.Matrix44toMatrix4(Globals.g_idenMat));
                        }
                        if (m_chickGfxQuad != null)
                        {
                            m_chickGfxQuad.SetTexture(texture);
                            m_chickGfxQuad.SetTexCoords(m_chickTexCoords);
                        }
                    }
                }
            }

            // Recomputes both quads as billboards that face the camera. This runs only when the
            // dirty flag was raised this frame or earlier.
            if (m_update)
            {
                m_update = false;
                if (pCamera != null)
                {
                    // Row 3 of the camera's inverse model matrix gives the camera position and row
                    // 1 gives the reference direction. m_objIn points from the vehicle to the
                    // camera, and the two cross products give right and up axes at right angles to
                    // it, so the quad lies flat toward the viewer.
                    Matrix44 cameraInvModelMatrix = pCamera.GetInvModelMatrix();
                    OEVector3 camereraPosition = new OEVector3();
                    OEVector3 cameraDirection = new OEVector3();
                    OEVector3 objectPosition;
                    GetPosition(out objectPosition);
                    camereraPosition.x = cameraInvModelMatrix.M[3, 0];
                    camereraPosition.y = cameraInvModelMatrix.M[3, 1];
                    camereraPosition.z = cameraInvModelMatrix.M[3, 2];
                    cameraDirection.x = cameraInvModelMatrix.M[1, 0];
                    cameraDirection.y = cameraInvModelMatrix.M[1, 1];
                    cameraDirection.z = cameraInvModelMatrix.M[1, 2];
                    m_objIn = camereraPosition - objectPosition;
                    OEMaths.Vector3_Normalize(ref m_objIn);
                    m_objRight = OEMaths.Vector3_Cross(cameraDirection, m_objIn);
                    m_objUp = OEMaths.Vector3_Cross(m_objIn, m_objRight);
                }

                // If the texture or region is unavailable, the offset and sizes stay zero.
                OEVector3 regionOffset = new OEVector3();
                regionOffset.Set(0, 0, 0);
                OEVector2 regionSize = new OEVector2();
                regionSize.Set(0, 0);
                float regionWidth = 0;
                float regionHeight = 0;

                DataTexture pTexture = Globals.g_pAsset.GetTexture(m_texture);
                if (pTexture != null && m_textureRegion > -1)
                {
                    OEVector2 reg = pTexture.GetRegionOffset(m_textureRegion);
                    regionOffset.Set(reg.x, reg.y, 0);
                    regionSize.x = pTexture.GetRegionWidth(m_textureRegion);
                    regionSize.y = pTexture.GetRegionHeight(m_textureRegion);
                    regionWidth = pTexture.GetRegionSourceWidth(m_textureRegion);
                    regionHeight = pTexture.GetRegionSourceHeight(m_textureRegion);
                }

                // Scales the trimmed region to a 48-unit sprite. Example: a source width of 96
                // gives scaleWidth 0.5; a trimmed width of 80 then gives halfWidth 80 × 0.5 × 0.75
                // = 30, so the quad is 60 units wide; yOffset is 48 × 0.25 = 12 along the up axis.
                float originalWidth = 48;
                float originalHeight = 48;
                float scaleWidth = originalWidth / regionWidth;
                float scaleHeight = originalHeight / regionHeight;

                float halfWidth = (regionSize.x * scaleWidth) * 0.75f;
                float halfHeight = (regionSize.y * scaleHeight) * 0.75f;
                float yOffset = originalHeight * 0.25f;

                // The vehicle's trim offset is scaled by twice the sprite scale. The passenger
                // quad below scales its offset only once.
                regionOffset.x *= scaleWidth * 2;
                regionOffset.y *= scaleHeight * 2;

                // The corners go in the order (−right, −up), (+right, −up), (−right, +up),
                // (+right, +up), matching the corner order of the texture coordinates set above.
                m_verts[ 0] = regionOffset.x + m_objRight.x * -halfWidth + m_objUp.x * -halfHeight + m_objUp.x * yOffset;
                m_verts[ 1] = regionOffset.y + m_objRight.y * -halfWidth + m_objUp.y * -halfHeight + m_objUp.y * yOffset;
                m_verts[ 2] = regionOffset.z + m_objRight.z * -halfWidth + m_objUp.z * -halfHeight + m_objUp.z * yOffset + 4; // NOTE: to help Z fighting
                m_verts[ 3] = regionOffset.x + m_objRight.x *  halfWidth + m_objUp.x * -halfHeight + m_objUp.x * yOffset;
                m_verts[ 4] = regionOffset.y + m_objRight.y *  halfWidth + m_objUp.y * -halfHeight + m_objUp.y * yOffset;
                m_verts[ 5] = regionOffset.z + m_objRight.z *  halfWidth + m_objUp.z * -halfHeight + m_objUp.z * yOffset + 4; // NOTE: to help Z fighting
                m_verts[ 6] = regionOffset.x + m_objRight.x * -halfWidth + m_objUp.x *  halfHeight + m_objUp.x * yOffset;
                m_verts[ 7] = regionOffset.y + m_objRight.y * -halfWidth + m_objUp.y *  halfHeight + m_objUp.y * yOffset;
                m_verts[ 8] = regionOffset.z + m_objRight.z * -halfWidth + m_objUp.z *  halfHeight + m_objUp.z * yOffset + 4; // NOTE: to help Z fighting
                m_verts[ 9] = regionOffset.x + m_objRight.x *  halfWidth + m_objUp.x *  halfHeight + m_objUp.x * yOffset;
                m_verts[10] = regionOffset.y + m_objRight.y *  halfWidth + m_objUp.y *  halfHeight + m_objUp.y * yOffset;
                m_verts[11] = regionOffset.z + m_objRight.z *  halfWidth + m_objUp.z *  halfHeight + m_objUp.z * yOffset + 4; // NOTE: to help Z fighting

                // Each vertex triple goes through m_mat, which carries the vehicle's world
                // position from SetPosition, so the billboard follows the vehicle.
                for (int i = 0; i < 12; i += 3)
                {
                    Utils.Matrix44_ApplyFloat3(m_mat, ref m_verts[i], ref m_verts[i+1], ref m_verts[i+2]);
                }
                if (m_gfxQuad != null)
                {
                    m_gfxQuad.SetVerts(m_verts);
                }

                // The passenger quad is built the same way. If its texture or region is
                // unavailable, the offset and size values left by the vehicle computation above
                // are used.
                DataTexture pChickTexture = Globals.g_pAsset.GetTexture(m_chickTexture);
                if (pChickTexture != null && m_chickTextureRegion > -1)
                {
                    OEVector2 reg = pChickTexture.GetRegionOffset(m_chickTextureRegion);
                    regionOffset.Set(reg.x, reg.y, 0);
                    regionSize.x = pChickTexture.GetRegionWidth(m_chickTextureRegion);
                    regionSize.y = pChickTexture.GetRegionHeight(m_chickTextureRegion);
                    regionWidth = pChickTexture.GetRegionSourceWidth(m_chickTextureRegion);
                    regionHeight = pChickTexture.GetRegionSourceHeight(m_chickTextureRegion);
                }

                originalWidth = 48;
                originalHeight = 48;
                scaleWidth = originalWidth / regionWidth;
                scaleHeight = originalHeight / regionHeight;

                halfWidth = (regionSize.x * scaleWidth) * 0.75f;
                halfHeight = (regionSize.y * scaleHeight) * 0.75f;
                yOffset = originalHeight * 0.25f;

                // The passenger offset is scaled once and has no +4 depth bias. DrawVerts draws
                // this quad with depth testing turned off.
                regionOffset.x *= scaleWidth;
                regionOffset.y *= scaleHeight;

                m_chickVerts[ 0] = regionOffset.x + m_objRight.x * -halfWidth + m_objUp.x * -halfHeight + m_objUp.x * yOffset;
                m_chickVerts[ 1] = regionOffset.y + m_objRight.y * -halfWidth + m_objUp.y * -halfHeight + m_objUp.y * yOffset;
                m_chickVerts[ 2] = regionOffset.z + m_objRight.z * -halfWidth + m_objUp.z * -halfHeight + m_objUp.z * yOffset;
                m_chickVerts[ 3] = regionOffset.x + m_objRight.x *  halfWidth + m_objUp.x * -halfHeight + m_objUp.x * yOffset;
                m_chickVerts[ 4] = regionOffset.y + m_objRight.y *  halfWidth + m_objUp.y * -halfHeight + m_objUp.y * yOffset;
                m_chickVerts[ 5] = regionOffset.z + m_objRight.z *  halfWidth + m_objUp.z * -halfHeight + m_objUp.z * yOffset;
                m_chickVerts[ 6] = regionOffset.x + m_objRight.x * -halfWidth + m_objUp.x *  halfHeight + m_objUp.x * yOffset;
                m_chickVerts[ 7] = regionOffset.y + m_objRight.y * -halfWidth + m_objUp.y *  halfHeight + m_objUp.y * yOffset;
                m_chickVerts[ 8] = regionOffset.z + m_objRight.z * -halfWidth + m_objUp.z *  halfHeight + m_objUp.z * yOffset;
                m_chickVerts[ 9] = regionOffset.x + m_objRight.x *  halfWidth + m_objUp.x *  halfHeight + m_objUp.x * yOffset;
                m_chickVerts[10] = regionOffset.y + m_objRight.y *  halfWidth + m_objUp.y *  halfHeight + m_objUp.y * yOffset;
                m_chickVerts[11] = regionOffset.z + m_objRight.z *  halfWidth + m_objUp.z *  halfHeight + m_objUp.z * yOffset;

                for (int i = 0; i < 12; i += 3)
                {
                    Utils.Matrix44_ApplyFloat3(m_mat, ref m_chickVerts[i], ref m_chickVerts[i+1], ref m_chickVerts[i+2]);
                }
                if (m_chickGfxQuad != null)
                {
                    m_chickGfxQuad.SetVerts(m_chickVerts);
                }
            }

            // After the level ends with pop-out allowed, Update returns early every frame while
            // the world is missing or trees are still growing. This also pauses the exhaust and
            // engine-sound code below. Once that clears, the vehicle leaves its tile, enters
            // PopOut and tells the world.
            if (m_waitToPopOut)
            {
                World world = Globals.LevelManager_GetWorld();
                if (world == null)
                {
                    return;
                }
                if (world.AreTreesGrowing())
                {
                    return;
                }

                if (m_pCurrentTile != null)
                {
                    m_pCurrentTile.OnVehicleLeft();
                }

                m_waitToPopOut = false;
                SetStatePopOut();
                if (world != null)
                {
                    world.OnVehiclePopOut();
                }
            }

            // Exhaust is emitted only while idling or moving. Once the countdown passes zero it
            // restarts at a random 0.1 to 0.25 seconds, so puffs come at uneven intervals.
            if (m_state == VehicleState.Idle || m_state == VehicleState.Move)
            {
                if (m_exhaustSmokeTime > 0)
                {
                    m_exhaustSmokeTime -= TElapse;
                    if (m_exhaustSmokeTime <= 0)
                    {
                        m_exhaustSmokeTime = 0.1f + OEMaths.Rand() * 0.15f;
                        if (m_hotRodUnlocked)
                        {
                            SpawnHotRodExhaustFire();
                        }
                        else
                        {
                            SpawnExhaustSmoke();
                        }
                    }
                }
            }

            // Engine volume rises from 0 to 1 over one second while m_engineOn is set and falls
            // back over half a second otherwise. It is applied at 35% to both loops, and only when
            // both sounds exist. The cache keeps SetVolume from being called on frames where the
            // value did not change.
            if (m_pEngineSound != null && m_pEngineIdleSound != null)
            {
                if (m_engineOn)
                {
                    m_engineVolume += TElapse;
                    if (m_engineVolume >= 1.0f)
                    {
                        m_engineVolume = 1.0f;
                    }
                }
                else
                {
                    m_engineVolume -= TElapse * 2.0f;
                    if (m_engineVolume <= 0.0f)
                    {
                        m_engineVolume = 0.0f;
                    }
                }
                if (m_cachedEngineVolume != m_engineVolume)
                {
                    m_cachedEngineVolume = m_engineVolume;
                    m_pEngineSound.SetVolume(m_engineVolume * 0.35f);
                    m_pEngineIdleSound.SetVolume(m_engineVolume * 0.35f);
                }
            }
            // Pitch ramps between 0 and 1 over half a second and maps to a playback pitch of 0.5
            // to 1.0. For example, a ramp value of 0.5 plays at 0.75. SetStateMove turns this ramp
            // on and SetStateIdle turns it off.
            if (m_pEngineSound != null)
            {
                if (m_enginePitchOn)
                {
                    m_enginePitch += TElapse * 2.0f;
                    if (m_enginePitch >= 1.0f)
                    {
                        m_enginePitch = 1.0f;
                    }
                }
                else
                {
                    m_enginePitch -= TElapse * 2.0f;
                    if (m_enginePitch <= 0.0f)
                    {
                        m_enginePitch = 0.0f;
                    }
                }
                if (m_cachedEnginePitch != m_enginePitch)
                {
                    m_cachedEnginePitch = m_enginePitch;
                    m_pEngineSound.SetPitch(0.5f + m_enginePitch * 0.5f);
                }
            }
            // The idle loop's pitch uses the same ramp with the opposite switch: SetStateIdle
            // raises it and SetStateMove lowers it.
            if (m_pEngineIdleSound != null)
            {
                if (m_engineIdlePitchOn)
                {
                    m_engineIdlePitch += TElapse * 2.0f;
                    if (m_engineIdlePitch >= 1.0f)
                    {
                        m_engineIdlePitch = 1.0f;
                    }
                }
                else
                {
                    m_engineIdlePitch -= TElapse * 2.0f;
                    if (m_engineIdlePitch <= 0.0f)
                    {
                        m_engineIdlePitch = 0.0f;
                    }
                }
                if (m_cachedEngineIdlePitch != m_engineIdlePitch)
                {
                    m_cachedEngineIdlePitch = m_engineIdlePitch;
                    m_pEngineIdleSound.SetPitch(0.5f + m_engineIdlePitch * 0.5f);
                }
            }
        }

        /// <summary>
        /// Registers the vehicle with the world's entity drawer and draws nothing itself. The quads
        /// are submitted in DrawVerts.
        /// </summary>
        public void Draw()
        {
            World world = Globals.LevelManager_GetWorld();
            if (world != null)
            {
                EntityDrawer pDrawer = world.GetEntityDrawer();
                if (pDrawer != null)
                {
                    pDrawer.RegisterEntity(this);
                }
            }
        }

        public void DrawDebug()
        {
        }

        /// <summary>
        /// Returns the value from OEMaths.Vector3_Dist2 between the camera position, taken from row
        /// 3 of its inverse model matrix, and the vehicle position. It returns 0 when there is no
        /// camera.
        /// </summary>
        public override float GetSortingValue()
        {
            float distance = 0;
            Camera pCamera = Globals.LevelManager_GetCamera();
            if (pCamera != null)
            {
                Matrix44 cameraInvModelMatrix = pCamera.GetInvModelMatrix();
                OEVector3 pos = new OEVector3();
                pos.x = cameraInvModelMatrix.M[3, 0];
                pos.y = cameraInvModelMatrix.M[3, 1];
                pos.z = cameraInvModelMatrix.M[3, 2];
                OEVector3 objPos;
                GetPosition(out objPos);
                distance = OEMaths.Vector3_Dist2(pos, objPos);
            }
            return distance;
        }

        /// <summary>
        /// Submits the vehicle quad, then the passenger quad if it is shown. Nothing is drawn
        /// without a graphics context.
        /// </summary>
        public override void DrawVerts()
        {
            PSSGfxContext gfxContext = MelbeTorPSS.GfxContext;
            if (gfxContext == null)
            {
                return;
            }

            // Before OnReadyToPlay or the first-level path in Create sets m_canDraw, the vehicle
            // is still drawn when the pack mode is PlantFirst.
            if (!m_canDraw)
            {
                GamePackModeType packModeType = Globals.g_pGameManager.GetPackModeType();
                if (packModeType == GamePackModeType.PlantFirst)
                {
                    if (m_gfxQuad != null)
                    {
                        m_gfxQuad.Draw();
                    }
                    if (m_drawChick)
                    {
                        // Depth testing is turned off for the passenger so it draws over anything
                        // already in the depth buffer. It is turned back on right after, so later
                        // draws are depth-tested as usual.
                        gfxContext.EnableDepthTest(false);
                        if (m_chickGfxQuad != null)
                        {
                            m_chickGfxQuad.Draw();
                        }
                        gfxContext.EnableDepthTest(true);
                    }
                }
            }
            else
            {
                if (m_gfxQuad != null)
                {
                    m_gfxQuad.Draw();
                }
                if (m_drawChick)
                {
                    gfxContext.EnableDepthTest(false);
                    if (m_chickGfxQuad != null)
                    {
                        m_chickGfxQuad.Draw();
                    }
                    gfxContext.EnableDepthTest(true);
                }
            }
        }

        /// <summary>
        /// Stores a new texture and region and marks the vehicle quad for rebuilding in the next
        /// Update. Repeating the current pair does nothing.
        /// </summary>
        public void SetTexture(int texture, int textureRegion)
        {
            if (m_texture == texture && m_textureRegion == textureRegion)
            {
                return;
            }
            m_texture = texture;
            m_textureRegion = textureRegion;
            m_updateTexture = true;
        }

        /// <summary>
        /// Passenger version of SetTexture. It flags m_updateChickTexture only when the pair
        /// changes.
        /// </summary>
        public void SetChickTexture(int texture, int textureRegion)
        {
            if (m_chickTexture == texture && m_chickTextureRegion == textureRegion)
            {
                return;
            }
            m_chickTexture = texture;
            m_chickTextureRegion = textureRegion;
            m_updateChickTexture = true;
        }

        /// <summary>
        /// Starts the vehicle animation for the given type in the current facing. Callers must set
        /// m_moveDirectionType first. For example, MoveToNextDirection updates the facing before
        /// UpdateStateMove calls PlayTurnAnim.
        /// </summary>
        public void PlayAnim(VehicleAnimType animType)
        {
            int animID = g_vehicleAnimTable[(int)animType,(int)m_moveDirectionType];
            if (animID > -1)
            {
                if (m_pAnimController != null)
                {
                    m_pAnimController.SetDataTextureAnim(Globals.g_pAsset.GetTextureAnim(animID), animID);
                    m_pAnimController.Play();
                }
            }
        }

        /// <summary>
        /// Picks turn-left, turn-right or straight-move animations from the old and new facing. For
        /// example, North to West plays TurnLeft, North to East plays TurnRight, and North to North
        /// or South plays Move. The vehicle and passenger always receive the same type.
        /// </summary>
        public void PlayTurnAnim(DirectionType fromDirection, DirectionType toDirection)
        {
            if (fromDirection == DirectionType.North)
            {
                if (toDirection == DirectionType.West)
                {
                    PlayAnim(VehicleAnimType.TurnLeft);
                    PlayChickAnim(ChickAnimType.TurnLeft);
                }
                else if (toDirection == DirectionType.East)
                {
                    PlayAnim(VehicleAnimType.TurnRight);
                    PlayChickAnim(ChickAnimType.TurnRight);
                }
                else
                {
                    PlayAnim(VehicleAnimType.Move);
                    PlayChickAnim(ChickAnimType.Move);
                }
            }
            else if (fromDirection == DirectionType.East)
            {
                if (toDirection == DirectionType.North)
                {
                    PlayAnim(VehicleAnimType.TurnLeft);
                    PlayChickAnim(ChickAnimType.TurnLeft);
                }
                else if (toDirection == DirectionType.South)
                {
                    PlayAnim(VehicleAnimType.TurnRight);
                    PlayChickAnim(ChickAnimType.TurnRight);
                }
                else
                {
                    PlayAnim(VehicleAnimType.Move);
                    PlayChickAnim(ChickAnimType.Move);
                }
            }
            else if (fromDirection == DirectionType.South)
            {
                if (toDirection == DirectionType.East)
                {
                    PlayAnim(VehicleAnimType.TurnLeft);
                    PlayChickAnim(ChickAnimType.TurnLeft);
                }
                else if (toDirection == DirectionType.West)
                {
                    PlayAnim(VehicleAnimType.TurnRight);
                    PlayChickAnim(ChickAnimType.TurnRight);
                }
                else
                {
                    PlayAnim(VehicleAnimType.Move);
                    PlayChickAnim(ChickAnimType.Move);
                }
            }
            else if (fromDirection == DirectionType.West)
            {
                if (toDirection == DirectionType.South)
                {
                    PlayAnim(VehicleAnimType.TurnLeft);
                    PlayChickAnim(ChickAnimType.TurnLeft);
                }
                else if (toDirection == DirectionType.North)
                {
                    PlayAnim(VehicleAnimType.TurnRight);
                    PlayChickAnim(ChickAnimType.TurnRight);
                }
                else
                {
                    PlayAnim(VehicleAnimType.Move);
                    PlayChickAnim(ChickAnimType.Move);
                }
            }
        }

        /// <summary>
        /// Starts the passenger animation for the type and current facing, and shows the passenger.
        /// A -1 table entry hides the passenger instead and leaves its controller as it was.
        /// </summary>
        public void PlayChickAnim(ChickAnimType animType)
        {
            int animID = g_chickAnimTable[(int)animType, (int)m_moveDirectionType];
            if (animID > -1)
            {
                if (m_pChickAnimController != null)
                {
                    m_pChickAnimController.SetDataTextureAnim(Globals.g_pAsset.GetTextureAnim(animID), animID);
                    m_pChickAnimController.Play();
                    m_drawChick = true;
                }
            }
            else
            {
                m_drawChick = false;
            }
        }

        /// <summary>
        /// Plays a random passenger idle variant. With the default count of 1 the modulo is always
        /// 0, so Idle plays. UpdateStateIdle passes 3 to choose among Idle, IdleTime and
        /// IdleShades.
        /// </summary>
        public void PlayChickAnimIdle(int count = 1)
        {
            int anim = OEMaths.IRand() % count;
            switch (anim)
            {
                case 0:
                    PlayChickAnim(ChickAnimType.Idle);
                    break;
                case 1:
                    PlayChickAnim(ChickAnimType.IdleTime);
                    break;
                case 2:
                    PlayChickAnim(ChickAnimType.IdleShades);
                    break;
            }
        }

        /// <summary>
        /// Callback shared by both animation controllers. Only callbacks with param1 equal to 1 are
        /// handled, and param2 is compared with IDs that appear in the tables above, which decides
        /// the follow-up animation.
        /// </summary>
        public void OnAnim(CallbackData pData)
        {
            if (pData.param1 == 1)
            {
                // IDs 17 to 24 are the seventh and eighth rows of the vehicle table. When these
                // are reported, both sprites return to their Move animation in the current facing.
                if ( pData.param2 == 17 ||
                     pData.param2 == 18 ||
                     pData.param2 == 19 ||
                     pData.param2 == 20 ||
                     pData.param2 == 21 ||
                     pData.param2 == 22 ||
                     pData.param2 == 23 ||
                     pData.param2 == 24)
                {
                    PlayAnim(VehicleAnimType.Move);
                    PlayChickAnim(ChickAnimType.Move);
                }
                else if (pData.param2 == 13 ||
                         pData.param2 == 14 ||
                         pData.param2 == 15 ||
                         pData.param2 == 16)
                {
                    PlayAnim(VehicleAnimType.Idle);
                    PlayChickAnimIdle();
                }
                else if (pData.param2 == 26)
                {
                    PlayAnim(VehicleAnimType.Idle);
                    PlayChickAnimIdle();
                }
                else if (pData.param2 == 90 ||
                         pData.param2 == 91 ||
                         pData.param2 == 92 ||
                         pData.param2 == 93)
                {
                    PlayChickAnimIdle();
                }
                else if (pData.param2 == 27)
                {
                    PlayAnim(VehicleAnimType.Idle);
                    PlayChickAnimIdle();
                }
            }
        }

        /// <summary>
        /// Spawns eight puffs around the first tile, spaced at π/4 (45°). Puff i starts at angle i
        /// × 45°, moves out at 120 units per second, slows to 12 while growing and fading in, then
        /// shrinks to nothing. Nothing spawns without a world or particle manager.
        /// </summary>
        public void SpawnRingSmoke()
        {
            ParticleManager pParticleManager = null;
            World world = Globals.LevelManager_GetWorld();
            if (world != null)
            {
                pParticleManager = world.GetParticleManager();
            }
            if (pParticleManager != null)
            {
                OEVector3 position = new OEVector3();
                position.Set(0, 0, 0);
                if (m_pFirstTile != null)
                {
                    m_pFirstTile.GetPosition(out position);
                }

                // One shared global billboard description is reused. Init clears it first, so
                // values from earlier spawners do not carry over.
                ParticleBillboardData pData = Globals.g_particleBillboardData;
                pData.Init();
                pData.stateCount = 3;
                pData.texture = (int)AssetDefines.Texture.Generic;
                pData.region = 5;
                pData.position = position;
                pData.size.Set(64, 64);

                float stepAngle = (OEMaths.PI / 180) * 360 / 8;
                float angle = 0;
                for (int i = 0; i < 8; i += 1)
                {
                    pData.state[0].sizeCoef.Set(0.25f, 0.25f);
                    pData.state[0].alpha = 0;
                    pData.state[0].velocity.x = OEMaths.Cos(angle) * 120;
                    pData.state[0].velocity.y = OEMaths.Sin(angle) * 120;
                    pData.state[0].rotation = 0 + OEMaths.Rand() * (OEMaths.PI * 2);
                    pData.state[0].timeToNextState = 0.15f + OEMaths.Rand() * 0.15f;

                    pData.state[1].sizeCoef.Set(0.5f, 0.5f);
                    pData.state[1].alpha = 1;
                    pData.state[1].velocity.x = OEMaths.Cos(angle) * 12;
                    pData.state[1].velocity.y = OEMaths.Sin(angle) * 12;
                    pData.state[1].rotation = pData.state[0].rotation + (OEMaths.Rand() * 2 - 1) * (OEMaths.PI / 4);
                    pData.state[1].timeToNextState = 0.5f + OEMaths.Rand() * 0.5f;

                    pData.state[2].sizeCoef.Set(0, 0);
                    pData.state[2].alpha = 0;

                    pParticleManager.SpawnBillboard(pData);
                    angle += stepAngle;
                }
            }
        }

        /// <summary>
        /// Spawns one smoke puff at the facing-dependent exhaust point. It drifts at 32 units per
        /// second along y and z, grows from zero and fades out over about 0.6 to 0.8 seconds.
        /// </summary>
        public void SpawnExhaustSmoke()
        {
            ParticleManager pParticleManager = null;
            World world = Globals.LevelManager_GetWorld();
            if (world != null)
            {
                pParticleManager = world.GetParticleManager();
            }
            if (pParticleManager != null)
            {
                OEVector3 position1;
                GetExhaustPosition(out position1);

                ParticleBillboardData pData = Globals.g_particleBillboardData;
                pData.Init();
                pData.stateCount = 3;
                pData.texture = (int)AssetDefines.Texture.Generic;
                pData.region = 13;
                pData.position = position1;
                pData.gravity.Set(0, 0, 0);
                pData.size.Set(64, 64);

                pData.state[0].sizeCoef.Set(0, 0);
                pData.state[0].alpha = 0;
                pData.state[0].velocity.y = 32;
                pData.state[0].velocity.z = 32;
                pData.state[0].rotation = 0;
                pData.state[0].timeToNextState = 0.2f + OEMaths.Rand() * 0.1f;

                pData.state[1].sizeCoef.Set(0.1f, 0.1f);
                pData.state[1].alpha = 1f;
                pData.state[1].velocity.y = 32;
                pData.state[1].velocity.z = 32;
                pData.state[1].rotation = 0;
                pData.state[1].timeToNextState = 0.4f + OEMaths.Rand() * 0.1f;

                pData.state[2].sizeCoef.Set(0.5f, 0.5f);
                pData.state[2].alpha = 0;

                pParticleManager.SpawnBillboard(pData);
            }
        }

        /// <summary>
        /// Hot-rod version of the exhaust. It spawns one flame per exhaust point returned by
        /// GetHotRodExhaustPosition, with a random final size between 0.15 and 0.4. A second flame
        /// appears only when the count is 2, which happens when facing North or South.
        /// </summary>
        public void SpawnHotRodExhaustFire()
        {
            ParticleManager pParticleManager = null;
            World world = Globals.LevelManager_GetWorld();
            if (world != null)
            {
                pParticleManager = world.GetParticleManager();
            }
            if (pParticleManager != null)
            {
                OEVector3 position1;
                OEVector3 position2;
                // The count starts at zero and stays zero if the facing matches none of the four
                // directions. In that case only the first flame spawns, at the vehicle position.
                int count = 0;
                GetHotRodExhaustPosition(out position1, out position2, ref count);

                ParticleBillboardData pData = Globals.g_particleBillboardData;
                pData.Init();
                pData.stateCount = 3;
                pData.texture = (int)AssetDefines.Texture.Generic;
                pData.region = 13;
                pData.gravity.Set(0, 0, 0);
                pData.size.Set(64, 64);

                pData.position = position1;
                float fireCoef = 0.15f + OEMaths.Rand() * 0.25f;
                pData.state[0].sizeCoef.Set(0, 0);
                pData.state[0].alpha = 0;
                pData.state[0].velocity.y = 16;
                pData.state[0].velocity.z = 32;
                pData.state[0].rotation = 0;
                pData.state[0].timeToNextState = 0.2f + OEMaths.Rand() * 0.1f;

                pData.state[1].sizeCoef.Set(0.1f, 0.1f);
                pData.state[1].alpha = 1f;
                pData.state[1].velocity.y = 16;
                pData.state[1].velocity.z = 32;
                pData.state[1].rotation = 0;
                pData.state[1].timeToNextState = 0.2f + OEMaths.Rand() * 0.1f;

                pData.state[2].sizeCoef.Set(fireCoef, fireCoef);
                pData.state[2].alpha = 0;
                pParticleManager.SpawnBillboard(pData);

                // The second flame reuses the data of the first and overwrites each per-state
                // value, with a new random size.
                if (count > 1)
                {
                    pData.position = position2;
                    fireCoef = 0.15f + OEMaths.Rand() * 0.25f;
                    pData.state[0].sizeCoef.Set(0, 0);
                    pData.state[0].alpha = 0;
                    pData.state[0].velocity.y = 16;
                    pData.state[0].velocity.z = 32;
                    pData.state[0].rotation = 0;
                    pData.state[0].timeToNextState = 0.2f + OEMaths.Rand() * 0.1f;

                    pData.state[1].sizeCoef.Set(0.1f, 0.1f);
                    pData.state[1].alpha = 1f;
                    pData.state[1].velocity.y = 16;
                    pData.state[1].velocity.z = 32;
                    pData.state[1].rotation = 0;
                    pData.state[1].timeToNextState = 0.2f + OEMaths.Rand() * 0.1f;

                    pData.state[2].sizeCoef.Set(fireCoef, fireCoef);
                    pData.state[2].alpha = 0;
                    pParticleManager.SpawnBillboard(pData);
                }
            }
        }

        /// <summary>
        /// Spawns eight leaves at random points within ±16 units of the vehicle on each axis. They
        /// fall under z gravity of −64 and fade out. UpdateStatePopOut calls this every 0.025
        /// seconds.
        /// </summary>
        public void SpawnLeaf()
        {
            ParticleManager pParticleManager = null;
            World world = Globals.LevelManager_GetWorld();
            if (world != null)
            {
                pParticleManager = world.GetParticleManager();
            }
            if (pParticleManager != null)
            {
                OEVector3 position = new OEVector3();
                position.Set(0, 0, 0);
                GetPosition(out position);

                ParticleBillboardData pData = Globals.g_particleBillboardData;
                pData.Init();
                pData.stateCount = 3;
                pData.texture = (int)AssetDefines.Texture.Generic;
                pData.region = 9;
                pData.gravity.Set(0, 0, -64);
                pData.size.Set(16, 32);

                for (int i = 0; i < 8; i += 1)
                {
                    pData.position = position;
                    pData.position.x += -16 + OEMaths.Rand() * 32;
                    pData.position.y += -16 + OEMaths.Rand() * 32;
                    pData.position.z += -16 + OEMaths.Rand() * 32;

                    float currentScale = 0.25f + OEMaths.Rand() * 0.25f;

                    pData.state[0].sizeCoef.Set(currentScale, currentScale);
                    pData.state[0].alpha = 1;
                    pData.state[0].velocity.x = -2 + OEMaths.Rand() * 4;
                    pData.state[0].velocity.y = -2 + OEMaths.Rand() * 4;
                    pData.state[0].velocity.z = -2 + OEMaths.Rand() * 4;
                    pData.state[0].rotation = 0 + OEMaths.Rand() * (OEMaths.PI * 2);
                    pData.state[0].timeToNextState = 0.5f + OEMaths.Rand() * 1f;

                    pData.state[1].sizeCoef.Set(0.5f, 0.5f);
                    pData.state[1].alpha = 1;
                    pData.state[1].velocity.x = -2 + OEMaths.Rand() * 4;
                    pData.state[1].velocity.y = -2 + OEMaths.Rand() * 4;
                    pData.state[1].velocity.z = -2 + OEMaths.Rand() * 4;
                    pData.state[1].rotation = 0 + OEMaths.Rand() * (OEMaths.PI * 2);
                    pData.state[1].timeToNextState = 0.25f + OEMaths.Rand() * 0.25f;

                    pData.state[2].sizeCoef.Set(0.25f, 0.25f);
                    pData.state[2].alpha = 0;
                    pParticleManager.SpawnBillboard(pData);
                }
            }
        }

        /// <summary>
        /// Spawns eight seeds at the facing-dependent seed point. They have x velocity within ±16,
        /// y velocity from 32 to 96, and gravity pulling along −y and −z. Only two states are used,
        /// so a seed ends at half size with no fade.
        /// </summary>
        public void SpawnSeed()
        {
            ParticleManager pParticleManager = null;
            World world = Globals.LevelManager_GetWorld();
            if (world != null)
            {
                pParticleManager = world.GetParticleManager();
            }
            if (pParticleManager != null)
            {
                ParticleBillboardData pData = Globals.g_particleBillboardData;
                pData.Init();
                pData.stateCount = 2;
                pData.texture = (int)AssetDefines.Texture.Generic;
                pData.region = 21;

                pData.gravity.Set(0, -256, -64);
                pData.size.Set(8, 24);
                GetSeedPosition(out pData.position);

                for (int i = 0; i < 8; i += 1)
                {
                    pData.state[0].sizeCoef.Set(0.25f, 0.25f);
                    pData.state[0].alpha = 1;
                    pData.state[0].velocity.x = -16 + (OEMaths.Rand() * 32);
                    pData.state[0].velocity.y = 32 + (OEMaths.Rand() * 64);
                    pData.state[0].velocity.z = 0;
                    pData.state[0].rotation = OEMaths.Rand() * (OEMaths.PI * 2) * 0.5f;
                    pData.state[0].timeToNextState = 0.3f + OEMaths.Rand() * 0.4f;

                    pData.state[1].sizeCoef.Set(0.5f, 0.5f);
                    pData.state[1].alpha = 1;

                    pParticleManager.SpawnBillboard(pData);
                }
            }
        }

        /// <summary>
        /// Spawns a ring of sixteen droplets spaced π/8 (22.5°) apart on a radius-16 circle centred
        /// 16 units along +y from the current tile. Each flies outward at 32 to 80 units per
        /// second, plus 64 upward, then fades. One larger splash sprite is added after the ring.
        /// </summary>
        public void SpawnWaterSplash()
        {
            ParticleManager pParticleManager = null;
            World world = Globals.LevelManager_GetWorld();
            if (world != null)
            {
                pParticleManager = world.GetParticleManager();
            }
            if (pParticleManager != null)
            {
                OEVector3 position = new OEVector3();
                position.Set(0, 0, 0);
                if (m_pCurrentTile != null)
                {
                    m_pCurrentTile.GetPosition(out position);
                }
                position.y += 16;

                ParticleBillboardData pData = Globals.g_particleBillboardData;
                pData.Init();
                pData.stateCount = 2;
                pData.texture = (int)AssetDefines.Texture.Generic;
                pData.region = 18;

                pData.position = position;
                pData.gravity.Set(0, -128, -128);
                pData.size.Set(64, 64);

                float angleStep = (OEMaths.PI / 180) * (360.0f / 16);
                float angle = 0;
                float angle2 = 0;
                for (int i = 0; i < 16; i += 1)
                {
                    pData.position.x = position.x + OEMaths.Cos(angle) * 16;
                    pData.position.y = position.y + OEMaths.Sin(angle) * 16;
                    pData.position.z = position.z;

                    float currentSpeed = 32 + OEMaths.Rand() * 48;

                    float size = 0.05f + OEMaths.Rand() * 0.25f;

                    pData.state[0].sizeCoef.Set(size * 0.5f, size);
                    pData.state[0].alpha = 1;
                    pData.state[0].velocity.x = OEMaths.Cos(angle) * currentSpeed;
                    pData.state[0].velocity.y = OEMaths.Sin(angle) * currentSpeed;
                    pData.state[0].velocity.z = 64;
                    // angle2 turns in the opposite direction to angle, and the π/2 shift sets each
                    // droplet's rotation from it.
                    pData.state[0].rotation = angle2 - (OEMaths.PI / 2);
                    pData.state[0].timeToNextState = 0.125f + OEMaths.Rand() * 0.5f;

                    size += 0.25f;
                    pData.state[1].sizeCoef.Set(size * 0.5f, size);
                    pData.state[1].alpha = 0;
                    pData.state[1].rotation = pData.state[0].rotation;

                    pParticleManager.SpawnBillboard(pData);
                    angle += angleStep;
                    angle2 -= angleStep;
                }

                // The second burst reuses the data without calling Init again, so any field not
                // set here keeps its value from the ring loop.
                pData.stateCount = 3;
                pData.texture = (int)AssetDefines.Texture.Generic;
                pData.region = 7;

                pData.position = position;
                pData.gravity.Set(0, -24, -64);
                pData.size.Set(64, 64);

                pData.state[0].sizeCoef.Set(0, 1f);
                pData.state[0].alpha = 0;
                pData.state[0].velocity.x = 0;
                pData.state[0].velocity.y = 0;
                pData.state[0].velocity.z = 64;
                pData.state[0].rotation = 0;
                pData.state[0].timeToNextState = 0.15f + OEMaths.Rand() * 0.15f;

                pData.state[1].sizeCoef.Set(1.5f, 1.5f);
                pData.state[1].alpha = 1f;
                pData.state[1].velocity.x = 0;
                pData.state[1].velocity.y = 0;
                pData.state[1].velocity.z = 32;
                pData.state[1].rotation = 0;
                pData.state[1].timeToNextState = 1.5f + OEMaths.Rand() * 0.5f;

                pData.state[2].sizeCoef.Set(0, 1f);
                pData.state[2].alpha = 0;

                pParticleManager.SpawnBillboard(pData);
            }
        }

        /// <summary>
        /// Spawns eight mud clumps within ±16 units around the current tile. They are thrown at 100
        /// units per second in the facing direction and 256 upward, under strong gravity along −z,
        /// then expand and fade.
        /// </summary>
        public void SpawnMudSplash()
        {
            ParticleManager pParticleManager = null;
            World world = Globals.LevelManager_GetWorld();
            if (world != null)
            {
                pParticleManager = world.GetParticleManager();
            }
            if (pParticleManager != null)
            {
                OEVector3 splashPosition = new OEVector3();
                splashPosition.Set(0, 0, 0);
                splashPosition.y -= 24;
                if (m_pCurrentTile != null)
                {
                    m_pCurrentTile.GetPosition(out splashPosition);
                }

                ParticleBillboardData pData = Globals.g_particleBillboardData;
                pData.Init();

                for (int i = 0; i < 8; i += 1)
                {
                    pData.stateCount = 3;
                    pData.texture = (int)AssetDefines.Texture.Generic;
                    pData.region = 19;

                    pData.position = splashPosition;

                    pData.position.x += (OEMaths.Rand() * 2 - 1) * 16;
                    pData.position.y += (OEMaths.Rand() * 2 - 1) * 16;
                    pData.gravity.Set(0, 0, -1024);
                    pData.size.Set(32, 32);

                    pData.state[0].sizeCoef.Set(0.25f, 0.25f);
                    pData.state[0].alpha = 1;
                    // The facing-to-axis mapping here is North = +y, East = +x, South = −y, West =
                    // −x, the same as in SetStateCrash.
                    if (m_moveDirectionType == DirectionType.North)
                    {
                        pData.state[0].velocity.x = 0;
                        pData.state[0].velocity.y = 100;
                    }
                    else if (m_moveDirectionType == DirectionType.East)
                    {
                        pData.state[0].velocity.x = 100;
                        pData.state[0].velocity.y = 0;
                    }
                    else if (m_moveDirectionType == DirectionType.South)
                    {
                        pData.state[0].velocity.x = 0;
                        pData.state[0].velocity.y = -100;
                    }
                    else if (m_moveDirectionType == DirectionType.West)
                    {
                        pData.state[0].velocity.x = -100;
                        pData.state[0].velocity.y = 0;
                    }
                    pData.state[0].velocity.z = 256;
                    pData.state[0].rotation = OEMaths.Rand() * (OEMaths.PI * 2);
                    pData.state[0].timeToNextState = 0.25f + OEMaths.Rand() * 0.25f;

                    float size = 0.25f + OEMaths.Rand() * 0.25f;
                    pData.state[1].sizeCoef.Set(size, size);
                    pData.state[1].alpha = 0.5f;
                    pData.state[1].velocity.Set(0, 0, 0);
                    pData.state[1].rotation = OEMaths.Rand() * (OEMaths.PI * 2);
                    pData.state[1].timeToNextState = 0.125f + OEMaths.Rand() * 0.125f;

                    pData.state[2].sizeCoef.Set(size * 1.25f, size * 1.25f);
                    pData.state[2].alpha = 0;

                    pParticleManager.SpawnBillboard(pData);
                }
            }
        }

        /// <summary>
        /// Stores the position as the translation of m_mat after adding 1 to z, then marks the quad
        /// for rebuilding. GetPosition returns the stored value with that +1 included.
        /// </summary>
        public void SetPosition(OEVector3 pPosition)
        {
            /* NOTE: to help Z fighting, offset it by +1 */
            pPosition.z += 1;
            Utils.Matrix44_SetPosition(ref m_mat, pPosition);
            m_update = true;
        }

        /// <summary>
        /// Reads the translation back out of m_mat.
        /// </summary>
        public void GetPosition(out OEVector3 pPositionOut)
        {
            Utils.Matrix44_GetPosition(ref m_mat, out pPositionOut);
        }

        /// <summary>
        /// Offsets the vehicle position along the camera-facing up and right axes from the last
        /// quad rebuild, so the point stays in place on screen whatever the camera angle. For
        /// example, facing South puts it 18 units up and 12 units right.
        /// </summary>
        public void GetExhaustPosition(out OEVector3 pPositionOut)
        {
            Utils.Matrix44_GetPosition(ref m_mat, out pPositionOut);
            if (m_moveDirectionType == DirectionType.North)
            {
                pPositionOut = pPositionOut + m_objUp * 24 + m_objRight * -12;
            }
            else if (m_moveDirectionType == DirectionType.East)
            {
                pPositionOut = pPositionOut + m_objUp * 32 + m_objRight * 4;
            }
            else if (m_moveDirectionType == DirectionType.South)
            {
                pPositionOut = pPositionOut + m_objUp * 18 + m_objRight * 12;
            }
            else if (m_moveDirectionType == DirectionType.West)
            {
                pPositionOut = pPositionOut + m_objUp * 12 + m_objRight * -4;
            }
        }

        /// <summary>
        /// Facing-dependent point where seeds come out of the passenger. Facing North adds no
        /// offset.
        /// </summary>
        public void GetSeedPosition(out OEVector3 pPositionOut)
        {
            Utils.Matrix44_GetPosition(ref m_mat, out pPositionOut);
            if (m_moveDirectionType == DirectionType.North)
            {
                pPositionOut = pPositionOut + m_objUp * 0 + m_objRight * 0;
            }
            else if (m_moveDirectionType == DirectionType.East)
            {
                pPositionOut = pPositionOut + m_objUp * 24 + m_objRight * -8;
            }
            else if (m_moveDirectionType == DirectionType.South)
            {
                pPositionOut = pPositionOut + m_objUp * 24 + m_objRight * 0;
            }
            else if (m_moveDirectionType == DirectionType.West)
            {
                pPositionOut = pPositionOut + m_objUp * 24 + m_objRight * 8;
            }
        }

        /// <summary>
        /// Returns one or two flame points and their count. North and South give two points
        /// mirrored 26 units left and right; East and West give one point. If the facing matches
        /// none of the four, the count is left as it was and both points are the bare vehicle
        /// position.
        /// </summary>
        public void GetHotRodExhaustPosition(out OEVector3 pPosition1Out, out OEVector3 pPosition2Out, ref int pCountOut)
        {
            Utils.Matrix44_GetPosition(ref m_mat, out pPosition1Out);
            Utils.Matrix44_GetPosition(ref m_mat, out pPosition2Out);
            if (m_moveDirectionType == DirectionType.North)
            {
                pPosition1Out = pPosition1Out + m_objUp * -8 + m_objRight * -26;
                pPosition2Out = pPosition2Out + m_objUp * -8 + m_objRight * 26;
                pCountOut = 2;
            }
            else if (m_moveDirectionType == DirectionType.East)
            {
                pPosition1Out = pPosition1Out + m_objUp * -14 + m_objRight * -16;
                pCountOut = 1;
            }
            else if (m_moveDirectionType == DirectionType.South)
            {
                pPosition1Out = pPosition1Out + m_objUp * 12 + m_objRight * -26;
                pPosition2Out = pPosition2Out + m_objUp * 12 + m_objRight * 26;
                pCountOut = 2;
            }
            else if (m_moveDirectionType == DirectionType.West)
            {
                pPosition1Out = pPosition1Out + m_objUp * -14 + m_objRight * 16;
                pCountOut = 1;
            }
        }

        /// <summary>
        /// Maps a vector to a facing by its angle from +y around +z. (−π/4, π/4] is North, (π/4,
        /// 3π/4] is West, (−3π/4, −π/4] is East, and the remaining range is South. For example, an
        /// angle of π/2 gives West and −π/2 gives East.
        /// </summary>
        public DirectionType GetDirectionTypeFromVector(OEVector3 pDirection)
        {
            DirectionType directionType = DirectionType.North;
            OEVector3 end = new OEVector3();
            OEVector3 normal = new OEVector3();
            end.Set(0, 1, 0);
            normal.Set(0, 0, 1);

            float angle = Utils.GetAngleBetweenToVectors(end, pDirection, normal);
            if (angle > (-(OEMaths.PI / 4)) && angle <= (OEMaths.PI / 4))
            {
                directionType = DirectionType.North;
            }
            else if (angle > (OEMaths.PI / 4) && angle <= (3 * OEMaths.PI / 4))
            {
                directionType = DirectionType.West;
            }
            else if (angle <= (-(OEMaths.PI / 4)) && angle > (- 3 * OEMaths.PI / 4))
            {
                directionType = DirectionType.East;
            }
            else if (angle > (3 * OEMaths.PI / 4) || angle <= (-(3 * OEMaths.PI / 4)))
            {
                directionType = DirectionType.South;
            }

            return directionType;
        }

        /// <summary>
        /// Starts the level proper. Any playing engine loops of each type are stopped before new
        /// ones start, so repeated calls do not stack loops. Pack index 1, level 0 cuts the
        /// idle-look timer to 0.5 seconds; every other level starts the pop-in drop. Both paths
        /// then enable beeping and drawing.
        /// </summary>
        public void OnReadyToPlay()
        {
            if (m_pEngineSound == null)
            {
                LevelSoundManager pSoundManager = Globals.g_pGameManager.GetLevelSoundManager();
                if (pSoundManager != null)
                {
                    pSoundManager.Stop(LevelSoundType.EngineLoop, true);
                    m_pEngineSound = pSoundManager.Play(LevelSoundType.EngineLoop);
                }
            }
            if (m_pEngineIdleSound == null)
            {
                LevelSoundManager pSoundManager = Globals.g_pGameManager.GetLevelSoundManager();
                if (pSoundManager != null)
                {
                    pSoundManager.Stop(LevelSoundType.EngineIdleLoop, true);
                    m_pEngineIdleSound = pSoundManager.Play(LevelSoundType.EngineIdleLoop);
                }
            }

            LevelConfig pLevelConfig = Globals.g_pGameManager.GetLevelConfig();
            if (pLevelConfig != null && pLevelConfig.packIndex == 1 && pLevelConfig.levelIndex == 0)
            {
                m_vehicleIdleAnimTime = 0.5f;
            }
            else
            {
                SetStatePopIn();
            }

            m_canBeep = true;
            m_canDraw = true;
        }

        /// <summary>
        /// Stops both engine loops but keeps the objects, so OnUnpause can play them again.
        /// </summary>
        public void OnPause()
        {
            if (m_pEngineSound != null)
            {
                m_pEngineSound.Stop();
            }
            if (m_pEngineIdleSound != null)
            {
                m_pEngineIdleSound.Stop();
            }
        }

        public void OnUnpause()
        {
            if (m_pEngineSound != null)
            {
                m_pEngineSound.Play();
            }
            if (m_pEngineIdleSound != null)
            {
                m_pEngineIdleSound.Play();
            }
        }

        /// <summary>
        /// Starts a journey from the first tile. Calls are ignored during WaitForReady. An
        /// unfinished pop-in drop or crash bounce is cut short by snapping to the tile.
        /// SetStateMove then returns at once if already moving, or falls back to idle if the queue
        /// is empty.
        /// </summary>
        public void Move()
        {
            if (m_state == VehicleState.WaitForReady)
            {
                return;
            }

            if (m_state == VehicleState.PopIn)
            {
                if (m_pFirstTile != null)
                {
                    OEVector3 tilePosition;
                    m_pFirstTile.GetPosition(out tilePosition);
                    SetPosition(tilePosition);
                }
            }
            else if (m_state == VehicleState.Crash)
            {
                if (m_pCurrentTile != null)
                {
                    OEVector3 tilePosition;
                    m_pCurrentTile.GetPosition(out tilePosition);
                    SetPosition(tilePosition);
                }
            }

            SetStateMove();
        }

        public VehicleType GetVehicleType()
        {
            return m_type;
        }

        /// <summary>
        /// Only SinkWater and Dead count as not alive. SinkSand, Crash, PopOut and every other
        /// state return true.
        /// </summary>
        public bool IsAlive()
        {
            if (m_state == VehicleState.SinkWater)
            {
                return false;
            }
            else if (m_state == VehicleState.Dead)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Hides the level screen's movements display when a journey ends.
        /// </summary>
        public void OnEndOfJourney()
        {
            LevelUIScreen pLevelUIScreen = Globals.LevelManager_GetLevelUIScreen();
            if (pLevelUIScreen != null)
            {
                pLevelUIScreen.ShowMovements(false);
            }
        }

        /// <summary>
        /// Passes each tile arrival to the world. The tile argument is not used.
        /// </summary>
        public void OnTileReached(Tile pTile)
        {
            World world = Globals.LevelManager_GetWorld();
            if (world != null)
            {
                world.OnVehicleReached();
            }
        }

        /// <summary>
        /// Pop-out after the level ends needs a living vehicle and a current tile that can take a
        /// tree. A missing current tile does not block it.
        /// </summary>
        public bool CanPopOut()
        {
            if (!IsAlive())
            {
                return false;
            }
            if (m_pCurrentTile != null)
            {
                if (!m_pCurrentTile.CanPlantTree())
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Reacts to CheckForLevelEnd. TrappedWithRocks only shows a dialog, records it in the game
        /// data and returns without ending the level. Every other non-None result finishes the
        /// planting bookkeeping, ends the level, and then either queues a pop-out or silences the
        /// engine and horn.
        /// </summary>
        public void DoLevelEndChecking()
        {
            LevelEndResultType levelEnd = CheckForLevelEnd();
            if (levelEnd != LevelEndResultType.None)
            {
                if (levelEnd == LevelEndResultType.TrappedWithRocks)
                {
                    GameData gameData = Globals.g_pGameManager.GetGameData();

                    DialogManager dialogManager = Globals.g_pGameManager.GetDialogManager();
                    if (dialogManager != null)
                    {
                        dialogManager.Show(DialogID.ScarecrowStuck, 1, false);
                    }
                    gameData.dialogPlayed[19] = true;
                    return;
                }
                else
                {
                    // The stopping tile is counted in the temporary list and stamped with the new
                    // count as its planted index. UpdateStateMove stamped earlier tiles the same
                    // way as the vehicle left them.
                    if (m_pTempVisitedTiles != null)
                    {
                        m_pTempVisitedTiles.tileCount++;
                        if (m_pCurrentTile != null)
                        {
                            m_pCurrentTile.SetTreePlantedIndex(m_pTempVisitedTiles.tileCount);
                        }
                    }
                    // Appends the first tile, capped at 1152 entries like the temporary list. When
                    // this runs after a journey stops, UpdateStateMove has just set the first tile
                    // to the current tile.
                    if (m_pVisitedTiles != null)
                    {
                        if (m_pVisitedTiles.tileCount < 1152)
                        {
                            m_pVisitedTiles.pTileArray[m_pVisitedTiles.tileCount] = m_pFirstTile;
                            m_pVisitedTiles.tileCount++;
                        }
                    }
                }

                Globals.LevelManager_EndLevel();

                // A pop-out is not started here. The flag makes Update wait until trees stop
                // growing before switching to PopOut.
                if (CanPopOut())
                {
                    m_waitToPopOut = true;
                }
                else
                {
                    if (m_pEngineSound != null)
                    {
                        m_pEngineSound.Stop();
                        m_pEngineSound = null;
                    }
                    if (m_pEngineIdleSound != null)
                    {
                        m_pEngineIdleSound.Stop();
                        m_pEngineIdleSound = null;
                    }

                    m_canBeep = false;
                    m_beepTime = 0;
                }
            }
        }

        public int GetStopCounter()
        {
            return m_stopCounter;
        }

        public Tile GetCurrentTile()
        {
            return m_pCurrentTile;
        }

        public Tile GetNextTile()
        {
            return m_pNextTile;
        }

        public bool CanPlantTrees()
        {
            return true;
        }

        /// <summary>
        /// Seconds per tile step: 0.5 minus half of each item's owned count times its increment,
        /// with hot-rod items counted only when unlocked. For example, two speed items with an
        /// increment of 0.1 give 0.5 − 0.5 × 0.2 = 0.4. A result of zero or less makes
        /// UpdateStateMove finish a step in one frame.
        /// </summary>
        public float GetMaxMoveTimeMax()
        {
            float moveInBetweenDelay = 0;
            float maxMoveTimeMax = 0.5f;

            if (Globals.g_pGameManager != null)
            {
                GameData gameData = Globals.g_pGameManager.GetGameData();
                if (gameData != null)
                {
                    moveInBetweenDelay += Globals.g_pGameManager.GetItemCount(ItemType.VehicleSpeed) * GameDefines.g_itemInfoList.list[(int)ItemType.VehicleSpeed].increment;
                    if (m_hotRodUnlocked)
                    {
                        moveInBetweenDelay += Globals.g_pGameManager.GetItemCount(ItemType.HotRod) * GameDefines.g_itemInfoList.list[(int)ItemType.HotRod].increment;
                    }

                    maxMoveTimeMax -= moveInBetweenDelay * 0.5f;
                }
            }

            return maxMoveTimeMax;
        }

        /// <summary>
        /// Number of moves allowed: the count of owned queue items plus one. It is 0 when the game
        /// manager or game data is unavailable.
        /// </summary>
        public int GetMoveCount()
        {
            int moveCount = 0;

            if (Globals.g_pGameManager != null)
            {
                GameData gameData = Globals.g_pGameManager.GetGameData();
                if (gameData != null)
                {
                    moveCount = Globals.g_pGameManager.GetItemCount(ItemType.VehicleQueue) + 1;
                }
            }

            return moveCount;
        }

        /* Direction queue */
        public void AddDirectionToQueue(DirectionType directionType)
        {
            // Writes at the head and advances it with wraparound. When all 64 slots are full the
            // direction is dropped without notice. For example, after 64 adds the head has wrapped
            // to 0 and the count is 64.
            if (m_dirQueueCount < 64)
            {
                m_dirQueue[m_dirQueueHead] = directionType;
                m_dirQueueHead++;
                if (m_dirQueueHead >= 64)
                {
                    m_dirQueueHead = 0;
                }
                m_dirQueueCount++;
            }
        }

        /// <summary>
        /// Reads at the tail, then advances it with wraparound and lowers the count. With an empty
        /// queue it returns false and leaves the argument unchanged.
        /// </summary>
        public bool PopDirectionFromQueue(ref DirectionType pDirectionType)
        {
            if (m_dirQueueCount > 0)
            {
                pDirectionType = m_dirQueue[m_dirQueueTail];
                m_dirQueueTail++;
                if (m_dirQueueTail >= 64)
                {
                    m_dirQueueTail = 0;
                }
                m_dirQueueCount--;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Peeks at the next direction to be popped without changing the queue.
        /// </summary>
        public bool NextDirectionFromQueue(ref DirectionType pDirectionType)
        {
            if (m_dirQueueCount > 0)
            {
                pDirectionType = m_dirQueue[m_dirQueueTail];
                return true;
            }
            return false;
        }

        /// <summary>
        /// The newest entry sits one slot behind the head. A head of 0 wraps to slot 63.
        /// </summary>
        public bool GetLastAddedDirectionFromQueue(ref DirectionType pDirectionType)
        {
            if (m_dirQueueCount > 0)
            {
                int dirQueueIndex = m_dirQueueHead;
                dirQueueIndex--;
                if (dirQueueIndex < 0)
                {
                    dirQueueIndex = 63;
                }
                pDirectionType = m_dirQueue[dirQueueIndex];
                return true;
            }
            return false;
        }

        /// <summary>
        /// Clears all slots to North and resets the indices, so the queue is empty.
        /// </summary>
        public void ResetDirectionQueue()
        {
            for (int i = 0; i < 64; i += 1)
            {
                m_dirQueue[i] = DirectionType.North;
            }
            m_dirQueueCount = 0;
            m_dirQueueHead = 0;
            m_dirQueueTail = 0;
        }

        public int GetDirectionQueueCount()
        {
            return m_dirQueueCount;
        }

        /// <summary>
        /// Sets where the next journey starts and moves the vehicle there. A null tile is stored
        /// without moving the vehicle.
        /// </summary>
        public void SetFirstTile(Tile pTile)
        {
            m_pFirstTile = pTile;
            if (m_pFirstTile != null)
            {
                OEVector3 tilePosition;
                m_pFirstTile.GetPosition(out tilePosition);
                SetPosition(tilePosition);
            }
        }

        public Tile GetFirstTile()
        {
            return m_pFirstTile;
        }

        /// <summary>
        /// Returns the neighbour in the given direction only when it exists and is neither blocked
        /// nor temporarily blocked. pFromTile must be non-null because it is used directly. The
        /// direction's integer value is the adjacent-tile index.
        /// </summary>
        public Tile FindNextWalkableTile(Tile pFromTile, DirectionType directionType)
        {
            Tile pNextTile = pFromTile.GetAdjacentTile((int)directionType);
            if (pNextTile == null || pNextTile.IsBlocked())
            {
                return null;
            }
            if (pNextTile.IsTemporarilyBlocked())
            {
                return null;
            }
            return pNextTile;
        }

        /// <summary>
        /// Finds the next walkable tile from the current tile. Its position is read through
        /// m_pNextTile, so the lookup finds the new tile only because pTileOut is assigned first
        /// and both callers pass m_pNextTile as the out argument. On failure it returns false with
        /// a null tile and a zero position.
        /// </summary>
        public bool FindNextMoveTo(DirectionType directionType, out Tile pTileOut, out OEVector3 pPositionOut)
        {
            Tile pNextTile = FindNextWalkableTile(m_pCurrentTile, directionType);
            if (pNextTile == null)
            {
                pTileOut = null;
                pPositionOut = new OEVector3(0, 0, 0);
                return false;
            }
            pTileOut = pNextTile;
            m_pNextTile.GetPosition(out pPositionOut);
            return true;
        }

        /// <summary>
        /// Pops the next queued direction and tries to step that way. The facing changes even if
        /// the step is blocked, and the queue entry is used up either way. It returns false when
        /// the queue is empty or the tile is not walkable.
        /// </summary>
        public bool MoveToNextDirection()
        {
            DirectionType directionType = DirectionType.South;
            if (!PopDirectionFromQueue(ref directionType))
            {
                return false;
            }

            m_moveDirectionType = directionType;
            return FindNextMoveTo(m_moveDirectionType, out m_pNextTile, out m_moveTo);
        }

        /// <summary>
        /// Unit vector from the vehicle toward m_moveTo. If the x and y parts are both zero, y is
        /// set to 1 so that a zero vector is never normalised.
        /// </summary>
        public void SetDirectionVector()
        {
            OEVector3 objPosition;
            GetPosition(out objPosition);
            m_direction = m_moveTo - objPosition;
            if (m_direction.x == 0 && m_direction.y == 0)
            {
                m_direction.y = 1;
            }
            OEMaths.Vector3_Normalize(ref m_direction);
        }

        /// <summary>
        /// The step runs from the current position to the next tile's position. Without a next tile
        /// the end equals the start, so interpolating does not move the vehicle.
        /// </summary>
        public void SetupMoveStartEnd()
        {
            GetPosition(out m_moveStart);
            m_moveEnd = m_moveStart;
            if (m_pNextTile != null)
            {
                m_pNextTile.GetPosition(out m_moveEnd);
            }
        }

        /// <summary>
        /// Classifies why the vehicle can no longer continue, or returns None. Without a current
        /// tile it returns None, and a vehicle that is not alive returns NotAlive. On any tile
        /// other than a pond, all four neighbours are checked for an exit; if none exists the
        /// result is TrappedWithRocks or Trapped. Then the world-wide checks run.
        /// </summary>
        public LevelEndResultType CheckForLevelEnd()
        {
            if (m_pCurrentTile == null)
            {
                return LevelEndResultType.None;
            }
            if (!IsAlive())
            {
                return LevelEndResultType.NotAlive;
            }

            if (m_pCurrentTile.GetTileType() != TileType.Pond) // no need to check for the pond
            {
                int adjacentTileOutCount = 0;
                int adjacentTileRockCount = 0;

                bool findPath = false;
                for (int i = 0; i < 4; i += 1)
                {
                    Tile pCurrentTestTile = m_pCurrentTile.GetAdjacentTile(i);
                    if (pCurrentTestTile != null)
                    {
                        // NOTE: check if this is a rock
                        if (TileUtils.IsTileRock(pCurrentTestTile))
                        {
                            if (pCurrentTestTile.IsTemporarilyBlocked())
                            {
                                adjacentTileRockCount++;
                            }
                        }

                        // A neighbour counts as an exit if it is a pond with a group ID above
                        // zero, an unblocked walkable tile, or a road. Rocks are counted
                        // separately, and only when temporarily blocked.
                        findPath = false;

                        // NOTE: check if this is a good tile to stop on
                        if (pCurrentTestTile.GetTileType() == TileType.Pond &&
                            pCurrentTestTile.GetGroupID() > 0)
                        {
                            findPath = true;
                        }
                        if (!pCurrentTestTile.IsBlocked() && !pCurrentTestTile.IsTemporarilyBlocked())
                        {
                            if (pCurrentTestTile.CanWalkOn())
                            {
                                findPath = true;
                            }
                        }
                        if (TileUtils.IsTileRoad(pCurrentTestTile))
                        {
                            findPath = true;
                        }

                        if (findPath)
                        {
                            adjacentTileOutCount++;
                        }
                    }
                }

                // NOTE: if we did not find any adjacent tiles then we cannot go anywhere
                if (adjacentTileOutCount == 0)
                {
                    // With no exit, one or more blocking rocks gives TrappedWithRocks, which
                    // DoLevelEndChecking handles without ending the level.
                    if (adjacentTileRockCount > 0)
                    {
                        return LevelEndResultType.TrappedWithRocks;
                    }
                    return LevelEndResultType.Trapped;
                }
            }

            // NOTE: do we have at least one tile that the vehicle can move
            World world = Globals.LevelManager_GetWorld();
            if (world != null)
            {
                if (world.AreAllFieldTilesBlocked())
                {
                    return LevelEndResultType.AllFieldTilesBlocked;
                }

                if (!world.CanMoveToOtherWalkableTiles(m_pCurrentTile))
                {
                    return LevelEndResultType.CannotPathfindToOtherFieldTile;
                }
            }
            return LevelEndResultType.None;
        }

        /// <summary>
        /// True only during a tile step. In Move state m_moving goes false once the journey stops.
        /// </summary>
        public bool IsMoving()
        {
            return m_state == VehicleState.Move && m_moving;
        }

        /* History */
        public void GenerateHistoryStates()
        {
            // Snapshots facing, position, first-tile grid indices and direction for OnSaveHistory.
            // The first-tile indices keep their earlier values when there is no first tile.
            m_historyStateMoveDirectionType = m_moveDirectionType;
            GetPosition(out m_historyStatePosition);

            if (m_pFirstTile != null)
            {
                m_historyStateFirstTileIndexX = m_pFirstTile.GetIndexX();
                m_historyStateFirstTileIndexY = m_pFirstTile.GetIndexY();
            }

            m_historyStateDirection = m_direction;
        }

        /// <summary>
        /// Writes the last snapshot, not the live state, so GenerateHistoryStates must run first.
        /// First-tile indices are written only when a first tile exists now, and OnLoadHistory
        /// defaults them to -1 when they are missing.
        /// </summary>
        public void OnSaveHistory(XmlWriter writer)
        {
            /* Write manualy */
            writer.WriteAttributeString("moveDirectionType", Convert.ToInt32(m_historyStateMoveDirectionType).ToString());
            writer.WriteAttributeString("position.x", m_historyStatePosition.x.ToString());
            writer.WriteAttributeString("position.y", m_historyStatePosition.y.ToString());
            writer.WriteAttributeString("position.z", m_historyStatePosition.z.ToString());

            if (m_pFirstTile != null)
            {
                writer.WriteAttributeString("firstTileIndexX", m_historyStateFirstTileIndexX.ToString());
                writer.WriteAttributeString("firstTileIndexY", m_historyStateFirstTileIndexY.ToString());
            }

            writer.WriteAttributeString("direction.x", m_historyStateDirection.x.ToString());
            writer.WriteAttributeString("direction.y", m_historyStateDirection.y.ToString());
            writer.WriteAttributeString("direction.z", m_historyStateDirection.z.ToString());
        }

        /// <summary>
        /// Restores a saved snapshot. Reset runs first to clear the queue, timers and tile links.
        /// The facing is read before SetStateIdle, so the idle animations play in the loaded
        /// facing. Missing attributes keep their reset defaults.
        /// </summary>
        public void OnLoadHistory(XmlNode xmlNode)
        {
            Reset();

            /* Read manualy */
            XmlAttribute xmlAttribute = xmlNode.Attributes["moveDirectionType"];
            if (xmlAttribute != null)
            {
                m_moveDirectionType = (DirectionType)Convert.ToInt32(xmlAttribute.Value);
            }

            OEVector3 headPosition = new OEVector3();
            xmlAttribute = xmlNode.Attributes["position.x"];
            if (xmlAttribute != null)
            {
                headPosition.x = (float)Convert.ToDouble(xmlAttribute.Value);
            }

            xmlAttribute = xmlNode.Attributes["position.y"];
            if (xmlAttribute != null)
            {
                headPosition.y = (float)Convert.ToDouble(xmlAttribute.Value);
            }

            xmlAttribute = xmlNode.Attributes["position.z"];
            if (xmlAttribute != null)
            {
                headPosition.z = (float)Convert.ToDouble(xmlAttribute.Value);
            }

            // The saved position already includes the +1 z from the earlier SetPosition, and
            // SetPosition adds 1 again here.
            SetPosition(headPosition);
            SetStateIdle();

            int firstTileIndexX = -1;
            int firstTileIndexY = -1;

            xmlAttribute = xmlNode.Attributes["firstTileIndexX"];
            if (xmlAttribute != null)
            {
                firstTileIndexX = Convert.ToInt32(xmlAttribute.Value);
            }

            xmlAttribute = xmlNode.Attributes["firstTileIndexY"];
            if (xmlAttribute != null)
            {
                firstTileIndexY = Convert.ToInt32(xmlAttribute.Value);
            }

            // Missing indices leave -1 for the world's GetTile lookup. Without a world, the first
            // tile kept through Reset stays in place.
            World world = Globals.LevelManager_GetWorld();
            if (world != null)
            {
                m_pFirstTile = world.GetTile(firstTileIndexX, firstTileIndexY);
            }

            // Missing direction components keep the (0, 1, 0) that Reset set.
            xmlAttribute = xmlNode.Attributes["direction.x"];
            if (xmlAttribute != null)
            {
                m_direction.x = (float)Convert.ToDouble(xmlAttribute.Value);
            }

            xmlAttribute = xmlNode.Attributes["direction.y"];
            if (xmlAttribute != null)
            {
                m_direction.y = (float)Convert.ToDouble(xmlAttribute.Value);
            }

            xmlAttribute = xmlNode.Attributes["direction.z"];
            if (xmlAttribute != null)
            {
                m_direction.z = (float)Convert.ToDouble(xmlAttribute.Value);
            }
        }

        public VehicleState GetState()
        {
            return m_state;
        }

        /// <summary>
        /// Idling keeps the engine audible with the idle-loop pitch rising and the driving pitch
        /// falling. A pending horn is cancelled, and the idle animations restart in the current
        /// facing.
        /// </summary>
        public void SetStateIdle()
        {
            m_engineOn = true;
            m_enginePitchOn = false;
            m_engineIdlePitchOn = true;
            m_state = VehicleState.Idle;

            m_beepTime = 0;
            PlayAnim(VehicleAnimType.Idle);
            PlayChickAnimIdle();
        }

        /// <summary>
        /// Three idle timers. A horn plays once, 0.5 seconds after an idle look, if beeping is
        /// allowed. A random passenger idle plays every 7.5 seconds. Every 25 seconds the vehicle
        /// turns to face South and plays the look animation.
        /// </summary>
        public void UpdateStateIdle(float TElapse)
        {
            if (m_canBeep)
            {
                // The horn countdown passes zero only once, and the positive check stops it from
                // going lower and firing again.
                if (m_beepTime > 0)
                {
                    m_beepTime -= TElapse;
                    if (m_beepTime <= 0)
                    {
                        LevelSoundManager pSoundManager = Globals.g_pGameManager.GetLevelSoundManager();
                        if (pSoundManager != null)
                        {
                            pSoundManager.Play(LevelSoundType.Horn);
                        }
                    }
                }
            }

            m_chickIdleAnimTime -= TElapse;
            if (m_chickIdleAnimTime <= 0)
            {
                m_chickIdleAnimTime = 7.5f;
                PlayChickAnimIdle(3);
            }

            m_vehicleIdleAnimTime -= TElapse;
            if (m_vehicleIdleAnimTime <= 0)
            {
                m_vehicleIdleAnimTime = 25;
                // The look also restarts the passenger timer, so a random passenger idle does not
                // interrupt it at once.
                m_chickIdleAnimTime = 7.5f;
                m_moveDirectionType = DirectionType.South;
                m_direction.Set(0, 1, 0);
                PlayAnim(VehicleAnimType.IdleLook);
                PlayChickAnimIdle();
                if (m_canBeep)
                {
                    m_beepTime = 0.5f;
                }
            }
        }

        /// <summary>
        /// Starts a journey from the first tile using the first queued direction. If the queue is
        /// empty or the first step is blocked, it falls back to idle. Calling it again while in
        /// Move does nothing.
        /// </summary>
        public void SetStateMove()
        {
            if (m_state == VehicleState.Move)
            {
                return;
            }

            m_engineOn = true;
            m_enginePitchOn = true;
            m_engineIdlePitchOn = false;
            // Every journey starts from the first tile, which SetFirstTile moves to the stopping
            // tile when the previous journey ended.
            m_pCurrentTile = m_pFirstTile;
            m_moving = false;

            m_vehicleIdleAnimTime = 25;
            m_chickIdleAnimTime = 7.5f;

            // The target tile is told before the move starts, and the step length is read again on
            // each step, so items bought between steps take effect on the next one.
            if (MoveToNextDirection())
            {
                if (m_pNextTile != null)
                {
                    m_pNextTile.OnVehicleWillMoveTo();
                }

                SetDirectionVector();

                m_moving = true;
                m_moveHalfReached = false;
                m_moveTime = 0;
                m_moveTimeMax = GetMaxMoveTimeMax();

                SetupMoveStartEnd();

                m_state = VehicleState.Move;
                PlayAnim(VehicleAnimType.Move);
                PlayChickAnim(ChickAnimType.Move);
            }
            else
            {
                SetStateIdle();
            }
        }

        /// <summary>
        /// Advances the current tile step and decides what happens on arrival. It then ends the
        /// journey if the vehicle stopped and runs level-end checks when needed. m_moving and
        /// levelEnd carry that decision from the arrival code to the two blocks at the end.
        /// </summary>
        public void UpdateStateMove(float TElapse)
        {
            bool levelEnd = false;
            bool crash = false;

            if (m_moving)
            {
                OEVector3 curPosition = new OEVector3();
                m_moveTime += TElapse;
                if (m_moveTime > m_moveTimeMax)
                {
                    m_moveTime = m_moveTimeMax;
                }
                // perc defaults to 1 so that a zero or negative step length finishes the step in
                // this frame.
                float perc = 1;
                if (m_moveTimeMax > 0)
                {
                    perc = m_moveTime / m_moveTimeMax;
                }
                // Linear interpolation. For example, moving from y 0 to y 64 with a 0.5-second
                // step, after 0.125 seconds perc is 0.25 and y is 16.
                curPosition = m_moveStart + ((m_moveEnd - m_moveStart) * perc);

                SetPosition(curPosition);

                /* Check half point */
                if (!m_moveHalfReached && perc >= 0.5f)
                {
                    // Fires once per step on the first frame at or past the midpoint. Every new
                    // step clears the flag.
                    m_moveHalfReached = true;
                    if (m_pNextTile != null)
                    {
                        m_pNextTile.OnVehicleHalfReached();
                    }
                    World world = Globals.LevelManager_GetWorld();
                    if (world != null)
                    {
                        world.OnVehicleHalfReached();
                    }
                }

                // Arrival. levelEnd starts true and is cleared below only when the vehicle goes on
                // straight or turns after a crash. After a mud turn or a stop it stays true, and
                // DoLevelEndChecking runs.
                if (perc >= 1)
                {
                    m_moving = false;
                    levelEnd = true;

                    // The tile being left is reported, added to the temporary list (up to 1152
                    // entries) and stamped with the new count as its planted index. The same tile
                    // is also appended to the full visited list.
                    Tile pPrevTile = m_pCurrentTile;
                    if (pPrevTile != null)
                    {
                        pPrevTile.OnVehicleLeft();

                        if (m_pTempVisitedTiles != null)
                        {
                            if (m_pTempVisitedTiles.tileCount < 1152)
                            {
                                m_pTempVisitedTiles.pTileArray[m_pTempVisitedTiles.tileCount] = pPrevTile;
                                m_pTempVisitedTiles.tileCount++;
                            }
                            pPrevTile.SetTreePlantedIndex(m_pTempVisitedTiles.tileCount);
                        }
                        if (m_pVisitedTiles != null)
                        {
                            if (m_pVisitedTiles.tileCount < 1152)
                            {
                                m_pVisitedTiles.pTileArray[m_pVisitedTiles.tileCount] = m_pCurrentTile;
                                m_pVisitedTiles.tileCount++;
                            }
                        }
                    }

                    // The target becomes the current tile. m_pNextTile is cleared so it cannot
                    // point at a finished step.
                    m_pCurrentTile = m_pNextTile;
                    m_pNextTile = null;

                    if (m_pCurrentTile != null)
                    {
                        m_pCurrentTile.OnVehicleReached();
                        OnTileReached(m_pCurrentTile);

                        // Arrival order: a deadly pond sinks the vehicle, mud forces the next
                        // queued direction, an open tile ahead continues straight, and otherwise
                        // the vehicle crashes into what is ahead and tries the next queued
                        // direction.
                        if (m_pCurrentTile.GetTileType() == TileType.Pond &&
                            m_pCurrentTile.CanKillWhenWalkedOn())
                        {
                            SetStateSinkWater();
                        }
                        else if (TileUtils.IsTileMud(m_pCurrentTile))
                        {
                            // On mud the facing does not carry over. The next queued direction has
                            // to be taken, and if none is available the vehicle stops on the mud.
                            DirectionType prevDirection = m_moveDirectionType;
                            if (MoveToNextDirection())
                            {
                                if (m_pNextTile != null)
                                {
                                    m_pNextTile.OnVehicleWillMoveTo();
                                }

                                SetDirectionVector();

                                m_moving = true;
                                m_moveHalfReached = false;
                                m_moveTime = 0;
                                m_moveTimeMax = GetMaxMoveTimeMax();

                                SetupMoveStartEnd();

                                PlayTurnAnim(prevDirection, m_moveDirectionType);
                            }
                            else
                            {
                                // SetStateIdle plays the idle animations first, and the crash
                                // animations set right after replace them.
                                SetStateIdle();

                                PlayAnim(VehicleAnimType.Crash);
                                PlayChickAnim(ChickAnimType.Crash);

                                SpawnMudSplash();

                                GameData gameData = Globals.g_pGameManager.GetGameData();
                                if (gameData != null)
                                {
                                    gameData.mudStopTotalCount++;
                                }
                                LevelSoundManager pSoundManager = Globals.g_pGameManager.GetLevelSoundManager();
                                if (pSoundManager != null)
                                {
                                    pSoundManager.Play(LevelSoundType.CarMud1);
                                }
                            }
                        }
                        else if (FindNextMoveTo(m_moveDirectionType, out m_pNextTile, out m_moveTo))
                        {
                            // Going straight keeps the facing and direction vector. Clearing
                            // levelEnd skips the end-of-level checks between straight steps.
                            if (m_pNextTile != null)
                            {
                                m_pNextTile.OnVehicleWillMoveTo();
                            }

                            m_moving = true;
                            levelEnd = false;
                            m_moveHalfReached = false;
                            m_moveTime = 0;
                            m_moveTimeMax = GetMaxMoveTimeMax();

                            SetupMoveStartEnd();
                        }
                        else
                        {
                            // The step ahead is blocked. The tile one grid step ahead in the
                            // facing direction gets a crash notification, and a bump sound plays
                            // if it has a tree. If no such tile exists, crash stays false and no
                            // crash bounce follows.
                            World world = Globals.LevelManager_GetWorld();
                            if (world != null)
                            {
                                int offsetX;
                                int offsetY;
                                GameUtils.GetDirectionOffsetsFromType(m_moveDirectionType, out offsetX, out offsetY);
                                if (offsetX != 0 || offsetY != 0)
                                {
                                    Tile pCrashTile = world.GetTile(m_pCurrentTile.GetIndexX() + offsetX, m_pCurrentTile.GetIndexY() + offsetY);
                                    if (pCrashTile != null)
                                    {
                                        crash = true;
                                        pCrashTile.OnVehicleCrash();

                                        if (pCrashTile.IsTreeSpawned())
                                        {
                                            LevelSoundManager pSoundManager = Globals.g_pGameManager.GetLevelSoundManager();
                                            if (pSoundManager != null)
                                            {
                                                int rand = OEMaths.IRand() % 2;
                                                if (rand == 0)
                                                {
                                                    pSoundManager.Play(LevelSoundType.CarBump1);
                                                }
                                                else
                                                {
                                                    pSoundManager.Play(LevelSoundType.CarBump2);
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            // After a crash the next queued direction is tried. If there is none,
                            // the vehicle goes idle and the journey ends below.
                            DirectionType prevDirection = m_moveDirectionType;
                            if (MoveToNextDirection())
                            {
                                if (m_pNextTile != null)
                                {
                                    m_pNextTile.OnVehicleWillMoveTo();
                                }

                                SetDirectionVector();

                                m_moving = true;
                                levelEnd = false;
                                m_moveHalfReached = false;
                                m_moveTime = 0;
                                m_moveTimeMax = GetMaxMoveTimeMax();

                                SetupMoveStartEnd();

                                PlayTurnAnim(prevDirection, m_moveDirectionType);
                            }
                            else
                            {
                                SetStateIdle();
                            }
                        }
                    }
                }
            }

            // The vehicle has stopped. The journey counter rises, the stopping tile becomes the
            // next start tile, a crash bounce starts only if the vehicle is still alive, and the
            // world and UI are told.
            if (!m_moving)
            {
                m_stopCounter++;

                SetFirstTile(m_pCurrentTile);
                World world = Globals.LevelManager_GetWorld();
                if (world != null)
                {
                    // SetStateCrash runs after any SetStateIdle above and replaces it, so the
                    // bounce plays before the vehicle settles back to idle.
                    if (crash)
                    {
                        if (IsAlive())
                        {
                            SetStateCrash();
                        }
                    }
                    world.OnVehicleEndOfJourney();
                }

                OnEndOfJourney();

                if (m_pTempVisitedTiles != null)
                {
                    Social pSocial = Globals.g_pGameManager.GetSocial();
                    if (pSocial != null)
                    {
                        // Tile counts for this journey of 10, 50, 100 and 175 unlock achievements
                        // 14 to 17. A longer journey passes several thresholds at once.
                        if (m_pTempVisitedTiles.tileCount >= 10)
                        {
                            pSocial.UnlockAchievement(14);
                        }
                        if (m_pTempVisitedTiles.tileCount >= 50)
                        {
                            pSocial.UnlockAchievement(15);
                        }
                        if (m_pTempVisitedTiles.tileCount >= 100)
                        {
                            pSocial.UnlockAchievement(16);
                        }
                        if (m_pTempVisitedTiles.tileCount >= 175)
                        {
                            pSocial.UnlockAchievement(17);
                        }
                    }

                    // Cleared after the achievement checks, so the next journey counts from zero.
                    m_pTempVisitedTiles.Init();
                }
            }

            // Runs after the end-of-journey block, so DoLevelEndChecking sees the updated first
            // tile.
            if (levelEnd)
            {
                DoLevelEndChecking();
            }
        }

        public void SetStateDead()
        {
            m_state = VehicleState.Dead;
        }

        public void UpdateStateDead(float TElapse)
        {
        }

        /// <summary>
        /// Starts a three-second sink, with animations, a splash and a sound. The engine loops are
        /// stopped and dropped, so the volume and pitch ramps in Update skip them.
        /// </summary>
        public void SetStateSinkWater()
        {
            m_sinkTime = 0;
            m_sinkTimeMax = 3;
            m_state = VehicleState.SinkWater;

            PlayAnim(VehicleAnimType.SinkWater);
            PlayChickAnim(ChickAnimType.SinkWater);
            SpawnWaterSplash();
            if (m_pEngineSound != null)
            {
                m_pEngineSound.Stop();
                m_pEngineSound = null;
            }
            if (m_pEngineIdleSound != null)
            {
                m_pEngineIdleSound.Stop();
                m_pEngineIdleSound = null;
            }

            LevelSoundManager pSoundManager = Globals.g_pGameManager.GetLevelSoundManager();
            if (pSoundManager != null)
            {
                pSoundManager.Play(LevelSoundType.WaterSplash);
            }
        }

        /// <summary>
        /// Counts up to the sink length and clamps there. Once reached, the state becomes Dead,
        /// which IsAlive reports as not alive.
        /// </summary>
        public void UpdateStateSinkWater(float TElapse)
        {
            m_sinkTime += TElapse;
            if (m_sinkTime >= m_sinkTimeMax)
            {
                m_sinkTime = m_sinkTimeMax;
                SetStateDead();
            }
        }

        /// <summary>
        /// Same three-second timer as the water sink but with no animation, effects or sound. It
        /// ends in Dead.
        /// </summary>
        public void SetStateSinkSand()
        {
            m_sinkTime = 0;
            m_sinkTimeMax = 3;
            m_state = VehicleState.SinkSand;
        }

        public void UpdateStateSinkSand(float TElapse)
        {
            m_sinkTime += TElapse;
            if (m_sinkTime >= m_sinkTimeMax)
            {
                m_sinkTime = m_sinkTimeMax;
                SetStateDead();
            }
        }

        public void SetStateJump()
        {
            m_state = VehicleState.Jump;
        }

        public void UpdateStateJump(float TElapse)
        {
        }

        /// <summary>
        /// Starts a drop from height 1024 with the vehicle facing South. A landing sound is
        /// scheduled 0.3 seconds later, and the whole drop is capped at 3 seconds. It relies on
        /// Reset having zeroed m_dropDir and m_bounceCount.
        /// </summary>
        public void SetStatePopIn()
        {
            m_popTime = 0;
            m_popTimeMax = 3;
            m_popHeight = 1024;
            m_popInSoundTime = 0.3f;
            m_moveDirectionType = DirectionType.South;
            m_state = VehicleState.PopIn;

            PlayAnim(VehicleAnimType.Spin);
            PlayChickAnim(ChickAnimType.Spin);
        }

        /// <summary>
        /// Runs the drop and bounces. Nothing happens until the vehicle texture exists, so the drop
        /// waits for its sprite and the timer does not run before then.
        /// </summary>
        public void UpdateStatePopIn(float TElapse)
        {
            DataTexture texture = Globals.g_pAsset.GetTexture(m_texture);
            if (texture == null)
            {
                return;
            }

            if (m_popInSoundTime > 0)
            {
                m_popInSoundTime -= TElapse;
                if (m_popInSoundTime <= 0)
                {
                    m_popInSoundTime = 0;
                    LevelSoundManager pSoundManager = Globals.g_pGameManager.GetLevelSoundManager();
                    if (pSoundManager != null)
                    {
                        pSoundManager.Play(LevelSoundType.TractorLand);
                    }
                }
            }

            // Falling speed is m_dropDir × 2048 units per second. m_dropDir moves toward −1 at 6
            // per second. On touching ground it becomes 1/bounceCount, giving 1 then 0.5 as upward
            // speeds, and each landing plays a bump. The z used this frame is the height from
            // before the update.
            m_popTime += TElapse;
            if (m_popTime < m_popTimeMax)
            {
                if (m_pFirstTile != null)
                {
                    OEVector3 tilePosition;
                    m_pFirstTile.GetPosition(out tilePosition);
                    tilePosition.z = m_popHeight;
                    m_popHeight += TElapse * m_dropDir * 2048;
                    if (m_popHeight < 0)
                    {
                        m_popHeight = 0;
                        m_bounceCount++;
                        m_dropDir = 1.0f / m_bounceCount;

                        LevelSoundManager pSoundManager = Globals.g_pGameManager.GetLevelSoundManager();
                        if (pSoundManager != null)
                        {
                            pSoundManager.Play(LevelSoundType.CarBump2);
                        }
                    }

                    if (m_dropDir > -1)
                    {
                        m_dropDir -= TElapse * 6;
                        if (m_dropDir < -1)
                        {
                            m_dropDir = -1;
                        }
                    }

                    // The height is clamped to 0 on landing, so the next frame's z is exactly 0
                    // while bounceCount is 1. Ring smoke therefore appears on the frame after the
                    // first landing.
                    if (tilePosition.z == 0 && m_bounceCount == 1)
                    {
                        SpawnRingSmoke();
                    }

                    SetPosition(tilePosition);
                }
            }

            // After 3 seconds or three landings, the vehicle snaps to the tile, goes idle and
            // plays the dizzy animations.
            if (m_popTime >= m_popTimeMax || m_bounceCount >= 3)
            {
                m_popTime = m_popTimeMax;
                if (m_pFirstTile != null)
                {
                    OEVector3 tilePosition;
                    m_pFirstTile.GetPosition(out tilePosition);
                    SetPosition(tilePosition);
                }
                SetStateIdle();

                PlayAnim(VehicleAnimType.Dizzy);
                PlayChickAnim(ChickAnimType.Dizzy);
            }
        }

        /// <summary>
        /// Ends a running pop-in early by snapping to the first tile and going idle. In any other
        /// state it does nothing.
        /// </summary>
        public void EndStatePopIn()
        {
            if (m_state == VehicleState.PopIn)
            {
                if (m_pFirstTile != null)
                {
                    OEVector3 tilePosition;
                    m_pFirstTile.GetPosition(out tilePosition);
                    SetPosition(tilePosition);
                }
                SetStateIdle();
            }
        }

        /// <summary>
        /// Starts leaving the field. The engine fades out, the horn is disabled, and the rise
        /// starts after a 0.5-second delay and lasts one second.
        /// </summary>
        public void SetStatePopOut()
        {
            m_engineOn = false;
            m_popTime = 0;
            m_popTimeMax = 1;
            m_popHeight = 0;
            m_popOutDelay = 0.5f;

            m_canBeep = false;
            m_beepTime = 0;

            m_state = VehicleState.PopOut;
        }

        /// <summary>
        /// Waits out the delay and then plays one of three jump sounds. After that the vehicle
        /// rises at 2048 units per second while shifting along +y by half its height, spawning
        /// leaves every 0.025 seconds. After one second the height is about 2048 and the y shift
        /// about 1024.
        /// </summary>
        public void UpdateStatePopOut(float TElapse)
        {
            if (m_popOutDelay > 0)
            {
                m_popOutDelay -= TElapse;
                if (m_popOutDelay <= 0)
                {
                    m_popOutDelay = 0;
                    LevelSoundManager pSoundManager = Globals.g_pGameManager.GetLevelSoundManager();
                    if (pSoundManager != null)
                    {
                        int rand = OEMaths.IRand() % 3;
                        switch (rand)
                        {
                            case 0:
                                pSoundManager.Play(LevelSoundType.CarJump1);
                                break;
                            case 1:
                                pSoundManager.Play(LevelSoundType.CarJump2);
                                break;
                            case 2:
                                pSoundManager.Play(LevelSoundType.CarJump3);
                                break;
                        }
                    }
                }
                else
                {
                    return;
                }
            }

            m_popTime += TElapse;
            if (m_popTime < m_popTimeMax)
            {
                if (m_pCurrentTile != null)
                {
                    OEVector3 tilePosition;
                    m_pCurrentTile.GetPosition(out tilePosition);
                    tilePosition.y += m_popHeight * 0.5f;
                    tilePosition.z = m_popHeight;
                    m_popHeight += TElapse * 1024 * 2.0f;
                    SetPosition(tilePosition);
                }
            }

            m_leafTime -= TElapse;
            if (m_leafTime <= 0)
            {
                m_leafTime = 0.025f;
                SpawnLeaf();
            }

            // When the rise ends, both engine loops are stopped and dropped.
            if (m_popTime >= m_popTimeMax)
            {
                m_popTime = m_popTimeMax;
                if (m_pEngineSound != null)
                {
                    m_pEngineSound.Stop();
                    m_pEngineSound = null;
                }
                if (m_pEngineIdleSound != null)
                {
                    m_pEngineIdleSound.Stop();
                    m_pEngineIdleSound = null;
                }
            }
        }

        /// <summary>
        /// Starts a two-part bounce after hitting something. The vehicle first moves past its tile
        /// centre in the facing direction, by 20 units for North and 16 otherwise, over half a step
        /// length. UpdateStateCrash then brings it back.
        /// </summary>
        public void SetStateCrash()
        {
            m_moving = true;
            m_moveTime = 0;
            m_moveTimeMax = GetMaxMoveTimeMax() * 0.5f;
            GetPosition(out m_moveStart);
            m_moveEnd = m_moveStart;
            if (m_pCurrentTile != null)
            {
                m_pCurrentTile.GetPosition(out m_moveEnd);
            }

            if (m_moveDirectionType == DirectionType.North)
            {
                m_moveEnd.y += 20;
            }
            else if (m_moveDirectionType == DirectionType.East)
            {
                m_moveEnd.x += 16;
            }
            else if (m_moveDirectionType == DirectionType.South)
            {
                m_moveEnd.y -= 16;
            }
            else if (m_moveDirectionType == DirectionType.West)
            {
                m_moveEnd.x -= 16;
            }

            m_crashState = 0;
            m_state = VehicleState.Crash;
            PlayAnim(VehicleAnimType.Crash);
            PlayChickAnim(ChickAnimType.Crash);
        }

        /// <summary>
        /// Runs the crash bounce. m_crashState 1 means the outward leg is done and the return to
        /// the tile centre runs over a quarter of a step length. After that second leg the vehicle
        /// goes idle.
        /// </summary>
        public void UpdateStateCrash(float TElapse)
        {
            if (m_moving)
            {
                OEVector3 curPosition = new OEVector3();
                m_moveTime += TElapse;
                if (m_moveTime > m_moveTimeMax)
                {
                    m_moveTime = m_moveTimeMax;
                }
                float perc = 0;
                if (m_moveTimeMax > 0)
                {
                    perc = m_moveTime / m_moveTimeMax;
                }
                curPosition = m_moveStart + ((m_moveEnd - m_moveStart) * perc);

                SetPosition(curPosition);

                if (perc >= 1)
                {
                    m_moving = false;
                    m_crashState += 1;

                    if (m_crashState == 1)
                    {
                        m_moving = true;
                        m_moveTime = 0;
                        m_moveTimeMax = GetMaxMoveTimeMax() * 0.25f;
                        GetPosition(out m_moveStart);
                        m_moveEnd = m_moveStart;
                        if (m_pCurrentTile != null)
                        {
                            m_pCurrentTile.GetPosition(out m_moveEnd);
                        }
                    }
                    else if (m_crashState == 2)
                    {
                        SetStateIdle();
                    }
                }
            }
        }

        /// <summary>
        /// World transform holding the vehicle position. Quad vertices are multiplied by it in
        /// Update.
        /// </summary>
        protected Matrix44 m_mat = new Matrix44(true);

        /// <summary>
        /// Four corners of x, y and z for the vehicle quad, and four U/V pairs, in the same corner
        /// order.
        /// </summary>
        protected float[] m_verts = new float[12];
        protected float[] m_texCoords = new float[8];

        /// <summary>
        /// Camera-facing axes from the last quad rebuild. The exhaust, seed and flame positions
        /// offset along them.
        /// </summary>
        protected OEVector3 m_objRight = new OEVector3();
        protected OEVector3 m_objIn = new OEVector3();
        protected OEVector3 m_objUp = new OEVector3();

        protected float[] m_chickVerts = new float[12];
        protected float[] m_chickTexCoords = new float[8];

        protected bool m_updateTexture;
        protected int m_texture;
        protected int m_textureRegion;

        protected bool m_updateChickTexture;
        protected int m_chickTexture;
        protected int m_chickTextureRegion;

        protected VehicleType m_type;
        protected VehicleState m_state;

        /// <summary>
        /// The first tile is where the next journey starts, the current tile is the last tile
        /// reached, and the next tile is the target of the step in progress.
        /// </summary>
        protected Tile m_pFirstTile;
        protected Tile m_pCurrentTile;
        protected Tile m_pNextTile;

        protected TextureAnimController m_pAnimController;
        /// <summary>
        /// Last frame ID applied from each controller, so a region is pushed only when the frame
        /// changes.
        /// </summary>
        protected int m_lastFrameID;
        protected float m_vehicleIdleAnimTime;
        protected bool m_canBeep;
        protected float m_beepTime;

        protected TextureAnimController m_pChickAnimController;
        protected int m_lastChickFrameID;
        protected float m_chickSpitTime;
        protected float m_chickIdleAnimTime;
        protected bool m_drawChick;

        /// <summary>
        /// Ring buffer of pending directions. The head is the next write slot, the tail the next
        /// read slot, and the count the number of stored entries, from 0 to 64.
        /// </summary>
        protected DirectionType[] m_dirQueue = new DirectionType[64];
        protected int m_dirQueueCount;
        protected int m_dirQueueHead;
        protected int m_dirQueueTail;

        protected bool m_moving;
        protected OEVector3 m_moveTo = new OEVector3();
        protected DirectionType m_moveDirectionType;
        protected OEVector3 m_direction = new OEVector3();
        /// <summary>
        /// Elapsed time and total length of the current tile step or crash leg. UpdateStateMove and
        /// UpdateStateCrash interpolate with their ratio.
        /// </summary>
        protected float m_moveTime;
        protected float m_moveTimeMax;
        protected OEVector3 m_moveStart = new OEVector3();
        protected OEVector3 m_moveEnd = new OEVector3();
        protected bool m_moveHalfReached;

        /// <summary>
        /// The temporary list holds the tiles left on the current journey and is cleared when it
        /// ends. The full list keeps every visited tile for the level, up to 1152 entries.
        /// </summary>
        protected TileList m_pTempVisitedTiles;
        public TileList m_pVisitedTiles;

        protected float m_sinkTime;
        protected float m_sinkTimeMax;

        /// <summary>
        /// Set by DoLevelEndChecking. It makes Update wait until trees stop growing, then switch to
        /// PopOut.
        /// </summary>
        protected bool m_waitToPopOut;
        protected float m_popTime;
        protected float m_popTimeMax;
        protected float m_popInSoundTime;
        /// <summary>
        /// Current pop height on z. m_dropDir is its signed speed factor during pop-in, and
        /// m_bounceCount counts landings.
        /// </summary>
        protected float m_popHeight;
        protected float m_dropDir;
        protected int m_bounceCount;
        protected float m_popOutDelay;

        /// <summary>
        /// Number of crash bounce legs finished: 0 outward, 1 returning, 2 done.
        /// </summary>
        protected int m_crashState;

        protected float m_exhaustSmokeTime;
        protected float m_leafTime;

        protected SoundObject m_pEngineSound;
        protected SoundObject m_pEngineIdleSound;
        /// <summary>
        /// Each ramped value goes with a cached copy of what was last sent to the sound object and
        /// an on flag that sets which way the ramp moves.
        /// </summary>
        protected float m_engineVolume;
        protected float m_cachedEngineVolume;
        protected bool m_engineOn;
        protected float m_enginePitch;
        protected float m_cachedEnginePitch;
        protected bool m_enginePitchOn;
        protected float m_engineIdlePitch;
        protected float m_cachedEngineIdlePitch;
        protected bool m_engineIdlePitchOn;

        /// <summary>
        /// Gates DrawVerts. Before it is set, the vehicle is drawn only in PlantFirst pack mode.
        /// </summary>
        protected bool m_canDraw;
        protected bool m_hotRodUnlocked;
        /// <summary>
        /// Number of journeys that have ended. Reset does not clear it.
        /// </summary>
        protected int m_stopCounter;

        /* History */
        protected DirectionType m_historyStateMoveDirectionType;
        /// <summary>
        /// Snapshot taken by GenerateHistoryStates and written by OnSaveHistory. OnLoadHistory
        /// restores live fields directly and does not fill these.
        /// </summary>
        protected OEVector3 m_historyStatePosition = new OEVector3();
        protected int m_historyStateFirstTileIndexX;
        protected int m_historyStateFirstTileIndexY;
        protected OEVector3 m_historyStateDirection = new OEVector3();

        /// <summary>
        /// Render quads created in Update and released in Dispose. The passenger quad is drawn only
        /// while m_drawChick is set.
        /// </summary>
        private PSSGfxQuad m_gfxQuad;
        private PSSGfxQuad m_chickGfxQuad;
    }
}

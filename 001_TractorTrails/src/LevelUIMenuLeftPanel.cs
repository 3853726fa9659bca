/*
 * Draws a level's left-side HUD panel: a retry button and a countdown timer whose pie-shaped fill
 * loses one segment per second over the last ten seconds before the level's time-to-beat. Show and
 * Hide set a target that Update eases m_showCoef toward, which slides the panel and fades its
 * sprites. When SetCanCountdown has enabled it, Update also reads the level manager's clock and
 * turns the remaining time into a pie count, growing, shaking or shrinking the timer. UpdateMatrix
 * places the children and rebuilds the pie's vertices and texture coordinates, which UIDraw draws
 * on the foreground layer. A touch must start on the retry button, seen by TouchAdded, before
 * TouchBtnPressed will restart the level.
 */
using GarnoLio;

namespace TractorTrails
{
    public class LevelUIMenuLeftPanel : UIPanel
    {
        /// <summary>
        /// Spawned in Create and destroyed in Dispose; pressing it restarts the level.
        /// </summary>
        protected GameObjectSpriteBtn m_pRetryButton;

        /// <summary>
        /// Timer background sprite; its alpha is m_timeAlpha times m_showCoef.
        /// </summary>
        protected GameObjectSprite m_pTimeBack;
        /// <summary>
        /// Twelve vertices of three floats each: the pie centre, then 11 rim points. They are
        /// rebuilt in local space and transformed in place on every UpdateMatrix.
        /// </summary>
        protected float[] m_verts = new float[36];
        /// <summary>
        /// Two floats for each of the 12 vertices, filled by MakeTexCoords.
        /// </summary>
        protected float[] m_texCoords = new float[24];
        /// <summary>
        /// Pie transform: the panel matrix combined with the timer offset and the grow scale.
        /// </summary>
        protected OEMatrix43 m_matTime = new OEMatrix43(true);

        /// <summary>
        /// True only when the latest touch began on the retry button; TouchBtnPressed ignores
        /// presses otherwise.
        /// </summary>
        protected bool m_pressedInside;

        protected bool m_show;
        /// <summary>
        /// Slide progress from 0 to 1, moved at 4 per second toward m_show, so a full slide takes
        /// 0.25 s.
        /// </summary>
        protected float m_showCoef;

        /// <summary>
        /// Pie segments left. This exceeds m_pieCountMax while more than ten seconds remain, and
        /// UIDraw clamps that to a full pie.
        /// </summary>
        protected int m_pieCount;
        protected int m_pieCountMax;

        /// <summary>
        /// At 0 the pie and the timer background are hidden; it becomes 1 once 11 seconds or less
        /// remain.
        /// </summary>
        protected float m_timeAlpha;
        /// <summary>
        /// Set once, when the clock passes time-to-beat without the level cleared in time, so that
        /// transition is not repeated.
        /// </summary>
        protected bool m_timeOver;

        /// <summary>
        /// Timer grow progress from 0 to 1 at 8 per second. It scales both the background sprite
        /// and the pie.
        /// </summary>
        protected float m_timeSize;
        protected bool m_growTime;

        /// <summary>
        /// Gates every clock read in Update; it is cleared again as soon as the timer starts
        /// shrinking.
        /// </summary>
        protected bool m_canCountdown;

        protected bool m_timeShake;
        /// <summary>
        /// Countdown to the next jitter; m_offsetTime is true only on the frame the jitter fires.
        /// </summary>
        protected float m_skakeDelay;
        protected bool m_offsetTime;

        /// <summary>
        /// -1 never equals a real pie count, so the first countdown frame always forces a refresh.
        /// </summary>
        protected int m_cachedPieCount;

        public LevelUIMenuLeftPanel()
        {
            m_pRetryButton = null;

            m_pTimeBack = null;
            for (int i = 0; i < 36; i++)
                m_verts[i] = 0.0f;
            for (int i = 0; i < 24; i++)
                m_texCoords[i] = 0.0f;

            m_pressedInside = false;
            m_show = false;
            m_showCoef = 0.0f;
            m_pieCountMax = 10;
            m_pieCount = m_pieCountMax;
            m_timeAlpha = 0.0f;
            m_timeOver = false;
            m_timeSize = 0.0f;
            m_growTime = false;
            m_canCountdown = false;
            m_timeShake = false;
            m_skakeDelay = 0.0f;
            m_offsetTime = false;

            m_cachedPieCount = -1;
        }

        /// <summary>
        /// Destroys whichever engine objects exist before the base panel is disposed.
        /// </summary>
        public override void Dispose()
        {
            if (m_pRetryButton != null)
            {
                MelbeTor.Engine.ObjectDestroy(m_pRetryButton);
                m_pRetryButton = null;
            }
            if (m_pTimeBack != null)
            {
                MelbeTor.Engine.ObjectDestroy(m_pTimeBack);
                m_pTimeBack = null;
            }
            base.Dispose();
        }

        /// <summary>
        /// Returns the countdown and timer fields to their constructed values; m_show, m_showCoef
        /// and m_cachedPieCount keep their current values.
        /// </summary>
        public void Reset()
        {
            m_pieCountMax = 10;
            m_pieCount = m_pieCountMax;
            m_timeAlpha = 0.0f;
            m_timeOver = false;
            m_timeSize = 0.0f;
            m_growTime = false;
            m_timeShake = false;
            m_skakeDelay = 0.0f;
            m_offsetTime = false;
            m_canCountdown = false;
        }

        /// <summary>
        /// Spawns each sprite only when it is absent, so repeated calls keep existing objects. Both
        /// sprites start at alpha 0, and the panel starts where Update places it for m_showCoef 0.
        /// </summary>
        public override void Create()
        {
            OEConfig config = MelbeTor.Config;

            if (m_pRetryButton == null)
            {
                m_pRetryButton = MelbeTor.Engine.ObjectSpawnSpriteBtn(null);
                m_pRetryButton.SetAutoSizeToRegion(false);
                m_pRetryButton.SetNormalTexture(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UICommon), (int)AssetDefines.UICommon_TextureRegion.Retry);
                m_pRetryButton.SetSelectedTexture(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UICommon), (int)AssetDefines.UICommon_TextureRegion.RetryPushed);
                m_pRetryButton.SetAlpha(0.0f);
                m_pRetryButton.SetAutoSizeToRegion(false);
                GameUtils.ApplyGameObjectSpriteToScaleFactor(m_pRetryButton, (int)AssetDefines.UICommon_TextureRegion.Retry);
            }

            if (m_pTimeBack == null)
            {
                m_pTimeBack = MelbeTor.Engine.ObjectSpawnSprite(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UICommon));
                m_pTimeBack.SetDisplayedRegion((int)AssetDefines.UICommon_TextureRegion.Timer);
                m_pTimeBack.SetApplyHalfTexelFix(true);
                m_pTimeBack.SetAlpha(0.0f);
                GameUtils.ApplyGameObjectSpriteToScaleFactor(m_pTimeBack, (int)AssetDefines.UICommon_TextureRegion.Timer);
            }

            OEVector2 pos = new OEVector2();
            pos.x = 0.0f;
            pos.y = config.screenHeight;
            SetPosition(pos.x, pos.y);
        }

        public override void Update(float TElapse)
        {
            // Set whenever something visible changed; position and alphas are recomputed only
            // then.
            bool update = false;
            if (m_show)
            {
                if (m_showCoef < 1.0f)
                {
                    m_showCoef += TElapse * 4.0f;
                    if (m_showCoef >= 1.0f)
                        m_showCoef = 1.0f;
                    update = true;
                }
            }
            else
            {
                if (m_showCoef > 0.0f)
                {
                    m_showCoef -= TElapse * 4.0f;
                    if (m_showCoef <= 0.0f)
                        m_showCoef = 0.0f;
                    update = true;
                }
            }

            if (m_canCountdown)
            {
                LevelManager man = Globals.g_pLevelManager;

                World world = Globals.LevelManager_GetWorld();
                if (man != null && world != null)
                {
                    double timeToBeat = world.GetTimeToBeat();
                    double currTime = man.GetTime();
                    double t = (double)timeToBeat - currTime;
                    if (t >= 0.0)
                    {
                        // Remaining seconds map to segments: with a maximum of 10, t = 7.3 gives
                        // 7, t = 0.4 gives 0, and t = 15 gives 15.
                        m_pieCount = (int)((t / 10.0) * m_pieCountMax);
                        // From 11 seconds left, the timer becomes visible and starts growing, one
                        // second before the pie starts losing segments.
                        if (t <= 11.0)
                        {
                            m_timeAlpha = 1.0f;
                            if (!m_growTime)
                                m_growTime = true;
                        }
                        // Shaking starts in the last second; nothing here turns it off, so only
                        // Reset clears it.
                        if (m_pieCount == 0)
                            m_timeShake = true;
                    }
                    else
                    {
                        m_pieCount = 0;
                        // The clock is past time-to-beat and the level was not cleared in time:
                        // flag time over once and start shrinking the timer.
                        if (!m_timeOver && !man.DidClearInTime())
                        {
                            m_timeOver = true;
                            update = true;
                            m_growTime = false;
                        }
                    }
                    if (m_cachedPieCount != m_pieCount)
                    {
                        m_cachedPieCount = m_pieCount;
                        update = true;
                    }
                }

                // The delay expires every 0.05 s and raises m_offsetTime for that frame only, so
                // UpdateMatrix jitters the timer about twenty times a second.
                if (m_timeShake)
                {
                    m_offsetTime = false;
                    m_skakeDelay -= TElapse;
                    if (m_skakeDelay <= 0.0f)
                    {
                        m_skakeDelay = 0.05f;
                        m_offsetTime = true;
                        update = true;
                    }
                }
            }

            // Grows or shrinks at 8 per second, so a full change takes 0.125 s; the background
            // sprite is rescaled at each step.
            if (m_growTime)
            {
                if (m_timeSize < 1.0f)
                {
                    m_timeSize += TElapse * 8.0f;
                    if (m_timeSize >= 1.0f)
                        m_timeSize = 1.0f;
                    update = true;
                    GameUtils.ApplyGameObjectSpriteToScaleFactor(m_pTimeBack, (int)AssetDefines.UICommon_TextureRegion.Timer, m_timeSize);
                }
            }
            else
            {
                if (m_timeSize > 0.0f)
                {
                    m_timeSize -= TElapse * 8.0f;
                    if (m_timeSize <= 0.0f)
                        m_timeSize = 0.0f;
                    update = true;
                    GameUtils.ApplyGameObjectSpriteToScaleFactor(m_pTimeBack, (int)AssetDefines.UICommon_TextureRegion.Timer, m_timeSize);
                    // Cleared on every shrinking frame. This stops clock reads and also ends the
                    // shake, which runs only inside the countdown block.
                    m_canCountdown = false;
                }
            }

            if (update)
            {
                OEConfig config = MelbeTor.Config;
                float scale = GameUtils.GetScreenScaleFactor();

                OEVector2 pStart = new OEVector2();
                pStart.x = 0.0f;
                pStart.y = config.screenHeight;
                OEVector2 pEnd = new OEVector2();
                pEnd.x = 24.0f * scale;
                pEnd.y = config.screenHeight - 24.0f * scale;
                // Linear slide: with scale 1 and m_showCoef 0.5, the panel sits at (12,
                // screenHeight - 12).
                OEVector2 pos = pStart + (pEnd - pStart) * m_showCoef;

                SetPosition(pos.x, pos.y);

                if (m_pRetryButton != null)
                    m_pRetryButton.SetAlpha(m_showCoef);
                if (m_pTimeBack != null)
                    m_pTimeBack.SetAlpha(m_timeAlpha * m_showCoef);
            }
            base.Update(TElapse);
        }

        /// <summary>
        /// Offsets accumulate from the panel matrix. The retry button sits at (2, -2) times scale
        /// and the timer at (2, -46) times scale plus any jitter; the pie uses the timer's offset.
        /// </summary>
        public override void UpdateMatrix()
        {
            OEConfig config = MelbeTor.Config;
            float scale = GameUtils.GetScreenScaleFactor();

            OEVector3 offset = new OEVector3();
            offset.Set(0.0f, 0.0f, 0.0f);
            OEMatrix43 mat = new OEMatrix43(true);
            OEMaths.Matrix43_SetIdentity(ref mat);

            if (m_pRetryButton != null)
            {
                offset.x += 2.0f * scale;
                offset.y -= 2.0f * scale;
                OEMaths.Matrix43_SetPosition(ref mat, offset);
                Utils.Matrix43_MultMatrix43(m_pRetryButton, mat, m_mat);
            }
            if (m_pTimeBack != null)
            {
                offset.y -= 44.0f * scale;
                if (m_offsetTime)
                {
                    offset.x += (-1.0f + OEMaths.Rand() * 2.0f) * scale;
                    offset.y += (-1.0f + OEMaths.Rand() * 2.0f) * scale;
                }
                OEMaths.Matrix43_SetPosition(ref mat, offset);
                Utils.Matrix43_MultMatrix43(m_pTimeBack, mat, m_mat);
            }

            DataTexture pAsset = Globals.g_pAsset.GetTexture(AssetDefines.Texture.UICommon);
            if (pAsset == null)
                return;

            float r = 12.75f;
            r = (r * 2.0f);     // for increased resolution
            int totalSegments = 10;
            // 360 / 10 is integer division, giving 36 degrees. Starting at a quarter turn, the 11
            // rim points span 90 to 450 degrees, so the last one repeats the first and closes the
            // circle.
            float angleStep = (360 / totalSegments) * OEMaths.OE_DEG_TO_RAD;
            float angle = OEMaths.OE_HALFPI;
            int j = 0;

            m_verts[j + 0] = 0.0f;
            m_verts[j + 1] = 0.0f;
            m_verts[j + 2] = 0.0f;
            j += 3;
            for (; j < 36; j += 3)
            {
                m_verts[j + 0] = OEMaths.Cos(angle) * r;
                m_verts[j + 1] = OEMaths.Sin(angle) * r;
                m_verts[j + 2] = 0.0f;
                angle += angleStep;
            }
            // Texture coordinates are taken from the untransformed vertices, so this call must run
            // before the in-place transform below.
            MakeTexCoords(m_verts, 36, pAsset, (int)AssetDefines.UICommon_TextureRegion.TimerPie, m_texCoords, 24);

            // Scales the pie by m_timeSize so it grows and shrinks together with the timer
            // background.
            float scaleOfST = GameUtils.ApplyValueToScaleFactor(pAsset, m_timeSize);
            OEMaths.Matrix43_ComputeScale(ref mat, scaleOfST, scaleOfST, 0.0f);
            OEMaths.Matrix43_SetPosition(ref mat, offset);
            Utils.Matrix43_MultMatrix43(ref m_matTime, mat, m_mat);

            // Transforms each vertex in place; the next call rebuilds them from scratch before
            // transforming again.
            for (j = 0; j < 36; j += 3)
                Utils.Matrix43_ApplyFloat3(m_matTime, ref m_verts[j], ref m_verts[j + 1], ref m_verts[j + 2]);
        }

        public override void UIDraw(int layer)
        {
            if (layer == GameDefines.LAYER_UI_FOREGOUND1)
            {
                PSSGfxContext gfxCont = MelbeTorPSS.GfxContext;
                if (gfxCont == null)
                    return;

                if (m_timeAlpha > 0.0f)
                {
                    DataTexture pText = Globals.g_pAsset.GetTexture(AssetDefines.Texture.UICommon);
                    if (pText != null)
                    {
                        int totalLen = 36;
                        // Each missing segment drops one rim vertex of three floats. For example,
                        // pieCount 5 gives 36 - 15 = 21 floats: 7 vertices, the centre plus six
                        // rim points spanning five segments.
                        int drawLen = totalLen - ((m_pieCountMax - m_pieCount) * 3);
                        if (drawLen > totalLen)
                            drawLen = totalLen;

                        // At pieCount 0, drawLen is 6, so two vertices are still passed.
                        if (drawLen > 0)
                        {
                            // Orange tint at 75% opacity, fading with both the timer alpha and the
                            // panel slide.
                            Globals.g_color.Set(0.9f, 0.6f, 0.3f, m_timeAlpha * m_showCoef * 0.75f);
                            Globals.g_pVertBuffer.SetVertices(0, m_verts, 0, 0, 12);
                            Globals.g_pVertBuffer.SetVertices(1, m_texCoords, 0, 0, 12);
                            // Uses the identity matrix because UpdateMatrix already moved the
                            // vertices into screen place; drawLen / 3 is the vertex count.
                            gfxCont.DrawTexTriangles(Utils.Matrix44toMatrix4(Globals.g_idenMat), Globals.g_pVertBuffer, ((DataTexturePSS)pText).Tex2D, Globals.g_color, drawLen / 3);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Any touch that starts off the retry button disables it until a later touch starts on it.
        /// </summary>
        public override void TouchAdded(int index, OEVector2 pPos)
        {
            GameObject pObject = MelbeTor.Engine.UIObjectGetFromPoint(pPos);
            if (pObject != null && pObject == m_pRetryButton)
            {
                m_pressedInside = true;
                if (m_pRetryButton != null)
                    m_pRetryButton.SetEnabled(true);
            }
            else
            {
                m_pressedInside = false;
                if (m_pRetryButton != null)
                    m_pRetryButton.SetEnabled(false);
            }
        }

        public override void TouchBtnPressed(GameObjectSpriteBtn pBtn)
        {
            if (!m_pressedInside)
                return;    // this is done in case you start the press above the btn and let go below the btn

            // Restarts the level, plays the button sound and clears any open text dialog.
            if (pBtn == m_pRetryButton)
            {
                Globals.LevelManager_RetryLevel();
                CommonSoundManager cm = Globals.g_pGameManager.GetCommonSoundManager();
                if (cm != null)
                    cm.Play(CommonSoundType.UIButton);
                DialogManager pTextDialog = Globals.g_pGameManager.GetDialogManager();
                if (pTextDialog != null)
                    pTextDialog.Clear();
            }
        }

        /// <summary>
        /// Disables input at once, while the slide-out plays over the following Update calls.
        /// </summary>
        public void Hide()
        {
            if (m_pRetryButton != null)
                m_pRetryButton.SetEnabled(false);
            m_show = false;
        }

        public void Show()
        {
            if (m_pRetryButton != null)
                m_pRetryButton.SetEnabled(true);
            m_show = true;
        }

        /// <summary>
        /// Hides the pie at once. The background fades at the next Update that recomputes alphas,
        /// and the countdown sets the alpha back to 1 while 11 seconds or less remain.
        /// </summary>
        public void OnUndo()
        {
            m_timeAlpha = 0.0f;
        }

        public void SetCanCountdown(bool canCountdown)
        {
            m_canCountdown = canCountdown;
        }

        /// <summary>
        /// Treats each vertex's x and y as texel offsets from the centre of a texture region and
        /// converts them to texture coordinates, flipping y. It writes texCoordsSize / 2 pairs from
        /// every third float, and returns without writing when the texture is null.
        /// </summary>
        public void MakeTexCoords(float[] vertices,
                                 int vertCount,
                                 DataTexture pTexture,
                                 int regionID,
                                 float[] pTexCoordsOut,
                                 int texCoordsSize)
        {
            if (pTexture == null)
                return;

            int j, i = 0;
            for (j = 0; j < texCoordsSize; j += 2)
            {
                if (j < vertCount)
                {
                    pTexCoordsOut[j] = vertices[i];
                    pTexCoordsOut[j + 1] = vertices[(i + 1)];
                    i += 3;
                }
            }

            float xOffset, yOffset;

            // Texels per unit of U, used to convert region coordinates to texels and back.
            float texWidth = pTexture.GetWidth() / pTexture.GetMaxU();
            float texHeight = pTexture.GetHeight() / pTexture.GetMaxV();

            sTextureRegion region = new sTextureRegion();
            pTexture.GetRegionCoords(regionID, region.coord);
            // The region centre is the midpoint of coordinate pairs 0 and 3.
            xOffset = region.coord[0] + (region.coord[6] - region.coord[0]) * 0.5f;
            yOffset = region.coord[1] + (region.coord[7] - region.coord[1]) * 0.5f;
            xOffset *= texWidth;
            yOffset *= texHeight;
            for (int k = 0; k < texCoordsSize; k += 2)
            {
                // For example, a rim vertex at x = 25.5 lands 25.5 texels right of the region
                // centre; y is subtracted, so a positive vertex y moves toward smaller V.
                pTexCoordsOut[k] = (xOffset + pTexCoordsOut[k]) / texWidth;
                pTexCoordsOut[(k + 1)] = (yOffset - pTexCoordsOut[(k + 1)]) / texHeight;
            }
        }
    }
}

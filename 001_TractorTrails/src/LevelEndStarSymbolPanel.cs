/*
 * Builds and animates one symbol on the level-end screen: a large symbol with one or two text
 * lines slides into place while fading in, and a star can then pop in by shrinking onto a star
 * backing. SetStarType and SetRegion must be called before Create, because Create reads them to
 * choose what to spawn. Show restarts the timeline and fills in the texts. Update advances the
 * move-in timer, then an optional delay, then the star timer, setting m_update while anything
 * moves. UpdateMatrix turns the two progress ratios into positions, scales and alphas relative to
 * the panel matrix m_mat.
 */
using GarnoLio;

namespace TractorTrails
{
    public class LevelEndStarSymbolPanel : UIPanel
    {
        // ========================================================
        // members
        // ========================================================

        protected GameObjectSprite m_pSymbol;// base symbol sprite, this is like the star out the number in if it's a field tile percentage
        /// <summary>
        /// Region index drawn by m_pSymbol; stays -1 until SetRegion, and is only read in Create,
        /// so changing it later has no effect on an existing sprite.
        /// </summary>
        protected int m_symbolRegion;
        protected GameObjectText m_pText1; // normal, or inner text based on field tile percentage
        protected GameObjectText m_pText2; // outer text
        protected GameObjectSprite m_pStarBack;// star back
        protected GameObjectSprite m_pStar; // star (just pulses out when ready);

        /// <summary>
        /// Not set in the constructor, so it starts at 0. 0 shows no text, 1 writes blocked/total
        /// field tiles into m_pText1, and 2 writes the cleared time into m_pText1 and the time to
        /// beat into m_pText2; m_pText2 is created only for type 2.
        /// </summary>
        protected int m_starType;

        /// <summary>
        /// Shared countdown that gates both phases: each phase advances only while this is exactly
        /// 0, which Update guarantees by clamping it to 0.
        /// </summary>
        protected float m_delayTime;
        protected bool m_moveIn;
        protected float m_moveInTime;
        protected float m_moveInTimeMax;

        /// <summary>
        /// When set, finishing the move-in starts the star phase after m_starDelay; otherwise
        /// m_starInTime stays 0 and the star remains fully transparent.
        /// </summary>
        protected bool m_canStarIn;
        protected bool m_starIn;
        protected float m_starInTime;
        protected float m_starInTimeMax;
        protected float m_starDelay;

        // ========================================================
        // methods
        // ========================================================

        public LevelEndStarSymbolPanel()
            : base()
        {
            m_pSymbol = null;
            m_symbolRegion = -1;
            m_pText1 = null;
            m_pText2 = null;
            m_pStarBack = null;
            m_pStar = null;

            m_delayTime = 0.0f;
            m_moveIn = false;
            m_moveInTime = 0.0f;
            m_moveInTimeMax = 0.0f;

            m_canStarIn = false;
            m_starIn = false;
            m_starInTime = 0.0f;
            m_starInTimeMax = 0.0f;
            m_starDelay = 0.0f;
        }
        /// <summary>
        /// Destroys every spawned engine object and nulls its field, so a later Create would spawn
        /// fresh ones.
        /// </summary>
        override public void Dispose()
        {
            if (m_pSymbol != null)
            {
                MelbeTor.Engine.ObjectDestroy(m_pSymbol);
                m_pSymbol = null;
            }
            if (m_pText1 != null)
            {
                MelbeTor.Engine.ObjectDestroy(m_pText1);
                m_pText1 = null;
            }
            if (m_pText2 != null)
            {
                MelbeTor.Engine.ObjectDestroy(m_pText2);
                m_pText2 = null;
            }
            if (m_pStarBack != null)
            {
                MelbeTor.Engine.ObjectDestroy(m_pStarBack);
                m_pStarBack = null;
            }
            if (m_pStar != null)
            {
                MelbeTor.Engine.ObjectDestroy(m_pStar);
                m_pStar = null;
            }

            base.Dispose();
        }

        /// <summary>
        /// Clears timers and flags but keeps spawned objects, star type, region and texts;
        /// m_canStarIn is cleared too, so SetCanStarIn must be called again before the next run.
        /// </summary>
        public void Reset()
        {
            m_delayTime = 0.0f;
            m_moveIn = false;
            m_moveInTime = 0.0f;
            m_moveInTimeMax = 0.0f;

            m_canStarIn = false;
            m_starIn = false;
            m_starInTime = 0.0f;
            m_starInTimeMax = 0.0f;
            m_starDelay = 0.0f;
        }
        /// <summary>
        /// Each object is spawned only if its field is null, so repeated calls do not create
        /// duplicates. Sizes scale with the screen factor, e.g. a factor of 2 gives a 192-pixel
        /// symbol and 96-pixel stars.
        /// </summary>
        override public void Create()
        {
            float scaleFactor = GameUtils.GetScreenScaleFactor();

            float sizeX = 0.0f;
            float sizeY = 0.0f;

            OEColor4 col = new OEColor4();

            if (m_pSymbol == null)
            {
                sizeX = 96.0f * scaleFactor;
                sizeY = 96.0f * scaleFactor;

                m_pSymbol = MelbeTor.Engine.ObjectSpawnSprite(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UICommon), eObjectCategory.UI, GameDefines.LAYER_UI_FRAMES3, 0);
                m_pSymbol.SetDisplayedRegion(m_symbolRegion, false);
                m_pSymbol.SetSize(sizeX, sizeY);
            }

            if (m_pText1 == null)
            {
                m_pText1 = MelbeTor.Engine.ObjectSpawnText(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UIFont), eObjectCategory.UI, GameDefines.LAYER_UI_FRAMES3);
                m_pText1.SetJustification(eTextJustifyType.Centre);

                GameUtils.ApplyGameObjectTextToScaleFactor(m_pText1, 1);
            }
            if (m_starType == 2)
            {
                // secondary text
                if (m_pText2 == null)
                {
                    col.Set(0.95f, 0.95f, 0.6f, 1); // "UI Text Off White / 242 / 242 / 152"
                    m_pText2 = MelbeTor.Engine.ObjectSpawnText(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UIFont), eObjectCategory.UI, GameDefines.LAYER_UI_FRAMES3);
                    m_pText2.SetJustification(eTextJustifyType.Centre);
                    m_pText2.SetColor(col);

                    GameUtils.ApplyGameObjectTextToScaleFactor(m_pText2, 0.75f);
                }
            }

            if (m_pStarBack == null)
            {
                sizeX = 48.0f * scaleFactor;
                sizeY = 48.0f * scaleFactor;

                m_pStarBack = MelbeTor.Engine.ObjectSpawnSprite(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UICommon), eObjectCategory.UI, GameDefines.LAYER_UI_FRAMES3, 0);
                // The backing and the star use fixed regions of the same UI texture as the symbol,
                // so only the symbol region is configurable.
                m_pStarBack.SetDisplayedRegion(77, false);
                m_pStarBack.SetApplyHalfTexelFix(true);
                m_pStarBack.SetSize(sizeX, sizeY);
            }
            if (m_pStar == null)
            {
                sizeX = 48.0f * scaleFactor;
                sizeY = 48.0f * scaleFactor;

                m_pStar = MelbeTor.Engine.ObjectSpawnSprite(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UICommon), eObjectCategory.UI, GameDefines.LAYER_UI_FRAMES3, 0);
                m_pStar.SetDisplayedRegion(88, false);
                m_pStar.SetApplyHalfTexelFix(true);
                m_pStar.SetSize(sizeX, sizeY);
            }
        }
        /// <summary>
        /// Runs the phases in order: delay countdown, move-in, then star-in. Each active phase sets
        /// m_update before the base update runs.
        /// </summary>
        override public void Update(float TElapse)
        {
            if (m_delayTime > 0.0f)
            {
                m_delayTime -= TElapse;
                // Clamping to exactly 0 matters because both phase checks below test for equality
                // with 0.
                if (m_delayTime <= 0.0f)
                {
                    m_delayTime = 0.0f;
                }
            }
            if (m_moveIn && m_delayTime == 0.0f)
            {
                m_moveInTime += TElapse;
                // Finishing the move-in clamps the timer so the ratio ends at exactly 1, and it
                // may chain into the star phase.
                if (m_moveInTime >= m_moveInTimeMax)
                {
                    m_moveInTime = m_moveInTimeMax;
                    m_moveIn = false;

                    if (m_canStarIn)
                    {
                        m_starIn = true;
                        // A nonzero m_starDelay blocks the star block below for the rest of this
                        // frame. With a delay of 0, the star starts advancing in the same frame.
                        m_delayTime = m_starDelay;
                    }
                }

                m_update = true;
            }
            if (m_starIn && m_delayTime == 0.0f)
            {
                m_starInTime += TElapse;
                if (m_starInTime >= m_starInTimeMax)
                {
                    m_starInTime = m_starInTimeMax;
                    m_starIn = false;

                    // The pop sound plays once, on the frame the star reaches full size; a missing
                    // sound manager just skips it.
                    LevelSoundManager soundManager = Globals.g_pGameManager.GetLevelSoundManager();
                    if (soundManager != null)
                    {
                        soundManager.Play(LevelSoundType.UIStarPop);
                    }
                }

                m_update = true;
            }
            base.Update(TElapse);
        }
        /// <summary>
        /// Rebuilds every child's transform from scratch each call, using moveCoef and starInCoef
        /// (both 0 to 1) as the only animation inputs.
        /// </summary>
        override public void UpdateMatrix()
        {
            float scaleFactor = GameUtils.GetScreenScaleFactor();

            OEVector3 pos = new OEVector3();
            pos.Set(0.0f, 0.0f, 0.0f);

            OEMatrix43 mat = new OEMatrix43(true);
            OEMaths.Matrix43_SetIdentity(ref mat);

            float moveCoef = 0.0f;
            // Before Show, the max is 0; the guard avoids dividing by zero and leaves everything
            // at alpha 0.
            if (m_moveInTimeMax > 0.0f)
            {
                moveCoef = m_moveInTime / m_moveInTimeMax;
            }
            if (m_pSymbol != null)
            {
                pos.x = 0.0f;
                // The symbol slides from 80+64=144 to 80 (times scale) as moveCoef goes from 0 to
                // 1; at 0.5 it sits at 112.
                pos.y = (80.0f * scaleFactor) + ((1.0f - moveCoef) * (64.0f * scaleFactor));
                OEMaths.Matrix43_SetPosition(ref mat, ref pos);
                Utils.Matrix43_MultMatrix43(m_pSymbol, ref mat, ref m_mat);

                // alpha
                m_pSymbol.SetAlpha(moveCoef);
            }
            if (m_pText1 != null)
            {
                // The text positions are relative to the symbol's current y, so they slide with
                // it. m_pText1 sits 32 below it, and m_pText2 is then 20 back up, i.e. 12 from the
                // symbol.
                pos.y -= (32.0f * scaleFactor);
                OEMaths.Matrix43_SetPosition(ref mat, ref pos);
                Utils.Matrix43_MultMatrix43(m_pText1, ref mat, ref m_mat);

                // alpha
                m_pText1.SetAlpha(moveCoef);
            }
            if (m_pText2 != null)
            {
                pos.y += (20.0f * scaleFactor);
                OEMaths.Matrix43_SetPosition(ref mat, ref pos);
                Utils.Matrix43_MultMatrix43(m_pText2, ref mat, ref m_mat);

                // alpha
                m_pText2.SetAlpha(moveCoef);
            }
            if (m_pStarBack != null)
            {
                pos.x = 0.0f;
                // The backing moves the opposite way, from 16-32=-16 to 16 (times scale).
                pos.y = (16.0f * scaleFactor) - ((1.0f - moveCoef) * (32.0f * scaleFactor));
                OEMaths.Matrix43_SetPosition(ref mat, ref pos);
                Utils.Matrix43_MultMatrix43(m_pStarBack, ref mat, ref m_mat);

                // alpha
                m_pStarBack.SetAlpha(moveCoef);
            }

            float starInCoef = 0.0f;
            float starScale = 0.0f;
            if (m_starInTimeMax > 0.0f)
            {
                starInCoef = m_starInTime / m_starInTimeMax;
            }
            // The star starts enlarged and shrinks to 1. With a scale factor of 1 it begins at
            // 1+4=5, and at starInCoef 0.5 it is 3.
            starScale = 1.0f + ((1.0f - starInCoef) * (4.0f * scaleFactor));

            if (m_pStar != null)
            {
                // A separate matrix is used so the scale does not leak into mat. It reuses pos
                // from the backing, so the star lands exactly on it.
                OEMatrix43 localMat = new OEMatrix43(true);
                OEMaths.Matrix43_ComputeScale(ref localMat, starScale, starScale, starScale);
                OEMaths.Matrix43_SetPosition(ref localMat, ref pos);
                Utils.Matrix43_MultMatrix43(m_pStar, ref localMat, ref m_mat);

                // alpha
                m_pStar.SetAlpha(starInCoef);
            }
        }

        /// <summary>
        /// Only zeroes alphas and does not stop the timers, so the next UpdateMatrix call sets
        /// alphas from the coefficients again.
        /// </summary>
        public void Hide()
        {
            if (m_pSymbol != null)
            {
                m_pSymbol.SetAlpha(0.0f);
            }
            if (m_pText1 != null)
            {
                m_pText1.SetAlpha(0.0f);
            }
            if (m_pText2 != null)
            {
                m_pText2.SetAlpha(0.0f);
            }
            if (m_pStarBack != null)
            {
                m_pStarBack.SetAlpha(0.0f);
            }
            if (m_pStar != null)
            {
                m_pStar.SetAlpha(0.0f);
            }
        }
        /// <summary>
        /// Restarts the move-in at 0.25 and the star at 0.2 (in the same units as TElapse).
        /// m_starDelay and m_canStarIn are kept from the setters.
        /// </summary>
        public void Show()
        {
            m_delayTime = 0.0f;

            m_moveIn = true;
            m_moveInTime = 0.0f;
            m_moveInTimeMax = 0.25f;

            m_starIn = false;
            m_starInTime = 0.0f;
            m_starInTimeMax = 0.2f;

            // Type 0 leaves the text objects with whatever they already contain.
            if (m_starType == 0)
            {
                return;
            }

            string levelText;
            if (m_starType == 1)
            {
                LevelManager levelManager = Globals.g_pLevelManager;
                if (levelManager != null)
                {
                    World world = levelManager.GetWorld();
                    if (world != null)
                    {
                        int coordCount = world.GetNumberOfFieldTiles();
                        int blockedCount = world.GetNumberOfBlockedFieldTiles();
                        // For example, 12 blocked tiles out of 20 displays "12/20".
                        levelText = string.Format("{0:D}/{1:D}", blockedCount, coordCount);
                        if (m_pText1 != null)
                        {
                            m_pText1.SetText(levelText);
                        }
                    }
                }
            }
            else if (m_starType == 2)
            {
                LevelManager levelManager = Globals.g_pLevelManager;

                double timeValue;
                if (levelManager != null)
                {
                    timeValue = levelManager.GetClearedTime();
                    Utils.GetStringFromTime(timeValue, out levelText, false);
                    if (m_pText1 != null)
                    {
                        m_pText1.SetText(levelText);
                    }
                }

                World world = Globals.LevelManager_GetWorld();
                if (world != null)
                {
                    Utils.GetStringFromTime(world.GetTimeToBeat(), out levelText, false);
                    if (m_pText2 != null)
                    {
                        m_pText2.SetText(levelText);
                    }
                }
            }
        }

        public void SetStarType(int starType)
        {
            m_starType = starType;
        }
        public void SetRegion(int symbolRegion)
        {
            m_symbolRegion = symbolRegion;
        }
        public void SetCanStarIn()
        {
            m_canStarIn = true;
        }
        public void SetStarDelay(float starDelay)
        {
            m_starDelay = starDelay;
        }
    }
}

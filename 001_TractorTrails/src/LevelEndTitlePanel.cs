/*
 * Shows a "Level" label with the current level name, positioned from its parent's size. It grows
 * from 75% to full scale while fading in, then wobbles with a decaying sine bounce. Create builds
 * the text once from the level config, and Show starts the animation. Update advances the fade,
 * then the bounce, and UpdateMatrix writes the resulting scale straight into the panel matrix
 * m_mat that the text is multiplied by.
 */
using GarnoLio;

namespace TractorTrails
{
    public class LevelEndTitlePanel : UIPanel
    {
        // ========================================================
        // members
        // ========================================================

        protected GameObjectText m_pLevelText; // "Level 1-A"

        /// <summary>
        /// Set by Show and never cleared here, so the fade-in runs until it completes.
        /// </summary>
        protected bool m_show;
        /// <summary>
        /// Fade and growth progress from 0 to 1. The bounce only runs once it is exactly 1, which
        /// Update guarantees by clamping.
        /// </summary>
        protected float m_showCoef;

        /// <summary>
        /// This is a scalar used to modify everything to make 
        /// the level title text "bounce" a lot
        /// </summary>
        protected float m_tick;
        /// <summary>
        /// Sine amplitude added to the scale. Show sets it to 0.1 and it drops by 0.35 per second,
        /// so the bounce dies out after about 0.29 seconds.
        /// </summary>
        protected float m_bounceMax;

        // ========================================================
        // methods
        // ========================================================
        public LevelEndTitlePanel()
            : base()
        {
            m_pLevelText = null;

            m_show = false;
            m_showCoef = 0.0f;

            m_tick = 0.0f;
            m_bounceMax = 0.0f;
        }
        override public void Dispose()
        {
            if (m_pLevelText != null)
            {
                MelbeTor.Engine.ObjectDestroy(m_pLevelText);
                m_pLevelText = null;
            }

            base.Dispose();
        }
        public void Reset()
        {
        }
        /// <summary>
        /// Does nothing without a game manager, without a level config, or with a negative pack or
        /// level index. The text is only set when the object is first spawned.
        /// </summary>
        override public void Create()
        {
            if (Globals.g_pGameManager != null)
            {
                string number;
                string text;

                LevelConfig levelConfig = Globals.g_pGameManager.GetLevelConfig();
                if (levelConfig != null && levelConfig.packIndex >= 0 && levelConfig.levelIndex >= 0)
                {
                    Globals.g_pGameManager.GetLevelName(levelConfig.packIndex, levelConfig.levelIndex, out number);
                    text = string.Format("{0} {1}", GameUtils.MLT("Level"), number);
                    if (m_pLevelText == null)
                    {
                        m_pLevelText = MelbeTor.Engine.ObjectSpawnText(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UIFont), eObjectCategory.UI, GameDefines.LAYER_UI_MID2);
                        m_pLevelText.SetText(text);
                        m_pLevelText.SetJustification(eTextJustifyType.Centre);

                        GameUtils.ApplyGameObjectTextToScaleFactor(m_pLevelText, 1);
                    }
                }
            }
        }
        override public void Update(float TElapse)
        {
            if (m_show)
            {
                if (m_showCoef < 1.0f)
                {
                    // At 8 per second, the fade-in completes in 0.125 seconds.
                    m_showCoef += TElapse * 8.0f;
                    if (m_showCoef >= 1.0f)
                    {
                        m_showCoef = 1.0f;
                    }
                    m_update = true;
                }
            }
            if (m_showCoef == 1.0f)
            {
                // The tick keeps growing after the bounce ends, but with zero amplitude it no
                // longer affects the scale.
                m_tick += TElapse * 15.0f;
                if (m_bounceMax > 0.0f)
                {
                    m_bounceMax -= TElapse * 0.35f;
                    if (m_bounceMax <= 0.0f)
                    {
                        m_bounceMax = 0.0f;
                    }
                    m_update = true;
                }
            }
            // Alpha is refreshed only on frames where something flagged m_update.
            if (m_update)
            {
                if (m_pLevelText != null)
                {
                    m_pLevelText.SetAlpha(m_showCoef);
                }
            }
            base.Update(TElapse);
        }
        override public void UpdateMatrix()
        {
            float scaleFactor = GameUtils.GetScreenScaleFactor();

            OEVector3 pos = new OEVector3();
            pos.Set(0.0f, 0.0f, 0.0f);

            OEMatrix43 mat = new OEMatrix43(true);
            OEMaths.Matrix43_SetIdentity(ref mat);

            if (m_pParent != null)
            {
                pos.x = m_pParent.GetWidth() * 0.5f;
                // move it down 16 pixels
                pos.y = m_pParent.GetHeight() - (16.0f * scaleFactor);
            }
            // Writes the position directly into m_mat, centred on the parent's width and 16 pixels
            // (times scale) in from its height.
            OEMaths.Matrix43_SetPosition(ref m_mat, ref pos);

            // Scale goes from 0.75 to 1; at m_showCoef 0.5 it is 0.875. The sine term then adds up
            // to plus or minus the current amplitude.
            float scalar = 0.75f + (m_showCoef * (1.0f - 0.75f));
            scalar += (float)(OEMaths.Sin(m_tick) * m_bounceMax);
            // Only the x and y diagonal entries are overwritten, so the text inherits the scale
            // through m_mat while z stays unscaled.
            m_mat.M[0, 0] = scalar;
            m_mat.M[1, 1] = scalar;

            if (m_pLevelText != null)
            {
                pos.Set(0.0f, 0.0f, 0.0f);
                OEMaths.Matrix43_SetPosition(ref mat, ref pos);
                Utils.Matrix43_MultMatrix43(m_pLevelText, ref mat, ref m_mat);
            }
        }

        /// <summary>
        /// Only hides the text; the next Update with m_update set restores alpha from m_showCoef.
        /// </summary>
        public void Hide()
        {
            if (m_pLevelText != null)
            {
                m_pLevelText.SetAlpha(0.0f);
            }
        }
        /// <summary>
        /// Restarts the animation from transparent at 75% scale with a bounce amplitude of 0.1.
        /// </summary>
        public void Show()
        {
            m_show = true;

            m_showCoef = 0.0f;

            m_tick = 0.0f;
            m_bounceMax = 0.1f;
        }
    }
}

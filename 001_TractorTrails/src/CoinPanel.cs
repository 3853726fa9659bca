/*
 * Slides a coin icon and coin counter vertically between y = -24 and y = 24 (scaled), near the
 * parent's right edge, and animates the counter toward the player's real coin total. Update runs a
 * 0.3-second tween clock for the slide. Once the panel is fully shown, it steps the shared
 * GameData.UINumOfCoins toward GetPlayerNumOfCoins every 0.05 s, with a step size that grows
 * tenfold every 3 s while the two differ. Show and Hide only set flags that Update acts on.
 */
using System;

using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Audio;

using GarnoLio;

namespace TractorTrails
{
    public class CoinPanel : UIPanel
    {
        protected GameObjectText m_pCoinNumText;
        protected GameObjectSprite m_pCoin;

        /// <summary>
        /// Hidden (m_moveFrom) and visible (m_moveTo) positions, filled in by Create from the
        /// parent's width; they stay at the origin if there is no parent.
        /// </summary>
        protected OEVector3 m_moveFrom = new OEVector3();
        protected OEVector3 m_moveTo = new OEVector3();

        protected Boolean m_show;
        /// <summary>
        /// Tween clock clamped to 0..0.3, where 0.3 means fully slid in; count steps only happen at
        /// that value.
        /// </summary>
        protected float m_showTime;
        protected float m_updateTimeDelay;

        /// <summary>
        /// When false, clearing m_show leaves the panel on screen instead of sliding it back out.
        /// </summary>
        protected Boolean m_canAutoHide;
        /// <summary>
        /// Seconds left, once fully shown, before m_show clears itself.
        /// </summary>
        protected float m_hideDelay;

        protected int m_deltaCount;
        protected float m_deltaIncreaseTime;

        protected float m_soundTime;

        /// <summary>
        /// Last count written to the text; the starting value of -1 makes the first
        /// UpdateUIFromData call write the text for any non-negative count.
        /// </summary>
        protected long m_cachedUINumOfCoins;

        public CoinPanel()
        {
            m_pCoinNumText = null;
            m_pCoin = null;

            m_show = false;
            m_showTime = 0.0f;
            m_updateTimeDelay = 0.0f;

            m_canAutoHide = false;
            m_hideDelay = 0.0f;

            m_moveFrom.Set(0.0f, 0.0f, 0.0f);
            m_moveTo.Set(0.0f, 0.0f, 0.0f);

            m_deltaCount = 1;
            m_deltaIncreaseTime = 3.0f;

            m_soundTime = 0.0f;

            m_cachedUINumOfCoins = -1;
        }

        public override void Dispose()
        {
            if (m_pCoinNumText != null)
            {
                MelbeTor.Engine.ObjectDestroy(m_pCoinNumText);
                m_pCoinNumText = null;
            }

            if (m_pCoin != null)
            {
                MelbeTor.Engine.ObjectDestroy(m_pCoin);
                m_pCoin = null;
            }

            base.Dispose();
        }

        /// <summary>
        /// Spawns the text and coin sprite once each and computes the slide endpoints. It does
        /// nothing when the game manager or game data is missing, and a repeat call only recomputes
        /// positions.
        /// </summary>
        public override void Create()
        {
            if (Globals.g_pGameManager == null) { return; }

            GameData pGameData = Globals.g_pGameManager.GetGameData();
            if (pGameData == null) { return; }

            float fScreenFactor = GameUtils.GetScreenScaleFactor();

            if (m_pCoinNumText == null)
            {
                m_pCoinNumText = MelbeTor.Engine.ObjectSpawnText(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UICommon), eObjectCategory.UI, GameDefines.LAYER_UI_INFO);

                m_pCoinNumText.SetText("0");
                m_pCoinNumText.SetJustification(eTextJustifyType.Right);
                m_pCoinNumText.SetApplyHalfTexelFix(true);

                GameUtils.ApplyGameObjectTextToScaleFactor(m_pCoinNumText, 0.66f);
            }

            if (m_pCoin == null)
            {
                const float fCoinSizeX = 48.0f;
                const float fCoinSizeY = 48.0f;

                m_pCoin = MelbeTor.Engine.ObjectSpawnSprite(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UICommon), eObjectCategory.UI, GameDefines.LAYER_UI_INFO, 0);
                m_pCoin.SetDisplayedRegion(17, false);
                m_pCoin.SetApplyHalfTexelFix(true);
                m_pCoin.SetSize(fCoinSizeX * fScreenFactor, fCoinSizeY * fScreenFactor);
            }

            // With a scale factor of 1 and a 960-wide parent, the panel slides from (920, -24) to
            // (920, 24).
            if (m_pParent != null)
            {
                m_moveFrom.x = m_pParent.GetWidth() - 40.0f * fScreenFactor;
                m_moveFrom.y = -24.0f * fScreenFactor;
                m_moveTo.x = m_pParent.GetWidth() - 40.0f * fScreenFactor;
                m_moveTo.y = 24.0f * fScreenFactor;
            }

            SetPosition(m_moveFrom);
        }

        public override void Update(float TElapse)
        {
            Boolean updateMatrix = false;

            m_soundTime -= TElapse;
            if (m_soundTime <= 0.0f)
            {
                m_soundTime = 0.0f;
            }

            Boolean needToMove = false;

            // While shown, the tween first advances to 0.3 and then the hide delay runs; when the
            // delay expires, m_show clears and the else branch takes over on the next frame.
            if (m_show == true)
            {
                if (m_showTime < 0.3f)
                {
                    m_showTime += TElapse;
                    if (m_showTime >= 0.3f)
                    {
                        m_showTime = 0.3f;
                    }

                    needToMove = true;
                }
                else
                {
                    if (m_hideDelay > 0.0f)
                    {
                        m_hideDelay -= TElapse;
                        if (m_hideDelay <= 0.0f)
                        {
                            m_hideDelay = 0.0f;
                            m_show = false;
                        }
                    }
                }
            }
            else
            {
                if (m_canAutoHide == true)
                {
                    if (m_showTime > 0.0f)
                    {
                        m_showTime -= TElapse;
                        if (m_showTime <= 0.0f)
                        {
                            m_showTime = 0.0f;
                        }

                        needToMove = true;
                    }
                }
            }

            // A step happens only when the panel is fully shown and the 0.05 s delay has run out,
            // but the step size keeps growing even while the panel is hidden or sliding.
            if (NeedToUpdateText() == true)
            {
                if (m_showTime >= 0.3f)
                {
                    m_updateTimeDelay -= TElapse;
                    if (m_updateTimeDelay <= 0.0f)
                    {
                        m_updateTimeDelay = 0.05f;

                        updateMatrix = true;

                        UpdateText();
                    }
                }

                m_deltaIncreaseTime -= TElapse;
                if (m_deltaIncreaseTime <= 0.0f)
                {
                    // The guard stops the multiply from overflowing int. With 5,000 coins to add,
                    // the first 3 s give roughly 60 steps of 1, then steps of 10 and later 100
                    // finish the job.
                    if (m_deltaCount <= int.MaxValue / 10) { m_deltaCount *= 10; }
                    m_deltaIncreaseTime = 3.0f;
                }
            }
            else
            {
                m_deltaCount = 1;
                m_deltaIncreaseTime = 3.0f;
            }

            if (needToMove == true)
            {
                OEVector3 moveTo = new OEVector3();

                // As m_showTime goes from 0 to 0.3 the position eases from m_moveFrom to m_moveTo,
                // and running the clock backwards reverses the slide.
                moveTo.x = Utils.QuadEaseInOutTween(m_showTime, 0.3f, m_moveFrom.x, m_moveTo.x - m_moveFrom.x);
                moveTo.y = Utils.QuadEaseInOutTween(m_showTime, 0.3f, m_moveFrom.y, m_moveTo.y - m_moveFrom.y);
                moveTo.z = 0.0f;

                SetPosition(moveTo);
            }

            base.Update(TElapse);

            UpdateUIFromData();

            if (updateMatrix == true)
            {
                // Sound ON
                if (m_soundTime == 0.0f)
                {
                    // The sound fires only at a cooldown of exactly 0. Steps come every 0.05 s and
                    // the cooldown is 0.06 s, so at steady frame rates it plays on about every
                    // second step.
                    m_soundTime = 0.06f;

                    if(Globals.g_pGameManager.GetCommonSoundManager() != null) { Globals.g_pGameManager.GetCommonSoundManager().Play(CommonSoundType.UIScore); }
                }
            }
        }

        /// <summary>
        /// Positions the children relative to the panel matrix m_mat: the right-justified number is
        /// placed 8 scaled units left of the panel origin and the coin 16 to the right.
        /// </summary>
        public override void UpdateMatrix()
        {
            float fScreenFactor = GameUtils.GetScreenScaleFactor();

            OEVector3 v = new OEVector3();
            v.Set(0.0f, 0.0f, 0.0f);
            var mMatR = new OEMatrix43(true);

            if (m_pCoinNumText != null)
            {
                v.x = -8.0f * fScreenFactor;
                v.y = 0.0f;
                OEMaths.Matrix43_SetPosition(ref mMatR, v);
                Utils.Matrix43_MultMatrix43(m_pCoinNumText, mMatR, m_mat);
            }

            if (m_pCoin != null)
            {
                v.x = 16.0f * fScreenFactor;
                v.y = 0.0f;
                OEMaths.Matrix43_SetPosition(ref mMatR, v);
                Utils.Matrix43_MultMatrix43(m_pCoin, mMatR, m_mat);
            }
        }

        /// <summary>
        /// Makes the first count step wait 0.05 s and restarts the 3 s hide delay. Passing false
        /// keeps the panel on screen after m_show clears.
        /// </summary>
        public void Show(Boolean canAutoHide = true)
        {
            m_show = true;
            m_updateTimeDelay = 0.05f;

            m_canAutoHide = canAutoHide;
            m_hideDelay = 3.0f;
        }

        /// <summary>
        /// Forces auto-hide on so the panel slides out even if it was shown with canAutoHide false.
        /// </summary>
        public void Hide()
        {
            m_show = false;
            m_canAutoHide = true;
        }

        protected Boolean NeedToUpdateText()
        {
            GameData pGameData = Globals.g_pGameManager.GetGameData();
            if (pGameData == null) { return false; }

            if (pGameData.UINumOfCoins != Globals.g_pGameManager.GetPlayerNumOfCoins())
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Moves the displayed count one step toward the real count and clamps it so it never
        /// overshoots: at 95, with a real count of 100 and a step of 10, it becomes 105 and is
        /// clamped to 100.
        /// </summary>
        protected void UpdateText()
        {
            if (Globals.g_pGameManager == null) { return; }

            GameData pGameData = Globals.g_pGameManager.GetGameData();
            if (pGameData == null) { return; }

            if (pGameData.UINumOfCoins < Globals.g_pGameManager.GetPlayerNumOfCoins())
            {
                pGameData.UINumOfCoins += m_deltaCount;

                if (pGameData.UINumOfCoins > Globals.g_pGameManager.GetPlayerNumOfCoins())
                {
                    pGameData.UINumOfCoins = Globals.g_pGameManager.GetPlayerNumOfCoins();
                }
            }
            else if (pGameData.UINumOfCoins > Globals.g_pGameManager.GetPlayerNumOfCoins())
            {
                pGameData.UINumOfCoins -= m_deltaCount;

                if (pGameData.UINumOfCoins < Globals.g_pGameManager.GetPlayerNumOfCoins())
                {
                    pGameData.UINumOfCoins = Globals.g_pGameManager.GetPlayerNumOfCoins();
                }
            }
        }

        /// <summary>
        /// Formats and sets the text only when the count differs from the cached value, so frames
        /// with no change do no string work.
        /// </summary>
        protected void UpdateUIFromData()
        {
            if (Globals.g_pGameManager == null) { return; }

            GameData pGameData = Globals.g_pGameManager.GetGameData();
            if (pGameData == null) { return; }

            if (m_cachedUINumOfCoins != pGameData.UINumOfCoins)
            {
                m_cachedUINumOfCoins = pGameData.UINumOfCoins;

                string szNumOfCoins = new string('\0', 64);
                szNumOfCoins = String.Format("{0:D}", m_cachedUINumOfCoins);

                if (m_pCoinNumText != null)
                {
                    m_pCoinNumText.SetText(szNumOfCoins);
                }
            }
        }
    }
}

/*
 * Shows a single key button that slides vertically over 0.3 seconds between y = -24 and y = 24
 * (scaled), 50 units in from the parent's right edge. Show and Hide only set a flag, and Update
 * moves m_showTime forward or back and eases the position to match. A press counts only if the
 * touch began on the button. TouchAdded records this and enables or disables the button, and
 * TouchBtnPressed then opens the unlock-all-levels dialog, logs a press event and plays a button
 * sound.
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
    public class KeyPanel : UIPanel
    {
        protected GameObjectSpriteBtn m_pKeyButton;

        protected OEVector3 m_moveFrom = new OEVector3();
        protected OEVector3 m_moveTo = new OEVector3();

        protected Boolean m_show;
        protected float m_showTime;
        protected float m_updateTimeDelay;

        /// <summary>
        /// Set by TouchAdded when a touch starts on the key button; TouchBtnPressed ignores presses
        /// unless it is set.
        /// </summary>
        protected bool m_pressedInside;

        public KeyPanel()
        {
            m_pKeyButton = null;
            
            m_show = false;
            m_showTime = 0.0f;
            m_updateTimeDelay = 0.0f;

            m_moveFrom.Set(0.0f, 0.0f, 0.0f);
            m_moveTo.Set(0.0f, 0.0f, 0.0f);

            m_pressedInside = false;
        }

        public override void Dispose()
        {
            if (m_pKeyButton != null)
            {
                MelbeTor.Engine.ObjectDestroy(m_pKeyButton);
                m_pKeyButton = null;
            }

            base.Dispose();
        }

        public override void Create()
        {
            if (Globals.g_pGameManager == null) { return; }

            GameData pGameData = Globals.g_pGameManager.GetGameData();
            if (pGameData == null) { return; }

            float fScreenFactor = GameUtils.GetScreenScaleFactor();

            // The button draws region 17 of UIFrontendA normally and region 18 when selected, and
            // is sized to the region.
            if (m_pKeyButton == null)
            {
                m_pKeyButton = MelbeTor.Engine.ObjectSpawnSpriteBtn(null, eObjectCategory.UI, GameDefines.LAYER_UI_INFO, 0, null);
                m_pKeyButton.SetNormalTexture(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UIFrontendA), 17);
                m_pKeyButton.SetSelectedTexture(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UIFrontendA), 18);
                m_pKeyButton.SetAutoSizeToRegion(true);
                m_pKeyButton.SetApplyHalfTexelFix(true);

                GameUtils.ApplyGameObjectSpriteToScaleFactor(m_pKeyButton, 17);
            }

            if (m_pParent != null)
            {
                m_moveFrom.x = m_pParent.GetWidth() - 50.0f * fScreenFactor;
                m_moveFrom.y = -24.0f * fScreenFactor;
                m_moveTo.x = m_pParent.GetWidth() - 50.0f * fScreenFactor;
                m_moveTo.y = 24.0f * fScreenFactor;
            }

            SetPosition(m_moveFrom);
        }

        /// <summary>
        /// There is no auto-hide here, so the panel stays slid in until Hide is called; after that
        /// it slides back whenever m_showTime is above 0.
        /// </summary>
        public override void Update(float TElapse)
        {
            Boolean needToMove = false;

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
            }
            else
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

            if (needToMove == true)
            {
                OEVector3 moveTo = new OEVector3();

                moveTo.x = Utils.QuadEaseInOutTween(m_showTime, 0.3f, m_moveFrom.x, m_moveTo.x - m_moveFrom.x);
                moveTo.y = Utils.QuadEaseInOutTween(m_showTime, 0.3f, m_moveFrom.y, m_moveTo.y - m_moveFrom.y);
                moveTo.z = 0.0f;

                SetPosition(moveTo);
            }

            base.Update(TElapse);
        }

        /// <summary>
        /// Offsets the button 16 scaled units right of the panel origin and combines that with the
        /// panel matrix m_mat.
        /// </summary>
        public override void UpdateMatrix()
        {
            float fScreenFactor = GameUtils.GetScreenScaleFactor();

            OEVector3 v = new OEVector3();
            v.Set(0.0f, 0.0f, 0.0f);
            var mMatR = new OEMatrix43(true);

            if (m_pKeyButton != null)
            {
                v.x = 16.0f * fScreenFactor;
                v.y = 0.0f;
                OEMaths.Matrix43_SetPosition(ref mMatR, v);
                Utils.Matrix43_MultMatrix43(m_pKeyButton, mMatR, m_mat);
            }
        }

        public void Show()
        {
            m_show = true;
        }

        public void Hide()
        {
            m_show = false;
        }

        /// <summary>
        /// Each new touch decides whether the next press counts: a touch that starts on the button
        /// enables it and sets m_pressedInside, and any other touch disables it and clears the
        /// flag.
        /// </summary>
        public override void TouchAdded(int index, OEVector2 pPos)
        {
            GameObject pObj = MelbeTor.Engine.UIObjectGetFromPoint(pPos);

            if (pObj != null && pObj == m_pKeyButton)
            {
                m_pressedInside = true;

                if (m_pKeyButton != null)
                {
                    m_pKeyButton.SetEnabled(true);
                }
            }
            else
            {
                m_pressedInside = false;

                if (m_pKeyButton != null)
                {
                    m_pKeyButton.SetEnabled(false);
                }
            }
        }

        /// <summary>
        /// Acts only for the key button and only when the touch began on it, skipping any manager
        /// that is missing.
        /// </summary>
        public override void TouchBtnPressed(GameObjectSpriteBtn pBtn)
        {
            if (m_pressedInside == false) { return; }

            if (pBtn == m_pKeyButton)
            {
                if(Globals.g_pGameManager.GetDialogManager() != null) { Globals.g_pGameManager.GetDialogManager().Show(DialogID.UnlockAllLevels, 0.0f); }

                if(Globals.g_pGameManager.GetLogisticManager() != null) { Globals.g_pGameManager.GetLogisticManager().LogEventParam(18, "PRESS", "KEY"); }

                if(Globals.g_pGameManager.GetCommonSoundManager() != null) { Globals.g_pGameManager.GetCommonSoundManager().Play(CommonSoundType.UIButton); }
            }
        }


    }
}

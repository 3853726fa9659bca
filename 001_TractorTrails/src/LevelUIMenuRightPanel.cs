/*
 * Draws the right-side HUD panel, which holds a pause button and an optional dialog button. Show
 * and Hide set a target that Update eases m_showCoef toward at 4 per second. This slides the panel
 * from (screenWidth, screenHeight) inward by 24 scaled units and fades the buttons. Create spawns
 * only the pause button; the dialog button exists only after CreateDialogButton. TouchAdded
 * records whether a touch began on either button, and only then does TouchBtnPressed pause the
 * level or replay the world's intro dialog.
 */
using GarnoLio;

namespace TractorTrails
{
    public class LevelUIMenuRightPanel : UIPanel
    {
        /// <summary>
        /// Spawned in Create; pressing it pauses the level and clears the text dialog.
        /// </summary>
        protected GameObjectSpriteBtn m_pPauseButton;
        /// <summary>
        /// Null until CreateDialogButton runs; pressing it replays the world's intro dialog.
        /// </summary>
        protected GameObjectSpriteBtn m_pDialogButton;

        /// <summary>
        /// True only when the latest touch began on either button; both buttons share this one
        /// flag.
        /// </summary>
        protected bool m_pressedInside;

        protected bool m_show;
        /// <summary>
        /// Slide progress from 0 to 1; a full slide takes 0.25 s.
        /// </summary>
        protected float m_showCoef;

        public LevelUIMenuRightPanel()
        {
            m_pPauseButton = null;
            m_pDialogButton = null;

            m_pressedInside = false;

            m_show = false;
            m_showCoef = 0.0f;
        }

        /// <summary>
        /// Destroys whichever buttons exist, then disposes the base panel.
        /// </summary>
        public override void Dispose()
        {
            if (m_pPauseButton != null)
            {
                MelbeTor.Engine.ObjectDestroy(m_pPauseButton);
                m_pPauseButton = null;
            }
            if (m_pDialogButton != null)
            {
                MelbeTor.Engine.ObjectDestroy(m_pDialogButton);
                m_pDialogButton = null;
            }
            base.Dispose();
        }

        /// <summary>
        /// Spawns the pause button only when it is absent. The panel starts where Update places it
        /// for m_showCoef 0.
        /// </summary>
        public override void Create()
        {
            OEConfig config = MelbeTor.Config;

            if (m_pPauseButton == null)
            {
                m_pPauseButton = MelbeTor.Engine.ObjectSpawnSpriteBtn(null);
                m_pPauseButton.SetNormalTexture(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UICommon), (int)AssetDefines.UICommon_TextureRegion.Pause);
                m_pPauseButton.SetSelectedTexture(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UICommon), (int)AssetDefines.UICommon_TextureRegion.PausePushed);
                m_pPauseButton.SetAlpha(0.0f);
                m_pPauseButton.SetAutoSizeToRegion(false);
                GameUtils.ApplyGameObjectSpriteToScaleFactor(m_pPauseButton, (int)AssetDefines.UICommon_TextureRegion.Pause);
            }

            OEVector2 pos = new OEVector2();
            pos.x = config.screenWidth;
            pos.y = config.screenHeight;
            SetPosition(pos.x, pos.y);
        }

        public override void Update(float TElapse)
        {
            // Position and alpha are recomputed only on frames where the slide moved.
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
            if (update)
            {
                OEConfig config = MelbeTor.Config;
                float scale = GameUtils.GetScreenScaleFactor();

                OEVector2 pStart = new OEVector2();
                pStart.x = config.screenWidth;
                pStart.y = config.screenHeight;
                OEVector2 pEnd = new OEVector2();
                pEnd.x = config.screenWidth - 24.0f * scale;
                pEnd.y = config.screenHeight - 24.0f * scale;
                // For example, with scale 2 and m_showCoef 1, the panel sits at (screenWidth - 48,
                // screenHeight - 48).
                OEVector2 pos = pStart + (pEnd - pStart) * m_showCoef;

                SetPosition(pos.x, pos.y);

                if (m_pPauseButton != null)
                    m_pPauseButton.SetAlpha(m_showCoef);
                if (m_pDialogButton != null)
                    m_pDialogButton.SetAlpha(m_showCoef);
            }
            base.Update(TElapse);
        }

        /// <summary>
        /// Offsets accumulate: pause sits at (-2, -2) times scale and the dialog button at (-2,
        /// -46). Without a pause button, the dialog button sits at (0, -44).
        /// </summary>
        public override void UpdateMatrix()
        {
            float scale = GameUtils.GetScreenScaleFactor();

            OEVector3 offset = new OEVector3();
            offset.Set(0.0f, 0.0f, 0.0f);
            OEMatrix43 mat = new OEMatrix43(true);
            OEMaths.Matrix43_SetIdentity(ref mat);

            if (m_pPauseButton != null)
            {
                offset.x -= 2.0f * scale;
                offset.y -= 2.0f * scale;
                OEMaths.Matrix43_SetPosition(ref mat, offset);
                Utils.Matrix43_MultMatrix43(m_pPauseButton, mat, m_mat);
            }
            if (m_pDialogButton != null)
            {
                offset.y -= 44.0f * scale;
                OEMaths.Matrix43_SetPosition(ref mat, offset);
                Utils.Matrix43_MultMatrix43(m_pDialogButton, mat, m_mat);
            }
        }

        public override void TouchAdded(int index, OEVector2 pPos)
        {
            GameObject pObject = MelbeTor.Engine.UIObjectGetFromPoint(pPos);
            // A touch starting on either button enables both; any other touch disables both.
            if (pObject != null && (pObject == m_pPauseButton || pObject == m_pDialogButton))
            {
                m_pressedInside = true;
                if (m_pPauseButton != null)
                    m_pPauseButton.SetEnabled(true);
                if (m_pDialogButton != null)
                    m_pDialogButton.SetEnabled(true);
            }
            else
            {
                m_pressedInside = false;
                if (m_pPauseButton != null)
                    m_pPauseButton.SetEnabled(false);
                if (m_pDialogButton != null)
                    m_pDialogButton.SetEnabled(false);
            }
        }

        public override void TouchBtnPressed(GameObjectSpriteBtn pBtn)
        {
            if (!m_pressedInside)
                return;    // this is done in case you start the press above the btn and let go below the btn

            // Pauses the level, plays the button sound and clears the text dialog.
            if (pBtn == m_pPauseButton)
            {
                Globals.LevelManager_Pause(true);
                CommonSoundManager cm = Globals.g_pGameManager.GetCommonSoundManager();
                if (cm != null)
                    cm.Play(CommonSoundType.UIButton);
                DialogManager pTextDialog = Globals.g_pGameManager.GetDialogManager();
                if (pTextDialog != null)
                    pTextDialog.Clear();
            }
            else if (pBtn == m_pDialogButton)
            {
                // Replays the intro dialog and plays the button sound; the text dialog is not
                // cleared here.
                World world = Globals.LevelManager_GetWorld();
                if (world != null)
                    world.PlayIntroDialog(true);
                CommonSoundManager cm = Globals.g_pGameManager.GetCommonSoundManager();
                if (cm != null)
                    cm.Play(CommonSoundType.UIButton);
            }
        }

        /// <summary>
        /// Disables both buttons at once; the slide-out follows over later Update calls.
        /// </summary>
        public void Hide()
        {
            if (m_pPauseButton != null)
                m_pPauseButton.SetEnabled(false);
            if (m_pDialogButton != null)
                m_pDialogButton.SetEnabled(false);
            m_show = false;
        }

        /// <summary>
        /// Enables whichever buttons exist and starts the slide-in.
        /// </summary>
        public void Show()
        {
            if (m_pPauseButton != null)
                m_pPauseButton.SetEnabled(true);
            if (m_pDialogButton != null)
                m_pDialogButton.SetEnabled(true);
            m_show = true;
        }

        /// <summary>
        /// Later calls keep the existing button. It starts at alpha 0, and Update sets its alpha
        /// from m_showCoef on frames where the slide moves.
        /// </summary>
        public void CreateDialogButton()
        {
            // this is hidden until the level loads.
            // we dont want to see this button while the level is loading
            if (m_pDialogButton == null)
            {
                m_pDialogButton = MelbeTor.Engine.ObjectSpawnSpriteBtn(null);
                m_pDialogButton.SetNormalTexture(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UICommon), (int)AssetDefines.UICommon_TextureRegion.Dialog);
                m_pDialogButton.SetSelectedTexture(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UICommon), (int)AssetDefines.UICommon_TextureRegion.DialogPushed);
                m_pDialogButton.SetAlpha(0.0f);
                m_pDialogButton.SetAutoSizeToRegion(false);
                GameUtils.ApplyGameObjectSpriteToScaleFactor(m_pDialogButton, (int)AssetDefines.UICommon_TextureRegion.Dialog);
            }
        }
    }
}

/*
 * Builds four panels that make up a profile screen: a back button, a list of eight lifetime
 * statistics, reset and trophies buttons, and a bottom row with music and sound toggles plus an
 * optional social button. Each panel spawns its engine objects lazily in Create and only when its
 * field is still null, so calling Create again does not duplicate them. UpdateMatrix first
 * combines an offset with the parent's matrix into m_mat, then places each child relative to
 * m_mat, so the parent's matrix must already be current. TouchBtnPressed matches the pressed
 * button by reference and reads shared state through Globals. Dispose destroys every spawned
 * object through the engine and nulls its field.
 */
using System;
using System.Diagnostics;

using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;

using GarnoLio;

namespace TractorTrails
{
    /// <summary>
    /// Holds one back button whose corner is pinned to the top edge of the parent panel. Pressing
    /// it returns to the main screen.
    /// </summary>
    public class ProfileBackPanel : UIPanel
    {
        /// <summary>
        /// Null until Create spawns it. This panel owns the button and destroys it in Dispose.
        /// </summary>
        protected GameObjectSpriteBtn m_pBackButton;


        public ProfileBackPanel()
        {
            m_pBackButton = null;
        }


        /// <summary>
        /// Destroys the button before base.Dispose runs. Nulling the field afterwards means a
        /// second Dispose call finds nothing to destroy.
        /// </summary>
        public override void Dispose()
        {
            if (m_pBackButton != null)
            {
                MelbeTor.Engine.ObjectDestroy(m_pBackButton);
                m_pBackButton = null;
            }

            base.Dispose();
        }


        /// <summary>
        /// The null guard makes repeated Create calls harmless: the existing button is kept and no
        /// second one is spawned.
        /// </summary>
        public override void Create()
        {
            if (m_pBackButton == null)
            {
                // Back button
                m_pBackButton = MelbeTor.Engine.ObjectSpawnSpriteBtn(null, eObjectCategory.UI, GameDefines.LAYER_UI_MID2);

                // Both images come from the same common UI texture. Only the region differs
                // between the resting image and the pressed image.
                m_pBackButton.SetNormalTexture(Globals.g_pAsset.GetTexture((ushort)AssetDefines.Texture.UICommon), (int)AssetDefines.UICommon_TextureRegion.ButtonBack);
                m_pBackButton.SetSelectedTexture(Globals.g_pAsset.GetTexture((ushort)AssetDefines.Texture.UICommon), (int)AssetDefines.UICommon_TextureRegion.ButtonBackPushed);

                // With auto-sizing off, the button's size comes from the scale-factor helper on
                // the next line, measured from the back-button region.
                m_pBackButton.SetAutoSizeToRegion(false);
                GameUtils.ApplyGameObjectSpriteToScaleFactor(m_pBackButton, (int)AssetDefines.UICommon_TextureRegion.ButtonBack);
            }
        }


        /// <summary>
        /// Rebuilds this panel's matrix from the parent and then positions the button inside it.
        /// The local matrix mat is reused for both steps, and each step overwrites its position.
        /// </summary>
        public override void UpdateMatrix()
        {
            OEVector3 vPos;
            vPos = new OEVector3();

            // The matrix is reset to identity explicitly, so only the translation set below
            // contributes to it.
            OEMatrix43 mat = new OEMatrix43(true);

            OEMaths.Matrix43_SetIdentity(ref mat);

            // ***

            vPos.Set(0, 0, 0);

            // Without a parent, m_mat is not rewritten and keeps whatever value it had before. The
            // button is still placed against that old value.
            if (m_pParent != null)
            {
                vPos.x = 0;
                // The panel origin sits at the parent's full height along +y. For example, a
                // parent 320 units high puts the origin at (0, 320) in the parent's frame.
                vPos.y = +m_pParent.GetHeight();

                OEMaths.Matrix43_SetPosition(ref mat, vPos);

                // The local offset is combined with the parent's matrix, and the result is written
                // into m_mat. m_mat is then the frame for this panel's children.
                Utils.Matrix43_MultMatrix43(ref m_mat, mat, m_pParent.GetMatrix());
            }

            // ***

            if (m_pBackButton != null)
            {
                // Offsets the button by half its scaled width along +x and half its scaled height
                // along -y. For example, a 64×48 button is placed at (32, -24) from the panel
                // origin.
                vPos.x = m_pBackButton.GetUVScaledWidth() * 0.5f;
                vPos.y = -m_pBackButton.GetUVScaledHeight() * 0.5f;

                OEMaths.Matrix43_SetPosition(ref mat, vPos);

                // Combines the button offset with m_mat, so the button follows any movement of the
                // parent.
                Utils.Matrix43_MultMatrix43(m_pBackButton, mat, m_mat);
            }
        }


        /// <summary>
        /// Only the back button is handled; any other button passed in is ignored. The screen
        /// change, analytics event and sound are each guarded on their own null check, so a missing
        /// manager skips only that one step.
        /// </summary>
        public override void TouchBtnPressed(GameObjectSpriteBtn pBtn)
        {
            if (pBtn == m_pBackButton)
            {
                // Show the main screen
                FrontendManager pFrontendManager = Globals.g_pFrontendManager;

                // The frontend manager may be null. In that case the screen does not change, but
                // the event is still logged and the sound still plays.
                if (pFrontendManager != null)
                {
                    pFrontendManager.ShowMainScreen();
                }

                // Analytics
                LogisticManager pLogisticManager = Globals.g_pGameManager.GetLogisticManager();

                // Logs under the profile UI category with the action "PRESS" and the target
                // "BACK".
                if (pLogisticManager != null)
                    pLogisticManager.LogEventParam(LogisticType.ProfileUI, "PRESS", "BACK");

                // Sounds
                CommonSoundManager pCMSManager = Globals.g_pGameManager.GetCommonSoundManager();

                // Plays the dedicated back-button sound, not the generic button sound used by the
                // other panels.
                if (pCMSManager != null)
                    pCMSManager.Play(CommonSoundType.UIButtonBack);
            }
        }


    } // ProfileBackPanel



    /// <summary>
    /// Shows eight rows, each a label paired with a value. The rows, by index, are: super score,
    /// time played, corn collected, corn spent, items bought, items used, trees planted, birds
    /// startled. Update keeps the time row current while the panel is visible.
    /// </summary>
    public class ProfileStatsPanel : UIPanel
    {
        /// <summary>
        /// Holds the last time-played value written to row 1. Update compares against it to decide
        /// whether the text needs rebuilding.
        /// </summary>
        protected double m_cachedTimePlayed;


        /// <summary>
        /// m_pStatsDesc holds the labels and m_pStats holds the values. The two arrays run in
        /// parallel by row index, and both are sized 8 to match every loop bound in this class.
        /// </summary>
        protected GameObjectText[] m_pStatsDesc = new GameObjectText[8];
        protected GameObjectText[] m_pStats = new GameObjectText[8];


        /// <summary>
        /// Starts with every slot empty, so Create knows it has to spawn each text object.
        /// </summary>
        public ProfileStatsPanel()
        {
            for (int i = 0; i < 8; i++)
            {
                m_pStatsDesc[i] = null;
                m_pStats[i] = null;
            }

            m_cachedTimePlayed = 0;
        }


        /// <summary>
        /// Walks both arrays together, destroying and nulling each slot that was spawned. Slots
        /// that are still empty are skipped.
        /// </summary>
        public override void Dispose()
        {
            for (int i = 0; i < 8; i++)
            {
                if (m_pStatsDesc[i] != null)
                {
                    MelbeTor.Engine.ObjectDestroy(m_pStatsDesc[i]);
                    m_pStatsDesc[i] = null;
                }

                if (m_pStats[i] != null)
                {
                    MelbeTor.Engine.ObjectDestroy(m_pStats[i]);
                    m_pStats[i] = null;
                }
            }

            base.Dispose();
        }


        /// <summary>
        /// Returns without spawning anything when game data is missing. In that case Update,
        /// UpdateMatrix and Dispose find only null slots. On later calls, objects that already
        /// exist are reused, but every label and value is set again, so calling Create again
        /// refreshes the numbers.
        /// </summary>
        public override void Create()
        {
            GameData g_pGameData = Globals.g_pGameManager.GetGameData();

            if (g_pGameData == null)
            {
                return;
            }

            string cStr = new string(new char[64]);

            for (int i = 0; i < 8; i++)
            {
                // Desc
                if (m_pStatsDesc[i] == null)
                {
                    // Labels use the font texture and left justification at the default scale.
                    m_pStatsDesc[i] = MelbeTor.Engine.ObjectSpawnText(Globals.g_pAsset.GetTexture((ushort)AssetDefines.Texture.UIFont), eObjectCategory.UI, GameDefines.LAYER_UI_MID2);
                    m_pStatsDesc[i].SetJustification(eTextJustifyType.Left);
                    m_pStatsDesc[i].SetApplyHalfTexelFix(true);
                    GameUtils.ApplyGameObjectTextToScaleFactor(m_pStatsDesc[i]);
                }

                // Value
                if (m_pStats[i] == null)
                {
                    // Values use the common UI texture instead of the font texture. They are
                    // right-justified at half scale, so each value lines up against its column
                    // anchor.
                    m_pStats[i] = MelbeTor.Engine.ObjectSpawnText(Globals.g_pAsset.GetTexture((ushort)AssetDefines.Texture.UICommon), eObjectCategory.UI, GameDefines.LAYER_UI_MID2);
                    m_pStats[i].SetJustification(eTextJustifyType.Right);
                    m_pStats[i].SetApplyHalfTexelFix(true);
                    GameUtils.ApplyGameObjectTextToScaleFactor(m_pStats[i], 0.5f);
                }
            }

            // ***

            if (m_pStatsDesc[0] != null)
            {
                m_pStatsDesc[0].SetText(GameUtils.MLT("Super score"));
            }

            if (m_pStats[0] != null)
            {
                // The "D" format specifier accepts only integral types, so superScore must be an
                // integer; a floating-point value would throw FormatException. For example, 12345
                // becomes "12345", with no group separators and no padding.
                cStr = string.Format("{0:D}", g_pGameData.superScore);

                m_pStats[0].SetText(cStr);
            }

            // ***

            if (m_pStatsDesc[1] != null)
            {
                m_pStatsDesc[1].SetText(GameUtils.MLT("Time played"));
            }

            if (m_pStats[1] != null)
            {
                // Time played goes through the time-to-string helper rather than a numeric format.
                // The out parameter replaces cStr entirely.
                Utils.GetStringFromTime(g_pGameData.timePlayed, out cStr, true);

                m_pStats[1].SetText(cStr);

                // Re-applies the scale at 0.475 instead of the 0.5 set at spawn, so this value
                // draws slightly smaller than the other values. Only Create does this; Update
                // changes only the text.
                GameUtils.ApplyGameObjectTextToScaleFactor(m_pStats[1], 0.475f);
            }

            // ***

            if (m_pStatsDesc[2] != null)
            {
                m_pStatsDesc[2].SetText(GameUtils.MLT("Corn collected"));
            }

            if (m_pStats[2] != null)
            {
                // Rows 2 through 7 follow the same pattern as row 0: an integral lifetime counter
                // formatted with "D".
                cStr = string.Format("{0:D}", g_pGameData.coinPickUpTotalCount);

                m_pStats[2].SetText(cStr);
            }

            // ***

            if (m_pStatsDesc[3] != null)
            {
                m_pStatsDesc[3].SetText(GameUtils.MLT("Corn spent"));
            }

            if (m_pStats[3] != null)
            {
                cStr = string.Format("{0:D}", g_pGameData.coinSpentTotalCount);

                m_pStats[3].SetText(cStr);
            }

            // ***

            if (m_pStatsDesc[4] != null)
            {
                m_pStatsDesc[4].SetText(GameUtils.MLT("Items bought"));
            }

            if (m_pStats[4] != null)
            {
                cStr = string.Format("{0:D}", g_pGameData.itemBoughtTotalCount);

                m_pStats[4].SetText(cStr);
            }

            // ***

            if (m_pStatsDesc[5] != null)
            {
                m_pStatsDesc[5].SetText(GameUtils.MLT("Items used"));
            }

            if (m_pStats[5] != null)
            {
                cStr = string.Format("{0:D}", g_pGameData.itemUsedTotalCount);

                m_pStats[5].SetText(cStr);
            }

            // ***

            if (m_pStatsDesc[6] != null)
            {
                m_pStatsDesc[6].SetText(GameUtils.MLT("Trees planted"));
            }

            if (m_pStats[6] != null)
            {
                cStr = string.Format("{0:D}", g_pGameData.treePlantTotalCount);

                m_pStats[6].SetText(cStr);
            }

            // ***

            if (m_pStatsDesc[7] != null)
            {
                m_pStatsDesc[7].SetText(GameUtils.MLT("Birds startled"));
            }

            if (m_pStats[7] != null)
            {
                cStr = string.Format("{0:D}", g_pGameData.birdFlyTotalCount);

                m_pStats[7].SetText(cStr);
            }
        }


        /// <summary>
        /// Refreshes only row 1, and only when the stored time has changed, so the string is not
        /// rebuilt every frame. The other rows change only when Create runs again.
        /// </summary>
        public override void Update(float TElapse)
        {
            base.Update(TElapse);

            // Make sure the time field is up to date
            GameData g_pGameData = Globals.g_pGameManager.GetGameData();

            if (g_pGameData != null)
            {
                // This is an exact double comparison, so any change, however small, triggers a
                // refresh. The cache starts at 0 and Create never sets it, so the first Update
                // with a nonzero time rewrites row 1 even if Create just wrote the same text.
                if (m_cachedTimePlayed != g_pGameData.timePlayed)
                {
                    m_cachedTimePlayed = g_pGameData.timePlayed;

                    string cStr = new string(new char[64]);

                    Utils.GetStringFromTime(m_cachedTimePlayed, out cStr, true);

                    if (m_pStats[1] != null)
                    {
                        m_pStats[1].SetText(cStr);
                    }
                }
            }
        }


        /// <summary>
        /// Anchors the panel at a quarter of the parent's width and half its height. The rows are
        /// then laid out top-down in two columns, with every distance multiplied by the screen
        /// scale factor.
        /// </summary>
        public override void UpdateMatrix()
        {
            float fScale = GameUtils.GetScreenScaleFactor();

            OEVector3 vPos;
            vPos = new OEVector3();

            OEMatrix43 mat = new OEMatrix43(true);

            // ***

            vPos.Set(0, 0, 0);

            // Without a parent, m_mat keeps its previous value and the rows are placed against it.
            if (m_pParent != null)
            {
                vPos.x = m_pParent.GetWidth() * 0.25f;
                vPos.y = m_pParent.GetHeight() * 0.5f;

                OEMaths.Matrix43_SetPosition(ref mat, vPos);

                Utils.Matrix43_MultMatrix43(ref m_mat, mat, m_pParent.GetMatrix());
            }

            // ***

            vPos.y = 80.0f * fScale;

            // With a scale factor of 1, the rows sit at y = 80, 56, 32, 8, -16, -40, -64 and -88.
            // At scale 2, every distance doubles: the first row is at 160 and each step is 48.
            float fYInc = 24.0f * fScale;

            for (int i = 0; i < 8; i++)
            {
                if (m_pStatsDesc[i] != null)
                {
                    // Every label anchors at x = -100·scale. Each value anchors at x = 170·scale,
                    // which leaves 270·scale between the two column anchors.
                    vPos.x = -100.0f * fScale;


                    OEMaths.Matrix43_SetPosition(ref mat, vPos);

                    Utils.Matrix43_MultMatrix43(m_pStatsDesc[i], mat, m_mat);
                }

                if (m_pStats[i] != null)
                {
                    vPos.x = 170.0f * fScale;

                    OEMaths.Matrix43_SetPosition(ref mat, vPos);

                    Utils.Matrix43_MultMatrix43(m_pStats[i], mat, m_mat);
                }

                // The step down happens even when both slots in a row are null. A missing row
                // therefore leaves a gap instead of pulling the later rows upward.
                vPos.y -= fYInc;
            }
        }


    } // ProfileStatsPanel



    /// <summary>
    /// Stacks two buttons, each with a centred caption drawn over it. Reset Progress sits above
    /// Trophies. The trophies button and its caption can be tilted by a sine-driven angle in
    /// UpdateMatrix.
    /// </summary>
    public class ProfileButtonsPanel : UIPanel
    {
        protected GameObjectSpriteBtn m_pResetButton;
        protected GameObjectText m_pResetText;

        protected GameObjectSpriteBtn m_pAchievementButton;
        protected GameObjectText m_pAchievementText;


        protected float m_rotSleepTime;
        protected int m_rotCounter;

        protected bool m_achRotOn;
        /// <summary>
        /// m_achRotCoef and m_achTick together set the trophies tilt: angle = sin(m_achTick) ·
        /// m_achRotCoef · 0.025. For example, a coefficient of 1 and a tick of π/2 give 0.025
        /// radians; with either value at 0 the button stays level.
        /// </summary>
        protected float m_achRotCoef;
        protected float m_achTick;
        

        public ProfileButtonsPanel()
        {
            m_pResetButton = null;
            m_pResetText = null;

            m_pAchievementButton = null;
            m_pAchievementText = null;

            m_rotSleepTime = 0;
            m_rotCounter = 0;

            m_achRotOn = false;
            m_achRotCoef = 0;
            m_achTick = 0;
        }


        /// <summary>
        /// Destroys both buttons and both captions independently, so a partly created panel still
        /// tears down cleanly.
        /// </summary>
        public override void Dispose()
        {
            if (m_pResetButton != null)
            {
                MelbeTor.Engine.ObjectDestroy(m_pResetButton);
                m_pResetButton = null;
            }

            if (m_pResetText != null)
            {
                MelbeTor.Engine.ObjectDestroy(m_pResetText);
                m_pResetText = null;
            }

            if (m_pAchievementButton != null)
            {
                MelbeTor.Engine.ObjectDestroy(m_pAchievementButton);
                m_pAchievementButton = null;
            }

            if (m_pAchievementText != null)
            {
                MelbeTor.Engine.ObjectDestroy(m_pAchievementText);
                m_pAchievementText = null;
            }

            base.Dispose();
        }


        /// <summary>
        /// Spawns nothing when game data is missing. Each of the four objects is created only if
        /// its field is still null.
        /// </summary>
        public override void Create()
        {
            GameData g_pGameData = Globals.g_pGameManager.GetGameData();

            if (g_pGameData == null)
            {
                return;
            }

            if (m_pResetButton == null)
            {
                // Reset button
                m_pResetButton = MelbeTor.Engine.ObjectSpawnSpriteBtn(null, eObjectCategory.UI, GameDefines.LAYER_UI_MID2);

                // Both buttons share the generic button and pushed-button regions. Only the
                // caption drawn on top tells them apart.
                m_pResetButton.SetNormalTexture(Globals.g_pAsset.GetTexture((ushort)AssetDefines.Texture.UICommon), (int)AssetDefines.UICommon_TextureRegion.Button);
                m_pResetButton.SetSelectedTexture(Globals.g_pAsset.GetTexture((ushort)AssetDefines.Texture.UICommon), (int)AssetDefines.UICommon_TextureRegion.ButtonPushed);

                m_pResetButton.SetAutoSizeToRegion(false);
                GameUtils.ApplyGameObjectSpriteToScaleFactor(m_pResetButton, (int)AssetDefines.UICommon_TextureRegion.Button);
            }

            if (m_pResetText == null)
            {
                // Reset text
                m_pResetText = MelbeTor.Engine.ObjectSpawnText(Globals.g_pAsset.GetTexture((ushort)AssetDefines.Texture.UIFont), eObjectCategory.UI, GameDefines.LAYER_UI_MID2);

                m_pResetText.SetText(GameUtils.MLT("Reset Progress"));
                m_pResetText.SetJustification(eTextJustifyType.Centre);

                // The reset caption is scaled to 0.8. The trophies caption uses the helper's
                // default scale.
                GameUtils.ApplyGameObjectTextToScaleFactor(m_pResetText, 0.8f);
            }

            // ***

            if (m_pAchievementButton == null)
            {
                // Achievement button
                m_pAchievementButton = MelbeTor.Engine.ObjectSpawnSpriteBtn(null, eObjectCategory.UI, GameDefines.LAYER_UI_MID2);

                m_pAchievementButton.SetNormalTexture(Globals.g_pAsset.GetTexture((ushort)AssetDefines.Texture.UICommon), (int)AssetDefines.UICommon_TextureRegion.Button);
                m_pAchievementButton.SetSelectedTexture(Globals.g_pAsset.GetTexture((ushort)AssetDefines.Texture.UICommon), (int)AssetDefines.UICommon_TextureRegion.ButtonPushed);

                m_pAchievementButton.SetAutoSizeToRegion(false);
                GameUtils.ApplyGameObjectSpriteToScaleFactor(m_pAchievementButton, (int)AssetDefines.UICommon_TextureRegion.Button);
            }

            if (m_pAchievementText == null)
            {
                // Achievement text
                m_pAchievementText = MelbeTor.Engine.ObjectSpawnText(Globals.g_pAsset.GetTexture((ushort)AssetDefines.Texture.UIFont), eObjectCategory.UI, GameDefines.LAYER_UI_MID2);

                m_pAchievementText.SetText(GameUtils.MLT("Trophies"));
                m_pAchievementText.SetJustification(eTextJustifyType.Centre);

                GameUtils.ApplyGameObjectTextToScaleFactor(m_pAchievementText);
            }
        }


        public override void Update(float TElapse)
        {
            base.Update(TElapse);
        }


        /// <summary>
        /// Anchors the panel at 77.5% of the parent's width and half its height. The reset pair is
        /// placed 70·scale above the origin and the trophies pair 64·scale below it.
        /// </summary>
        public override void UpdateMatrix()
        {
            float fScale = GameUtils.GetScreenScaleFactor();

            OEVector3 vPos;
            vPos = new OEVector3();

            OEMatrix43 mat = new OEMatrix43(true);

            // ***

            vPos.Set(0, 0, 0);

            if (m_pParent != null)
            {
                vPos.x = m_pParent.GetWidth() * 0.775f;
                vPos.y = m_pParent.GetHeight() * 0.5f;

                OEMaths.Matrix43_SetPosition(ref mat, vPos);

                Utils.Matrix43_MultMatrix43(ref m_mat, mat, m_pParent.GetMatrix());
            }

            // ***

            if (m_pResetButton != null)
            {
                vPos.x = 0; 
                vPos.y = 70.0f * fScale;

                // The rotation of mat is set to 0 before placing the reset button, because mat is
                // reused and must not carry a tilt into this pair.
                OEMaths.Matrix43_RotateZ(ref mat, 0);
                OEMaths.Matrix43_SetPosition(ref mat, vPos);

                Utils.Matrix43_MultMatrix43(m_pResetButton, mat, m_mat);
            }

            if (m_pResetText != null)
            {
                // Only the position is set again here, and it is the same as the button's. The
                // caption therefore shares the button's matrix and is drawn centred on it.
                OEMaths.Matrix43_SetPosition(ref mat, vPos);

                Utils.Matrix43_MultMatrix43(m_pResetText, mat, m_mat);
            }

            // ***

            vPos.x = 0;
            vPos.y = -64.0f * fScale;

            // Apply rot sine
            if (m_pAchievementButton != null)
            {
                // The angle is in whatever unit OEMaths.Sin and RotateZ use. It is recomputed on
                // every call, so the wobble advances only as fast as m_achTick and m_achRotCoef
                // are changed.
                float rotZ = OEMaths.Sin(m_achTick) * (m_achRotCoef * 0.025f);

                OEMaths.Matrix43_RotateZ(ref mat, rotZ);
                OEMaths.Matrix43_SetPosition(ref mat, vPos);

                Utils.Matrix43_MultMatrix43(m_pAchievementButton, mat, m_mat);
            }

            if (m_pAchievementText != null)
            {
                // Only the position is updated here, so the caption reuses the rotation the button
                // step put into mat and tilts together with the button. If the button is null, the
                // caption instead inherits the zero rotation from the reset step.
                OEMaths.Matrix43_SetPosition(ref mat, vPos);

                Utils.Matrix43_MultMatrix43(m_pAchievementText, mat, m_mat);
            }

            vPos.x = 0;
            vPos.y += 48.0f * fScale;
        }


        /// <summary>
        /// Matches the pressed button by reference. Reset opens a dialog instead of resetting
        /// directly; trophies switches screens. Both log a PRESS event and play the generic button
        /// sound, each step skipped only when its own manager is null.
        /// </summary>
        public override void TouchBtnPressed(GameObjectSpriteBtn pBtn)
        {
            if (pBtn == m_pResetButton)
            {
                // Show dialog
                DialogManager pDialogManager1 = Globals.g_pGameManager.GetDialogManager();

                if (pDialogManager1 != null)
                {
                    // Resetting the game is left to whatever handles the ResetGame dialog. This
                    // panel only opens it.
                    pDialogManager1.Show(DialogID.ResetGame, 0, false);
                }

                // Analytics
                LogisticManager pLogisticManager1 = Globals.g_pGameManager.GetLogisticManager();

                if (pLogisticManager1 != null)
                    pLogisticManager1.LogEventParam(LogisticType.ProfileUI, "PRESS", "RESET");

                // Sounds
                CommonSoundManager pCMSManager1 = Globals.g_pGameManager.GetCommonSoundManager();

                if (pCMSManager1 != null)
                    pCMSManager1.Play(CommonSoundType.UIButton);
            }
            else
            if (pBtn == m_pAchievementButton)
            {
                // Show the achievement screen
                FrontendManager pFrontendManager = Globals.g_pFrontendManager;

                if (pFrontendManager != null)
                {
                    // Switches screens through the frontend manager. If that manager is null, the
                    // press is still logged and still plays a sound.
                    pFrontendManager.ShowAchievementScreen();
                }

                // Analytics
                LogisticManager pLogisticManager1 = Globals.g_pGameManager.GetLogisticManager();

                if (pLogisticManager1 != null)
                    pLogisticManager1.LogEventParam(LogisticType.ProfileUI, "PRESS", "ACHIEVEMENTS");

                // Sounds
                CommonSoundManager pCMSManager2 = Globals.g_pGameManager.GetCommonSoundManager();

                if (pCMSManager2 != null)
                    pCMSManager2.Play(CommonSoundType.UIButton);
            }
        }


    }



    /// <summary>
    /// Holds the music and sound toggles, plus a social button that exists only when the social
    /// object reports support. Each toggle writes the mute flag and volume into game data, applies
    /// the volume to the engine, swaps the button icon, and saves.
    /// </summary>
    public class ProfileBottomPanel : UIPanel
    {
        protected GameObjectSpriteBtn m_pMusicButton;
        protected GameObjectSpriteBtn m_pSoundButton;
        protected GameObjectSpriteBtn m_pGCButton;
        protected GameObjectSpriteBtn m_pOFButton;


        /// <summary>
        /// Starts the three buttons that Create and Dispose manage as empty, so Create spawns them
        /// on first use.
        /// </summary>
        public ProfileBottomPanel()
        {
            m_pMusicButton = null;
            m_pSoundButton = null;
            m_pGCButton = null;
        }


        public override void Dispose()
        {
            if (m_pMusicButton != null)
            {
                MelbeTor.Engine.ObjectDestroy(m_pMusicButton);
                m_pMusicButton = null;
            }

            if (m_pSoundButton != null)
            {
                MelbeTor.Engine.ObjectDestroy(m_pSoundButton);
                m_pSoundButton = null;
            }

            if (m_pGCButton != null)
            {
                MelbeTor.Engine.ObjectDestroy(m_pGCButton);
                m_pGCButton = null;
            }

            base.Dispose();
        }


        /// <summary>
        /// Unlike the other panels, this one has no early return: game data is read directly to
        /// pick each toggle's starting icon.
        /// </summary>
        public override void Create()
        {
            GameData g_pGameData = Globals.g_pGameManager.GetGameData();

            // ***

            if (m_pMusicButton == null)
            {
                m_pMusicButton = MelbeTor.Engine.ObjectSpawnSpriteBtn(null, eObjectCategory.UI, GameDefines.LAYER_UI_MID2);

                // The resting icon reflects the saved mute state. The pushed icon is the same
                // whether the toggle is on or off.
                if (g_pGameData.musicMute == true)
                {
                    m_pMusicButton.SetNormalTexture(Globals.g_pAsset.GetTexture((ushort)AssetDefines.Texture.UICommon), (int)AssetDefines.UICommon_TextureRegion.MusicMute);
                }
                else
                {
                    m_pMusicButton.SetNormalTexture(Globals.g_pAsset.GetTexture((ushort)AssetDefines.Texture.UICommon), (int)AssetDefines.UICommon_TextureRegion.Music);
                }

                m_pMusicButton.SetSelectedTexture(Globals.g_pAsset.GetTexture((ushort)AssetDefines.Texture.UICommon), (int)AssetDefines.UICommon_TextureRegion.MusicPushed);

                m_pMusicButton.SetAutoSizeToRegion(false);
                GameUtils.ApplyGameObjectSpriteToScaleFactor(m_pMusicButton, (int)AssetDefines.UICommon_TextureRegion.MusicMute);
            }

            // ***

            if (m_pSoundButton == null)
            {
                m_pSoundButton = MelbeTor.Engine.ObjectSpawnSpriteBtn(null, eObjectCategory.UI, GameDefines.LAYER_UI_MID2);

                if (g_pGameData.soundMute == true)
                {
                    m_pSoundButton.SetNormalTexture(Globals.g_pAsset.GetTexture((ushort)AssetDefines.Texture.UICommon), (int)AssetDefines.UICommon_TextureRegion.SoundMute);
                }
                else
                {
                    m_pSoundButton.SetNormalTexture(Globals.g_pAsset.GetTexture((ushort)AssetDefines.Texture.UICommon), (int)AssetDefines.UICommon_TextureRegion.Sound);
                }

                m_pSoundButton.SetSelectedTexture(Globals.g_pAsset.GetTexture((ushort)AssetDefines.Texture.UICommon), (int)AssetDefines.UICommon_TextureRegion.SoundPushed);

                m_pSoundButton.SetAutoSizeToRegion(false);
                GameUtils.ApplyGameObjectSpriteToScaleFactor(m_pSoundButton, (int)AssetDefines.UICommon_TextureRegion.SoundMute);
            }

            // ***

            Social pSocial = Globals.g_pGameManager.GetSocial();

            // The social button is spawned only when the social object exists and its support
            // check passes. Otherwise the field stays null, and UpdateMatrix switches to the
            // two-button layout.
            if (pSocial != null && pSocial.CanSupportiGameCenter())
            {
                if (m_pGCButton == null)
                {
                    m_pGCButton = MelbeTor.Engine.ObjectSpawnSpriteBtn(null, eObjectCategory.UI, GameDefines.LAYER_UI_MID2);

                    m_pGCButton.SetNormalTexture(Globals.g_pAsset.GetTexture((ushort)AssetDefines.Texture.UICommon), (int)AssetDefines.UICommon_TextureRegion.GameCenter);
                    m_pGCButton.SetSelectedTexture(Globals.g_pAsset.GetTexture((ushort)AssetDefines.Texture.UICommon), (int)AssetDefines.UICommon_TextureRegion.GameCenterPushed);

                    m_pGCButton.SetAutoSizeToRegion(false);
                    GameUtils.ApplyGameObjectSpriteToScaleFactor(m_pGCButton, (int)AssetDefines.UICommon_TextureRegion.GameCenter);
                }
            }
        }


        /// <summary>
        /// Anchors the panel at half the parent's width on the parent's baseline. Which layout is
        /// used depends only on whether the social button was spawned.
        /// </summary>
        public override void UpdateMatrix()
        {
            float fScale = GameUtils.GetScreenScaleFactor();

            OEVector3 vPos;
            vPos = new OEVector3();

            OEMatrix43 mat = new OEMatrix43(true);

            // ***

            vPos.Set(0, 0, 0);

            if (m_pParent != null)
            {
                vPos.x = m_pParent.GetWidth() * 0.5f;
                vPos.y = 0;

                OEMaths.Matrix43_SetPosition(ref mat, vPos);

                Utils.Matrix43_MultMatrix43(ref m_mat, mat, m_pParent.GetMatrix());
            }

            // ***

            if (m_pGCButton != null)
            {
                if (m_pSoundButton != null)
                {
                    // With the social button present and scale 1, sound sits at x = -28, music at
                    // -76 and social at +64, all at y = 28.
                    vPos.x = -28 * fScale;
                    vPos.y = 28.0f * fScale;

                    OEMaths.Matrix43_SetPosition(ref mat, vPos);

                    Utils.Matrix43_MultMatrix43(m_pSoundButton, mat, m_mat);
                }

                // ***

                if (m_pMusicButton != null)
                {
                    // This is relative: it subtracts from whatever vPos.x currently holds. Music's
                    // position therefore depends on the sound step having just set x to -28·scale.
                    vPos.x -= 48 * fScale;
                    vPos.y = 28.0f * fScale;

                    OEMaths.Matrix43_SetPosition(ref mat, vPos);

                    Utils.Matrix43_MultMatrix43(m_pMusicButton, mat, m_mat);
                }

                // ***

                if (m_pGCButton != null)
                {
                    vPos.x = 64 * fScale;
                    vPos.y = 28.0f * fScale;

                    OEMaths.Matrix43_SetPosition(ref mat, vPos);

                    Utils.Matrix43_MultMatrix43(m_pGCButton, mat, m_mat);
                }
            }
            else
            {
                // ***

                if (m_pSoundButton != null)
                {
                    // Without the social button, the two toggles sit symmetrically at x =
                    // +28·scale (sound) and -28·scale (music).
                    vPos.x = 28 * fScale;
                    vPos.y = 28.0f * fScale;

                    OEMaths.Matrix43_SetPosition(ref mat, vPos);

                    Utils.Matrix43_MultMatrix43(m_pSoundButton, mat, m_mat);
                }

                // ***

                if (m_pMusicButton != null)
                {
                    vPos.x = -28 * fScale;
                    vPos.y = 28.0f * fScale;

                    OEMaths.Matrix43_SetPosition(ref mat, vPos);

                    Utils.Matrix43_MultMatrix43(m_pMusicButton, mat, m_mat);
                }
            }
        }


        /// <summary>
        /// Handles the social button, then music, then sound. The social press asks for
        /// confirmation through a dialog. Each toggle flips its mute flag, applies a fixed volume,
        /// updates the icon, logs, plays a click and saves.
        /// </summary>
        public override void TouchBtnPressed(GameObjectSpriteBtn pBtn)
        {
            if (pBtn == m_pGCButton)
            {
                // Offer to launch the social app
                Social pSocial = Globals.g_pGameManager.GetSocial();

                // The dialog is shown only when the social object is present. The analytics event
                // and the click sound do not depend on it.
                if (pSocial != null)
                {
                    DialogManager pDialogManager = Globals.g_pGameManager.GetDialogManager();

                    if (pDialogManager != null)
                    {
                        pDialogManager.Show(DialogID.LaunchGCApp, 0, false);
                    }
                }

                // Analytics
                LogisticManager pLogisticManager1 = Globals.g_pGameManager.GetLogisticManager();

                if (pLogisticManager1 != null)
                    pLogisticManager1.LogEventParam(LogisticType.ProfileUI, "PRESS", "GAME_CENTER");

                // Sounds
                CommonSoundManager pCMSManager = Globals.g_pGameManager.GetCommonSoundManager();

                if (pCMSManager != null)
                    pCMSManager.Play(CommonSoundType.UIButton);
            }
            else
            if (pBtn == m_pMusicButton)
            {
                GameData g_pGameData2 = Globals.g_pGameManager.GetGameData();

                if (g_pGameData2 != null)
                {
                    // The two branches together cover both values of the bool, so each press flips
                    // the state exactly once.
                    if (g_pGameData2.musicMute == true)
                    {
                        // Switch on
                        g_pGameData2.musicMute = false;
                        // Unmuting always sets volume 0.5 rather than restoring an earlier level.
                        // For example, a muted player who presses the button gets musicMute false,
                        // volume 0.5 and the normal music icon, and a MUSIC_ON event is logged.
                        g_pGameData2.musicVolume = 0.5f;

                        MelbeTor.Engine.MusicSetVolume(g_pGameData2.musicVolume);

                        if (m_pMusicButton != null)
                        {
                            m_pMusicButton.SetNormalTexture(Globals.g_pAsset.GetTexture((ushort)AssetDefines.Texture.UICommon), (int)AssetDefines.UICommon_TextureRegion.Music);
                            // The scale is re-applied from the new icon's region after each
                            // texture swap.
                            GameUtils.ApplyGameObjectSpriteToScaleFactor(m_pMusicButton, (int)AssetDefines.UICommon_TextureRegion.Music);
                        }

                        // Analytics
                        LogisticManager pLogisticManager1 = Globals.g_pGameManager.GetLogisticManager();

                        if (pLogisticManager1 != null)
                            pLogisticManager1.LogEventParam(LogisticType.ProfileUI, "PRESS", "MUSIC_ON");
                    }
                    else
                    if (g_pGameData2.musicMute == false)
                    {
                        // Switch off
                        g_pGameData2.musicMute = true;
                        // Muting sets the volume to 0 and applies it to the engine straight away.
                        // The next unmute therefore returns to 0.5, not to any earlier level.
                        g_pGameData2.musicVolume = 0;

                        MelbeTor.Engine.MusicSetVolume(g_pGameData2.musicVolume);

                        if (m_pMusicButton != null)
                        {
                            m_pMusicButton.SetNormalTexture(Globals.g_pAsset.GetTexture((ushort)AssetDefines.Texture.UICommon), (int)AssetDefines.UICommon_TextureRegion.MusicMute);
                            GameUtils.ApplyGameObjectSpriteToScaleFactor(m_pMusicButton, (int)AssetDefines.UICommon_TextureRegion.MusicMute);
                        }

                        // Analytics
                        LogisticManager pLogisticManager1 = Globals.g_pGameManager.GetLogisticManager();

                        if (pLogisticManager1 != null)
                            pLogisticManager1.LogEventParam(LogisticType.ProfileUI, "PRESS", "MUSIC_OFF");
                    }
                }

                // Sounds
                CommonSoundManager pCMSManager = Globals.g_pGameManager.GetCommonSoundManager();

                if (pCMSManager != null)
                    pCMSManager.Play(CommonSoundType.UIButton);

                // Save runs after the flag and volume have changed, so the new state is what gets
                // stored. It runs even when game data was null.
                Globals.g_pGameManager.Save();
            }
            else
            if (pBtn == m_pSoundButton)
            {
                GameData g_pGameData2 = Globals.g_pGameManager.GetGameData();

                if (g_pGameData2 != null)
                {
                    if (g_pGameData2.soundMute == true)
                    {
                        // Switch on
                        g_pGameData2.soundMute = false;
                        // Sound works like music, but unmuting sets 0.75 through the engine's
                        // master sound volume.
                        g_pGameData2.soundVolume = 0.75f;

                        MelbeTor.Engine.SoundSetMasterVolume(g_pGameData2.soundVolume);

                        if (m_pSoundButton != null)
                        {
                            m_pSoundButton.SetNormalTexture(Globals.g_pAsset.GetTexture((ushort)AssetDefines.Texture.UICommon), (int)AssetDefines.UICommon_TextureRegion.Sound);
                            GameUtils.ApplyGameObjectSpriteToScaleFactor(m_pSoundButton, (int)AssetDefines.UICommon_TextureRegion.Sound);
                        }

                        // Analytics
                        LogisticManager pLogisticManager1 = Globals.g_pGameManager.GetLogisticManager();

                        if (pLogisticManager1 != null)
                            pLogisticManager1.LogEventParam(LogisticType.ProfileUI, "PRESS", "SOUND_ON");
                    }
                    else
                    if (g_pGameData2.soundMute == false)
                    {
                        // Switch off
                        g_pGameData2.soundMute = true;
                        // Muting sound sets volume 0 and applies it immediately, so the click
                        // played below goes through the engine at that volume.
                        g_pGameData2.soundVolume = 0;

                        MelbeTor.Engine.SoundSetMasterVolume(g_pGameData2.soundVolume);

                        if (m_pSoundButton != null)
                        {
                            m_pSoundButton.SetNormalTexture(Globals.g_pAsset.GetTexture((ushort)AssetDefines.Texture.UICommon), (int)AssetDefines.UICommon_TextureRegion.SoundMute);
                            GameUtils.ApplyGameObjectSpriteToScaleFactor(m_pSoundButton, (int)AssetDefines.UICommon_TextureRegion.SoundMute);
                        }

                        // Analytics
                        LogisticManager pLogisticManager1 = Globals.g_pGameManager.GetLogisticManager();

                        if (pLogisticManager1 != null)
                            pLogisticManager1.LogEventParam(LogisticType.ProfileUI, "PRESS", "SOUND_OFF");
                    }
                }

                // Sounds
                CommonSoundManager pCMSManager = Globals.g_pGameManager.GetCommonSoundManager();

                if (pCMSManager != null)
                    pCMSManager.Play(CommonSoundType.UIButton);

                // As with music, every sound press ends with a save, after the click has been
                // requested.
                Globals.g_pGameManager.Save();
            }
        }


    } // ProfileBottomPanel
} // TractorTrails

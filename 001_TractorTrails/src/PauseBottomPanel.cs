/*
 * Builds the bottom strip of the pause screen: music and sound toggle buttons, an optional third
 * button, a tree icon with a grown/total counter, and a clock icon with the level time and the
 * time to beat. Create spawns each engine object once, Dispose hands them back to the engine, and
 * UpdateMatrix lays them out around the horizontal centre of the parent panel. Update refreshes
 * the texts from the level manager and the current world, using cached values so text is only
 * rebuilt when a number changes. Show and Hide set alpha on every object, and that alpha also
 * decides whether the time texts are refreshed. Presses on the toggles flip mute flags in the
 * shared game data, apply the new volume to the engine and save.
 */
using System;
using GarnoLio;

namespace TractorTrails 
{
    public class PauseBottomPanel : UIPanel {
        // UIPanel
        // init in ctor
        // dispose in dtor

        // Attributes
        // init in ctor
        // should be assigned in Create()
        // should be destroyed in Dispose()
        protected GameObjectSpriteBtn m_pMusicButton;
        protected GameObjectSpriteBtn m_pSoundButton;
        /// <summary>
        /// Stays null unless a social object exists and reports CanSupportiGameCenter; UpdateMatrix
        /// picks between its two layouts by checking whether this is null.
        /// </summary>
        protected GameObjectSpriteBtn m_pGCButton;
        protected GameObjectSprite m_pTree;
        /// <summary>
        /// Text objects for the tree counter and the two time lines; their text is only written by
        /// UpdateUIFromData.
        /// </summary>
        protected GameObjectText m_pTreeCount;
        protected GameObjectSprite m_pTimeIcon;
        protected GameObjectText m_pTimeToBeat;
        protected GameObjectText m_pTime;

        // Caching
        // init in ctor
        protected int m_cachedTreeCount;
        protected int m_cachedTreeCountMax;
        protected double m_cachedTimeToBeat;
        protected double m_cachedTime;

        // ctor();
        public PauseBottomPanel()
            : base()
        {
            // init UIPanel

            // init attributes
            m_pMusicButton = null;
            m_pSoundButton = null;
            m_pGCButton = null;
            m_pTree = null;
            m_pTreeCount = null;
            m_pTimeIcon = null;
            m_pTimeToBeat = null;
            m_pTime = null;

            // init caching
            m_cachedTreeCount = -1;
            // -1 marks that nothing has been shown yet, so the first UpdateUIFromData call writes
            // all texts unless the world or level manager happens to return exactly -1.
            m_cachedTreeCountMax = -1;
            m_cachedTimeToBeat = -1.0;
            m_cachedTime = -1.0;

        }

        // dtor();
        public override void Dispose() {
            // Each spawned object is returned to the engine and its field nulled, so a later
            // Create spawns a fresh object rather than reusing a destroyed one.
            if (m_pMusicButton != null) {
                MelbeTor.Engine.ObjectDestroy(m_pMusicButton);
                m_pMusicButton = null;
            }
            if (m_pSoundButton != null) {
                MelbeTor.Engine.ObjectDestroy(m_pSoundButton);
                m_pSoundButton = null;
            }
            if (m_pGCButton != null) {
                MelbeTor.Engine.ObjectDestroy(m_pGCButton);
                m_pGCButton = null;
            }
            if (m_pTree != null) {
                MelbeTor.Engine.ObjectDestroy(m_pTree);
                m_pTree = null;
            }
            if (m_pTreeCount != null) {
                MelbeTor.Engine.ObjectDestroy(m_pTreeCount);
                m_pTreeCount = null;
            }
            if (m_pTimeIcon != null) {
                MelbeTor.Engine.ObjectDestroy(m_pTimeIcon);
                m_pTimeIcon = null;
            }
            if (m_pTimeToBeat != null) {
                MelbeTor.Engine.ObjectDestroy(m_pTimeToBeat);
                m_pTimeToBeat = null;
            }
            if (m_pTime != null) {
                MelbeTor.Engine.ObjectDestroy(m_pTime);
                m_pTime = null;
            }
            // dispose UIPanel
            base.Dispose();
        }

        // UIPanel

        // Create
        public override void Create()
        {
            // The mute flags in the game data choose the starting texture of the two toggles; each
            // object is spawned only while its field is null, so calling Create again adds
            // nothing.
            GameData gameData = Globals.g_pGameManager.GetGameData();

            // create attributes
            if (m_pMusicButton == null)
            {
                m_pMusicButton = MelbeTor.Engine.ObjectSpawnSpriteBtn(null, eObjectCategory.UI, GameDefines.LAYER_UI_MID2, 0);
                if (gameData.musicMute)
                    m_pMusicButton.SetNormalTexture(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UICommon), (int)AssetDefines.UICommon_TextureRegion.MusicMute);
                else
                    m_pMusicButton.SetNormalTexture(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UICommon), (int)AssetDefines.UICommon_TextureRegion.Music);
                m_pMusicButton.SetSelectedTexture(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UICommon), (int)AssetDefines.UICommon_TextureRegion.MusicPushed);
                m_pMusicButton.SetAutoSizeToRegion(false);
                // The scale is taken from the MusicMute region whichever texture was picked above;
                // TouchBtnPressed reapplies it with the region it switches to.
                GameUtils.ApplyGameObjectSpriteToScaleFactor(m_pMusicButton, (int)AssetDefines.UICommon_TextureRegion.MusicMute);
            }

            if (m_pSoundButton == null)
            {
                m_pSoundButton = MelbeTor.Engine.ObjectSpawnSpriteBtn(null, eObjectCategory.UI, GameDefines.LAYER_UI_MID2, 0);
                if (gameData.soundMute)
                    m_pSoundButton.SetNormalTexture(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UICommon), (int)AssetDefines.UICommon_TextureRegion.SoundMute);
                else
                    m_pSoundButton.SetNormalTexture(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UICommon), (int)AssetDefines.UICommon_TextureRegion.Sound);
                m_pSoundButton.SetSelectedTexture(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UICommon), (int)AssetDefines.UICommon_TextureRegion.SoundPushed);
                m_pSoundButton.SetAutoSizeToRegion(false);
                GameUtils.ApplyGameObjectSpriteToScaleFactor(m_pSoundButton, (int)AssetDefines.UICommon_TextureRegion.SoundMute);
            }

            Social social = Globals.g_pGameManager.GetSocial();
            // The third button is created only when a social object is available and reports
            // support; otherwise the two-button layout in UpdateMatrix is used.
            if ((social != null) && social.CanSupportiGameCenter() && (m_pGCButton == null))
            {
                m_pGCButton = MelbeTor.Engine.ObjectSpawnSpriteBtn(null, eObjectCategory.UI, GameDefines.LAYER_UI_MID2, 0);
                m_pGCButton.SetNormalTexture(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UICommon), (int)AssetDefines.UICommon_TextureRegion.GameCenter);
                m_pGCButton.SetSelectedTexture(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UICommon), (int)AssetDefines.UICommon_TextureRegion.GameCenterPushed);
                m_pGCButton.SetAutoSizeToRegion(false);
                GameUtils.ApplyGameObjectSpriteToScaleFactor(m_pGCButton, (int)AssetDefines.UICommon_TextureRegion.GameCenter);
            }

            // Temp Color
            OEColor4 c = new OEColor4();

            if (m_pTree == null)
            {
                m_pTree = MelbeTor.Engine.ObjectSpawnSprite(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UICommon), eObjectCategory.UI, GameDefines.LAYER_UI_MID2, 0);
                m_pTree.SetDisplayedRegion((int)AssetDefines.UICommon_TextureRegion.IconTree, true);
                m_pTree.SetApplyHalfTexelFix(true);
                // Both icons start fully transparent; PauseScreen calls Hide right after Create
                // and Show when the pause screen is displayed, which set alpha on all eight
                // objects.
                m_pTree.SetAlpha(0.0f);
                GameUtils.ApplyGameObjectSpriteToScaleFactor(m_pTree, (int)AssetDefines.UICommon_TextureRegion.IconTree);
            }

            if (m_pTreeCount == null)
            {
                m_pTreeCount = MelbeTor.Engine.ObjectSpawnText(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UIFont), eObjectCategory.UI, GameDefines.LAYER_UI_MID2);
                m_pTreeCount.SetJustification(eTextJustifyType.Left);
                GameUtils.ApplyGameObjectTextToScaleFactor(m_pTreeCount);
            }

            if (m_pTimeIcon == null)
            {
                m_pTimeIcon = MelbeTor.Engine.ObjectSpawnSprite(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UICommon), eObjectCategory.UI, GameDefines.LAYER_UI_MID2, 0);
                m_pTimeIcon.SetDisplayedRegion((int)AssetDefines.UICommon_TextureRegion.IconClock, true);
                m_pTimeIcon.SetApplyHalfTexelFix(true);
                m_pTimeIcon.SetAlpha(0.0f);
                GameUtils.ApplyGameObjectSpriteToScaleFactor(m_pTimeIcon, (int)AssetDefines.UICommon_TextureRegion.IconClock);
            }

            if (m_pTimeToBeat == null)
            {
                // Time to beat is tinted pale yellow and drawn at 0.8 of the text scale; the
                // current time below it keeps the default colour at the same 0.8 scale.
                c.Set(0.95f, 0.95f, 0.60f, 1.0f);
                m_pTimeToBeat = MelbeTor.Engine.ObjectSpawnText(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UIFont), eObjectCategory.UI, GameDefines.LAYER_UI_MID2);
                m_pTimeToBeat.SetJustification(eTextJustifyType.Right);
                m_pTimeToBeat.SetColor(c);
                GameUtils.ApplyGameObjectTextToScaleFactor(m_pTimeToBeat, 0.8f);
            }

            if (m_pTime == null)
            {
                m_pTime = MelbeTor.Engine.ObjectSpawnText(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UIFont), eObjectCategory.UI, GameDefines.LAYER_UI_MID2);
                m_pTime.SetJustification(eTextJustifyType.Right);
                GameUtils.ApplyGameObjectTextToScaleFactor(m_pTime, 0.8f);
            }
        }

        // Update
        public override void Update(float TElapse) {
            // No fade or timer logic lives here: visibility changes only through Show and Hide,
            // and each frame just runs the base update and then the data refresh.
            base.Update(TElapse); // update matrix
            UpdateUIFromData();
        }

        // UpdateMatrix
        public override void UpdateMatrix() {

            // Every offset below is an unscaled unit count multiplied by the screen scale factor
            // and is measured from this panel's origin in m_mat.
            float fScaleFactor = GameUtils.GetScreenScaleFactor();

            OEVector3 pos = new OEVector3();
            OEMatrix43 matTemp = new OEMatrix43();
            pos.Set(0, 0, 0);

            OEMaths.Matrix43_SetIdentity(ref matTemp);

            // The panel origin is placed at half the parent's width, so all x offsets below are
            // relative to the parent's horizontal centre; with no parent, m_mat is left unchanged
            // here.
            if (m_pParent != null) {
                pos.x = m_pParent.GetWidth() * 0.5f;
                pos.y = 0;

                OEMaths.Matrix43_SetPosition(ref matTemp, pos);
                Utils.Matrix43_MultMatrix43(ref m_mat, matTemp, m_pParent.GetMatrix());
            }

            // Three-button layout: sound at -28, music 48 further left at -76, third button at
            // +64. With scale factor 2: sound at x -56, music at -152, third button at 128, all at
            // y 56.
            if (m_pGCButton != null) { // absolute positioning
                if (m_pSoundButton != null)
                {
                    pos.x = -28 * fScaleFactor;
                    pos.y = 28 * fScaleFactor;
                    OEMaths.Matrix43_SetPosition(ref matTemp, pos);
                    Utils.Matrix43_MultMatrix43(m_pSoundButton, matTemp, m_mat);
                }

                if (m_pMusicButton != null)
                {
                    // pos.x is carried over from the step above, so music is placed relative to
                    // the sound button rather than to the centre.
                    pos.x -= 48 * fScaleFactor;
                    pos.y = 28 * fScaleFactor;
                    OEMaths.Matrix43_SetPosition(ref matTemp, pos);
                    Utils.Matrix43_MultMatrix43(m_pMusicButton, matTemp, m_mat);
                }

                if (m_pGCButton != null)
                {
                    pos.x = 64 * fScaleFactor;
                    pos.y = 28 * fScaleFactor;
                    OEMaths.Matrix43_SetPosition(ref matTemp, pos);
                    Utils.Matrix43_MultMatrix43(m_pGCButton, matTemp, m_mat);
                }
            }
            else
            {
                // Without the third button the two toggles sit symmetrically about the centre:
                // sound at +28 and music at -28.
                if (m_pSoundButton != null)
                {
                    pos.x = 28 * fScaleFactor;
                    pos.y = 28 * fScaleFactor;
                    OEMaths.Matrix43_SetPosition(ref matTemp, pos);
                    Utils.Matrix43_MultMatrix43(m_pSoundButton, matTemp, m_mat);
                }

                if (m_pMusicButton != null)
                {
                    pos.x = -28 * fScaleFactor;
                    pos.y = 28 * fScaleFactor;
                    OEMaths.Matrix43_SetPosition(ref matTemp, pos);
                    Utils.Matrix43_MultMatrix43(m_pMusicButton, matTemp, m_mat);
                }
            }

            if (m_pTree != null)
            {
                // Tree icon at -160 and its left-justified count at -140, so the count text grows
                // rightwards starting just beside the icon.
                pos.x = -160 * fScaleFactor;
                pos.y = 28 * fScaleFactor;
                OEMaths.Matrix43_SetPosition(ref matTemp, pos);
                Utils.Matrix43_MultMatrix43(m_pTree, matTemp, m_mat);
            }
            
            if (m_pTreeCount != null)
            {
                pos.x = -140 * fScaleFactor;
                pos.y = 28 * fScaleFactor;
                OEMaths.Matrix43_SetPosition(ref matTemp, pos);
                Utils.Matrix43_MultMatrix43(m_pTreeCount, matTemp, m_mat);
            }

            if (m_pTimeIcon != null)
            {
                // Clock icon at +110; both time texts are right-justified at +150, the time to
                // beat above at y 36 and the current time below at y 20.
                pos.x = 110 * fScaleFactor;
                pos.y = 28 * fScaleFactor;
                OEMaths.Matrix43_SetPosition(ref matTemp, pos);
                Utils.Matrix43_MultMatrix43(m_pTimeIcon, matTemp, m_mat);
            }

            if (m_pTimeToBeat != null)
            {
                pos.x = 150 * fScaleFactor;
                pos.y = 36 * fScaleFactor;
                OEMaths.Matrix43_SetPosition(ref matTemp, pos);
                Utils.Matrix43_MultMatrix43(m_pTimeToBeat, matTemp, m_mat);
            }

            if (m_pTime != null)
            {
                pos.x = 150 * fScaleFactor;
                pos.y = 20 * fScaleFactor;
                OEMaths.Matrix43_SetPosition(ref matTemp, pos);
                Utils.Matrix43_MultMatrix43(m_pTime, matTemp, m_mat);
            }
        }

        // TouchBtnPressed
        public override void TouchBtnPressed(GameObjectSpriteBtn pBtn) {
            // Each branch compares against this panel's own buttons, so a press on a button owned
            // by another panel matches nothing and does nothing.
            if (pBtn == m_pGCButton)
            {
                // The third button only logs the press and plays the click sound; no other action
                // is taken here.
                LogisticManager logisticManager = Globals.g_pGameManager.GetLogisticManager();
                if (logisticManager != null)
                    logisticManager.LogEventParam(LogisticType.InGameUI, "PRESS", "GAME_CENTER");
                CommonSoundManager commonSoundManager = Globals.g_pGameManager.GetCommonSoundManager();
                if (commonSoundManager != null)
                    commonSoundManager.Play(CommonSoundType.UIButton);
            }
            else if (pBtn == m_pMusicButton)
            {
                GameData gameData = Globals.g_pGameManager.GetGameData();
                if (gameData != null)
                {
                    // Unmuting always restores a fixed music volume of 0.5 rather than an earlier
                    // level, and muting sets 0. The texture and scale are swapped to match the new
                    // state and the change is logged.
                    if (gameData.musicMute)
                    {
                        gameData.musicMute = false;
                        gameData.musicVolume = 0.5f;
                        MelbeTor.Engine.MusicSetVolume(gameData.musicVolume);
                        if (m_pMusicButton != null)
                        {
                            m_pMusicButton.SetNormalTexture(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UICommon), (int)AssetDefines.UICommon_TextureRegion.Music);
                            GameUtils.ApplyGameObjectSpriteToScaleFactor(m_pMusicButton, (int)AssetDefines.UICommon_TextureRegion.Music);
                        }

                        LogisticManager logisticManager = Globals.g_pGameManager.GetLogisticManager();
                        if (logisticManager != null)
                            logisticManager.LogEventParam(LogisticType.InGameUI, "PRESS", "MUSIC_ON");

                    }
                    else if (gameData.musicMute == false)
                    {
                        gameData.musicMute = true;
                        gameData.musicVolume = 0.0f;
                        MelbeTor.Engine.MusicSetVolume(gameData.musicVolume);
                        if (m_pMusicButton != null)
                        {
                            m_pMusicButton.SetNormalTexture(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UICommon), (int)AssetDefines.UICommon_TextureRegion.MusicMute);
                            GameUtils.ApplyGameObjectSpriteToScaleFactor(m_pMusicButton, (int)AssetDefines.UICommon_TextureRegion.MusicMute);
                        }
                        LogisticManager logisticManager = Globals.g_pGameManager.GetLogisticManager();
                        if (logisticManager != null)
                            logisticManager.LogEventParam(LogisticType.InGameUI, "PRESS", "MUSIC_OFF");
                    }
                }
                CommonSoundManager commonSoundManager = Globals.g_pGameManager.GetCommonSoundManager();
                if (commonSoundManager != null)
                    commonSoundManager.Play(CommonSoundType.UIButton);

                // Persists the changed mute flag and volume; the click sound and the save run even
                // when game data was null and nothing changed.
                Globals.g_pGameManager.Save();
            }
            else if (pBtn == m_pSoundButton)
            {
                GameData gameData = Globals.g_pGameManager.GetGameData();
                if (gameData != null)
                {
                    if (gameData.soundMute)
                    {
                        gameData.soundMute = false;
                        // Sound unmutes to a fixed 0.75 and mutes to 0, applied as the engine's
                        // master volume rather than the music volume.
                        gameData.soundVolume = 0.75f;
                        MelbeTor.Engine.SoundSetMasterVolume(gameData.soundVolume);
                        if (m_pSoundButton != null)
                        {
                            m_pSoundButton.SetNormalTexture(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UICommon), (int)AssetDefines.UICommon_TextureRegion.Sound);
                            GameUtils.ApplyGameObjectSpriteToScaleFactor(m_pSoundButton, (int)AssetDefines.UICommon_TextureRegion.Sound);
                        }

                        LogisticManager logisticManager = Globals.g_pGameManager.GetLogisticManager();
                        if (logisticManager != null)
                            logisticManager.LogEventParam(LogisticType.InGameUI, "PRESS", "SOUND_ON");

                    }
                    else if (gameData.soundMute == false)
                    {
                        gameData.soundMute = true;
                        gameData.soundVolume = 0.0f;
                        MelbeTor.Engine.SoundSetMasterVolume(gameData.soundVolume);
                        if (m_pSoundButton != null)
                        {
                            m_pSoundButton.SetNormalTexture(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UICommon), (int)AssetDefines.UICommon_TextureRegion.SoundMute);
                            GameUtils.ApplyGameObjectSpriteToScaleFactor(m_pSoundButton, (int)AssetDefines.UICommon_TextureRegion.SoundMute);
                        }

                        LogisticManager logisticManager = Globals.g_pGameManager.GetLogisticManager();
                        if (logisticManager != null)
                            logisticManager.LogEventParam(LogisticType.InGameUI, "PRESS", "SOUND_OFF");
                    }

                }
                CommonSoundManager commonSoundManager = Globals.g_pGameManager.GetCommonSoundManager();
                if (commonSoundManager != null)
                    commonSoundManager.Play(CommonSoundType.UIButton);

                Globals.g_pGameManager.Save();
            }
        }

        // Custom

        public void Hide()
        {
            // there is no m_bEnable, using alpha instead
            if (m_pMusicButton != null) this.m_pMusicButton.SetAlpha(0.0f);
            if (m_pSoundButton != null) this.m_pSoundButton.SetAlpha(0.0f);
            if (m_pGCButton != null) this.m_pGCButton.SetAlpha(0.0f);
            if (m_pTree != null) this.m_pTree.SetAlpha(0.0f);
            if (m_pTreeCount != null) this.m_pTreeCount.SetAlpha(0.0f);
            if (m_pTimeIcon != null) this.m_pTimeIcon.SetAlpha(0.0f);
            if (m_pTime != null) this.m_pTime.SetAlpha(0.0f);
            if (m_pTimeToBeat != null) this.m_pTimeToBeat.SetAlpha(0.0f);
        }

        /// <summary>
        /// Restores alpha 1 on every object, including the two icons Create left at 0; once m_pTime
        /// is visible again, UpdateUIFromData resumes refreshing the time texts.
        /// </summary>
        public void Show()
        {
            // there is no m_bEnable, using alpha instead
            if (m_pMusicButton != null) this.m_pMusicButton.SetAlpha(1.0f);
            if (m_pSoundButton != null) this.m_pSoundButton.SetAlpha(1.0f);
            if (m_pGCButton != null) this.m_pGCButton.SetAlpha(1.0f);
            if (m_pTree != null) this.m_pTree.SetAlpha(1.0f);
            if (m_pTreeCount != null) this.m_pTreeCount.SetAlpha(1.0f);
            if (m_pTimeIcon != null) this.m_pTimeIcon.SetAlpha(1.0f);
            if (m_pTime != null) this.m_pTime.SetAlpha(1.0f);
            if (m_pTimeToBeat != null) this.m_pTimeToBeat.SetAlpha(1.0f);
        }

        // Only called when panel is visible
        protected void UpdateUIFromData()
        {
            // The tree counter below refreshes on every update whether or not the panel is
            // visible; only the two time texts depend on m_pTime having nonzero alpha.
            World currentWorld = Globals.LevelManager_GetWorld();

            if (m_pTime != null && m_pTime.GetAlpha() > 0.0f)
            {
                string pTempString;

                LevelManager levelManager = Globals.g_pLevelManager;
                if (levelManager != null)
                {
                    double currentTime = levelManager.GetTime();
                    // Exact comparison with the cached value means the time string is rebuilt only
                    // on frames where the level time actually changed.
                    if (m_cachedTime != currentTime)
                    {
                        m_cachedTime = currentTime;
                        Utils.GetStringFromTime(m_cachedTime, out pTempString);
                        m_pTime.SetText(pTempString);
                    }
                }

                if (currentWorld != null)
                {
                    // The time to beat is refreshed only when a current world exists, so it keeps
                    // its last text while there is none.
                    double timeToBeat = currentWorld.GetTimeToBeat();
                    if (m_cachedTimeToBeat != timeToBeat)
                    {
                        m_cachedTimeToBeat = timeToBeat;
                        Utils.GetStringFromTime(m_cachedTimeToBeat, out pTempString);
                        m_pTimeToBeat.SetText(pTempString);
                    }
                }
            }

            // tree count
            if (currentWorld != null)
            {
                int currentTree = currentWorld.GetNumberOfGrownTrees();
                int currentTreeMax = currentWorld.GetNumberOfFieldTiles();
                // Rewritten when either the grown tree count or the field tile count changes; for
                // 3 grown trees out of 12 field tiles the text becomes 3/12.
                if (m_cachedTreeCount != currentTree || m_cachedTreeCountMax != currentTreeMax)
                {
                    m_cachedTreeCount = currentTree;
                    m_cachedTreeCountMax = currentTreeMax;
                    String pTempString = new String(new char[64]);
                    pTempString = String.Format("{0:D}/{1:D}", m_cachedTreeCount, m_cachedTreeCountMax);
                    m_pTreeCount.SetText(pTempString);
                }
            }
        }

    }
}

/*
 * Builds and animates the in-game pause panel: a level header with three stars, plus Resume, Skip
 * Level, Shop and Level Select buttons, each with a text label. Create spawns the engine objects
 * and Dispose destroys them. Show starts a fade and scale-in that Update advances each frame and
 * UpdateMatrix turns into placement relative to the parent. Hide snaps everything invisible at
 * once. The methods share m_showCoef, m_tick and m_bounceMax, so Show or Hide must reset them
 * before Update and UpdateMatrix run again. TouchBtnPressed matches the pressed button by
 * reference, performs its action, logs the press and plays a sound.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

using GarnoLio;

namespace TractorTrails
{
    public class PauseButtonPanel : UIPanel
    {
        //
        // MEMBERS //
        //

        protected GameObjectText m_pLevelTextTitle;
        /// <summary>
        /// Header objects. These, and the stars, are only spawned when a level config with
        /// non-negative pack and level indices exists, so the update, layout and hide code must
        /// treat them as possibly null.
        /// </summary>
        protected GameObjectText m_pLevelText;
        /// <summary>
        /// Three star sprites, filled left to right by UpdateStars from the level's unlocked star
        /// count.
        /// </summary>
        protected GameObjectSprite[] m_pStar = new GameObjectSprite[3];
        protected GameObjectSpriteBtn m_pResumeButton;
        protected GameObjectText m_pResumeText;
        /// <summary>
        /// The Skip Level button, paired with m_pLock below. Create disables it when the game
        /// manager refuses the next level and makes it invisible when no next level exists.
        /// </summary>
        protected GameObjectSpriteBtn m_pNextButton;
        protected GameObjectText m_pNextText;
        protected GameObjectSprite m_pLock;
        protected GameObjectSpriteBtn m_pLevelSelectButton;
        protected GameObjectText m_pLevelSelectText;
        protected GameObjectSpriteBtn m_pShopButton;
        protected GameObjectText m_pShopText;

        /// <summary>
        /// True between Show and Hide, and drives the fade-in in Update.
        /// </summary>
        protected bool m_show;
        /// <summary>
        /// Fade and scale progress from 0 to 1. It is used as every child's alpha and as part of
        /// the panel scale, and it is clamped to exactly 1.0f so the equality test in Update holds.
        /// </summary>
        protected float m_showCoef;
        /// <summary>
        /// Phase, in radians, of the sine bounce. It only advances once the fade has finished.
        /// </summary>
        protected float m_tick;
        /// <summary>
        /// Amplitude of the bounce. Show sets it to 0.1, and Update decays it to 0.
        /// </summary>
        protected float m_bounceMax;

        //
        // METHODS //
        //

        public PauseButtonPanel() : base()
        {
            // Every object reference starts null so that Create's null checks spawn each object
            // once and Dispose skips anything never spawned.
            m_pLevelTextTitle	= null;
			m_pLevelText			= null;
			for(int i=0; i<3; ++i)
				m_pStar[i]	= null;
            m_pResumeButton       = null;
            m_pResumeText       = null;
            m_pNextButton       = null;
            m_pNextText       = null;
            m_pLock			    = null;
            m_pLevelSelectButton       = null;
            m_pLevelSelectText       = null;
            m_pShopButton       = null;
            m_pShopText       = null;
            m_show       = false;
            m_showCoef       = 0.0f;
            m_tick       = 0.0f;
            m_bounceMax       = 0.0f;
        }
         
        /// <summary>
        /// Destroys each spawned engine object through the engine and nulls its field, so a second
        /// Dispose call finds only nulls and does nothing more. The base panel is released last,
        /// after its children.
        /// </summary>
        public override void Dispose()
        {

            if(m_pLevelTextTitle!=null)
            {
                MelbeTor.Engine.ObjectDestroy(m_pLevelTextTitle);
                m_pLevelTextTitle	= null;
            }

            if(m_pLevelText!=null)
            {
                MelbeTor.Engine.ObjectDestroy(m_pLevelText);
                m_pLevelText	= null;
            }

            for(int i=0; i<3; ++i)
			{
                if(m_pStar[i]!=null) 	
                {
                    MelbeTor.Engine.ObjectDestroy(m_pStar[i]);
                    m_pStar[i] = null;
                }
			}

            if(m_pResumeButton!=null)
            {
                MelbeTor.Engine.ObjectDestroy(m_pResumeButton);
                m_pResumeButton	= null;
            }

            if(m_pResumeText!=null)
            {
                MelbeTor.Engine.ObjectDestroy(m_pResumeText);
                m_pResumeText	= null;
            }

            if(m_pNextButton!=null)
            {
                MelbeTor.Engine.ObjectDestroy(m_pNextButton);
                m_pNextButton = null;
            }

            if(m_pNextText!=null)
            {
                MelbeTor.Engine.ObjectDestroy(m_pNextText);
                m_pNextText = null;
            }

            if(m_pLock!=null)
            {
                MelbeTor.Engine.ObjectDestroy(m_pLock);
                m_pLock	= null;
            }

            if(m_pLevelSelectButton!=null)
            {
                MelbeTor.Engine.ObjectDestroy(m_pLevelSelectButton);
                m_pLevelSelectButton	= null;
            }

            if(m_pLevelSelectText!=null)
            {
                MelbeTor.Engine.ObjectDestroy(m_pLevelSelectText);
                m_pLevelSelectText	= null;
            }

            if(m_pShopButton!=null)
            {
                MelbeTor.Engine.ObjectDestroy(m_pShopButton);
                m_pShopButton	= null;
            }

            if(m_pShopText!=null)
            {
                MelbeTor.Engine.ObjectDestroy(m_pShopText);
                m_pShopText	= null;
            }

            base.Dispose();
        }

        /// <summary>
        /// Spawns any child object whose field is still null. Buttons share one texture with the
        /// same normal and selected regions and differ only in position and label. Labels are
        /// centred text run through GameUtils.MLT. Sizes are scaled through GameUtils so the layout
        /// matches the screen scale factor.
        /// </summary>
        public override void Create()
        {
            float scaleFactor = GameUtils.GetScreenScaleFactor();

            if(Globals.g_pGameManager!=null)
            {
                string pLevelName;
                float tmpWidth, tmpHeight;

                LevelConfig pConfig = Globals.g_pGameManager.GetLevelConfig();
                if(pConfig!=null) 
                {
                    // A negative pack or level index skips the whole header, so title, level name
                    // and stars stay null and the rest of the panel works without them.
                    if(pConfig.packIndex>=0 && pConfig.levelIndex>=0)
                    {                        
                        Globals.g_pGameManager.GetLevelName(pConfig.packIndex, pConfig.levelIndex, out pLevelName);
                        // title
                        if(m_pLevelTextTitle==null)
                        {
                            m_pLevelTextTitle = MelbeTor.Engine.ObjectSpawnText(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UIFont),
                                eObjectCategory.UI, GameDefines.LAYER_UI_MID2);
                            m_pLevelTextTitle.SetText(GameUtils.MLT("Level"));
                            m_pLevelTextTitle.SetJustification(eTextJustifyType.Centre);
                            GameUtils.ApplyGameObjectTextToScaleFactor(m_pLevelTextTitle, 1.0f);
                        }
                        // text
                        if(m_pLevelText==null)
                        {
                            m_pLevelText = MelbeTor.Engine.ObjectSpawnText(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UICommon),
                                eObjectCategory.UI, GameDefines.LAYER_UI_MID2);
                            m_pLevelText.SetText(pLevelName);
                            m_pLevelText.SetJustification(eTextJustifyType.Centre);
                            m_pLevelText.SetApplyHalfTexelFix(true);
                            GameUtils.ApplyGameObjectTextToScaleFactor(m_pLevelText, 1.0f);
                        }
                        // stars
                        for(int i=0; i<3; ++i)
                        {                                
                            // Each star is 24 units square before scaling; at a scale factor of 2
                            // that is 48 by 48.
                            tmpWidth = (24.0f * scaleFactor);
                            tmpHeight = (24.0f * scaleFactor);
                            m_pStar[i] = MelbeTor.Engine.ObjectSpawnSprite(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UICommon), 
                                eObjectCategory.UI, GameDefines.LAYER_UI_FRAMES3, 0);
                            m_pStar[i].SetSize(tmpWidth, tmpHeight);
                            m_pStar[i].SetApplyHalfTexelFix(true);
                        }
                    }
                }
            }

            // resume button
            if(m_pResumeButton==null)
            {
                // Spawned with a null texture, after which explicit normal and selected regions
                // are assigned. Auto-size is turned off so the size from
                // ApplyGameObjectSpriteToScaleFactor is the one kept.
                m_pResumeButton = MelbeTor.Engine.ObjectSpawnSpriteBtn(null, eObjectCategory.UI, 
                    6, 0, null, 0);
                m_pResumeButton.SetNormalTexture(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UICommon), 66);
                m_pResumeButton.SetSelectedTexture(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UICommon), 67);
                m_pResumeButton.SetAutoSizeToRegion(false);
                GameUtils.ApplyGameObjectSpriteToScaleFactor(m_pResumeButton, 66, 1.0f);
            }
            // resume text
            if(m_pResumeText==null)
            {
                m_pResumeText = MelbeTor.Engine.ObjectSpawnText(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UIFont),
                    eObjectCategory.UI, GameDefines.LAYER_UI_MID2);
                m_pResumeText.SetText(GameUtils.MLT("Resume"));
                m_pResumeText.SetJustification(eTextJustifyType.Centre);
                GameUtils.ApplyGameObjectTextToScaleFactor(m_pResumeText, 1.0f);
            }

            // next level button
            if(m_pNextButton==null)
            {
                m_pNextButton = MelbeTor.Engine.ObjectSpawnSpriteBtn(null, eObjectCategory.UI, 
                    6, 0, null, 0);
                m_pNextButton.SetNormalTexture(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UICommon), 66);
                m_pNextButton.SetSelectedTexture(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UICommon), 67);
                m_pNextButton.SetAutoSizeToRegion(false);
                GameUtils.ApplyGameObjectSpriteToScaleFactor(m_pNextButton, 66, 1.0f);
                // Two independent checks. Not being allowed to go on only disables the button,
                // while a missing next level also hides it by zero alpha.
                if(Globals.g_pGameManager.CanGoToNextLevel()==false)
                    m_pNextButton.SetEnabled(false);
                if(Globals.g_pGameManager.IfNextLevelExist()==false)
                    m_pNextButton.SetAlpha(0.0f);
            }
            // next level text
            if(m_pNextText==null)
            {
                m_pNextText = MelbeTor.Engine.ObjectSpawnText(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UIFont),
                    eObjectCategory.UI, GameDefines.LAYER_UI_MID2);
                m_pNextText.SetText(GameUtils.MLT("Skip Level"));
                m_pNextText.SetJustification(eTextJustifyType.Centre);
                GameUtils.ApplyGameObjectTextToScaleFactor(m_pNextText, 1.0f);
            }
            // lock
            if(m_pLock==null)
            {
                // The lock overlay uses region 119. It is hidden from the start only when a next
                // level exists and may be entered, which is the case where the Skip Level button
                // is usable.
                m_pLock = MelbeTor.Engine.ObjectSpawnSprite(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UICommon), 
                    eObjectCategory.UI, GameDefines.LAYER_UI_MID2, 0);
                m_pLock.SetDisplayedRegion(119, false);
                if(Globals.g_pGameManager.IfNextLevelExist()==true && Globals.g_pGameManager.CanGoToNextLevel()==true)
                    m_pLock.SetAlpha(0.0f);
            }

            // level select button
            if(m_pLevelSelectButton==null)
            {
                m_pLevelSelectButton = MelbeTor.Engine.ObjectSpawnSpriteBtn(null, eObjectCategory.UI, 
                    6, 0, null, 0);
                m_pLevelSelectButton.SetNormalTexture(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UICommon), 66);
                m_pLevelSelectButton.SetSelectedTexture(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UICommon), 67);
                m_pLevelSelectButton.SetAutoSizeToRegion(false);
                GameUtils.ApplyGameObjectSpriteToScaleFactor(m_pLevelSelectButton, 66, 1.0f);
            }
            // level select text
            if(m_pLevelSelectText==null)
            {
                m_pLevelSelectText = MelbeTor.Engine.ObjectSpawnText(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UIFont),
                    eObjectCategory.UI, GameDefines.LAYER_UI_MID2);
                m_pLevelSelectText.SetText(GameUtils.MLT("Level Select"));
                m_pLevelSelectText.SetJustification(eTextJustifyType.Centre);
                GameUtils.ApplyGameObjectTextToScaleFactor(m_pLevelSelectText, 1.0f);
            }

            // shop button
            if(m_pShopButton==null)
            {
                m_pShopButton = MelbeTor.Engine.ObjectSpawnSpriteBtn(null, eObjectCategory.UI, 
                    6, 0, null, 0);
                m_pShopButton.SetNormalTexture(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UICommon), 66);
                m_pShopButton.SetSelectedTexture(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UICommon), 67);
                m_pShopButton.SetAutoSizeToRegion(false);
                GameUtils.ApplyGameObjectSpriteToScaleFactor(m_pShopButton, 66, 1.0f);
            }
            // shop text
            if(m_pShopText==null)
            {
                m_pShopText = MelbeTor.Engine.ObjectSpawnText(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UIFont),
                    eObjectCategory.UI, GameDefines.LAYER_UI_MID2);
                m_pShopText.SetText(GameUtils.MLT("Shop"));
                m_pShopText.SetJustification(eTextJustifyType.Centre);
                GameUtils.ApplyGameObjectTextToScaleFactor(m_pShopText, 1.0f);
            }
        }

        /// <summary>
        /// Advances the animation each frame and, when anything changed, pushes m_showCoef to every
        /// child's alpha before the base update runs.
        /// </summary>
        public override void Update(float TElapse)
        {
            if(m_show==true)
            {
                if(m_showCoef<1.0f)
                {
                    // The fade runs at 8 per second, so it takes about 0.125 s. At 60 frames per
                    // second each frame adds about 0.133, and the eighth frame clamps to 1.
                    m_showCoef += (TElapse * 8.0f);
                    if(m_showCoef>=1.0f) m_showCoef = 1.0f;
                    // Setting m_update makes the alpha pass below run this frame.
                    m_update = true;
                }
            }
            
            // The bounce only starts after the fade completes. m_tick grows at 20 radians per
            // second while m_bounceMax falls at 0.25 per second, so the initial 0.1 amplitude dies
            // out after 0.4 s.
            if(m_showCoef==1.0f)
            {
                m_tick += (TElapse * 20.0f);
                if(m_bounceMax>0.0f)                   
                {
                    m_bounceMax -= (TElapse * 0.25f);
                    if(m_bounceMax<=0.0f) m_bounceMax = 0.0f;
                    m_update = true;
                }
            }

            if(m_update==true)
            {
                if(m_pLevelTextTitle!=null) m_pLevelTextTitle.SetAlpha(m_showCoef);
                if(m_pLevelText!=null) m_pLevelText.SetAlpha(m_showCoef);
				for(int i=0; i<3; ++i)
					if(m_pStar[i]!=null) m_pStar[i].SetAlpha(m_showCoef);
                if(m_pResumeButton!=null) m_pResumeButton.SetAlpha(m_showCoef);
                if(m_pResumeText!=null) m_pResumeText.SetAlpha(m_showCoef);
                // The Skip Level items only fade in when a next level exists, so they stay at the
                // zero alpha Create gave them otherwise. The lock fades in only when the next
                // level exists but is not allowed, which mirrors the rule in Create.
                if(Globals.g_pGameManager.IfNextLevelExist()==true)
                {
                    if(m_pNextButton!=null) 
                        m_pNextButton.SetAlpha(m_showCoef);
                    if(m_pNextText!=null) 
                        m_pNextText.SetAlpha(m_showCoef);
                    if(Globals.g_pGameManager.CanGoToNextLevel()==false)
                    {
                        if(m_pLock!=null) 
                            m_pLock.SetAlpha(m_showCoef);
                    }
                }
                if(m_pLevelSelectButton!=null) m_pLevelSelectButton.SetAlpha(m_showCoef);
                if(m_pLevelSelectText!=null) m_pLevelSelectText.SetAlpha(m_showCoef);
                if(m_pShopButton!=null) m_pShopButton.SetAlpha(m_showCoef);
                if(m_pShopText!=null) m_pShopText.SetAlpha(m_showCoef);
            }

            base.Update(TElapse);
        }
         
        /// <summary>
        /// Places the panel at its parent's centre and scales it, then positions each child by a
        /// local offset combined with the panel matrix m_mat through Utils.Matrix43_MultMatrix43.
        /// The header is laid out from the parent's top-left corner and the buttons form a column
        /// centred on the panel origin.
        /// </summary>
        public override void UpdateMatrix()
        {
            float scaleFactor = GameUtils.GetScreenScaleFactor();

            OEVector3 PointPosition;
            OEVector3 PointRotation;
            PointPosition = new OEVector3();
            PointRotation = new OEVector3();
        
            //
            // POINT MATRIX

            // setup
            PointPosition.Set(0.0f, 0.0f, 0.0f);
            if(m_pParent!=null)
            {
                // With no parent the panel stays at the origin. Later the header offsets also keep
                // their previous values, because they are only computed from the parent's size.
                PointPosition.x = (m_pParent.GetWidth() * 0.5f);
                PointPosition.y = (m_pParent.GetHeight() * 0.5f);
            }

            // push
            OEMaths.Matrix43_SetPosition (ref m_mat, PointPosition);

            // scale
            float tmpScale = (0.75f + (m_showCoef * 0.25f) + (OEMaths.Sin(m_tick) * m_bounceMax));
            m_mat.M[0,0] = tmpScale;
            m_mat.M[1,1] = tmpScale;
        
            //
            // FINALE MATRIX

            OEMatrix43 ObjectMat = new OEMatrix43(true);
            OEMaths.Matrix43_SetIdentity(ref ObjectMat);

            // title
            if(m_pLevelTextTitle!=null) 
            {
                if(m_pParent!=null)
                {
                    // Header offsets are measured from the panel centre. With scale factor 1 the
                    // title sits at x = -W/2 + 48, y = H/2 - 20, where W and H are the parent's
                    // size.
                    PointPosition.x = -(m_pParent.GetWidth() * 0.5f) + (48.0f * scaleFactor);
                    PointPosition.y = (m_pParent.GetHeight() * 0.5f) - (20.0f * scaleFactor);
                }
                OEMaths.Matrix43_SetPosition(ref ObjectMat, PointPosition);                
                Utils.Matrix43_MultMatrix43(m_pLevelTextTitle, ObjectMat, m_mat);
            }
            if(m_pLevelText!=null) 
            {
                // The level name sits one 24-unit row below the title. This step is skipped when
                // the name object is null, which moves the stars up by one row.
                PointPosition.y -= (24.0f * scaleFactor);
                OEMaths.Matrix43_SetPosition(ref ObjectMat, PointPosition);
                Utils.Matrix43_MultMatrix43(m_pLevelText, ObjectMat, m_mat);
            }
            if(m_pParent!=null)
            {
                // Stars start 14 units left of the title's x and a further row down, then step
                // right by 24 * 0.6 = 14.4 scaled units. At scale 1 that gives x = -W/2 + 34, 48.4
                // and 62.8, which overlaps the 24-unit sprites.
                PointPosition.x -= (14.0f * scaleFactor);
                PointPosition.y -= (24.0f * scaleFactor);
            }
			for(int i=0; i<3; ++i)
			{
                if(m_pStar[i]!=null)
				{
					OEMaths.Matrix43_SetPosition(ref ObjectMat, (PointPosition));
					Utils.Matrix43_MultMatrix43(m_pStar[i], ObjectMat, m_mat);
				}
				// The step happens even for a null star, so the remaining stars keep their slots.
				PointPosition.x += (24.0f * 0.6f * scaleFactor);
			}

            if(m_pResumeButton!=null) 
            {
                // The resume y is chosen so the button column is centred on the origin. With h the
                // button height, four buttons start at 2h - 0.5h = 1.5h, giving 1.5h, 0.5h, -0.5h
                // and -1.5h. Three buttons start at 1.5h - 0.5h = h, giving h, 0 and -h.
                if(Globals.g_pGameManager.IfNextLevelExist()==true)
                {
                    PointPosition.x = 0.0f;
                    PointPosition.y = (m_pResumeButton.GetUVScaledHeight() * 4.0f * 0.5f) - (m_pResumeButton.GetUVScaledHeight()*0.5f);
                }
                else
                {
                    PointPosition.x = 0.0f;
                    PointPosition.y = (m_pResumeButton.GetUVScaledHeight() * 3.0f * 0.5f) - (m_pResumeButton.GetUVScaledHeight()*0.5f);
                }
                OEMaths.Matrix43_RotateZ(ref ObjectMat, 0.0f);
                OEMaths.Matrix43_SetPosition (ref ObjectMat, PointPosition);
                Utils.Matrix43_MultMatrix43(m_pResumeButton, ObjectMat, m_mat);
            }

            if(m_pResumeText!=null) 
            {
                // Each label reuses its button's position, so the centred text lands on the button
                // centre.
                OEMaths.Matrix43_SetPosition (ref ObjectMat, (PointPosition));
                Utils.Matrix43_MultMatrix43(m_pResumeText, ObjectMat, m_mat);
            }

            // Without a next level the Skip Level button, label and lock are not placed at all,
            // and the Shop button moves up into their row.
            if(Globals.g_pGameManager.IfNextLevelExist()==true)
            {
                if(m_pNextButton!=null) 
                {
                    PointPosition.y -= (m_pNextButton.GetUVScaledHeight());
                    OEMaths.Matrix43_SetPosition (ref ObjectMat, PointPosition);
                    Utils.Matrix43_MultMatrix43(m_pNextButton, ObjectMat, m_mat);
                }

                if(m_pNextText!=null) 
                {
                    OEMaths.Matrix43_SetPosition(ref ObjectMat, (PointPosition));
                    Utils.Matrix43_MultMatrix43(m_pNextText, ObjectMat, m_mat);
                }

                if(m_pLock!=null) 
                {
                    // The lock is offset 72 right and 4 up, both scaled, from the Skip Level
                    // button centre.
                    OEVector3 tmpPointPosition = PointPosition;
                    tmpPointPosition.x += (72.0f * scaleFactor);
                    tmpPointPosition.y += (4.0f * scaleFactor);
                    OEMaths.Matrix43_SetPosition (ref ObjectMat, tmpPointPosition);
                    Utils.Matrix43_MultMatrix43(m_pLock, ObjectMat, m_mat);
                }
            }

            // The visual order is Resume, Skip Level, Shop, Level Select. Each button steps down
            // by its own height from the previous one, so this order sets the column and differs
            // from the creation order in Create.
            if(m_pShopButton!=null) 
            {
                PointPosition.y -= (m_pShopButton.GetUVScaledHeight());
                OEMaths.Matrix43_SetPosition (ref ObjectMat, PointPosition);
                Utils.Matrix43_MultMatrix43(m_pShopButton, ObjectMat, m_mat);
            }

            if(m_pShopText!=null) 
            {
                OEMaths.Matrix43_SetPosition(ref ObjectMat, (PointPosition));
                Utils.Matrix43_MultMatrix43(m_pShopText, ObjectMat, m_mat);
            }

            if(m_pLevelSelectButton!=null) 
            {
                PointPosition.y -= (m_pLevelSelectButton.GetUVScaledHeight());
                OEMaths.Matrix43_SetPosition (ref ObjectMat, PointPosition);
                Utils.Matrix43_MultMatrix43(m_pLevelSelectButton, ObjectMat, m_mat);
            }

            if(m_pLevelSelectText!=null) 
            {
                OEMaths.Matrix43_SetPosition(ref ObjectMat, (PointPosition));
                Utils.Matrix43_MultMatrix43(m_pLevelSelectText, ObjectMat, m_mat);
            }
        }
        
        /// <summary>
        /// Button presses from the base panel arrive here and are matched against the stored button
        /// references. Each branch first performs its action, then logs an InGameUI PRESS event
        /// with its own tag, then plays a sound. Resume uses the back sound and the others use the
        /// normal button sound.
        /// </summary>
        public override void TouchBtnPressed(GameObjectSpriteBtn pBtn)
        {
            if(pBtn==m_pResumeButton) 
            {
                // Resuming is done only through Globals.LevelManager_Pause(false). This panel does
                // not hide itself here.
                Globals.LevelManager_Pause(false);
                    LogisticManager pLogisticManager = Globals.g_pGameManager.GetLogisticManager();
                    if(pLogisticManager!=null) pLogisticManager.LogEventParam(LogisticType.InGameUI, "PRESS", "RESUME");
                    CommonSoundManager pCommonSoundManager = Globals.g_pGameManager.GetCommonSoundManager();
                    if(pCommonSoundManager!=null) pCommonSoundManager.Play(CommonSoundType.UIButtonBack);

            } 
            else if(pBtn==m_pNextButton) 
            {
                if(Globals.g_pGameManager!=null)
                    Globals.g_pGameManager.GoToNextLevel();
                
                LogisticManager pLogisticManager = Globals.g_pGameManager.GetLogisticManager();
                if(pLogisticManager!=null) pLogisticManager.LogEventParam(LogisticType.InGameUI, "PRESS", "NEXT_LEVEL");
                CommonSoundManager pCommonSoundManager = Globals.g_pGameManager.GetCommonSoundManager();
                if(pCommonSoundManager!=null) pCommonSoundManager.Play(CommonSoundType.UIButton);

            } 
            else if(pBtn==m_pLevelSelectButton) 
            {
                if(Globals.g_pGameManager!=null)
                {
                    // The current pack and level indices go to the frontend with the LevelSelect
                    // forward type. When no level config exists the config is sent with the values
                    // it was constructed with.
                    FrontendConfig pFrontendConfig = new FrontendConfig();

                    LevelConfig pLevelConfig = Globals.g_pGameManager.GetLevelConfig();
                    if(pLevelConfig!=null)
                    {
                        pFrontendConfig.forwardType = FrontendForwardType.LevelSelect;
                        pFrontendConfig.packIndex = pLevelConfig.packIndex;
                        pFrontendConfig.levelIndex = pLevelConfig.levelIndex;
                    }

                    Globals.g_pGameManager.SetStateFrontend(pFrontendConfig);
                }
                
                LogisticManager pLogisticManager = Globals.g_pGameManager.GetLogisticManager();
                if(pLogisticManager!=null) pLogisticManager.LogEventParam(LogisticType.InGameUI, "PRESS", "LEVEL_SELECT");
                CommonSoundManager pCommonSoundManager = Globals.g_pGameManager.GetCommonSoundManager();
                if(pCommonSoundManager!=null) pCommonSoundManager.Play(CommonSoundType.UIButton);

            } 
            else if(pBtn==m_pShopButton) 
            {
                if(Globals.g_pGameManager!=null)
                {
                    // The shop is reached by switching to the frontend state with the Shop forward
                    // type and no level indices.
                    FrontendConfig pFrontendConfig = new FrontendConfig();
                    pFrontendConfig.forwardType = FrontendForwardType.Shop;
                    Globals.g_pGameManager.SetStateFrontend(pFrontendConfig);
                }

                LogisticManager pLogisticManager = Globals.g_pGameManager.GetLogisticManager();
                if(pLogisticManager!=null) pLogisticManager.LogEventParam(LogisticType.InGameUI, "PRESS", "SHOP");
                CommonSoundManager pCommonSoundManager = Globals.g_pGameManager.GetCommonSoundManager();
                if(pCommonSoundManager!=null) pCommonSoundManager.Play(CommonSoundType.UIButton);

            }
        }

        /// <summary>
        /// Restarts the entrance animation from zero and refreshes the stars so they show current
        /// progress each time the panel opens. The children become visible gradually as Update
        /// raises m_showCoef, not here.
        /// </summary>
        public void Show()
        {
            m_show = true;
            m_showCoef = 0.0f;
            m_tick = 0.0f;
            // A starting bounce amplitude of 0.1 gives a scale swing of ±10% around 1.0 once the
            // fade is done.
            m_bounceMax = 0.1f;
            UpdateStars();
        }
        /// <summary>
        /// Makes every child invisible at once, with no fade-out, and resets the animation state.
        /// The next Show therefore starts from a scale of 0.75 and zero alpha.
        /// </summary>
        public void Hide()
        {
            if(m_pLevelTextTitle!=null) m_pLevelTextTitle.SetAlpha(0.0f);
            if(m_pLevelText!=null) m_pLevelText.SetAlpha(0.0f);
            for(int i=0; i<3; ++i)
                if(m_pStar[i]!=null) m_pStar[i].SetAlpha(0.0f);
            if(m_pResumeButton!=null) m_pResumeButton.SetAlpha(0.0f);
            if(m_pResumeText!=null) m_pResumeText.SetAlpha(0.0f);
            // The Skip Level items and the lock are cleared regardless of whether a next level
            // exists; Update only brings back the ones its rules allow.
            if(m_pNextButton!=null) m_pNextButton.SetAlpha(0.0f);
            if(m_pNextText!=null) m_pNextText.SetAlpha(0.0f);
            if(m_pLock!=null) m_pLock.SetAlpha(0.0f);
            if(m_pLevelSelectButton!=null) m_pLevelSelectButton.SetAlpha(0.0f);
            if(m_pLevelSelectText!=null) m_pLevelSelectText.SetAlpha(0.0f);
            if(m_pShopButton!=null) m_pShopButton.SetAlpha(0.0f);
            if(m_pShopText!=null) m_pShopText.SetAlpha(0.0f);
            m_show = false;
            m_showCoef = 0.0f;
            m_tick = 0.0f;
            m_bounceMax = 0.0f;
        }
        /// <summary>
        /// Sets each star's region from the number of stars unlocked for the current pack and
        /// level. The count goes down by one per existing star, so a count of 2 gives regions 15,
        /// 15 and 16.
        /// </summary>
        public void UpdateStars()
        { 
            if(Globals.g_pGameManager!=null)
            {
                LevelConfig pConfig = Globals.g_pGameManager.GetLevelConfig();
                if(pConfig!=null)
                {
                    int numOfStarUnlocked = Globals.g_pGameManager.NumOfStarsUnlockedInPackLevel(pConfig.packIndex, pConfig.levelIndex);
                    for(int i=0; i<3; ++i)
                    {
                        if(m_pStar[i]!=null)
                        {
                            // Stars still covered by the remaining count get region 15, and the
                            // rest get region 16. Each is then resized for that region with the
                            // screen scale factor.
                            if(numOfStarUnlocked>0)
                            {
                                m_pStar[i].SetDisplayedRegion(15, true);
                                GameUtils.ApplyGameObjectSpriteToScaleFactor(m_pStar[i], 15, 1.0f);
                            }
                            else
                            {
                                m_pStar[i].SetDisplayedRegion(16, true);
                                GameUtils.ApplyGameObjectSpriteToScaleFactor(m_pStar[i], 16, 1.0f);
                            }
                            // The count is decremented only for non-null stars, so a missing star
                            // does not use up an unlocked star.
                            numOfStarUnlocked--;
                        }    
                    }
                }
            }
        }
    }
}

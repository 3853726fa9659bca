/*
 * Builds and animates one level button on the level-select screen: a sprite button, a centred
 * level number and up to three star sprites, all placed relative to the panel matrix m_mat. Create
 * spawns each engine object only while its field is null. Update advances an optional
 * slide-and-scale tween armed by MoveTo and a periodic wiggle. UpdateMatrix turns those values
 * into each child's transform. TouchBtnPressed starts the level or shows a locked-level dialog,
 * and Dispose hands every spawned object back to the engine.
 */
using GarnoLio;

namespace TractorTrails
{
	//////////////////////////
	// Class LevelSelectButtonPanel
	/////////////////////////
	public class LevelSelectButtonPanel : UIPanel
	{
		/// <summary>
		/// Public so the owning panel can reach it; TouchBtnPressed matches incoming presses
		/// against it by reference.
		/// </summary>
		public GameObjectSpriteBtn m_pButton;
		protected GameObjectText m_pText;
		/// <summary>
		/// Three star slots, filled in index order by Create and laid out left to right by
		/// UpdateMatrix.
		/// </summary>
		protected GameObjectSprite[] m_pStar = new GameObjectSprite[3];
		
		/// <summary>
		/// Zero-based indexes; the label shows m_levelIndex + 1.
		/// </summary>
		protected int m_packIndex;
		protected int m_levelIndex;

		/// <summary>
		/// Tween state: MoveTo sets m_move, and Update clears it once m_moveTime reaches
		/// m_moveTimeMax. m_waitTime is a delay that must run out before interpolation begins.
		/// </summary>
		protected bool m_move;
		protected OEVector3 m_positionFrom = new OEVector3();
		protected OEVector3 m_positionTo = new OEVector3();
		protected float m_sizeFrom;
		protected float m_sizeTo;
		protected float m_moveTime;
		protected float m_moveTimeMax;
		protected float m_waitTime;

		/// <summary>
		/// Only Create sets m_canWiggleButton. m_rotSleepTime counts down to the next wiggle.
		/// </summary>
		protected bool m_canWiggleButton;
		protected float m_rotSleepTime;
	
		/// <summary>
		/// m_buttonRotOn is true while the wiggle amplitude m_buttonRotCoef ramps toward 1.
		/// m_buttonTick is the sine phase used by UpdateMatrix.
		/// </summary>
		protected bool m_buttonRotOn;
		protected float m_buttonRotCoef;
		protected float m_buttonTick;


		//////////////////////////
		// Constructor
		/////////////////////////
		public LevelSelectButtonPanel()
		{
			m_pButton = null;
			m_pText = null;
			for(int i=0;i<3;i++)
			{
				m_pStar[i] = null;
			}
			m_packIndex = 0;
			m_levelIndex = 0;

			m_move = false;
			m_positionFrom.Set(0,0,0);
			m_positionTo.Set(0,0,0);
			m_sizeFrom = 0;
			m_sizeTo = 0;
			m_moveTime = 0;
			m_moveTimeMax = 0;
			m_waitTime = 0;

			m_canWiggleButton = false;
			// First wait: when the first Rand exceeds 0.5, the delay is a second Rand scaled by 5;
			// otherwise it is zero, so the first counting Update can start a wiggle.
			if(OEMaths.Rand() > 0.5f) m_rotSleepTime = OEMaths.Rand() * 5.0f; else m_rotSleepTime = 0;
			
			m_buttonRotOn = false;
			m_buttonRotCoef = 0;
			m_buttonTick = 0;
		}

		//////////////////////////
		// Destructor
		/////////////////////////
		public override void Dispose()
		{
			// Each object is destroyed once and its field nulled, so a repeated Dispose skips it;
			// base.Dispose runs last.
			if(m_pButton != null)
			{
				MelbeTor.Engine.ObjectDestroy(m_pButton);
				m_pButton = null;
			}
			if(m_pText != null)
			{
				MelbeTor.Engine.ObjectDestroy(m_pText);
				m_pText = null;
			}
			for(int i=0;i<3;i++)
			{
				if(m_pStar[i] != null)
				{
					MelbeTor.Engine.ObjectDestroy(m_pStar[i]);
					m_pStar[i] = null;
				}
			}
			base.Dispose();
		}

		//////////////////////////
		// Methods
		/////////////////////////
		public virtual void Create(int packIndex, int levelIndex, bool showStars)
        {
	        // Create can be called again: every block below spawns only into a null field, so
	        // existing objects keep their first look. showStars also picks 1.0 or 0.5 alpha;
	        // LevelSelectPartPanel passes whether the part is unlocked.
	        float scaleFactor = GameUtils.GetScreenScaleFactor();
				
	        m_packIndex = packIndex;
	        m_levelIndex = levelIndex;
	        float size_x,size_y;
	        int texRegion,texRegionPressed;
        	
	        string strText = new string(new char[128]);
	        if(m_pButton == null)
	        {
		        size_x = 48.0f * scaleFactor;
		        size_y = 48.0f * scaleFactor;
	        	
		        m_pButton = MelbeTor.Engine.ObjectSpawnSpriteBtn(null,eObjectCategory.UI,6,0,null,0);
		        // Texture region pair chosen by pack: packs 2 and 5 share one pair, pack 3 has its
		        // own, and every other pack uses the default pair.
		        if(m_packIndex == 2 || m_packIndex == 5)
		        {
			        texRegion = 121;
			        texRegionPressed = 122;
		        }
		        else if(m_packIndex == 3)
		        {
			        texRegion = 123;
			        texRegionPressed = 124;
		        }
		        else	// default
		        {
			        texRegion = 73;	// normal
			        texRegionPressed = 79; // selected
		        }
                m_pButton.SetNormalTexture(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UICommon), texRegion);
		        m_pButton.SetSelectedTexture(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UICommon), texRegionPressed);
		        m_pButton.SetSize(size_x,size_y);
		        m_pButton.SetApplyHalfTexelFix(true);
		        m_pButton.SetAutoSizeToRegion(false);

		        if(showStars == true)
		        m_pButton.SetAlpha(1.0f);
		        else
		        m_pButton.SetAlpha(0.5f);
		        
	        }
	        if(m_pText == null)
	        {
		        // For example, levelIndex 0 is labelled "1".
		        strText = string.Format("{0:D}",m_levelIndex+1);
	        			
		        m_pText = MelbeTor.Engine.ObjectSpawnText(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UIFont),eObjectCategory.UI,6);
		        m_pText.SetText(strText);
		        m_pText.SetJustification(eTextJustifyType.Centre);
		        if(showStars == true)
		        m_pText.SetAlpha(1.0f);
		        else
		        m_pText.SetAlpha(0.5f);
		
		        GameUtils.ApplyGameObjectTextToScaleFactor(m_pText,1.0f);

	        }
	        int starNr,d;
	        if(showStars == true)
	        {
		        starNr = 0;
		        // With no game manager, starNr stays 0, so all three slots get the unearned
		        // region.
		        if(Globals.g_pGameManager != null)
		        {
			        starNr = Globals.g_pGameManager.NumOfStarsUnlockedInPackLevel(m_packIndex,m_levelIndex);
		        }

		        for(d=0;d<3;d++)
		        {
			        if(m_pStar[d] == null)
			        {
				        size_x = 24.0f * scaleFactor;
				        size_y = 24.0f * scaleFactor;
                        m_pStar[d] = MelbeTor.Engine.ObjectSpawnSprite(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UICommon), eObjectCategory.UI, GameDefines.LAYER_UI_FRAMES3, 0);
				        m_pStar[d].SetSize(size_x,size_y);
				        m_pStar[d].SetApplyHalfTexelFix(true);
				        // starNr counts down once per spawned star. With 2 stars: d0 gets region
				        // 15 (starNr becomes 1), d1 gets 15 (becomes 0) and d2 gets 16.
				        if(starNr > 0)
				        {
							m_pStar[d].SetDisplayedRegion(15,true);
							GameUtils.ApplyGameObjectSpriteToScaleFactor(m_pStar[d],15,1);
				        }
                        else
                        {
							m_pStar[d].SetDisplayedRegion(16,true);
							GameUtils.ApplyGameObjectSpriteToScaleFactor(m_pStar[d], 16,1);
				        }
				        starNr--;
			        }
		        }
	        }
	        // add wiggle anim trigger
	        int partIndex = Globals.g_pGameManager.GetPartFromPackLevelIndex(m_packIndex,m_levelIndex);
	        // The wiggle is enabled only when the part holding this level is unplayed. Nothing in
	        // this class sets it back to false.
	        if(Globals.g_pGameManager.IsPackPartUnplayed(m_packIndex,partIndex))
	        m_canWiggleButton = true;


        }
		public override void Update(float TElapse)
		{
			if(m_move == true)
			{
				// Nothing is interpolated until the delay has run out. For example, a 0.3 s wait
				// followed by a 0.5 s move ends about 0.8 s after MoveTo.
				if(m_waitTime > 0)
				{
					m_waitTime -= TElapse;
					// Clamped to exactly 0 so the equality test below passes on the same frame.
					if(m_waitTime <= 0) m_waitTime = 0;
				}

				if(m_waitTime == 0)
				{
					m_moveTime += TElapse;
					// Overshoot is clamped, so the last frame lands exactly on m_positionTo and
					// m_sizeTo.
					if(m_moveTime > m_moveTimeMax)
					{
						m_moveTime = m_moveTimeMax;
						m_move = false;
					}
					float coef = 0;
					// Linear blend. With m_moveTimeMax 0.5, after 0.25 s coef is 0.5 and both
					// position and size sit halfway. A zero duration leaves coef at 0.
					if(m_moveTimeMax > 0) coef = m_moveTime / m_moveTimeMax;

					OEVector3 pos = new OEVector3();
					pos = m_positionFrom + (m_positionTo - m_positionFrom) * coef;
			
					float size = m_sizeFrom + (m_sizeTo - m_sizeFrom) * coef;

					// Scale and position are written straight into m_mat, the panel matrix that
					// UpdateMatrix composes every child with.
					OEMaths.Matrix43_ComputeScale(ref m_mat, size, size, 0);
					OEMaths.Matrix43_SetPosition(ref m_mat, pos);
			
				}

				// m_update is set on every moving frame, including the wait phase.
				m_update = true;
			}

			if(m_canWiggleButton == true)
			{
				// Envelope: the amplitude rises 1 per second to 1 while the wiggle is on, then
				// falls 0.5 per second, taking 2 s to reach 0. SetUpdate is requested only while
				// the amplitude is changing or above zero.
				if(m_buttonRotOn == true)
				{
					m_buttonRotCoef += TElapse;
					if( m_buttonRotCoef >= 1)
					{
						m_buttonRotCoef = 1;
						m_buttonRotOn = false;
					}
					SetUpdate();
				}
				else
				{
					if(m_buttonRotCoef > 0)
					{
						SetUpdate();
					}
					m_buttonRotCoef -= TElapse * 0.5f;
					if(m_buttonRotCoef <= 0)
					{
						m_buttonRotCoef = 0;
					}
				}
				// The sine phase advances 16 per second, whether or not the wiggle is active.
				m_buttonTick += TElapse * 16;

				// The sleep timer runs only while the amplitude is not ramping up, so it also runs
				// during the decay. On expiry it restarts at 4 plus Rand scaled by 10, and phase
				// and amplitude reset to 0.
				if(m_buttonRotOn == false)
				{
					m_rotSleepTime -= TElapse;
					if(m_rotSleepTime <= 0)
					{
						m_rotSleepTime = 4 + OEMaths.Rand() * 10;
						m_buttonRotOn = true;
						m_buttonTick = 0;
						m_buttonRotCoef = 0;
					}
				}
			}
			base.Update(TElapse);
		}
		/// <summary>
		/// Each child gets localMat multiplied by m_mat. Because localMat is never reset between
		/// children, the button's wiggle rotation also carries over to the text and stars.
		/// </summary>
		public override void UpdateMatrix()
		{
            float scaleFactor = GameUtils.GetScreenScaleFactor();
            OEVector3 pos = new OEVector3();
            pos.Set(0, 0, 0);
            OEMatrix43 localMat = new OEMatrix43();

            OEMaths.Matrix43_SetIdentity(ref localMat);

            if (m_pButton != null)
            {
                float rot = 0;
                if (m_canWiggleButton == true)
                {
                    // Peak rotation is 0.06 times the amplitude. Even-indexed levels flip the
                    // sign, so neighbouring buttons swing in opposite directions.
                    rot = OEMaths.Sin(m_buttonTick) * (m_buttonRotCoef * 0.06f);
                    if ((m_levelIndex % 2) == 0)
                    {
                        rot *= -1;
                    }
                    OEMaths.Matrix43_RotateZ(ref localMat, rot);

                }
                OEMaths.Matrix43_SetPosition(ref localMat, pos);
                Utils.Matrix43_MultMatrix43(m_pButton, localMat, m_mat);
            }

            if (m_pText != null)
            {
                // The text sits on the button centre, shifted in y by LEVEL_BUTTON_TEXT_CENTER_Y
                // and scaled by scaleFactor.
                pos.y += (GameDefines.LEVEL_BUTTON_TEXT_CENTER_Y * scaleFactor);
                OEMaths.Matrix43_SetPosition(ref localMat, pos);
                Utils.Matrix43_MultMatrix43(m_pText, localMat, m_mat);
            }

            // Stars start from the button's lower-left corner plus an offset. Star i sits i steps
            // of (star width + spacing) * scaleFactor to the right.
            pos.x = (GameDefines.LEVEL_SELECT_PANEL_LEVEL_BTN_WIDTH * (-0.5f) + GameDefines.LEVEL_BUTTON_STAR_X_OFFSET) * scaleFactor;
            pos.y = (GameDefines.LEVEL_SELECT_PANEL_LEVEL_BTN_HEIGHT * (-0.5f) + GameDefines.LEVEL_BUTTON_STAR_Y_OFFSET) * scaleFactor;

            for (int i = 0; i < 3; i++)
            {
                if (m_pStar[i] != null)
                {
                    OEMaths.Matrix43_SetPosition(ref localMat, pos);
                    Utils.Matrix43_MultMatrix43(m_pStar[i], localMat, m_mat);
                }
                pos.x += (GameDefines.LEVEL_SELECT_PANEL_LEVEL_STAR_WIDTH + GameDefines.LEVEL_BUTTON_STAR_X_SPACING) * scaleFactor;

            }
		}
		/// <summary>
		/// The owning panel forwards every press to every button, so this comparison keeps the
		/// others from reacting.
		/// </summary>
		public override void TouchBtnPressed(GameObjectSpriteBtn pBtn)
		{
			if(pBtn == m_pButton)
			{
		        OEVector3 buttonPos = new OEVector3();
		        buttonPos = GetPosition();
       		
		        // An unlocked level builds a LevelConfig carrying the file path and a fade
		        // position taken from this panel's position, then switches the game state to it.
		        if(m_packIndex >= 0 && m_levelIndex >= 0)
		        {
			        if(Globals.g_pGameManager != null)
			        {
				        if(Globals.g_pGameManager.IsLevelUnlocked(m_packIndex,m_levelIndex) == true)
				        {
					        LevelConfig config = new LevelConfig();
					        config.packIndex = m_packIndex;
					        config.levelIndex = m_levelIndex;
					        Globals.g_pGameManager.GetLevelPath(m_packIndex,m_levelIndex,out config.filePath);
					        config.fadePosition.x = buttonPos.x;
					        config.fadePosition.y = buttonPos.y;
					        Globals.g_pGameManager.SetStateLevel(config);
				        }
				        else
				        {
        					
					        // inform player that this level is yet to be unlocked
					        MessageScreen pMS = Globals.g_pGameManager.GetMessageScreen();
	
					        MessageDialogTexts texts = new MessageDialogTexts();
					        string text = new string(new char[128]);
        					
					        int part = Globals.g_pGameManager.GetPartFromPackLevelIndex(m_packIndex,m_levelIndex);
					        // The locked dialog appears only for parts 0 to 3. Its wording is
					        // fixed, and a locked level also logs an IAP event with "PRESS" and
					        // "LEVEL".
					        if(part >= 0 && part < 4)
					        {
						        int neededStars = GameDefines.g_gamePackList.list[m_packIndex].partInfo[part].numStarsToUnlock;

						        text = string.Format("Sorry pal, you need more stars to play this level. Come back later when I've dug up some more for ya!");
						        texts.textCount = 1;
						        texts.text[0] = string.Format("{0}",text);

						        if(pMS != null)
						        {
							        pMS.AddDialog(0,0,texts,MessageCharType.Left,101,false,true,false);
						        }

						        LogisticManager pLog = Globals.g_pGameManager.GetLogisticManager();
						        if(pLog != null)
						        {
							        pLog.LogEventParam(LogisticType.IAP,"PRESS","LEVEL");
						        }
        						
					        }
				        }
			        }
		        }
		        else
		        {
			        OEUtils.Log("LevelSelectButtonPanel: Invalid pack level indexes!");
                }

		        // The UI sound plays on every press of this button, whether locked, unlocked or
		        // invalid.
		        CommonSoundManager pMan = Globals.g_pGameManager.GetCommonSoundManager();
		        if(pMan != null)
		        {
			        pMan.Play(CommonSoundType.UIButton);
		        }

			}
		}
		/// <summary>
		/// Only stores the values and resets the timer; the motion itself happens in later Update
		/// calls.
		/// </summary>
		public void MoveTo(OEVector3 pPositionFrom, OEVector3 pPositionTo, float sizeFrom, float sizeTo, float moveTimeMax, float waitTime)
		{
			m_move = true;
			m_positionFrom = pPositionFrom;
			m_positionTo = pPositionTo;
			m_sizeTo = sizeTo;
			m_sizeFrom = sizeFrom;
			m_moveTime = 0;
			m_moveTimeMax = moveTimeMax;
			m_waitTime = waitTime;
		}
	};

}

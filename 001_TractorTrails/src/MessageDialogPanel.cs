/*
 * Runs a dialog panel that slides in, fades its parts in, types each page of text out a few
 * characters at a time, and reacts to taps and to its buttons. Create spawns the five text lines,
 * the character sprite and the yes, no and next buttons. Setup then takes a MessageDialogInfo,
 * chooses which parts are visible and loads the first page through GetNextDialogText, and Show
 * starts the slide. Update runs the delay, the 0.2 second slide and fade, and the typing.
 * UpdateMatrix places every child and rebuilds the frame geometry that IsInsideFrames hit-tests.
 * Taps and the next button go through MoveToNextState, which finishes the typing, turns the page
 * or hides; yes and no run an action chosen by the dialog ID.
 */
using System;
using GarnoLio;
using Sce.PlayStation.Core;

namespace TractorTrails
{
    public class MessageDialogPanel : MessagePanel
    {
        protected GameObjectSpriteBtn m_pClose = null;
		protected GameObjectSprite m_pCharacter = null;
        /// <summary>
        /// One text object per wrapped line, so a page shows at most five lines.
        /// </summary>
        protected GameObjectText[] m_pMessageText = new GameObjectText[5];
		protected GameObjectSpriteBtn m_pNextButton = null, m_pYesButton = null, m_pNoButton = null;

		/// <summary>
		/// Seconds Update waits after Show before the slide starts; Setup copies it from the info.
		/// </summary>
		protected float m_delayTime = 0.0f;
        public bool m_show = false;
        /// <summary>
        /// Slide progress in seconds, from 0 to 0.2. Update clamps it to exactly 0.2f, which is
        /// what lets the equality test that starts typing succeed.
        /// </summary>
        public float m_showTime = 0.0f;
        /// <summary>
        /// Slide endpoints, set by Setup from the parent's width and the screen scale.
        /// </summary>
        protected OEVector3 m_moveFrom = new OEVector3(), m_moveTo = new OEVector3();
        protected float m_alpha = 0.0f;

        /// <summary>
        /// Frame mesh: 108 floats are 54 vertices of (x, y), and 216 floats are the same 54
        /// vertices as RGBA. UpdateMatrix fills them and IsInsideFrames reads the vertices back for
        /// hit-testing.
        /// </summary>
        protected float[] m_frameVerts = new float[108], m_frameTexCoords = new float[108], m_frameTexColor = new float[216];
        private GfxFrame m_pGfxFrame = new GfxFrame();

		protected MessageDialogInfo m_info = new MessageDialogInfo();
		/// <summary>
		/// Full wrapped lines of the current page, kept here while the visible text objects are
		/// emptied and refilled a few characters at a time.
		/// </summary>
		protected string[] m_tempText = new string[5];
		/// <summary>
		/// Number of pages of m_info.dialog already loaded; HasNextText compares it with textCount.
		/// </summary>
		protected int m_dialogTextCount = 0;

		protected float m_charUpdateTime = 0.0f;
		/// <summary>
		/// Typing cursor: m_charUpdateIdx is the character position inside line m_charUpdateLine,
		/// and m_charUpdateLineMax is the number of non-empty lines on the current page.
		/// </summary>
		protected int m_charUpdateIdx = 0, m_charUpdateLine = 0, m_charUpdateLineMax = 0;

		/// <summary>
		/// Leaves every engine object null; they exist only after Create, and GetNextDialogText
		/// reads the text objects without null checks.
		/// </summary>
		public MessageDialogPanel()
        {
            m_pClose = null;
			m_pCharacter = null;
            for (int i = 0; i < 5; i++)
            {
                m_pMessageText[i] = null;
            }
			m_pYesButton = null;
			m_pNoButton = null;
			m_pNextButton = null;

            for (int i = 0; i < 108; ++i)
            {
                m_frameVerts[i] = 0.0f;
            }

            for (int i = 0; i < 108; ++i)
            {
                m_frameTexCoords[i] = 0.0f;
            }

			m_delayTime = 0.0f;
            m_show = false;
            m_showTime = 0.0f;

            m_moveFrom.Set(0.0f, 0.0f, 0.0f);
            m_moveTo.Set(0.0f, 0.0f, 0.0f);

            m_alpha = 0.0f;

            for (int i = 0; i < 5; i++)
            {
                m_tempText[i] = String.Format("{0}", "");
            }
            m_dialogTextCount = 0;
            m_charUpdateTime = 0.0f;
            m_charUpdateIdx = 0;
            m_charUpdateLine = 0;
            m_charUpdateLineMax = 0;
        }

        /// <summary>
        /// Destroys each spawned engine object and nulls its field, so a second call skips objects
        /// already destroyed, then disposes the base panel.
        /// </summary>
        override public void Dispose()
        {
            if (m_pClose != null)
            {
                MelbeTor.Engine.ObjectDestroy(m_pClose);
                m_pClose = null;
            }
			if (m_pCharacter != null)
            {
                MelbeTor.Engine.ObjectDestroy(m_pCharacter);
                m_pCharacter = null;
            }
            for (int i = 0; i < 5; i++)
            {
                if (m_pMessageText[i] != null)
                {
                    MelbeTor.Engine.ObjectDestroy(m_pMessageText[i]);
                    m_pMessageText[i] = null;
                }
            }
			if (m_pYesButton != null)
            {
                MelbeTor.Engine.ObjectDestroy(m_pYesButton);
                m_pYesButton = null;
            }
			if (m_pNoButton != null)
            {
                MelbeTor.Engine.ObjectDestroy(m_pNoButton);
                m_pNoButton = null;
            }
			if (m_pNextButton != null)
            {
                MelbeTor.Engine.ObjectDestroy(m_pNextButton);
                m_pNextButton = null;
            }
            base.Dispose();
        }

        /// <summary>
        /// Returns without spawning anything if the game manager or its game data is missing. Each
        /// object is spawned only while its field is null, so calling Create again does not
        /// duplicate objects.
        /// </summary>
        override public void Create()
        {
            if (Globals.g_pGameManager == null)
            {
                return;
            }

            GameData gameData = Globals.g_pGameManager.GetGameData();
            if (gameData == null)
            {
                return;
            }

            // text-1

            for (int i = 0; i < 5; i++)
            {
                if (m_pMessageText[i] == null)
                {
                    // Left-justified font text on the dialog layer, scaled to 0.95 of the screen
                    // scale factor.
                    m_pMessageText[i] = MelbeTor.Engine.ObjectSpawnText(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UIFont), eObjectCategory.UI, GameDefines.LAYER_UI_DIALOG);
                    m_pMessageText[i].SetJustification(eTextJustifyType.Left);
                    GameUtils.ApplyGameObjectTextToScaleFactor(m_pMessageText[i], 0.95f);
                }
            }

            // sprite-1

			if (m_pCharacter == null)
            {
                m_pCharacter = MelbeTor.Engine.ObjectSpawnSprite(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UICommon), eObjectCategory.UI, GameDefines.LAYER_UI_DIALOG, 0);
                m_pCharacter.SetApplyHalfTexelFix(true);
			}

            // sprite-2

			if (m_pYesButton == null)
            {
                m_pYesButton = MelbeTor.Engine.ObjectSpawnSpriteBtn(null, eObjectCategory.UI, GameDefines.LAYER_UI_DIALOG, 0, null, 0);
                // Each button takes a normal and a selected region of the common UI texture and is
                // sized from its normal region.
                m_pYesButton.SetNormalTexture(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UICommon), 102);
                m_pYesButton.SetSelectedTexture(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UICommon), 103);
                m_pYesButton.SetAutoSizeToRegion(false);
                GameUtils.ApplyGameObjectSpriteToScaleFactor(m_pYesButton, 102, 1.0f);
            }

			if (m_pNoButton == null)
            {
                m_pNoButton = MelbeTor.Engine.ObjectSpawnSpriteBtn(null, eObjectCategory.UI, GameDefines.LAYER_UI_DIALOG, 0, null, 0);
                m_pNoButton.SetNormalTexture(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UICommon), 104);
                m_pNoButton.SetSelectedTexture(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UICommon), 105);
                m_pNoButton.SetAutoSizeToRegion(false);
                GameUtils.ApplyGameObjectSpriteToScaleFactor(m_pNoButton, 104, 1.0f);
			}

			if (m_pNextButton == null)
            {
                m_pNextButton = MelbeTor.Engine.ObjectSpawnSpriteBtn(null, eObjectCategory.UI, GameDefines.LAYER_UI_DIALOG, 0, null, 0);
                m_pNextButton.SetNormalTexture(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UICommon), 108);
                m_pNextButton.SetSelectedTexture(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UICommon), 109);
                // Starts transparent; Setup raises it only for pages that allow moving on.
                m_pNextButton.SetAlpha(0.0f);
                m_pNextButton.SetAutoSizeToRegion(false);
                GameUtils.ApplyGameObjectSpriteToScaleFactor(m_pNextButton, 108, 1.0f * 1);
			}
        }

		/// <summary>
		/// Only moves the children while the slide is in progress; once it reaches 0.2 seconds it
		/// drives the typing instead.
		/// </summary>
		override public void Update(float TElapse)
		{
			bool updateMatrix = false;
			if (m_show == true)
			{
				// The delay is used up before the slide starts. Any time left over in that frame
				// is not carried into m_showTime.
				if (m_delayTime > 0.0f)
				{
                    m_delayTime -= TElapse;
					if (m_delayTime <= 0.0f)
					{
                        m_delayTime = 0.0f;
					}
				}
				else if (m_showTime < 0.2f)
				{
                    m_showTime += TElapse;
                    if (m_showTime >= 0.2f)
                    {
                        m_showTime = 0.2f;
					}
					updateMatrix = true;
				}
			}
			else
			{
				// When hidden, the same 0.2 second ramp runs backwards, sliding the panel back out
				// and fading it.
				if (m_showTime > 0.0f)
				{
                    m_showTime -= TElapse;
                    if (m_showTime <= 0.0f)
					{
						m_showTime = 0.0f;
					}
					updateMatrix = true;
				}
			}
			if (updateMatrix == true)
			{
                // Progress from 0 to 1 across the slide; for example, m_showTime 0.1 gives time
                // 0.5, so every visible child is drawn at half alpha.
                float time = m_showTime / 0.2f;

                // position
                OEVector3 pos = new OEVector3();
                // Passes elapsed time, duration, start and distance. With scale 1, y moves from
                // -64 through 0 at the halfway point to 64.
                pos.x = Utils.QuadEaseInOutTween(m_showTime, 0.2f, m_moveFrom.x, m_moveTo.x - m_moveFrom.x);
                pos.y = Utils.QuadEaseInOutTween(m_showTime, 0.2f, m_moveFrom.y, m_moveTo.y - m_moveFrom.y);
                pos.z = 0.0f;
                SetPosition(pos);

                // alpha
                m_alpha = time;

				// A negative charRegion means the page has no character, so the character stays at
				// the zero alpha Setup gave it.
				if (m_info.charRegion > -1)
				{
					if (m_pCharacter != null)
					{
						m_pCharacter.SetAlpha(m_alpha);
					}
				}

                for (int i = 0; i < 5; i++)
                {
                    if (m_pMessageText[i] != null)
                    {
                        m_pMessageText[i].SetAlpha(m_alpha);
                    }
                }

                // Question pages fade only yes and no; other pages fade next and close only when
                // the info allows them, matching the choice made in Setup.
                if (m_info.showQuestion == true)
                {
					if (m_pYesButton != null)
					{
						m_pYesButton.SetAlpha(m_alpha);
					}
					if (m_pNoButton != null)
					{
						m_pNoButton.SetAlpha(m_alpha);
					}
				}
				else
				{
					if (m_info.canNext == true)
					{
						if (m_pNextButton != null)
						{
							m_pNextButton.SetAlpha(m_alpha);
						}
					}
					if (m_info.canClose == true)
					{
						if (m_pClose != null)
						{
							m_pClose.SetAlpha(m_alpha);
						}
					}
				}
			}
            // Runs after SetPosition so the base panel sees the new position in the same frame.
            base.Update(TElapse);

			// Typing starts only once the slide is complete and stops for good while the panel
			// slides out.
			if (m_showTime == 0.2f)
			{
				m_charUpdateTime -= TElapse;
				if (m_charUpdateTime <= 0.0f)
				{
					// Rearms the timer, but only one tick can run per Update, so at any frame time
					// of 5 ms or more the text advances every frame.
					m_charUpdateTime = 0.005f;

					// update character
					if (m_charUpdateLine < m_charUpdateLineMax)
					{
						// Reveals up to three characters per tick; a 30-character line takes 10
						// ticks. Extra calls past the end of the line do nothing.
						UpdateCharLine();
						UpdateCharLine();
						UpdateCharLine();

						int textLength = Convert.ToString(m_tempText[m_charUpdateLine]).Length;
						// When the line is fully shown, the cursor moves to the start of the next
						// line.
						if (m_charUpdateIdx >= textLength)
						{
							m_charUpdateIdx = 0;
							m_charUpdateLine++;

							// done
							if (m_charUpdateLine >= m_charUpdateLineMax)
							{
								// Logs a READ event once, when the last line of a page finishes
								// typing on its own; pages finished by a skip log SKIP in
								// MoveToNextState instead.
								LogisticManager logisticManag = Globals.g_pGameManager.GetLogisticManager();
								if (logisticManag != null)
								{
									logisticManag.LogEventParam(LogisticType.Dialog, "TYPE", "READ");

									string msg = new string(new char[16]);
									// The dialog ID is logged as a plain decimal string, for
									// example 47 becomes "47".
									msg = String.Format("{0:D}", m_info.ID);
									logisticManag.LogEventParam(LogisticType.Dialog, "READ", msg);
								}
							}
						}
					}
				}
			}
        }

        /// <summary>
        /// Draws the frame mesh that UpdateMatrix last built.
        /// </summary>
        override public void DrawFrame()
        {
            if (m_pGfxFrame != null)
            {
                m_pGfxFrame.Draw();
            }
        }

        /// <summary>
        /// While a question is shown, taps are ignored, so only the yes and no buttons can close
        /// the dialog.
        /// </summary>
        override public void TouchRemoved(int index, OEVector2 pPos)
        {
			if (m_info.showQuestion == true)
			{
				return;
			}

            // Only a release inside the frame's bounding box advances the dialog.
            if (IsInsideFrames(pPos) == true)
            {
                MoveToNextState();
                // Dialog 47 is also recorded as played whenever a tap inside the frame advances
                // it.
                if (m_info.ID == 47)
                {
                    GameData gameData = Globals.g_pGameManager.GetGameData();
                    if (gameData != null)
                    {
						gameData.dialogPlayed[47] = true;
                    }
				}
            }
        }

        /// <summary>
        /// The next button advances the dialog on any page. Yes and no are handled only while a
        /// question is shown.
        /// </summary>
        override public void TouchBtnPressed(GameObjectSpriteBtn pBtn)
        {
            if (pBtn != m_pClose)
            {
                if (pBtn == m_pNextButton)
                {
                    MoveToNextState();
                }
			}

			if (m_info.showQuestion == true)
			{
                bool hide = false;
                if (pBtn == m_pYesButton)
                {
                    // IDs 13 and 20 to 22 are tested by separate ifs, so none of them blocks the
                    // checks that follow.
                    if ( m_info.ID == 13 )
                    {
                        // new item unlocked, go to shop
                        if (Globals.g_pGameManager != null)
                        {
                            FrontendConfig config = new FrontendConfig();

                            // The forward target is set only when a level config exists; otherwise
                            // the frontend opens with a default FrontendConfig.
                            LevelConfig levelConfig = Globals.g_pGameManager.GetLevelConfig();
                            if (levelConfig != null)
                            {
                                config.forwardType = FrontendForwardType.Shop;
                            }

                            Globals.g_pGameManager.SetStateFrontend(config);
                        }
                    }
					if ( m_info.ID == 20 )
					{
						if (Globals.g_pGameManager != null)
						{
							FrontendConfig config = new FrontendConfig();

							LevelConfig levelConfig = Globals.g_pGameManager.GetLevelConfig();
							if (levelConfig != null)
							{
								config.forwardType = FrontendForwardType.PackSelect;
                                config.packIndex = 2;
							}

							Globals.g_pGameManager.SetStateFrontend(config);
						}
					}
					if ( m_info.ID == 21 )
					{
						if (Globals.g_pGameManager != null)
						{
							FrontendConfig config = new FrontendConfig();

							LevelConfig levelConfig = Globals.g_pGameManager.GetLevelConfig();
							if (levelConfig != null)
							{
								config.forwardType = FrontendForwardType.PackSelect;
                                config.packIndex = 3;
                            }

							Globals.g_pGameManager.SetStateFrontend(config);
						}
					}
					if ( m_info.ID == 22 )
					{
						if (Globals.g_pGameManager != null)
						{
							FrontendConfig config = new FrontendConfig();

							LevelConfig levelConfig = Globals.g_pGameManager.GetLevelConfig();
							if (levelConfig != null)
							{
								config.forwardType = FrontendForwardType.PackSelect;
                                config.packIndex = 4;
                            }

							Globals.g_pGameManager.SetStateFrontend(config);
						}
					}
					// From here on the checks form one else-if chain, so at most one of IDs 23, 6,
					// 49, 7, 8, 9, 36, 37, 39 and 50 runs.
					if ( m_info.ID == 23 )
					{
						if (Globals.g_pGameManager != null)
						{
							FrontendConfig config = new FrontendConfig();

							LevelConfig levelConfig = Globals.g_pGameManager.GetLevelConfig();
							if (levelConfig != null)
							{
								config.forwardType = FrontendForwardType.PackSelect;
                                config.packIndex = 5;
                            }

							Globals.g_pGameManager.SetStateFrontend(config);
						}
					}
					else if (m_info.ID == 6 || m_info.ID == 49)
					{
                        IAPManager iapManag = Globals.g_pGameManager.GetIAPManager();
                        if (iapManag != null)
                        {
                            // Dialogs 6 and 49 both start the same purchase, index 3.
                            iapManag.ActivatePurchase(3);
                        }
					}
                    else if (m_info.ID == 7)
					{
                        // For IDs 7, 8, 9 and 36, the external action runs first and is then
                        // logged with YES under the matching event name.
                        System systemEvent = Globals.g_pGameManager.GetSystem();
						if (systemEvent != null)
						{
							systemEvent.LaunchStoreToGift();
						}

                        LogisticManager logisticManag = Globals.g_pGameManager.GetLogisticManager();
                        if (logisticManag != null)
                        {
                            logisticManag.LogEventParam(LogisticType.PackUI, "CONFIRM_GIFT", "YES");
                        }
                    }
                    else if (m_info.ID == 8)
                    {
						System systemEvent = Globals.g_pGameManager.GetSystem();
						if (systemEvent != null)
						{
							systemEvent.LaunchBrowser("http://www.twitter.com/examplestudio");
						}

						LogisticManager logisticManag = Globals.g_pGameManager.GetLogisticManager();
						if (logisticManag != null)
						{
							logisticManag.LogEventParam(LogisticType.AboutUI, "CONFIRM_TWITTER", "YES");
						}
                    }
                    else if (m_info.ID == 9)
                    {
						System systemEvent = Globals.g_pGameManager.GetSystem();
						if (systemEvent != null)
						{
							systemEvent.LaunchBrowser("http://www.facebook.com/examplestudio");
						}

						LogisticManager logisticManag = Globals.g_pGameManager.GetLogisticManager();
						if (logisticManag != null)
						{
							logisticManag.LogEventParam(LogisticType.AboutUI, "CONFIRM_FACEBOOK", "YES");
						}
                    }
                    else if (m_info.ID == 36)
					{
						System systemEvent = Globals.g_pGameManager.GetSystem();
						if (systemEvent != null)
						{
							systemEvent.LaunchBrowser("http://www.examplestudio.example");
						}

						LogisticManager logisticManag = Globals.g_pGameManager.GetLogisticManager();
						if (logisticManag != null)
						{
							logisticManag.LogEventParam(LogisticType.AboutUI, "CONFIRM_TELREBEX", "YES");
						}
					}
                    else if (m_info.ID == 37)
                    {
						// reset game data
                        GameData gameData = Globals.g_pGameManager.GetGameData();
						if (gameData != null)
						{
							// Saves the player name flag, the player ID, both mute settings and
							// the cloud flag, so that the reset keeps them.
							bool venusEnabled = gameData.hasPlayerName;
							string playerID = new string(new char[64]);
							playerID = String.Format("{0}", gameData.playerID);
							bool musicMute = gameData.musicMute;
							bool soundMute = gameData.soundMute;
							bool cloudEnabled = gameData.cloudEnabled;

                            // Init resets the game data. The saved fields are written back right
                            // after it, before anything is saved.
                            gameData.Init();

							gameData.hasPlayerName = venusEnabled;
							gameData.playerID = String.Format("{0}", playerID);
							gameData.musicMute = musicMute;
							gameData.soundMute = soundMute;
							gameData.cloudEnabled = cloudEnabled;

                            // Social data is reset as well, so it matches the wiped game data
                            // before Save writes both.
                            Social socialManag = Globals.g_pGameManager.GetSocial();
                            if (socialManag != null)
                            {
                                socialManag.InitData();
                            }

                            Globals.g_pGameManager.Save();
							// In the demo build, the saved data is read straight back after the
							// reset.
							if (GameDefines.DEBUG__DEMO == true)
							{
								Globals.g_pGameManager.Load();
							}
                        }

						// show main menu
						FrontendManager frontendManager = Globals.g_pFrontendManager;
						// Sends the player to the main screen after the reset, whether or not game
						// data was found.
						if (frontendManager != null)
						{
							frontendManager.ShowMainScreen();
						}

						LogisticManager logisticManag = Globals.g_pGameManager.GetLogisticManager();
						if (logisticManag != null)
						{
							logisticManag.LogEventParam(LogisticType.ProfileUI, "CONFIRM_RESET", "YES");
						}
                    }
                    else if (m_info.ID == 39)
                    {
						// go to cloud
						System systemEvent = Globals.g_pGameManager.GetSystem();
						if (systemEvent != null)
						{
							systemEvent.LaunchGCApp();
						}
                    }
					else if ( m_info.ID == 50 )
					{
						// terminate confirm
						LogisticManager logisticManag = Globals.g_pGameManager.GetLogisticManager();
						if (logisticManag != null)
						{
							logisticManag.LogEventParam(LogisticType.ProfileUI, "PRESS", "CONFIRM_TERMINATE");
						}
						// Logs the confirmation and then asks the engine to quit.
						AppMain.m_pEngine.RequestQuit();
					}
					// Every Yes press hides the panel, whatever the ID, and sets the flag that
					// plays the back sound.
					Hide();
					hide = true;
                }
                else if (pBtn == m_pNoButton)
                {
                    // No only logs a NO event for some IDs; every No press then hides the panel.
                    if (m_info.ID == 7)
					{
						LogisticManager logisticManag = Globals.g_pGameManager.GetLogisticManager();
						if (logisticManag != null)
						{
							logisticManag.LogEventParam(LogisticType.PackUI, "CONFIRM_GIFT", "NO");
						}
					}
					else if ( m_info.ID == 8 )
					{
						LogisticManager logisticManag = Globals.g_pGameManager.GetLogisticManager();
						if (logisticManag != null)
						{
							logisticManag.LogEventParam(LogisticType.AboutUI, "CONFIRM_TWITTER", "NO");
						}
					}
					else if ( m_info.ID == 9 )
					{
						LogisticManager logisticManag = Globals.g_pGameManager.GetLogisticManager();
						if (logisticManag != null)
						{
							logisticManag.LogEventParam(LogisticType.AboutUI, "CONFIRM_FACEBOOK", "NO");
						}
					}
					else if ( m_info.ID == 36 )
					{
						LogisticManager logisticManag = Globals.g_pGameManager.GetLogisticManager();
						if (logisticManag != null)
						{
							logisticManag.LogEventParam(LogisticType.AboutUI, "CONFIRM_TELREBEX", "NO");
						}
					}
					else if ( m_info.ID == 37 )
					{
						LogisticManager logisticManag = Globals.g_pGameManager.GetLogisticManager();
						if (logisticManag != null)
						{
							logisticManag.LogEventParam(LogisticType.ProfileUI, "CONFIRM_RESET", "NO");
						}
					}
					else if (m_info.ID == 38)
					{
						LogisticManager logisticManag = Globals.g_pGameManager.GetLogisticManager();
						if (logisticManag != null)
						{
							logisticManag.LogEventParam(LogisticType.ProfileUI, "CONFIRM_CLOUD", "NO");
						}
					}
					// Hide clears m_show only when the info allows moving on, so with canNext
					// false the panel stays up even after yes or no.
					Hide();
					hide = true;
				}

				// The back sound plays only after a yes or no press, not after the next button.
				if (hide == true)
				{
					CommonSoundManager commonSoundManag = Globals.g_pGameManager.GetCommonSoundManager();
					if (commonSoundManag != null)
					{
						commonSoundManag.Play(CommonSoundType.UIButtonBack);
					}
				}
			}
        }

        /// <summary>
        /// Positions every child relative to the panel matrix m_mat through one scratch matrix. It
        /// also rebuilds the frame mesh, so it must run before IsInsideFrames gives a useful
        /// answer.
        /// </summary>
        override public void UpdateMatrix()
        {
            float scaleFactor = GameUtils.GetScreenScaleFactor();
            OEVector3 pos = new OEVector3() { };
			pos.Set(0, 0, 0);

            OEMatrix43 mat = new OEMatrix43(true);
            OEMaths.Matrix43_SetIdentity(ref mat);

			// char

			if (m_pCharacter != null)
			{
				// The character sits left or right of centre by the same distance. For any other
				// charType, x stays 0.
				if (m_info.charType == MessageCharType.Left)
				{
					pos.x = -(OverlayMessageDefines.DIALOG_PANEL_CHAR_X * scaleFactor);
				}
				else if (m_info.charType == MessageCharType.Right)
				{
					pos.x = (OverlayMessageDefines.DIALOG_PANEL_CHAR_X * scaleFactor);
				}
				pos.y = (0.0f * scaleFactor);
				OEMaths.Matrix43_SetPosition(ref mat, pos);
				Utils.Matrix43_MultMatrix43(m_pCharacter, mat, ref m_mat);
			}

			// text

			if (m_info.charType == MessageCharType.Left || m_info.charType == MessageCharType.Right)
			{
				// With a character, text starts from the left edge; a left character pushes it a
				// further 100 scaled units right to clear the sprite.
				pos.x = -(OverlayMessageDefines.DIALOG_PANEL_TEXT_X * scaleFactor);
				if (m_info.charType == MessageCharType.Left)
				{
					pos.x += (100.0f * scaleFactor);
				}
			}
			else
			{
				pos.x = -(OverlayMessageDefines.DIALOG_PANEL_ALT_TEXT_X * scaleFactor);
			}
            pos.y = OverlayMessageDefines.DIALOG_PANEL_TEXT_Y * scaleFactor;
            for (int i = 0; i < 5; i++)
            {
                if (m_pMessageText[i] != null)
                {
                    OEMaths.Matrix43_SetPosition(ref mat, pos);
                    Utils.Matrix43_MultMatrix43(m_pMessageText[i], mat, ref m_mat);
                    pos.y -= 16.0f * scaleFactor;
                }
            }

			// yes-no

			if (m_pYesButton != null)
			{
				pos.x = OverlayMessageDefines.DIALOG_PANEL_ALT_BUTTON_X * scaleFactor;
				pos.y = OverlayMessageDefines.DIALOG_PANEL_ALT_BUTTON_Y * scaleFactor;
				OEMaths.Matrix43_SetPosition(ref mat, pos);
				Utils.Matrix43_MultMatrix43(m_pYesButton, mat, ref m_mat);
			}
			if (m_pNoButton != null)
			{
                // No is offset from the x Yes was just given. If Yes were missing, it would be
                // offset from the text x instead.
                pos.x += OverlayMessageDefines.DIALOG_PANEL_ALT_BUTTON_OFFSET_X * scaleFactor;
				OEMaths.Matrix43_SetPosition(ref mat, pos);
				Utils.Matrix43_MultMatrix43(m_pNoButton, mat, ref m_mat);
			}

			// next
			
			if (m_pNextButton != null)
			{
				// The next arrow's x follows the character side, while its y is the same for every
				// layout.
				if (m_info.charType == MessageCharType.Left)
				{
                    pos.x = OverlayMessageDefines.DIALOG_PANEL_LEFT_ARROW_X * scaleFactor;
				}
				else if (m_info.charType == MessageCharType.Right)
				{
                    pos.x = OverlayMessageDefines.DIALOG_PANEL_RIGHT_ARROW_X * scaleFactor;
				}
				else
				{
                    pos.x = OverlayMessageDefines.DIALOG_PANEL_ALT_ARROW_X * scaleFactor;
				}
                pos.y = OverlayMessageDefines.DIALOG_PANEL_ALT_ARROW_Y * scaleFactor;
				OEMaths.Matrix43_SetPosition(ref mat, pos);
				Utils.Matrix43_MultMatrix43(m_pNextButton, mat, ref m_mat);
			}
			
			OEVector2 pos2 = new OEVector2() { };
			// Frames for pages with a character use a different width constant; the height is the
			// same for all.
			if (m_info.charType == MessageCharType.Left || m_info.charType == MessageCharType.Right)
			{
                pos2.x = GameDefines.MESSAGE_PANEL_DIALOG_FRAME_CHAR_WIDTH * scaleFactor;
			}
			else
			{
                pos2.x = GameDefines.MESSAGE_PANEL_DIALOG_FRAME_WIDTH * scaleFactor;
			}
            pos2.y = GameDefines.MESSAGE_PANEL_DIALOG_FRAME_HEIGHT * scaleFactor;
			// A 32 by 32 scaled corner size for building the frame from texture region 107.
			OEVector2 size = new OEVector2(){ x = 32.0f * scaleFactor, y = 32.0f * scaleFactor };
            // Fills the 54 vertices and their texture coordinates that IsInsideFrames later reads.
            GameUtils.GenerateFrameVertsTexCoords(pos2, size, AssetDefines.Texture.UICommon, 107, ref m_frameVerts, ref m_frameTexCoords);
            // Sets all 54 vertex colours to opaque white; the fade is applied to the children, not
            // to the frame.
            for (int i = 0; i < 216; i += 4)
            {
                m_frameTexColor[i + 0] = 1.0f;
                m_frameTexColor[i + 1] = 1.0f;
                m_frameTexColor[i + 2] = 1.0f;
                m_frameTexColor[i + 3] = 1.0f;
            }

            m_pGfxFrame.SetVertices(m_frameVerts);
            m_pGfxFrame.SetTexCoords(m_frameTexCoords);
            m_pGfxFrame.SetTexColor(m_frameTexColor);
            m_pGfxFrame.SetDataTexture(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UICommon));
            // The frame uses the panel matrix directly, so it moves with the slide.
            m_pGfxFrame.SetMatrix43(m_mat);

            // close
			
			if (m_pClose != null)
			{
				// Left and right character layouts share one close x; any other layout uses the
				// second constant.
				if (m_info.charType == MessageCharType.Left)
				{
                    pos.x = -(OverlayMessageDefines.DIALOG_PANEL_ALT_FRAME_CLOSE_X * scaleFactor);
				}
				else if (m_info.charType == MessageCharType.Right)
				{
                    pos.x = -(OverlayMessageDefines.DIALOG_PANEL_ALT_FRAME_CLOSE_X * scaleFactor);
				}
				else
				{
                    pos.x = -(OverlayMessageDefines.DIALOG_PANEL_ALT2_FRAME_CLOSE_X * scaleFactor);
				}
                pos.y = OverlayMessageDefines.DIALOG_PANEL_ALT_FRAME_CLOSE_Y * scaleFactor;
				OEMaths.Matrix43_SetPosition(ref mat, pos);
				Utils.Matrix43_MultMatrix43(m_pClose, mat, ref m_mat);
			}
        }

        /// <summary>
        /// Must run after Create, because GetNextDialogText writes to the text objects without
        /// checking them. It resets the typing and page counters, applies the info's visibility
        /// rules, and places the panel at its slide start.
        /// </summary>
        public void Setup(MessageDialogInfo pInfo)
        {
            float scaleFactor = GameUtils.GetScreenScaleFactor();

            m_dialogTextCount = 0;
            m_charUpdateTime = 0.0f;
            m_charUpdateIdx = 0;
            m_charUpdateLine = 0;
            m_charUpdateLineMax = 0;

			m_delayTime = 0.0f;

            // The info is stored by reference and read again on every later tap, button press and
            // layout.
            m_info = pInfo;
            m_delayTime = m_info.delayTime;

			if (m_pCharacter != null)
			{
				if (m_info.charRegion > -1)
				{
					m_pCharacter.SetDisplayedRegion(m_info.charRegion, false);
					GameUtils.ApplyGameObjectSpriteToScaleFactor(m_pCharacter, m_info.charRegion, 1.0f * 1);
					m_pCharacter.SetAlpha(1.0f);
				}
				else
				{
					m_pCharacter.SetAlpha(0.0f);
				}
			}

            // A question page shows yes and no and hides next. Other pages show next and close
            // only when allowed; close is never spawned by Create, so its branch does nothing
            // until the field is set.
            if (m_info.showQuestion == true)
            {
				if (m_pYesButton != null)
				{
					m_pYesButton.SetAlpha(1.0f);
				}
				if (m_pNoButton != null)
				{
					m_pNoButton.SetAlpha(1.0f);
				}
				if (m_pNextButton != null)
				{
					m_pNextButton.SetAlpha(0.0f);
				}
			}
			else
			{
				if (m_pYesButton != null)
				{
					m_pYesButton.SetAlpha(0.0f);
				}
				if (m_pNoButton != null)
				{
					m_pNoButton.SetAlpha(0.0f);
				}
				if (m_info.canNext == true)
				{
					if (m_pNextButton != null)
					{
						m_pNextButton.SetAlpha(1.0f);
					}
				}
				if (m_info.canClose == true)
				{
					if (m_pClose != null)
					{
						m_pClose.SetAlpha(1.0f);
					}
				}
			}

            // The slide runs vertically at the parent's horizontal centre, from -64 to 64 scaled
            // units. Without a parent, the endpoints keep their earlier values, which start at
            // zero.
            if (m_pParent != null)
            {
                m_moveFrom.x = m_pParent.GetWidth() * 0.5f;
                m_moveFrom.y = -(64.0f * scaleFactor);
                m_moveTo.x = m_pParent.GetWidth() * 0.5f;
                m_moveTo.y = 64.0f * scaleFactor;
            }

            // Starts at the slide origin so the first frame after Show does not flash at the old
            // position.
            SetPosition(m_moveFrom);

            // Loads page one; its typing waits until Show and the slide have finished.
            GetNextDialogText();
        }

        /// <summary>
        /// Returns the stored info object itself.
        /// </summary>
        public MessageDialogInfo GetDialogInfo()
        {
            return m_info;
        }

        /// <summary>
        /// Hiding only starts the reverse slide; the objects and counters stay until the next
        /// Setup.
        /// </summary>
        public void Hide()
        {
			if (m_info.canNext == true)
			{
				m_show = false;
			}
        }

        /// <summary>
        /// Starts the delay and then the slide in Update; Setup should come first so the content is
        /// ready.
        /// </summary>
        public void Show()
        {
            m_show = true;
        }


        /// <summary>
        /// Puts every full line on screen at once and moves the typing cursor to line index 4 with
        /// the timer cleared.
        /// </summary>
        protected void DisplayAllTexts()
        {
            for (int i = 0; i < 5; i++)
            {
                if (m_pMessageText[i] != null)
                {
                    m_pMessageText[i].SetText(m_tempText[i]);
                }
            }

			m_charUpdateTime = 0.0f;
			m_charUpdateIdx = 0;
			m_charUpdateLine = 4;
        }

        /// <summary>
        /// True while pages remain in m_info.dialog beyond those already loaded.
        /// </summary>
        protected bool HasNextText()
        {
            if (m_dialogTextCount < m_info.dialog.textCount)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Loads the next page, up to textCount and never more than 8 pages. It wraps the text into
        /// the five lines, keeps them in m_tempText, blanks the visible lines so typing can refill
        /// them, and counts the pages.
        /// </summary>
        protected void GetNextDialogText()
        {
            float scaleFactor = GameUtils.GetScreenScaleFactor();

			if (m_dialogTextCount < m_info.dialog.textCount && m_dialogTextCount < 8)
			{
				// set text
				float MessageMaxWidth = 0.0f;
				if (m_info.charType == MessageCharType.Left || m_info.charType == MessageCharType.Right)
				{
					// With a character, the wrap width is 452 minus 100, that is 352 scaled units;
					// without one it is 468.
					MessageMaxWidth = 452.0f * scaleFactor;
					MessageMaxWidth -= 100.0f * scaleFactor; // have char
				}
				else
				{
                    MessageMaxWidth = 468.0f * scaleFactor;
				}

				// The localized page text is wrapped across the five text objects at the chosen
				// width.
				Utils.SetTextWithWidth(m_pMessageText, 5, MessageMaxWidth, GameUtils.MLT(m_info.dialog.text[m_dialogTextCount]));
				m_charUpdateLineMax = 0;
				for (int i = 0; i < 5; i++)
				{
					// Lines are read back after wrapping. Each non-empty one adds to the line
					// count the typing runs through; a page of three wrapped lines gives a count
					// of 3.
					m_tempText[i] = String.Format("{0}", m_pMessageText[i].GetText());
					m_pMessageText[i].SetText("");
					if (Convert.ToString(m_tempText[i]).Length > 0) // has line
					{
						m_charUpdateLineMax++;
					}
				}

                m_charUpdateTime = 0.005f;
                m_charUpdateLine = 0;

                m_dialogTextCount++;
            }
        }

        /// <summary>
        /// Hit-tests against the axis-aligned box around all frame vertices, transformed by the
        /// panel matrix. Before UpdateMatrix runs, every vertex is zero, so the box shrinks to a
        /// single point.
        /// </summary>
        protected bool IsInsideFrames(OEVector2 pPos)
        {
            // find min and max bounds of graph
            OEVector2 minBounds = new OEVector2() { x = float.MaxValue, y = float.MaxValue };
            OEVector2 maxBounds = new OEVector2() { x = float.MinValue, y = float.MinValue };
            // Steps through the 54 vertices as (x, y) pairs to grow the min and max bounds.
            for (int i = 0; i < 108; i += 2)
            {
                if (m_frameVerts[i] < minBounds.x)
                {
                    minBounds.x = m_frameVerts[i];
                }

                if (m_frameVerts[i] > maxBounds.x)
                {
                    maxBounds.x = m_frameVerts[i];
                }

                if (m_frameVerts[i + 1] < minBounds.y)
                {
                    minBounds.y = m_frameVerts[i + 1];
                }

                if (m_frameVerts[i + 1] > maxBounds.y)
                {
                    maxBounds.y = m_frameVerts[i + 1];
                }
            }

            // Only the two corners are transformed, which stays a correct box as long as m_mat
            // only translates or scales by positive amounts.
            OEMaths.Matrix43_ApplyVector2(m_mat, ref minBounds);
            OEMaths.Matrix43_ApplyVector2(m_mat, ref maxBounds);

			if (pPos.x >= minBounds.x && pPos.x <= maxBounds.x && pPos.y >= minBounds.y && pPos.y <= maxBounds.y)
			{
				return true;
			}
			return false;
        }

        /// <summary>
        /// The first tap or next press during typing reveals the whole page and logs a skip. Once
        /// typing is done, a press loads the next page, or hides the panel if there are no more.
        /// </summary>
        protected void MoveToNextState()
        {
            if (m_charUpdateLine < m_charUpdateLineMax)
            {
                DisplayAllTexts();

				LogisticManager logisticManag = Globals.g_pGameManager.GetLogisticManager();
				if (logisticManag != null)
				{
					logisticManag.LogEventParam(LogisticType.Dialog, "TYPE", "SKIP");

					string msg = new string(new char[16]);
					msg = String.Format("{0:D}", m_info.ID);
					logisticManag.LogEventParam(LogisticType.Dialog, "SKIP", msg);
				}
            }
            else
            {
                if (HasNextText() == true)
                {
                    GetNextDialogText();
                }
                else
                {
                	Hide();
                }
            }
        }

		/// <summary>
		/// Shows one more character of the current line, or does nothing once the line is complete.
		/// </summary>
		protected void UpdateCharLine() // per char
		{
			int textLength = Convert.ToString(m_tempText[m_charUpdateLine]).Length;
			if (m_charUpdateIdx < textLength)
			{
				// With the line "Hello" and cursor 2, the object shows "Hel" and the cursor moves
				// to 3.
				string str = String.Format("{0}", m_tempText[m_charUpdateLine].Substring(0, m_charUpdateIdx + 1));
				if (m_pMessageText[m_charUpdateLine] != null)
				{
					m_pMessageText[m_charUpdateLine].SetText(str);
				}

				m_charUpdateIdx++;
			}
		}

	}
}

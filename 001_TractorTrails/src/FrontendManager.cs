/*
 * Runs the frontend: it registers with the engine for updates and for UI drawing on every layer,
 * and passes update, draw and touch events on to a particle manager, a sun ray panel, the current
 * screen and a common overlay screen, in that order. Screens change in two steps: the Show methods
 * call SetNextScreen, which warns the current screen and starts its exit delay, and Update calls
 * ChangeScreen once that delay has run out. ChangeScreen disposes the old screen, creates the new
 * one under the root panel and starts an eased pan of the root; OnDidAppear follows when the pan
 * ends. The root panel only exists after Create, and ChangeScreen relies on it.
 */
using GarnoLio;

namespace TractorTrails
{
	// Owns the frontend screens, laid out on a grid of screen-sized cells; the root panel slides so the shown screen's cell fills the display
	public class FrontendManager : IExternalObject
	{
		public enum frontPageLocations
		{
			RightCenter = 1,
			BelowCenter = 2,
		}

		protected UIPanel				m_pRootPanel;
		protected CommonScreen			m_pCommonScreen;
		protected SunRayPanel			m_pSunRayPanel;
		protected ParticleManager		m_pParticleManager;

		protected FrontendScreen		m_pScreen;
		/// <summary>
		/// A non-null value means a change is pending; m_exitDelay counts down the old screen's
		/// exit delay until Update swaps.
		/// </summary>
		protected FrontendScreen		m_pNextScreen;
		protected float					m_exitDelay;

		/// <summary>
		/// True while the root pans towards m_panTo; cleared at the end of the pan, just before
		/// OnDidAppear is sent.
		/// </summary>
		protected bool					m_appearing;
		protected OEVector3				m_panFrom = new OEVector3();
		protected OEVector3				m_panTo = new OEVector3();
		protected float					m_panTime;
		protected float					m_panTimeMax;

		/// <summary>
		/// Read once in the constructor, so Dispose loops the same number of times as the
		/// registration loop.
		/// </summary>
		protected int					m_numOfLayers;

		public FrontendManager()
		{
			Globals.g_pFrontendManager = this;

			MelbeTor.Engine.RegisterExternalUpdateObject(this);
			m_numOfLayers = MelbeTor.Config.uiObjectsNumLayers;
			// Registers once per UI layer so that UIDraw is reached with each layer index.
			for (int i = 0; i < m_numOfLayers; i++)
			{
				MelbeTor.Engine.RegisterExternalDrawUIObject(this, i);
			}

			m_pRootPanel = null;
			m_pCommonScreen = null;
			m_pSunRayPanel = null;
			m_pParticleManager = null;
			m_pScreen = null;
			m_pNextScreen = null;
			m_exitDelay = 0.0f;
			m_appearing = false;
			m_panTime = 0.0f;
			m_panTimeMax = 0.0f;
		}

		public virtual void Dispose()
		{
			// screens first: their cloud panels kill their particles through GetParticleManager
			if (m_pScreen != null)
			{
				m_pScreen.Dispose();
				m_pScreen = null;
			}
			// The pending screen never had Create called, so it is dropped rather than disposed.
			m_pNextScreen = null;

			if (m_pSunRayPanel != null)
			{
				m_pSunRayPanel.Dispose();
				m_pSunRayPanel = null;
			}

			if (m_pCommonScreen != null)
			{
				m_pCommonScreen.Dispose();
				m_pCommonScreen = null;
			}

			if (m_pRootPanel != null)
			{
				m_pRootPanel.Dispose();
				m_pRootPanel = null;
			}

			if (m_pParticleManager != null)
			{
				m_pParticleManager.Dispose();
				m_pParticleManager = null;
			}

			MelbeTor.Engine.DeRegisterExternalUpdateObject(this);
			for (int i = 0; i < m_numOfLayers; i++)
			{
				MelbeTor.Engine.DeRegisterExternalDrawUIObject(this);
			}

			Globals.g_pFrontendManager = null;
		}

		public void Create(FrontendConfig pFrontendConfig)
		{
			OEConfig config = MelbeTor.Config;

			m_pParticleManager = new ParticleManager();
			m_pParticleManager.Create();

			m_pRootPanel = new UIPanel();
			m_pRootPanel.SetDimension(config.screenWidth, config.screenHeight);

			m_pSunRayPanel = new SunRayPanel();
			m_pSunRayPanel.SetParent(m_pRootPanel);
			m_pSunRayPanel.Create();

			m_pCommonScreen = new CommonScreen();
			m_pCommonScreen.SetDimension(config.screenWidth, config.screenHeight);
			m_pCommonScreen.Create();

			// Returning from a level can open pack select, level select or the shop straight away;
			// any other forward type opens the main screen.
			if (pFrontendConfig.forwardType == FrontendForwardType.PackSelect)
			{
				ShowPackSelectScreen(pFrontendConfig.packIndex);
			}
			else if (pFrontendConfig.forwardType == FrontendForwardType.LevelSelect)
			{
				ShowLevelSelectScreen(pFrontendConfig.packIndex);
			}
			else if (pFrontendConfig.forwardType == FrontendForwardType.Shop || pFrontendConfig.forwardType == FrontendForwardType.ShopIAP)
			{
				ShopScreen pShopScreen = new ShopScreen();
				if (pFrontendConfig.forwardType == FrontendForwardType.ShopIAP)
				{
					// Same shop screen, told to show its IAP panel when it appears.
					pShopScreen.SetShowIAPPanelOnAppear();
				}
				SetNextScreen(pShopScreen);
			}
			else
			{
				ShowMainScreen();
			}

			// No screen existed before, so SetNextScreen started no exit delay; the change happens
			// now, and pan false gives a zero-length pan that finishes on the first Update.
			ChangeScreen(false);
		}

		public override void Update(float TElapse)
		{
			if (m_pNextScreen != null)
			{
				// The old screen keeps running until its exit delay is used up; a delay of 0 swaps
				// on the next Update.
				m_exitDelay -= TElapse;
				if (m_exitDelay <= 0.0f)
				{
					ChangeScreen(true);
				}
			}

			if (m_appearing && m_pRootPanel != null)
			{
				m_panTime += TElapse;
				// A zero duration jumps straight to the end and avoids dividing by zero.
				float coef = (m_panTimeMax > 0.0f) ? m_panTime / m_panTimeMax : 1.0f;
				if (coef >= 1.0f)
				{
					coef = 1.0f;
				}

				OEVector3 pos = new OEVector3();
				// Eases x and y from m_panFrom to m_panTo as coef runs from 0 to 1; z is kept at
				// 0.
				pos.Set(Utils.QuadEaseInOutTween(coef, 1.0f, m_panFrom.x, m_panTo.x - m_panFrom.x), Utils.QuadEaseInOutTween(coef, 1.0f, m_panFrom.y, m_panTo.y - m_panFrom.y), 0.0f);
				m_pRootPanel.SetPosition(pos);
				m_pRootPanel.Update(TElapse);

				if (m_pScreen != null)
				{
					// Moving the root changes where every child ends up, so the screen and sun
					// rays are flagged to rebuild their matrices on their next update.
					m_pScreen.SetUpdate();
				}
				if (m_pSunRayPanel != null)
				{
					m_pSunRayPanel.SetUpdate();
				}

				// m_appearing is cleared first, so OnDidAppear reaches the screen only once per
				// change.
				if (coef >= 1.0f)
				{
					m_appearing = false;
					if (m_pScreen != null)
					{
						m_pScreen.OnDidAppear();
					}
				}
			}

			// Runs every frame, after any screen change and pan step above, so a new screen
			// updates in the frame it was created.
			if (m_pParticleManager != null)
			{
				m_pParticleManager.Update(TElapse);
			}

			if (m_pSunRayPanel != null)
			{
				m_pSunRayPanel.Update(TElapse);
			}

			if (m_pScreen != null)
			{
				m_pScreen.Update(TElapse);
			}

			if (m_pCommonScreen != null)
			{
				m_pCommonScreen.Update(TElapse);
			}
		}

		/// <summary>
		/// Drawn in the same order as Update, once per layer the engine asks for.
		/// </summary>
		public override void UIDraw(int layer)
		{
			if (m_pParticleManager != null)
			{
				m_pParticleManager.Draw2D(layer);
			}

			if (m_pSunRayPanel != null)
			{
				m_pSunRayPanel.UIDraw(layer);
			}

			if (m_pScreen != null)
			{
				m_pScreen.UIDraw(layer);
			}

			if (m_pCommonScreen != null)
			{
				m_pCommonScreen.UIDraw(layer);
			}
		}

		/// <summary>
		/// Both the current screen and the common screen get every touch; neither one stops it
		/// reaching the other.
		/// </summary>
		public override void TouchAdded(int index, OEVector2 pPos)
		{
			if (m_pScreen != null)
			{
				m_pScreen.TouchAdded(index, pPos);
			}
			if (m_pCommonScreen != null)
			{
				m_pCommonScreen.TouchAdded(index, pPos);
			}
		}

		public override void TouchMoved(int index, OEVector2 pFrom, OEVector2 pTo)
		{
			if (m_pScreen != null)
			{
				m_pScreen.TouchMoved(index, pFrom, pTo);
			}
			if (m_pCommonScreen != null)
			{
				m_pCommonScreen.TouchMoved(index, pFrom, pTo);
			}
		}

		public override void TouchRemoved(int index, OEVector2 pPos)
		{
			if (m_pScreen != null)
			{
				m_pScreen.TouchRemoved(index, pPos);
			}
			if (m_pCommonScreen != null)
			{
				m_pCommonScreen.TouchRemoved(index, pPos);
			}
		}

		public override void TouchBtnPressed(GameObjectSpriteBtn pBtn)
		{
			// the dialog's own buttons go to the message screen
			MessageScreen pMessageScreen = Globals.g_pGameManager.GetMessageScreen();
			if (pMessageScreen != null && pMessageScreen.IsShowingDialog())
			{
				return;
			}
			if (m_pScreen != null)
			{
				m_pScreen.TouchBtnPressed(pBtn);
			}
			if (m_pCommonScreen != null)
			{
				m_pCommonScreen.TouchBtnPressed(pBtn);
			}
		}

		public override void TouchBtnTouched(GameObjectSpriteBtn pBtn)
		{
			// the dialog's own buttons go to the message screen
			MessageScreen pMessageScreen = Globals.g_pGameManager.GetMessageScreen();
			if (pMessageScreen != null && pMessageScreen.IsShowingDialog())
			{
				return;
			}
			if (m_pScreen != null)
			{
				m_pScreen.TouchBtnTouched(pBtn);
			}
			if (m_pCommonScreen != null)
			{
				m_pCommonScreen.TouchBtnTouched(pBtn);
			}
		}

		public override void GamePadBtnPressed(int index)
		{
			// Only Back and Circle act as the hardware back key; any other button is ignored here.
			if (index != (int)ePSS_GAMEPAD_BUTTON.Back && index != (int)ePSS_GAMEPAD_BUTTON.Circle)
			{
				return;
			}

			// leave a screen already on its way out or a showing dialog alone
			MessageScreen pMessageScreen = Globals.g_pGameManager.GetMessageScreen();
			if (m_pScreen == null || m_pNextScreen != null || (pMessageScreen != null && pMessageScreen.IsShowingDialog()))
			{
				return;
			}

			// On the main screen back asks to quit through a dialog; on any other screen the
			// screen itself decides where back leads.
			if (IsShowingMainScreen())
			{
				DialogManager pDialogManager = Globals.g_pGameManager.GetDialogManager();
				if (pDialogManager != null)
				{
					pDialogManager.Show(DialogID.AskToQuit, 0.0f);
				}
			}
			else
			{
				m_pScreen.TouchHardwareBackPressed();
			}
		}

		public bool IsShowingMainScreen()
		{
			return (m_pScreen != null && m_pScreen.GetFrontendScreenType() == FrontendScreenType.MainScreen);
		}

		public void ShowMainScreen()
		{
			SetNextScreen(new MainScreen());
		}

		public void ShowProfileScreen()
		{
			SetNextScreen(new ProfileScreen());
		}

		public void ShowAboutScreen()
		{
			SetNextScreen(new AboutScreen());
		}

		public void ShowAchievementScreen()
		{
			SetNextScreen(new AchievementScreen());
		}

		public void ShowPackSelectScreen(int packIndex = -1)
		{
			PackSelectScreen pScreen = new PackSelectScreen();
			pScreen.SetPackIndex(packIndex);
			SetNextScreen(pScreen);
		}

		public void ShowLevelSelectScreen(int packIndex)
		{
			LevelSelectScreen pScreen = new LevelSelectScreen();
			pScreen.SetPackIndex(packIndex);
			SetNextScreen(pScreen);
		}

		public void ShowShopScreen()
		{
			SetNextScreen(new ShopScreen());
		}

		public void ShowStars(bool show)
		{
			if (m_pCommonScreen != null)
			{
				if (show) m_pCommonScreen.ShowStars(); else m_pCommonScreen.HideStars();
			}
		}

		public void ShowCoins(bool show)
		{
			if (m_pCommonScreen != null)
			{
				if (show) m_pCommonScreen.ShowCoins(); else m_pCommonScreen.HideCoins();
			}
		}

		public void ShowItems(bool show)
		{
			if (m_pCommonScreen != null)
			{
				if (show) m_pCommonScreen.ShowItems(); else m_pCommonScreen.HideItems();
			}
		}

		public void ShowKey(bool show)
		{
			if (m_pCommonScreen != null)
			{
				if (show) m_pCommonScreen.ShowKey(); else m_pCommonScreen.HideKey();
			}
		}

		public bool IsInsideItemSlots(OEVector2 pPos)
		{
			return (m_pCommonScreen != null && m_pCommonScreen.IsInsideItemSlots(pPos));
		}

		public ParticleManager GetParticleManager()
		{
			return m_pParticleManager;
		}

		// a cell of the grid is one screen: column to the right, row downwards
		public void GetPositionFromGrid(int row, int column, ref OEVector3 pPosOut)
		{
			// Example for a 960 by 544 display: row 1, column 2 gives x 1920, y -544, since rows
			// go towards negative y; z is left as it was.
			OEConfig config = MelbeTor.Config;
			pPosOut.x = column * config.screenWidth;
			pPosOut.y = -row * config.screenHeight;
		}

		public void GetGridDimensions(out float width, out float height)
		{
			OEConfig config = MelbeTor.Config;
			width = config.screenWidth;
			height = config.screenHeight;
		}

		protected void SetNextScreen(FrontendScreen pScreen)
		{
			// Only the first request of a pending change warns the current screen and takes its
			// exit delay; a later request just replaces the target and the delay keeps running.
			if (m_pNextScreen == null && m_pScreen != null)
			{
				m_pScreen.OnWillDisappear();
				m_exitDelay = m_pScreen.GetExitDelay();
			}
			m_pNextScreen = pScreen;
		}

		protected void ChangeScreen(bool pan)
		{
			OEConfig config = MelbeTor.Config;

			if (m_pScreen != null)
			{
				// The old screen is told it has gone, then disposed, before the new one is
				// created.
				m_pScreen.OnDidDisappear();
				m_pScreen.Dispose();
			}
			m_pScreen = m_pNextScreen;
			m_pNextScreen = null;

			// Both callers leave m_pNextScreen set here: Update checks it, and every branch of
			// Create calls SetNextScreen.
			m_pScreen.SetParent(m_pRootPanel);
			m_pScreen.SetDimension(config.screenWidth, config.screenHeight);
			m_pScreen.Create();
			OEUtils.Log("FrontendManager: {0}", m_pScreen.GetFrontendScreenType());
			m_pScreen.OnWillAppear();
			// Flagging and updating once with no elapsed time runs UpdateMatrix, so the matrix
			// read below is current.
			m_pScreen.SetUpdate();
			m_pScreen.Update(0.0f);

			// slide the root from where it is to where the new screen's cell fills the display
			OEMatrix43 mat = m_pScreen.GetMatrix();
			m_panFrom = m_pRootPanel.GetPosition();
			// The root moves by minus the new screen's matrix translation from wherever it stands
			// now.
			m_panTo.Set(m_panFrom.x - mat.M[3, 0], m_panFrom.y - mat.M[3, 1], 0.0f);
			m_panTime = 0.0f;
			// A 0.5 second pan happens only when asked for and when the root actually has to move;
			// otherwise the next Update snaps to the target and finishes.
			m_panTimeMax = (pan && (m_panTo.x != m_panFrom.x || m_panTo.y != m_panFrom.y)) ? 0.5f : 0.0f;
			m_appearing = true;
		}
	}
}

/*
 * Runs the level-choice screen for one pack by owning a back panel and a center panel and passing
 * each frame's work down to them. Create builds both panels once and hands the center panel the
 * stored pack index, so SetPackIndex has to run before Create for that value to reach the panel.
 * UpdateMatrix places the screen at a frontend grid cell relative to its parent and then flags
 * both panels for a refresh. The appear and disappear hooks toggle the center panel's scroll panel
 * and choose which HUD counters the frontend manager shows. The hardware back key returns to pack
 * select, logs the press and plays a back sound.
 */
namespace TractorTrails
{
	public class LevelSelectScreen: FrontendScreen
	{
		/// <summary>
		/// Built in Create and disposed in Dispose; it gets updates, matrix refresh flags and
		/// button presses, but no raw touch events.
		/// </summary>
		protected LevelSelectBackPanel m_pBackPanel;
		/// <summary>
		/// The only child that gets raw touch events and frame drawing; it is sized to the screen
		/// before its own Create runs.
		/// </summary>
		protected LevelSelectCenterPanel m_pCenterPanel;
		
		/// <summary>
		/// Stays -1 until SetPackIndex is called, and is read only when Create builds the center
		/// panel.
		/// </summary>
		protected int m_packIndex;
		
		//*************************************************************
		//
		//*************************************************************
		public LevelSelectScreen()
		{
			m_pBackPanel = null;
			m_pCenterPanel = null;
			
			m_packIndex = -1;
		}
		//*************************************************************
		//
		//*************************************************************
		public override void Dispose()
		{
			// Each child is nulled after disposal, so a second Dispose call, or a Dispose without
			// any Create, skips it before base.Dispose runs.
			if(m_pBackPanel != null)
			{
				m_pBackPanel.Dispose();
				m_pBackPanel = null;
			}
			if(m_pCenterPanel != null)
			{
				m_pCenterPanel.Dispose();
				m_pCenterPanel = null;
			}
			
			base.Dispose();
		}
		//*************************************************************
		//
		//*************************************************************
		public void Reset()
		{
		}
		//*************************************************************
		//
		//*************************************************************
		public override void Create()
		{
			// Because of the null checks, a repeated Create keeps the existing panels and does not
			// re-read m_packIndex.
			if(m_pBackPanel == null)
			{
				m_pBackPanel = new LevelSelectBackPanel();
				m_pBackPanel.SetParent(this);
				m_pBackPanel.Create();
			}
			if(m_pCenterPanel == null)
			{
				m_pCenterPanel = new LevelSelectCenterPanel();
				m_pCenterPanel.SetParent(this);
				m_pCenterPanel.SetDimension(m_width, m_height);
				m_pCenterPanel.Create(m_packIndex);
			}
			
			// One ViewLevelSelect event is logged for each Create call, and only if a logistic
			// manager exists.
			LogisticManager pLogisticManager = Globals.g_pGameManager.GetLogisticManager();
			if(pLogisticManager != null)
			{
				pLogisticManager.LogEvent(LogisticType.ViewLevelSelect);
			}
		}
		//*************************************************************
		//
		//*************************************************************
		public override void Update(float TElapse)
		{
			// The base update runs first, then the back panel and then the center panel.
			base.Update(TElapse);
			
			if(m_pBackPanel != null)
			{
				m_pBackPanel.Update(TElapse);
			}
			
			if(m_pCenterPanel != null)
			{
				m_pCenterPanel.Update(TElapse);
			}
		}
		//*************************************************************
		//
		//*************************************************************
		public override void UpdateMatrix()
		{
			// If no frontend manager exists the position stays at the origin, so the screen sits
			// exactly on its parent's origin.
			GarnoLio.OEVector3 position = new GarnoLio.OEVector3();
			position.Set(0.0f, 0.0f, 0.0f);
			
			GarnoLio.OEMatrix43 tmpMat = new GarnoLio.OEMatrix43(true);
			GarnoLio.OEMaths.Matrix43_SetIdentity(ref tmpMat);
			
			// Without a parent, m_mat is left as it was, but both panels are still flagged for
			// update below.
			if(m_pParent != null)
			{
				FrontendManager pFrontendManager = Globals.g_pFrontendManager;
				if(pFrontendManager != null)
				{
					pFrontendManager.GetPositionFromGrid(1, 0, ref position);
				}
				GarnoLio.OEMaths.Matrix43_SetPosition(ref tmpMat, position);
				
				// The grid-cell translation is combined with the parent's matrix into m_mat before
				// the children are flagged.
				Utils.Matrix43_MultMatrix43(ref m_mat, tmpMat, m_pParent.GetMatrix());
			}
			
			if(m_pBackPanel != null)
			{
				m_pBackPanel.SetUpdate();
			}
			if(m_pCenterPanel != null)
			{
				m_pCenterPanel.SetUpdate();
			}
		}
		//*************************************************************
		//
		//*************************************************************
		public override void UIDraw(int layer)
		{
			// Only the LAYER_UI_FRAMES1 layer draws anything here; every other layer is ignored.
			if(layer == GameDefines.LAYER_UI_FRAMES1)
			{
				if(m_pCenterPanel != null)
				{
					m_pCenterPanel.DrawFrames();
				}
			}
		}
		//*************************************************************
		//
		//*************************************************************
		public override void TouchAdded(int index, GarnoLio.OEVector2 pPos)
		{
			if(m_pCenterPanel != null)
			{
				m_pCenterPanel.TouchAdded(index, pPos);
			}
		}
		//*************************************************************
		//
		//*************************************************************
		public override void TouchMoved(int index, GarnoLio.OEVector2 pFrom, GarnoLio.OEVector2 pTo)
		{
			if(m_pCenterPanel != null)
			{
				m_pCenterPanel.TouchMoved(index, pFrom, pTo);
			}
		}
		//*************************************************************
		//
		//*************************************************************
		public override void TouchRemoved(int index, GarnoLio.OEVector2 pPos)
		{
			if(m_pCenterPanel != null)
			{
				m_pCenterPanel.TouchRemoved(index, pPos);
			}
		}
		//*************************************************************
		//
		//*************************************************************
		public override void TouchBtnPressed(GarnoLio.GameObjectSpriteBtn pBtn)
		{
			// Every press reaches both panels, the back panel first.
			if(m_pBackPanel != null)
			{
				m_pBackPanel.TouchBtnPressed(pBtn);
			}
			
			if(m_pCenterPanel != null)
			{
				m_pCenterPanel.TouchBtnPressed(pBtn);
			}			
		}
		//*************************************************************
		//
		//*************************************************************
		public override void TouchHardwareBackPressed()
		{
			// Navigation, logging and sound are independent steps, and each is skipped when its
			// manager is null.
			FrontendManager pFrontendManager = Globals.g_pFrontendManager;
			if(pFrontendManager != null)
			{
				pFrontendManager.ShowPackSelectScreen();
			}
			
			LogisticManager pLogisticManager = Globals.g_pGameManager.GetLogisticManager();
			if(pLogisticManager != null)
			{	
				pLogisticManager.LogEventParam(LogisticType.ProfileUI, "PRESS", "BACK_HARDWARE");
			}
			
			CommonSoundManager pCommonSoundManager = Globals.g_pGameManager.GetCommonSoundManager();
			if(pCommonSoundManager != null)
			{
				pCommonSoundManager.Play(CommonSoundType.UIButtonBack);
			}
		}
		//*************************************************************
		//
		//*************************************************************
		public void SetPackIndex(int packIndex)
		{
			// Only stores the index; a center panel that Create has already built keeps the index
			// it was given.
			m_packIndex = packIndex;
		}
		//*************************************************************
		//
		//*************************************************************
		public override FrontendScreenType GetFrontendScreenType()
		{
			return FrontendScreenType.LevelSelectScreen;
		}
		//*************************************************************
		//
		//*************************************************************
		public override float GetExitDelay()
		{
			return 0.4f;
		}
		//*************************************************************
		//
		//*************************************************************
		public override void OnWillAppear()
		{
		}
		//*************************************************************
		//
		//*************************************************************
		public override void OnDidAppear()
		{
			// The scroll panel is shown only once the appear transition has finished, and it is
			// hidden again at the start of leaving.
			if(m_pCenterPanel != null)
			{
				m_pCenterPanel.ShowScrollPanel(true);
			}
			
			FrontendManager pFrontendManager = Globals.g_pFrontendManager;
			if(pFrontendManager != null)
			{
				// Only the star counter is visible on this screen; coins, key and items are
				// hidden.
				pFrontendManager.ShowStars(true);
				pFrontendManager.ShowCoins(false);
				pFrontendManager.ShowKey(false);
				pFrontendManager.ShowItems(false);
			}
		}
		//*************************************************************
		//
		//*************************************************************
		public override void OnWillDisappear()
		{
			if(m_pCenterPanel != null)
			{
				m_pCenterPanel.ShowScrollPanel(false);
			}
			
			FrontendManager pFrontendManager = Globals.g_pFrontendManager;
			if(pFrontendManager != null)
			{
				// Items are hidden again on leaving, even though OnDidAppear already hid them.
				pFrontendManager.ShowItems(false);
			}
		}
	}
}

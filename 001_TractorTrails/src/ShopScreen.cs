/*
 * Runs the shop screen by owning a back panel and a ShopCenterPanel, passing updates, matrix
 * refreshes, touches and button presses to them. Create builds both panels once, logs a shop view
 * and asks the game manager to update its IAP products. UIDraw maps three frame layers to the
 * center panel's grid, modal and badge draw calls in that order. Once the screen has appeared, the
 * panel slides in and the HUD shows coins and items. The shop dialog plays once, after the
 * go-to-shop dialog has been seen, and a pending request from SetShowIAPPanelOnAppear opens the
 * purchase panel.
 */
namespace TractorTrails
{
	public class ShopScreen: FrontendScreen
	{
		/// <summary>
		/// Gets updates and button presses, but no touches or draw calls.
		/// </summary>
		protected ShopBackPanel m_pBackPanel;
		protected ShopCenterPanel m_pCenterPanel;
		
		/// <summary>
		/// One-shot request, set by SetShowIAPPanelOnAppear and cleared when OnDidAppear acts on
		/// it.
		/// </summary>
		protected bool m_showIAPPanelOnAppear;
		
		//*************************************************************
		//
		//*************************************************************
		public ShopScreen()
		{
			m_pBackPanel = null;
			m_pCenterPanel = null;
			
			m_showIAPPanelOnAppear = false;
		}
		//*************************************************************
		//
		//*************************************************************
		public override void Dispose()
		{
			// Panels are disposed and nulled before base.Dispose, so repeated calls skip them.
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
			if(m_pBackPanel == null)
			{
				m_pBackPanel = new ShopBackPanel();
				m_pBackPanel.SetParent(this);
				m_pBackPanel.Create();
			}
			if(m_pCenterPanel == null)
			{
				// The center panel is sized to the screen before its Create, which lays out
				// buttons from the parent's width.
				m_pCenterPanel = new ShopCenterPanel();
				m_pCenterPanel.SetParent(this);
				m_pCenterPanel.SetDimension(m_width, m_height);
				m_pCenterPanel.Create();
			}
			
			LogisticManager pLogisticManager = Globals.g_pGameManager.GetLogisticManager();
			if(pLogisticManager != null)
			{
				pLogisticManager.LogEvent(LogisticType.ViewShop);
			}
			
			// Runs on every Create call, after the panels exist.
			Globals.g_pGameManager.UpdateIAPProducts(false);
		}
		//*************************************************************
		//
		//*************************************************************
		public override void Update(float TElapse)
		{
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
			// Without a frontend manager the grid offset stays zero.
			GarnoLio.OEVector3 position = new GarnoLio.OEVector3();
			position.Set(0.0f, 0.0f, 0.0f);
			
			GarnoLio.OEMatrix43 tmpMat = new GarnoLio.OEMatrix43(true);
			GarnoLio.OEMaths.Matrix43_SetIdentity(ref tmpMat);
			
			if(m_pParent != null)
			{
				FrontendManager pFrontendManager = Globals.g_pFrontendManager;
				if(pFrontendManager != null)
				{
					pFrontendManager.GetPositionFromGrid(1, 0, ref position);
				}
				GarnoLio.OEMaths.Matrix43_SetPosition(ref tmpMat, position);
				
				// m_mat is set before the children are flagged.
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
			// Layers map to the grid frames, then the modal frames, then the info badge, so each
			// later group is drawn in its own layer.
			if(layer == GameDefines.LAYER_UI_FRAMES1)
			{
				if(m_pCenterPanel != null)
				{
					m_pCenterPanel.DrawFrame();
				}
			}
			else if(layer == GameDefines.LAYER_UI_FRAMES2)
			{
				if(m_pCenterPanel != null)
				{
					m_pCenterPanel.DrawInfoFrame();
				}
			}
			else if(layer == GameDefines.LAYER_UI_FRAMES3)
			{
				if(m_pCenterPanel != null)
				{
					m_pCenterPanel.DrawInfoBadgeFrame();
				}
			}
		}
		//*************************************************************
		//
		//*************************************************************
		public override void TouchAdded(int index, GarnoLio.OEVector2 pPos)
		{
			// Only the center panel receives touches; it forwards them to its open modals.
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
			// Both panels see each press, back panel first; the center panel ignores presses until
			// its slide-in has finished.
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
			// Going back leads to pack select; each step is skipped when its manager is null.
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
		public override FrontendScreenType GetFrontendScreenType()
		{
			return FrontendScreenType.ShopScreen;
		}
		//*************************************************************
		//
		//*************************************************************
		public override float GetExitDelay()
		{
			// A shorter delay than the level and pack screens, which return 0.4.
			return 0.3f;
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
			if(m_pCenterPanel != null)
			{
				// The slide-in starts only after the appear transition has ended.
				m_pCenterPanel.ShowPanel(true);
			}
			
			FrontendManager pFrontendManager = Globals.g_pFrontendManager;
			if(pFrontendManager != null)
			{
				// Coins and items are shown here; stars and key are hidden.
				pFrontendManager.ShowStars(false);
				pFrontendManager.ShowCoins(true);
				pFrontendManager.ShowItems(true);
				pFrontendManager.ShowKey(false);
			}
			
			GameData pGameData = Globals.g_pGameManager.GetGameData();
			// The shop dialog plays only after the go-to-shop dialog has played. It is marked
			// played only if a dialog manager exists, yet Save runs either way, so without a
			// manager the check repeats on the next appearance.
			if(pGameData.dialogPlayed[(int)DialogID.GoToShop] == true &&
			   pGameData.dialogPlayed[(int)DialogID.Shop] == false)
			{
				DialogManager pDialogManager = Globals.g_pGameManager.GetDialogManager();
				if(pDialogManager != null)
				{
					pDialogManager.Show(DialogID.Shop, 1.0f, false);
					pGameData.dialogPlayed[(int)DialogID.Shop] = true;
				}
				Globals.g_pGameManager.Save();
			}
			
			if(m_showIAPPanelOnAppear == true)
			{
				// Cleared before opening, so the request fires on one appearance only.
				m_showIAPPanelOnAppear = false;
				if(m_pCenterPanel != null)
				{
					m_pCenterPanel.ShowIAPPanel();
				}
			}
		}
		//*************************************************************
		//
		//*************************************************************
		public override void OnWillDisappear()
		{
			if(m_pCenterPanel != null)
			{
				// The slide-out begins as the screen starts to leave.
				m_pCenterPanel.ShowPanel(false);
			}
		}
		//*************************************************************
		//
		//*************************************************************
		public override void OnDidDisappear()
		{
		}
		//*************************************************************
		//
		//*************************************************************
		public void SetShowIAPPanelOnAppear()
		{
			m_showIAPPanelOnAppear = true;
		}
		//*************************************************************
		//
		//*************************************************************
		public void ShowIAPPanel()
		{
			if(m_pCenterPanel != null)
			{
				// The check avoids a second ViewIAPPanel log and re-hiding the button when the
				// panel is already open.
				if(m_pCenterPanel.IsShowingIAPPanel() == false)
				{
					m_pCenterPanel.ShowIAPPanel();
				}
			}
		}
		//*************************************************************
		//
		//*************************************************************
		public bool IsShowingPanels()
		{
			if(m_pCenterPanel != null)
			{
				// Based on whether the modal objects exist, so this stays true after a hide
				// request until the center panel's next Update.
				if(m_pCenterPanel.IsShowingInfoPanel() == true ||
				   m_pCenterPanel.IsShowingIAPPanel() == true)
				{
					return true;
				}
			}
			return false;
		}
	}
}

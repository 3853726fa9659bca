/*
 * Lays out the shop's shelf, a grid of item buttons for purchasable items, an optional in-app
 * purchase button, and two modal panels (item info and in-app purchase) that are created on
 * demand. Create fills button slots in item-type order and then computes a two-row, four-column
 * grid of slot positions. Update slides the whole panel between one parent-height below and its
 * rest position, driven by m_showCoef. It also performs close requests that HideInfoPanel,
 * HideIAPPanel and SaveWhenPanelIsClosed only record as flags. Button presses reach one layer at a
 * time: the grid and purchase button when no modal is open, otherwise the open modal.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace TractorTrails
{
	public class ShopCenterPanel: UIPanel
	{
		/// <summary>
		/// Engine sprite, so it is destroyed through the engine rather than disposed.
		/// </summary>
		protected GarnoLio.GameObjectSprite m_pShelf;
		
		/// <summary>
		/// Slot offsets relative to the panel matrix, filled by SetButtonPositions and read by
		/// UpdateMatrix.
		/// </summary>
		protected GarnoLio.OEVector3[] m_buttonPosition = new GarnoLio.OEVector3[GameDefines.COIN_PANEL_MAX_ITEM_BUTTONS];		
		/// <summary>
		/// Slots can stay null when fewer purchasable items exist than slots; every loop checks for
		/// this.
		/// </summary>
		protected ShopButtonPanel[] m_pItemButton = new ShopButtonPanel[GameDefines.COIN_PANEL_MAX_ITEM_BUTTONS];
		
		protected ShopInfoPanel m_pInfoPanel;
		protected ShopIAPButtonPanel m_pIAPButtonPanel;
		protected ShopIAPPanel m_pIAPPanel;
		/// <summary>
		/// Set by HideInfoPanel or HideIAPPanel and consumed at the start of the next Update, which
		/// disposes both modals.
		/// </summary>
		protected bool m_closeAllPanels;
		/// <summary>
		/// This flag and m_showIAPPanel choose which layer gets button presses; Show methods set
		/// them and only the deferred close clears them.
		/// </summary>
		protected bool m_showInfoPanel;
		protected bool m_showIAPPanel;
		
		protected bool m_show;
		/// <summary>
		/// Slide progress from 0 (hidden below) to 1 (in place), changed by 2×TElapse per update;
		/// with TElapse 0.1, a full slide takes 5 updates.
		/// </summary>
		protected float m_showCoef;
		
		/// <summary>
		/// Save request that is postponed until the next deferred close runs in Update.
		/// </summary>
		protected bool m_saveWhenPanelIsClosed;
		
		//*************************************************************
		//
		//*************************************************************
		public ShopCenterPanel()
		{
			m_pShelf = null;
			for(int i=0; i<GameDefines.COIN_PANEL_MAX_ITEM_BUTTONS; ++i)
			{
				m_buttonPosition[i].Set(0.0f, 0.0f, 0.0f);
				m_pItemButton[i] = null;
			}
			
			m_pInfoPanel = null;
			m_pIAPButtonPanel = null;
			m_pIAPPanel = null;
			m_closeAllPanels = false;
			m_showInfoPanel = false;
			m_showIAPPanel = false;
			
			m_show = false;
			m_showCoef = 0.0f;
			
			m_saveWhenPanelIsClosed = false;
		}
		//*************************************************************
		//
		//*************************************************************
		public override void Dispose()
		{
			if(m_pShelf != null)
			{
				// The shelf is an engine sprite rather than a panel, so it is freed through the
				// engine.
				GarnoLio.MelbeTor.Engine.ObjectDestroy(m_pShelf);
				m_pShelf = null;
			}
			
			for(int i=0; i<GameDefines.COIN_PANEL_MAX_ITEM_BUTTONS; ++i)
			{
				if(m_pItemButton[i] != null)
				{
					m_pItemButton[i].Dispose();
					m_pItemButton[i] = null;
				}
			}
			
			if(m_pInfoPanel != null)
			{
				m_pInfoPanel.Dispose();
				m_pInfoPanel = null;
			}
			
			if(m_pIAPButtonPanel != null)
			{
				m_pIAPButtonPanel.Dispose();
				m_pIAPButtonPanel = null;
			}
			
			if(m_pIAPPanel != null)
			{
				m_pIAPPanel.Dispose();
				m_pIAPPanel = null;
			}
			
			base.Dispose();
		}
		//*************************************************************
		//
		//*************************************************************
		public override void Create()
		{
			if(m_pShelf == null)
			{
				m_pShelf = GarnoLio.MelbeTor.Engine.ObjectSpawnSprite(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UIFrontendB), GarnoLio.eObjectCategory.UI);
				m_pShelf.SetDisplayedRegion((int)AssetDefines.UIFrontendB_TextureRegion.Shelf,true);
				m_pShelf.SetApplyHalfTexelFix(true);
				GameUtils.ApplyGameObjectSpriteToScaleFactor(m_pShelf, (int)AssetDefines.UIFrontendB_TextureRegion.Shelf);
			}
			
			// Eight slots match the 2×4 grid that SetButtonPositions fills; the clamp keeps the
			// loop inside the arrays if they are smaller.
			int maxButtons = 8;
			// Shared across slots, so each slot resumes the item scan where the previous one
			// stopped and every purchasable item gets at most one slot. If only items 0, 2 and 3
			// are purchasable, slots 0, 1 and 2 get items 0, 2 and 3, and the rest stay null.
			int itemIndex = 0;
			if(maxButtons > GameDefines.COIN_PANEL_MAX_ITEM_BUTTONS)
			{
				maxButtons = GameDefines.COIN_PANEL_MAX_ITEM_BUTTONS;
			}
			for(int i=0; i<maxButtons; ++i)
			{
				if(m_pItemButton[i] == null)
				{
					for(;itemIndex<(int)ItemType.Max;)
					{
						// An item qualifies only when every bit of ITEM_FLAG_PURCHASABLE is set in
						// its flags.
						if((GameDefines.g_itemInfoList.list[itemIndex].flag & GameDefines.ITEM_FLAG_PURCHASABLE) == GameDefines.ITEM_FLAG_PURCHASABLE)
						{
							m_pItemButton[i] = new ShopButtonPanel();
							m_pItemButton[i].SetParent(this);
							m_pItemButton[i].SetItemIndex(itemIndex);
							m_pItemButton[i].SetButtonIndex(i);
							m_pItemButton[i].Create();
						}
						
						// Advanced before the break so the next slot starts past the item just
						// used.
						++itemIndex;
						if(m_pItemButton[i] != null)
						{
							break;
						}
					}
				}
			}
			
			// Positions are computed after the buttons exist; the call does nothing without a
			// parent, so SetParent must come before Create.
			SetButtonPositions();
			
			IAPManager pIAPManager = Globals.g_pGameManager.GetIAPManager();
			// The purchase button is created only when an IAP manager exists and reports support.
			if(pIAPManager != null && pIAPManager.CanSupportIAP() == true)
			{
				if(m_pIAPButtonPanel == null)
				{
					m_pIAPButtonPanel = new ShopIAPButtonPanel();
					m_pIAPButtonPanel.SetParent(this);
					m_pIAPButtonPanel.Create();
				}
			}
		}
		//*************************************************************
		//
		//*************************************************************
		public override void Update(float TElapse)
		{
			// Closing happens here at the start of a frame, not inside the Hide methods, so the
			// modal objects stay alive for the rest of the call that asked for the close.
			if(m_closeAllPanels == true)
			{
				// Cleared first, so one request closes the panels only once.
				m_closeAllPanels = false;
				
				if(m_pInfoPanel != null)
				{
					m_pInfoPanel.Dispose();
					m_pInfoPanel = null;
				}
				m_showInfoPanel = false;
				
				if(m_pIAPPanel != null)
				{
					m_pIAPPanel.Dispose();
					m_pIAPPanel = null;
				}
				m_showIAPPanel = false;
				
				// Undoes what ShowInfoPanel and ShowIAPPanel did to the purchase button: it is
				// shown again and its button re-enabled.
				if(m_pIAPButtonPanel != null)
				{
					m_pIAPButtonPanel.Show();
					if(m_pIAPButtonPanel.m_pButton != null)
					{
						m_pIAPButtonPanel.m_pButton.SetEnabled(true);
					}
				}
				
				SetUpdate();
				// A save requested while a panel was open happens once, here, and the request is
				// then cleared.
				if(m_saveWhenPanelIsClosed == true)
				{
					m_saveWhenPanelIsClosed = false;
					Globals.g_pGameManager.Save();
				}
			}
			
			if(m_show == true)
			{
				// Example: m_showCoef 0.9 with TElapse 0.1 steps to 1.1 and is clamped to 1.0.
				// SetUpdate runs only while moving, so a resting panel is not re-laid out each
				// frame.
				if(m_showCoef < 1.0f)
				{
					m_showCoef += TElapse * 2.0f;
					if(m_showCoef >= 1.0f)
					{
						m_showCoef = 1.0f;
					}
					SetUpdate();
				}
			}
			else
			{
				// The slide out mirrors the slide in, clamped at 0.
				if(m_showCoef > 0.0f)
				{
					m_showCoef -= TElapse * 2.0f;
					if(m_showCoef <= 0.0f)
					{
						m_showCoef = 0.0f;
					}
					SetUpdate();
				}
			}
			
			base.Update(TElapse);
			
			// Children update after the close and slide steps, so a modal disposed above gets no
			// update this frame.
			for(int i=0; i<GameDefines.COIN_PANEL_MAX_ITEM_BUTTONS; ++i)
			{
				if(m_pItemButton[i] != null)
				{
					m_pItemButton[i].Update(TElapse);
				}
			}
			
			if(m_pInfoPanel != null)
			{
				m_pInfoPanel.Update(TElapse);
			}
			if(m_pIAPButtonPanel != null)
			{
				m_pIAPButtonPanel.Update(TElapse);
			}
			if(m_pIAPPanel != null)
			{
				m_pIAPPanel.Update(TElapse);
			}
		}
		//*************************************************************
		//
		//*************************************************************
		public void DrawFrame()
		{
			// Drawn on the screen's first frame layer; the modal frames and the info badge are
			// drawn by the next two methods on later layers.
			for(int i=0; i<GameDefines.COIN_PANEL_MAX_ITEM_BUTTONS; ++i)
			{
				if(m_pItemButton[i] != null)
				{
					m_pItemButton[i].DrawFrame();
				}
			}
		}
		//*************************************************************
		//
		//*************************************************************
		public void DrawInfoFrame()
		{
			if(m_pInfoPanel != null)
			{
				m_pInfoPanel.DrawFrame();
			}
			
			// Both modals draw in the same call when both exist.
			if(m_pIAPPanel != null)
			{
				m_pIAPPanel.DrawFrame();
			}
		}
		//*************************************************************
		//
		//*************************************************************
		public void DrawInfoBadgeFrame()
		{
			if(m_pInfoPanel != null)
			{
				m_pInfoPanel.DrawBadgeFrame();
			}
		}
		//*************************************************************
		//
		//*************************************************************
		public override void UpdateMatrix()
		{
			float fScaleFactor = GameUtils.GetScreenScaleFactor();
			
			GarnoLio.OEVector3 position = new GarnoLio.OEVector3();
			position.Set(0.0f, 0.0f, 0.0f);
			
			GarnoLio.OEMatrix43 tmpMat = new GarnoLio.OEMatrix43(true);
			GarnoLio.OEMaths.Matrix43_SetIdentity(ref tmpMat);
			
			GarnoLio.OEVector3 offPosition = new GarnoLio.OEVector3();			
			GarnoLio.OEVector3 onPosition = new GarnoLio.OEVector3();
			if(m_pParent != null)
			{
				// The hidden position is one parent-height below the rest position. With a parent
				// height of 544, the tween starts at y = -544 with a change of +544, reached when
				// m_showCoef is 1.0.
				offPosition.x = 0.0f;
				offPosition.y = -m_pParent.GetHeight();
				offPosition.z = 0.0f;
				
				onPosition.x = 0.0f;
				onPosition.y = 0.0f;
				onPosition.z = 0.0f;
				
				position.x = Utils.QuadEaseInOutTween(m_showCoef, 1.0f, offPosition.x, onPosition.x-offPosition.x);
				position.y = Utils.QuadEaseInOutTween(m_showCoef, 1.0f, offPosition.y, onPosition.y-offPosition.y);
				position.z = 0.0f;
				
				GarnoLio.OEMaths.Matrix43_SetPosition(ref tmpMat, position);
				
				Utils.Matrix43_MultMatrix43(ref m_mat, tmpMat, m_pParent.GetMatrix());
			}
			
			// The shelf sits horizontally centered at 85 scaled units, relative to m_mat, so it
			// slides with the panel. Without a parent it stays at the zero position.
			if(m_pShelf != null)
			{
				if(m_pParent != null)
				{
					position.x = m_pParent.GetWidth()*0.5f;
					position.y = 85.0f*fScaleFactor;
				}
				GarnoLio.OEMaths.Matrix43_SetPosition(ref tmpMat, position);
				Utils.Matrix43_MultMatrix43(m_pShelf, tmpMat, m_mat);
			}
			
			// The identity is reset on each pass so only the slot translation applies, relative to
			// m_mat.
			for(int i=0; i<GameDefines.COIN_PANEL_MAX_ITEM_BUTTONS; ++i)
			{
				GarnoLio.OEMaths.Matrix43_SetIdentity(ref tmpMat);
				if(m_pItemButton[i] != null)
				{
					position = m_buttonPosition[i];
					GarnoLio.OEMaths.Matrix43_SetPosition(ref tmpMat, position);
					
					GarnoLio.OEMatrix43 objMat = m_pItemButton[i].GetMatrix();
					Utils.Matrix43_MultMatrix43(ref objMat, tmpMat, m_mat);
					m_pItemButton[i].SetUpdate();
				}
			}
			
			// Modals are only flagged; they are not given an offset here.
			if(m_pInfoPanel != null)
			{
				m_pInfoPanel.SetUpdate();
			}
			if(m_pIAPButtonPanel != null)
			{
				m_pIAPButtonPanel.SetUpdate();
			}
			if(m_pIAPPanel != null)
			{
				m_pIAPPanel.SetUpdate();
			}
		}
		//*************************************************************
		//
		//*************************************************************
		public override void TouchAdded(int index, GarnoLio.OEVector2 pPos)
		{
			// The base handler runs first, then any open modal sees the touch.
			base.TouchAdded(index, pPos);
			
			if(m_pInfoPanel != null)
			{
				m_pInfoPanel.TouchAdded(index, pPos);
			}
			if(m_pIAPPanel != null)
			{
				m_pIAPPanel.TouchAdded(index, pPos);
			}
		}
		//*************************************************************
		//
		//*************************************************************
		public override void TouchRemoved(int index, GarnoLio.OEVector2 pPos)
		{
			base.TouchRemoved(index, pPos);
			
			if(m_pInfoPanel != null)
			{
				m_pInfoPanel.TouchRemoved(index, pPos);
			}
			if(m_pIAPPanel != null)
			{
				m_pIAPPanel.TouchRemoved(index, pPos);
			}
		}
		//*************************************************************
		//
		//*************************************************************
		public override void TouchBtnPressed(GarnoLio.GameObjectSpriteBtn pBtn)
		{
			// Presses are ignored until the slide has fully finished (m_showCoef exactly 1.0), so
			// nothing responds while the panel moves in or out.
			if(m_showCoef < 1.0f)
			{
				return;
			}
			
			// With no modal open, the grid and purchase button get the press; otherwise only the
			// open modal does, and the info panel wins if both flags are set.
			if(m_showInfoPanel == false && m_showIAPPanel == false)
			{
				for(int i=0; i<GameDefines.COIN_PANEL_MAX_ITEM_BUTTONS; ++i)
				{
					if(m_pItemButton[i] != null)
					{
						m_pItemButton[i].TouchBtnPressed(pBtn);
					}
				}
				
				if(m_pIAPButtonPanel != null)
				{
					m_pIAPButtonPanel.TouchBtnPressed(pBtn);
				}
			}
			else if(m_showInfoPanel == true)
			{
				if(m_pInfoPanel != null)
				{
					m_pInfoPanel.TouchBtnPressed(pBtn);
				}
			}
			else if(m_showIAPPanel == true)
			{
				if(m_pIAPPanel != null)
				{
					m_pIAPPanel.TouchBtnPressed(pBtn);
				}

			}
		}
		//*************************************************************
		//
		//*************************************************************
		public void ShowInfoPanel(int index)
		{
			// Out-of-range indices and empty slots are ignored silently.
			if(index < 0 || index >= GameDefines.COIN_PANEL_MAX_ITEM_BUTTONS)
			{
				return;
			}
			
			if(m_pItemButton[index] == null)
			{
				return;
			}
			
			// An existing info panel is kept as it is, so a second call with another index does
			// not change the item shown.
			if(m_pInfoPanel == null)
			{
				m_pInfoPanel = new ShopInfoPanel();
				m_pInfoPanel.SetParent(this);
				m_pInfoPanel.SetItemIndex(m_pItemButton[index].m_itemIndex);
				m_pInfoPanel.Create();
				m_pInfoPanel.Grow();
			}
			
			// The purchase button stays visible but is disabled, unlike ShowIAPPanel, which also
			// hides it.
			m_showInfoPanel = true;
			if(m_pIAPButtonPanel != null)
			{
				if(m_pIAPButtonPanel.m_pButton != null)
				{
					m_pIAPButtonPanel.m_pButton.SetEnabled(false);
				}
			}
		}		
		//*************************************************************
		//
		//*************************************************************
		public void HideInfoPanel()
		{
			// Only requests the close; both modals are disposed at the start of the next Update.
			m_closeAllPanels = true;
		}
		//*************************************************************
		//
		//*************************************************************
		public bool IsShowingInfoPanel()
		{
			// Checks whether the object exists, not the flag, so it stays true after a hide
			// request until the next Update runs.
			if(m_pInfoPanel != null)
			{
				return true;
			}
			return false;
		}
		//*************************************************************
		//
		//*************************************************************
		public void ShowIAPPanel()
		{
			// The IAP panel is created at most once until a close disposes it.
			if(m_pIAPPanel == null)
			{
				m_pIAPPanel = new ShopIAPPanel();
				m_pIAPPanel.SetParent(this);
				m_pIAPPanel.Create();
				m_pIAPPanel.Grow();
			}
			
			m_showIAPPanel = true;
			if(m_pIAPButtonPanel != null)
			{
				m_pIAPButtonPanel.Hide();
				if(m_pIAPButtonPanel.m_pButton != null)
				{
					m_pIAPButtonPanel.m_pButton.SetEnabled(false);
				}
			}
			
			// Logs ViewIAPPanel on every call, even when the panel already existed.
			LogisticManager pLogisticManager = Globals.g_pGameManager.GetLogisticManager();
			if(pLogisticManager != null)
			{
				pLogisticManager.LogEvent(LogisticType.ViewIAPPanel);
			}
		}
		//*************************************************************
		//
		//*************************************************************
		public void HideIAPPanel()
		{
			// Has the same effect as HideInfoPanel: the next Update closes both modals.
			m_closeAllPanels = true;
		}
		//*************************************************************
		//
		//*************************************************************
		public bool IsShowingIAPPanel()
		{
			if(m_pIAPPanel != null)
			{
				return true;
			}
			return false;
		}
		//*************************************************************
		//
		//*************************************************************
		public void SetButtonPositions()
		{
			// Without a parent there is no width to center against, and the positions keep their
			// previous values.
			if(m_pParent == null)
			{
				return;
			}
			
			float fScaleFactor = GameUtils.GetScreenScaleFactor();
			
			float x, y;
			float w = GameDefines.SHOP_PANEL_ITEM_BTN_WIDTH*fScaleFactor;
			float h = GameDefines.SHOP_PANEL_ITEM_BTN_HEIGHT*fScaleFactor;
			float hGap = GameDefines.SHOP_PANEL_ITEM_BTN_WIDTH_GAP*fScaleFactor;
			float vGap = GameDefines.SHOP_PANEL_ITEM_BTN_HEIGHT_GAP*fScaleFactor;
			float sw;
			
			int index = 0;
			y = GameDefines.SHOP_PANEL_ITEM_BTN_INIT_POS_Y*fScaleFactor;
			// Fills slots 0 to 7 whether or not buttons exist in them, so the arrays must hold at
			// least 8 entries. With a parent width of 960, w 100 and hGap 20, the row is 4×100 +
			// 3×20 = 460 wide, and the first center is 480 - 230 + 50 = 300, followed by 420, 540
			// and 660.
			for(int r=0; r<2; ++r)
			{
				int cMax = 4;
				sw = w*cMax + hGap*(cMax-1);
				
				x = m_pParent.GetWidth()*0.5f - sw*0.5f + w*0.5f;
				for(int c=0; c<cMax; ++c)
				{
					m_buttonPosition[index].x = x;
					m_buttonPosition[index].y = y;
					
					++index;
					x += w+hGap;
				}
				
				// Each row moves down by one button height plus the vertical gap.
				y += h+vGap;
			}
		}
		//*************************************************************
		//
		//*************************************************************
		public void ShowPanel(bool show)
		{
			// Only sets the target; Update moves m_showCoef toward it over the following frames.
			m_show = show;
		}
		//*************************************************************
		//
		//*************************************************************
		public void SaveWhenPanelIsClosed()
		{
			// Deferred: the save runs the next time Update processes a close request.
			m_saveWhenPanelIsClosed = true;
		}
	}
}

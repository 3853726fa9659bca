/*
 * Builds a HUD overlay from star, coin, key and item sub-panels, each owned by this screen and
 * parented to it. The per-frame update, matrix refresh and touch events are forwarded to whichever
 * sub-panels exist. The item panel starts hidden and the key panel is created only when in-app
 * purchases are supported, so every member checks its field for null before use.
 */
using GarnoLio;

namespace TractorTrails
{
	public class CommonScreen : UIPanel
	{
		protected StarPanel 			m_pStarPanel;
		protected CoinPanel 			m_pCoinPanel;
		protected KeyPanel 				m_pKeyPanel;
		protected ItemPanel				m_pItemPanel;
		
		public CommonScreen()
		{
			m_pStarPanel = null;
			m_pCoinPanel = null;
			m_pKeyPanel = null;
			m_pItemPanel = null;
		}
		
		/// <summary>
		/// Nulling each field after disposal makes a second Dispose skip that child and lets a
		/// later Create build a fresh one; base.Dispose runs only after all children.
		/// </summary>
		public override void Dispose()
		{
			if (m_pStarPanel != null)
			{
				m_pStarPanel.Dispose();
				
				m_pStarPanel = null;
			}
			
			if (m_pCoinPanel != null)
			{
				m_pCoinPanel.Dispose();
				
				m_pCoinPanel = null;
			}
			
			if (m_pKeyPanel != null)
			{
				m_pKeyPanel.Dispose();
				
				m_pKeyPanel = null;
			}
			
			if (m_pItemPanel != null)
			{
				m_pItemPanel.Dispose();
				
				m_pItemPanel = null;
			}
			
			base.Dispose();
		}
		
		public void Reset()
		{
			
		}
		
		/// <summary>
		/// Each child is built only when its field is null, so calling Create twice keeps the
		/// existing panels. The item panel is hidden straight after creation and appears only
		/// through ShowItems.
		/// </summary>
		public override void Create()
		{
			if (m_pItemPanel == null)
			{
				m_pItemPanel = new ItemPanel();
				m_pItemPanel.SetParent(this);
				m_pItemPanel.Create();
				m_pItemPanel.Hide();
			}
			
			if (m_pStarPanel == null)
			{
				m_pStarPanel = new StarPanel();
				m_pStarPanel.SetParent(this);
				m_pStarPanel.Create();
			}
			
			if (m_pCoinPanel == null)
			{
				m_pCoinPanel = new CoinPanel();
				m_pCoinPanel.SetParent(this);
				m_pCoinPanel.Create();
			}
			
			// Without an IAP manager that reports support, m_pKeyPanel stays null, and ShowKey,
			// HideKey, Update and the touch forwarding all skip it.
			IAPManager pIAPManager = Globals.g_pGameManager.GetIAPManager();
			if (pIAPManager != null && pIAPManager.CanSupportIAP() == true)
			{
				if (m_pKeyPanel == null)
				{
					m_pKeyPanel = new KeyPanel();
					m_pKeyPanel.SetParent(this);
					m_pKeyPanel.Create();
				}
			}
		}
		
		public override void Update(float TElapse)
		{
			base.Update(TElapse);
			
			if (m_pStarPanel != null)
			{
				m_pStarPanel.Update(TElapse);
			}
			
			if (m_pCoinPanel != null)
			{
				m_pCoinPanel.Update(TElapse);
			}
			
			if (m_pKeyPanel != null)
			{
				m_pKeyPanel.Update(TElapse);
			}
			
			if (m_pItemPanel != null)
			{
				m_pItemPanel.Update(TElapse);
			}
		}
		
		/// <summary>
		/// No layout happens here; each existing child is flagged with SetUpdate so its own
		/// UpdateMatrix repositions it.
		/// </summary>
		public override void UpdateMatrix()
		{
			if (m_pStarPanel != null)
			{
				m_pStarPanel.SetUpdate();
			}
			
			if (m_pCoinPanel != null)
			{
				m_pCoinPanel.SetUpdate();
			}
			
			if (m_pKeyPanel != null)
			{
				m_pKeyPanel.SetUpdate();
			}
			
			if (m_pItemPanel != null)
			{
				m_pItemPanel.SetUpdate();
			}
		}
		
		/// <summary>
		/// Only the key and item panels receive touches, and both get every event, so one does not
		/// block the other.
		/// </summary>
		public override void TouchAdded(int index, OEVector2 pPos)
		{
			if (m_pKeyPanel != null)
			{
				m_pKeyPanel.TouchAdded(index ,pPos);
			}
			
			if (m_pItemPanel != null)
			{
				m_pItemPanel.TouchAdded(index, pPos);
			}
		}
		
		public override void TouchBtnTouched(GameObjectSpriteBtn pBtn)
		{
			if (m_pKeyPanel != null)
			{
				m_pKeyPanel.TouchBtnTouched(pBtn);
			}
			
			if (m_pItemPanel != null)
			{
				m_pItemPanel.TouchBtnTouched(pBtn);
			}
		}
		
		public override void TouchBtnPressed(GameObjectSpriteBtn pBtn)
		{
			if (m_pKeyPanel != null)
			{
				m_pKeyPanel.TouchBtnPressed(pBtn);
			}
			
			if (m_pItemPanel != null)
			{
				m_pItemPanel.TouchBtnPressed(pBtn);
			}
		}
		
		/// <summary>
		/// Show(false) disables auto-hide: in StarPanel the 3-second hide delay still clears
		/// m_show, but showTime is not run back down, so the panel stays on screen until HideStars.
		/// </summary>
		public void ShowStars()
		{
			if (m_pStarPanel != null)
			{
				m_pStarPanel.Show(false);
			}
		}
		
		public void HideStars()
		{
			if (m_pStarPanel != null)
			{
				m_pStarPanel.Hide();
			}
		}
		
		
		public void ShowCoins()
		{
			if (m_pCoinPanel != null)
			{
				m_pCoinPanel.Show(false);
			}
		}
		
		public void HideCoins()
		{
			if (m_pCoinPanel != null)
			{
				m_pCoinPanel.Hide();
			}
		}
		
		public void ShowKey()
		{
			if (m_pKeyPanel != null)
			{
				m_pKeyPanel.Show();
			}
		}
		
		public void HideKey()
		{
			if (m_pKeyPanel != null)
			{
				m_pKeyPanel.Hide();
			}
		}
		
		public void ShowItems()
		{
			if (m_pItemPanel != null)
			{
				m_pItemPanel.Show();
				
				// A fresh config is filled from the equipped items and then forced into Equip mode
				// before it is applied.
				ItemUIConfig pConfig = new ItemUIConfig();
				m_pItemPanel.GetConfigFromEquipped(pConfig, true);
				pConfig.modeType = ItemUIModeType.Equip;
				m_pItemPanel.SetConfig(pConfig);
			}
		}
		
		public void HideItems()
		{	
			if (m_pItemPanel != null)
			{
				m_pItemPanel.Hide();
			}
		}
		
		public bool IsInsideItemSlots(OEVector2 pPos)
		{
			if (m_pItemPanel != null && m_pItemPanel.IsInsideItemSlots(pPos) == true)
			{
				return true;
			}
			return false;
		}
	}
}

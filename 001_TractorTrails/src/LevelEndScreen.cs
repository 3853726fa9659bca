/*
 * Assembles the level-end screen from a title panel, a score panel, the button panel and three
 * star panels, creating each once, parenting it to this screen and hiding it. Update forwards the
 * frame time to every child and runs a one-shot timer for the all-stars sound, and touches are
 * forwarded to the score and button panels. ShowTitle, ShowScore, ShowSymbols and ShowButtons
 * reveal the parts separately. ShowButtons also checks for dialogs and submits the super score to
 * the leaderboard.
 */
using System;
using GarnoLio;

namespace TractorTrails
{
	public class LevelEndScreen : UIPanel
	{
		protected LevelEndTitlePanel m_pTitlePanel;
		protected LevelEndScorePanel m_pScorePanel;
		protected LevelEndButtonPanel m_pButtonPanel;
		protected LevelEndStarSymbolPanel[] m_pSymbolPanel = new LevelEndStarSymbolPanel[3];
		/// <summary>
		/// Countdown in seconds to the all-stars sound; the sound plays once, when the value
		/// crosses zero, and nothing happens while the value is zero or below.
		/// </summary>
		protected float m_allStarsSoundTime;
		
		public LevelEndScreen()
		{
			m_pTitlePanel = null;
			m_pScorePanel = null;
			m_pButtonPanel = null;
			for (int i = 0; i < 3; i++)
			{
				m_pSymbolPanel[i] = null;
			}
			m_allStarsSoundTime = 0.0f;
		}
		public override void Dispose()
		{
			if (m_pTitlePanel != null)
			{
				m_pTitlePanel.Dispose();
				m_pTitlePanel = null;
			}
			if (m_pScorePanel != null)
			{
				m_pScorePanel.Dispose();
				m_pScorePanel = null;
			}
			if (m_pButtonPanel != null)
			{
				m_pButtonPanel.Dispose();
				m_pButtonPanel = null;
			}
			for (int i = 0; i < 3; i++)
			{
				if (m_pSymbolPanel[i] != null)
				{
					m_pSymbolPanel[i].Dispose();
					m_pSymbolPanel[i] = null;
				}
			}
			
			base.Dispose();
		}
		// PUBLIC FUNCTIONS
		public void Reset()
		{
			// any variables that need values at the start of each game should be reset here
			if (m_pTitlePanel != null)
			{
				m_pTitlePanel.Reset();
				m_pTitlePanel.Hide();
			}
			if (m_pScorePanel != null)
			{
				m_pScorePanel.Reset();
				m_pScorePanel.Hide();
			}
			if (m_pButtonPanel != null)
			{
				m_pButtonPanel.Reset();
				m_pButtonPanel.Hide();
			}
			for (int i = 0; i < 3; i++)
			{
				if (m_pSymbolPanel[i] != null)
				{
					m_pSymbolPanel[i].Reset();
					m_pSymbolPanel[i].Hide();
				}
			}
		}
		
		public override void Create()
		{
			OEConfig pConfig = MelbeTor.Config;
			float scaleFactor = GameUtils.GetScreenScaleFactor();

			if (m_pTitlePanel == null)
			{
				m_pTitlePanel = new LevelEndTitlePanel();
				m_pTitlePanel.SetParent(this);
				m_pTitlePanel.Create();
				m_pTitlePanel.Hide();
			}
			
			if (m_pScorePanel == null)
			{
				m_pScorePanel = new LevelEndScorePanel();
				m_pScorePanel.SetParent(this);
				m_pScorePanel.Create();
				m_pScorePanel.Hide();
			}
			
			if (m_pButtonPanel == null)
			{
				m_pButtonPanel = new LevelEndButtonPanel();
				m_pButtonPanel.SetParent(this);
				m_pButtonPanel.Create();
				m_pButtonPanel.Hide();
			}
			
			float posx;
			float posy;
			// The stars are 128 x 128 - must take scaling into account
			float size = 128.0f*scaleFactor;
			// Centres three star-wide slots: start = width/2 - 1.5*size + 0.5*size = width/2 -
			// size. Example: width 960 at scale 1 gives centres 352, 480 and 608.
			posx = pConfig.screenWidth*0.5f - (size*3.0f)*0.5f + (size*0.5f);
			posy = pConfig.screenHeight*0.5f;
			for (int i = 0; i < 3; i++)
			{
				if (m_pSymbolPanel[i] == null)
				{
					m_pSymbolPanel[i] = new LevelEndStarSymbolPanel();
					m_pSymbolPanel[i].SetParent(this);
					m_pSymbolPanel[i].SetPosition((float)posx, (float)posy, 0.0f);
					// Star i uses the region i places after StarSymbol, so the three star regions
					// must be consecutive.
					m_pSymbolPanel[i].SetRegion((int)AssetDefines.UICommon_TextureRegion.StarSymbol + i);
					m_pSymbolPanel[i].SetStarType(i);
					m_pSymbolPanel[i].Create();
					m_pSymbolPanel[i].Hide();
					posx += size;
				}
			}
		}
		
		public override void Update(float TElapse)
		{
			base.Update(TElapse);
			if (m_pTitlePanel != null)
			{
				m_pTitlePanel.Update(TElapse);
			}
			if (m_pScorePanel != null)
			{
				m_pScorePanel.Update(TElapse);
			}
			if (m_pButtonPanel != null)
			{
				m_pButtonPanel.Update(TElapse);
			}
			for (int i = 0; i < 3; i++)
			{
				if (m_pSymbolPanel[i] != null)
				{
					m_pSymbolPanel[i].Update(TElapse);
				}
			}
			if (m_allStarsSoundTime > 0.0f)
			{	
				m_allStarsSoundTime -= TElapse;
				if (m_allStarsSoundTime <= 0.0f)
				{
					LevelSoundManager pManager =  Globals.g_pGameManager.GetLevelSoundManager();
					if (pManager != null)
					{
						pManager.Play(LevelSoundType.UIAllStars);
					}
				}
			}
		}
		
		public override void UpdateMatrix()
		{
		}
		/// <summary>
		/// Every press goes to both panels, and each compares it against its own buttons.
		/// </summary>
		public override void TouchBtnPressed(GameObjectSpriteBtn pBtn)
		{
			if (m_pScorePanel != null)
			{
				m_pScorePanel.TouchBtnPressed(pBtn);
			}
			if (m_pButtonPanel != null)
			{
				m_pButtonPanel.TouchBtnPressed(pBtn);
			}
		}
		
		public void ShowTitle()
		{
			if (m_pTitlePanel != null)
			{
				m_pTitlePanel.Show();
			}
		}
		
		public void ShowScore()
		{
			if (m_pScorePanel != null)
			{
				m_pScorePanel.Show();
			}
		}
		
		/// <summary>
		/// Each earned star waits 0.3 seconds longer than the earned star before it (0.3, 0.6,
		/// 0.9), and only earned stars are counted. Stars not earned are still shown, but
		/// SetCanStarIn is not called on them.
		/// </summary>
		public void ShowSymbols()
		{
			int count = 0;
			for (int i = 0; i < 3; i++)
			{
				if (m_pSymbolPanel[i] != null)
				{
					if (CanDoStarIn(i) == true)
					{
						m_pSymbolPanel[i].SetCanStarIn();
						m_pSymbolPanel[i].SetStarDelay(0.3f + count*0.3f);
						count++;
					}
					m_pSymbolPanel[i].Show();
				}
			}
			// With all three stars earned, count is 3 and the sound waits 0.56 + 1.2 = 1.76
			// seconds, which is 0.86 after the last star's 0.9 delay.
			if (count >= 3)
			{
				// yahoo - all stars awarded
				m_allStarsSoundTime = 0.56f + (0.3f + count*0.3f);
			}
		}
		
		/// <summary>
		/// The button panel is shown before CheckForDialogs runs. If that call sets the GoToShop
		/// flag, the button panel's Update and UpdateMatrix read it and add the shop button to the
		/// row.
		/// </summary>
		public void ShowButtons()
		{
			if (m_pButtonPanel != null)
			{
				m_pButtonPanel.Show();
			}
			CheckForDialogs();
			GameData pData = Globals.g_pGameManager.GetGameData();
			if (pData != null)
			{
				Social pSocial = Globals.g_pGameManager.GetSocial();
				if (pSocial != null)
				{
					pSocial.SubmitScore((int)LeaderboardType.SuperScore, pData.superScore);
				}
			}
		}
		
		// PROTECTED FUNCTIONS
		protected bool CanDoStarIn(int index)
		{
			if (Globals.g_pGameManager == null)
			{
				return false;
			}
			// Star indices 0, 1 and 2 map to flag bits 1, 2 and 3 (0x2, 0x4, 0x8). Bit 0 is not
			// read, and any other index returns false.
			uint starflag = Globals.LevelManager_GetStarFlag();
			
			if (index == 0)
			{
				if ((starflag & 0x2) == 0x2)
				{
					// * Bit 1 : FIRST_OBJECTIVE
					return true;
				}
			}
			else if (index == 1)
			{
				if ((starflag & 0x4) == 0x4)
				{
					// * Bit 2 : SECOND_OBJECTIVE
					return true;
				}
			}
			else if (index == 2)
			{
				if ((starflag & 0x8) == 0x8)
				{
					// * Bit 3 : THIRD_OBJECTIVE
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// Demo builds skip all dialogs. The shop dialog needs the player's coins to reach the
		/// cheapest item's price plus 5: a 20-coin item needs 25 coins, and 24 coins shows nothing.
		/// Once the dialog is shown its flag is set, so it is not offered again, and the method
		/// returns, leaving the pack-unlock check for a later call.
		/// </summary>
		protected void CheckForDialogs()
		{
			if (GameDefines.DEBUG__DEMO == true)
			{
				return;
			}
			DialogManager pManager = Globals.g_pGameManager.GetDialogManager();
			if (pManager == null)
			{
				return;
			}
			GameData pData = Globals.g_pGameManager.GetGameData();
			// check for go to shop dialog
			if (pData.dialogPlayed[(int)DialogID.GoToShop] == false)
			{
				Int32 numOfCoins = (Int32)Globals.g_pGameManager.GetPlayerNumOfCoins();
				int itemNumOfCoins;
				ItemType itemType = Globals.g_pGameManager.GetCheapestItem(out itemNumOfCoins);
				if (itemType != ItemType.None)
				{
					if (numOfCoins >= (itemNumOfCoins + 5))
					{
						pManager.Show(DialogID.GoToShop, 1.5f, false);
						pData.dialogPlayed[(int)DialogID.GoToShop] = true;
						return;
					}
				}
			}
			// new pack unlocked dialog
			Globals.g_pGameManager.CheckForPackUnlockDialog();
		}
	}
}

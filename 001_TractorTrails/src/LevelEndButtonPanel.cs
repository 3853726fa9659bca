/*
 * Builds and animates the row of end-of-level buttons (level select, shop, retry, next) plus a
 * lock sprite placed on the next button. Create spawns the sprites once, and Show starts a
 * fade-and-grow. Update ramps m_showCoef from 0 to 1, then decays a sine bounce, and writes the
 * coefficient into each button's alpha. UpdateMatrix scales the row by the same values and spaces
 * the buttons around the parent's centre. The shop button is faded in and laid out only once the
 * GoToShop dialog flag is set, and next and lock only when a next level exists. TouchBtnPressed
 * maps a pressed button to a game-manager action.
 */
using GarnoLio;

namespace TractorTrails
{
	public class LevelEndButtonPanel : UIPanel
	{
		protected GameObjectSpriteBtn m_pRetryButton;
		protected GameObjectSpriteBtn m_pShopButton;
		protected GameObjectSpriteBtn m_pLevelSelectButton;
		protected GameObjectSpriteBtn m_pNextButton;
		/// <summary>
		/// Sits on the next button when a next level exists but cannot yet be entered; only in that
		/// case does its alpha follow m_showCoef.
		/// </summary>
		protected GameObjectSprite m_pLock;
		protected bool m_show;
		/// <summary>
		/// Fade-in progress from 0 (hidden) to 1 (fully shown); it drives button alpha and adds up
		/// to 0.25 to the panel scale.
		/// </summary>
		protected float m_showCoef;
		/// <summary>
		/// Phase of the sine bounce, in radians; it advances at 15 per second only after the
		/// fade-in has finished.
		/// </summary>
		protected float m_tick;
		/// <summary>
		/// Amplitude of the bounce. Show sets it to 0.1 and Update decays it by 0.35 per second, so
		/// it reaches 0 about 0.29 seconds after the fade completes.
		/// </summary>
		protected float m_bounceMax;
	
		public LevelEndButtonPanel()
		{
			m_pRetryButton = null;
			m_pShopButton = null;
			m_pLevelSelectButton = null;
			m_pNextButton = null;
			m_pLock = null;
			m_show = false;
			m_showCoef = 0.0f;
			m_tick = 0.0f;
			m_bounceMax = 0.0f;
		}
		public override void Dispose()
		{
			if (m_pRetryButton != null)
			{
				MelbeTor.Engine.ObjectDestroy(m_pRetryButton);
				m_pRetryButton = null;
			}
			if (m_pShopButton != null)
			{
				MelbeTor.Engine.ObjectDestroy(m_pShopButton);
				m_pShopButton = null;
			}
			if (m_pLevelSelectButton != null)
			{
				MelbeTor.Engine.ObjectDestroy(m_pLevelSelectButton);
				m_pLevelSelectButton = null;
			}
			if (m_pNextButton != null)
			{
				MelbeTor.Engine.ObjectDestroy(m_pNextButton);
				m_pNextButton = null;
			}
			if (m_pLock != null)
			{
				MelbeTor.Engine.ObjectDestroy(m_pLock);
				m_pLock = null;
			}
			base.Dispose();
		}
		// PUBLIC FUNCTIONS
		public void Reset()
		{
			// any variables that need values at the start of each game should be reset here
		}
		
		/// <summary>
		/// Each sprite is spawned only while its field is null, so a second Create keeps the
		/// existing sprites. Every button takes its normal and pushed images from regions of the
		/// shared UICommon texture. Auto sizing is turned off so the scale-factor helper sets the
		/// size instead.
		/// </summary>
		public override void Create()
		{
			if (m_pRetryButton == null)
			{
				m_pRetryButton = MelbeTor.Engine.ObjectSpawnSpriteBtn(null, eObjectCategory.UI, GameDefines.LAYER_UI_MID2, 0, null, 0);
				m_pRetryButton.SetNormalTexture(Globals.g_pAsset.GetTexture((int)AssetDefines.Texture.UICommon), (int)AssetDefines.UICommon_TextureRegion.Retry);
				m_pRetryButton.SetSelectedTexture(Globals.g_pAsset.GetTexture((int)AssetDefines.Texture.UICommon), (int)AssetDefines.UICommon_TextureRegion.RetryPushed);
				m_pRetryButton.SetAutoSizeToRegion(false);
				GameUtils.ApplyGameObjectSpriteToScaleFactor(m_pRetryButton, (int)AssetDefines.UICommon_TextureRegion.Retry, 1.0f);
			}
			if (m_pShopButton == null)
			{
				m_pShopButton = MelbeTor.Engine.ObjectSpawnSpriteBtn(null, eObjectCategory.UI, GameDefines.LAYER_UI_MID2, 0, null, 0);
				m_pShopButton.SetNormalTexture(Globals.g_pAsset.GetTexture((int)AssetDefines.Texture.UICommon), (int)AssetDefines.UICommon_TextureRegion.Shop);
				m_pShopButton.SetSelectedTexture(Globals.g_pAsset.GetTexture((int)AssetDefines.Texture.UICommon), (int)AssetDefines.UICommon_TextureRegion.ShopPushed);
				m_pShopButton.SetAutoSizeToRegion(false);
				GameUtils.ApplyGameObjectSpriteToScaleFactor(m_pShopButton, (int)AssetDefines.UICommon_TextureRegion.Shop, 1.0f);
			}
			if (m_pLevelSelectButton == null)
			{
				m_pLevelSelectButton = MelbeTor.Engine.ObjectSpawnSpriteBtn(null, eObjectCategory.UI, GameDefines.LAYER_UI_MID2, 0, null, 0);
				m_pLevelSelectButton.SetNormalTexture(Globals.g_pAsset.GetTexture((int)AssetDefines.Texture.UICommon), (int)AssetDefines.UICommon_TextureRegion.Levels);
				m_pLevelSelectButton.SetSelectedTexture(Globals.g_pAsset.GetTexture((int)AssetDefines.Texture.UICommon), (int)AssetDefines.UICommon_TextureRegion.LevelsPushed);
				m_pLevelSelectButton.SetAutoSizeToRegion(false);
				GameUtils.ApplyGameObjectSpriteToScaleFactor(m_pLevelSelectButton, (int)AssetDefines.UICommon_TextureRegion.Levels, 1.0f);
			}
			if (m_pNextButton == null)
			{
				m_pNextButton = MelbeTor.Engine.ObjectSpawnSpriteBtn(null, eObjectCategory.UI, GameDefines.LAYER_UI_MID2, 0, null, 0);
				m_pNextButton.SetNormalTexture(Globals.g_pAsset.GetTexture((int)AssetDefines.Texture.UICommon), (int)AssetDefines.UICommon_TextureRegion.Next);
				m_pNextButton.SetSelectedTexture(Globals.g_pAsset.GetTexture((int)AssetDefines.Texture.UICommon), (int)AssetDefines.UICommon_TextureRegion.NextPushed);
				m_pNextButton.SetAutoSizeToRegion(false);
				GameUtils.ApplyGameObjectSpriteToScaleFactor(m_pNextButton, (int)AssetDefines.UICommon_TextureRegion.Next, 1.0f);
				// With no next level the next button starts invisible, and Update writes its alpha
				// only when a next level exists, so it stays hidden.
				if (!Globals.g_pGameManager.IfNextLevelExist())
				{
					m_pNextButton.SetAlpha(0.0f);
				}
			}
			if (m_pLock == null)
			{
				m_pLock = MelbeTor.Engine.ObjectSpawnSprite(Globals.g_pAsset.GetTexture((int)AssetDefines.Texture.UICommon), eObjectCategory.UI, GameDefines.LAYER_UI_MID2, 0);
				m_pLock.SetDisplayedRegion((int)AssetDefines.UICommon_TextureRegion.Lock, false);
				GameUtils.ApplyGameObjectSpriteToScaleFactor(m_pLock, (int)AssetDefines.UICommon_TextureRegion.Lock, 1.0f);
			}
		}
		
		/// <summary>
		/// At 8 per second the fade-in takes 1/8 second, about 8 frames at 60 frames per second.
		/// Setting m_update while anything is still animating makes the block below reapply alpha
		/// on that frame.
		/// </summary>
		public override void Update(float TElapse)
		{
			if (m_show == true)
			{
				if (m_showCoef < 1.0f)
				{
					m_showCoef += TElapse*8.0f;
					// Clamped to exactly 1 so the equality test below becomes true and the bounce
					// starts.
					if (m_showCoef >= 1.0f)
					{
						m_showCoef = 1.0f;
					}
					m_update = true;
				}
			}
			if (m_showCoef == 1.0f)
			{
				m_tick += TElapse*15.0f;
				
				if (m_bounceMax > 0.0f)
				{
					m_bounceMax -= TElapse*0.35f;
					if (m_bounceMax <= 0.0f)
					{
						m_bounceMax = 0.0f;
					}
					m_update = true;
				}
			}
			// Shop alpha follows the coefficient only after the GoToShop dialog has played;
			// otherwise its alpha is left as it is, which matches the layout that leaves it out.
			if (m_update == true)
			{
				GameData pData = Globals.g_pGameManager.GetGameData();
				if (pData != null)
				{
					if (pData.dialogPlayed[(int)DialogID.GoToShop] == true)
					{
						if (m_pShopButton != null)
						{
							m_pShopButton.SetAlpha(m_showCoef);
						}
					}
				}
				if (m_pLevelSelectButton != null)
				{
					m_pLevelSelectButton.SetAlpha(m_showCoef);
				}
				if (m_pRetryButton != null)
				{
					m_pRetryButton.SetAlpha(m_showCoef);
				}
				if (Globals.g_pGameManager.IfNextLevelExist() == true)
				{
					if (m_pNextButton != null)
					{
						m_pNextButton.SetAlpha(m_showCoef);
					}
					// The lock fades in only when the next level exists but CanGoToNextLevel is
					// false; in the other case Show has already zeroed its alpha.
					if (Globals.g_pGameManager.CanGoToNextLevel() == false)
					{
						if (m_pLock != null)
						{
							m_pLock.SetAlpha(m_showCoef);
						}
					}
				}
			}
			
			base.Update(TElapse);
		}
		
		/// <summary>
		/// Places the panel at the parent's centre, moved 110 scaled units on y, and writes the
		/// combined scale into the diagonal of m_mat. Example: with m_showCoef 1, m_bounceMax 0.1
		/// and sin(m_tick) 1, the scale is 0.75 + 0.25 + 0.1 = 1.1; right after Show it is 0.75.
		/// Each button then gets a translation-only matrix, which is passed with m_mat to
		/// Utils.Matrix43_MultMatrix43.
		/// </summary>
		public override void UpdateMatrix()
		{
			float scaleFactor = GameUtils.GetScreenScaleFactor();
			OEVector3 pos;
			pos = new OEVector3();
			pos.Set(0, 0, 0);
			if (m_pParent != null)
			{
				pos.x = m_pParent.GetWidth()*0.5f;
				pos.y = m_pParent.GetHeight()*0.5f - 110.0f*scaleFactor;
			}
			OEMaths.Matrix43_SetPosition(ref m_mat, pos);
			float scale = 0.75f + (m_showCoef*0.25f) + (OEMaths.Sin(m_tick)*m_bounceMax);
			m_mat.M[0,0] = scale;
			m_mat.M[1,1] = scale;
			
			OEMatrix43 trans = new OEMatrix43(true);
			OEMaths.Matrix43_SetIdentity(ref trans);

			GameData pData = Globals.g_pGameManager.GetGameData();
			// Without game data the panel matrix is still set, but no button is placed.
			if (pData == null)
			{
				return;
			}
			// Buttons sit 60 scaled units apart, and the first offset centres the row. Four
			// buttons start at -90 (giving -90, -30, 30, 90) and three start at -60 (giving -60,
			// 0, 60). pos.y is cleared because it still holds the panel's own position.
			if (pData.dialogPlayed[(int)DialogID.GoToShop] == true)
			{
				// level select
				if (m_pLevelSelectButton != null)
				{
					if (Globals.g_pGameManager.IfNextLevelExist() == true)
					{
						pos.x = -90.0f*scaleFactor;
						pos.y = 0.0f;
					}
					else
					{
						pos.x = -60.0f*scaleFactor;
						pos.y = 0.0f;
					}
					OEMaths.Matrix43_SetPosition(ref trans, pos);
					Utils.Matrix43_MultMatrix43(m_pLevelSelectButton, trans, m_mat);
				}
				// shop
				if (m_pShopButton != null)
				{
					pos.x += 60.0f*scaleFactor;
					OEMaths.Matrix43_SetPosition(ref trans, pos);
					Utils.Matrix43_MultMatrix43(m_pShopButton, trans, m_mat);
				}
				// retry
				if (m_pRetryButton != null)
				{
					pos.x += 60.0f*scaleFactor;
					OEMaths.Matrix43_SetPosition(ref trans, pos);
					Utils.Matrix43_MultMatrix43(m_pRetryButton, trans, m_mat);
				}
				if (Globals.g_pGameManager.IfNextLevelExist() == true)
				{
					// next level
					if (m_pNextButton != null)
					{
						pos.x += 60.0f*scaleFactor;
						OEMaths.Matrix43_SetPosition(ref trans, pos);
						Utils.Matrix43_MultMatrix43(m_pNextButton, trans, m_mat);
					}
					if (m_pLock != null)
					{
						// this is relative to next button
						OEMaths.Matrix43_SetPosition(ref trans, pos);
						Utils.Matrix43_MultMatrix43(m_pLock, trans, m_mat);
					}
				}
			}
			else
			{
				// level select
				if (m_pLevelSelectButton != null)
				{
					// Without the shop button the row has one slot fewer: three buttons start at
					// -60 (-60, 0, 60) and two start at -30 (-30, 30).
					if (Globals.g_pGameManager.IfNextLevelExist() == true)
					{
						pos.x = -60.0f*scaleFactor;
						pos.y = 0.0f;
					}
					else
					{
						pos.x = -30.0f*scaleFactor;
						pos.y = 0.0f;
					}
					OEMaths.Matrix43_SetPosition(ref trans, pos);
					Utils.Matrix43_MultMatrix43(m_pLevelSelectButton, trans, m_mat);
				}
				// retry
				if (m_pRetryButton != null)
				{
					pos.x += 60.0f*scaleFactor;
					OEMaths.Matrix43_SetPosition(ref trans, pos);
					Utils.Matrix43_MultMatrix43(m_pRetryButton, trans, m_mat);
				}
				if (Globals.g_pGameManager.IfNextLevelExist() == true)
				{
					// next level
					if (m_pNextButton != null)
					{
						pos.x += 60.0f*scaleFactor;
						OEMaths.Matrix43_SetPosition(ref trans, pos);
						Utils.Matrix43_MultMatrix43(m_pNextButton, trans, m_mat);
					}
					if (m_pLock != null)
					{
						// this is relative to next button
						OEMaths.Matrix43_SetPosition(ref trans, pos);
						Utils.Matrix43_MultMatrix43(m_pLock, trans, m_mat);
					}
				}
			}
		}
		/// <summary>
		/// Finds the pressed button by comparing its reference with the four fields, so a button
		/// from another panel matches none and nothing happens. Each matched branch ends by playing
		/// the UIButton sound.
		/// </summary>
		public override void TouchBtnPressed(GameObjectSpriteBtn pBtn)
		{
			if (pBtn == m_pShopButton)
			{
				// * Go to the frontend.
				if (Globals.g_pGameManager != null)
				{
					FrontendConfig pConfig = new FrontendConfig();
					LevelConfig pLevelConfig = Globals.g_pGameManager.GetLevelConfig();
					if (pLevelConfig != null)
					{
						// Unlike level select, the shop branch sets no pack or level index on the
						// frontend config.
						pConfig.forwardType = FrontendForwardType.Shop;
					}
					Globals.g_pGameManager.SetStateFrontend(pConfig);
				}
				CommonSoundManager pManager = Globals.g_pGameManager.GetCommonSoundManager();
				if (pManager != null)
				{
					pManager.Play(CommonSoundType.UIButton);
				}
			}
			else if (pBtn == m_pLevelSelectButton)
			{
				// * Go to the frontend.
				if (Globals.g_pGameManager != null)
				{
					FrontendConfig pConfig = new FrontendConfig();
					LevelConfig pLevelConfig = Globals.g_pGameManager.GetLevelConfig();
					if (pLevelConfig != null)
					{
						pConfig.forwardType = FrontendForwardType.LevelSelect;
						pConfig.packIndex = pLevelConfig.packIndex;
						pConfig.levelIndex = pLevelConfig.levelIndex;
					}
					Globals.g_pGameManager.SetStateFrontend(pConfig);
				}
				CommonSoundManager pManager = Globals.g_pGameManager.GetCommonSoundManager();
				if (pManager != null)
				{
					pManager.Play(CommonSoundType.UIButton);
				}
			}
			else if (pBtn == m_pRetryButton)
			{
				// ** Try this level again
				Globals.LevelManager_RetryLevel();
				CommonSoundManager pManager = Globals.g_pGameManager.GetCommonSoundManager();
				if (pManager != null)
				{
					pManager.Play(CommonSoundType.UIButton);
				}
			}
			else if (pBtn == m_pNextButton)
			{
				// * Try the next level.
				if (Globals.g_pGameManager != null)
				{
					Globals.g_pGameManager.GoToNextLevel();
				}
				CommonSoundManager pManager = Globals.g_pGameManager.GetCommonSoundManager();
				if (pManager != null)
				{
					pManager.Play(CommonSoundType.UIButton);
				}
			}
		}
		
		/// <summary>
		/// Makes every sprite invisible at once but leaves m_showCoef unchanged; Show restarts the
		/// fade from 0.
		/// </summary>
		public void Hide()
		{
			if (m_pShopButton != null)
			{
				m_pShopButton.SetAlpha(0.0f);
			}
			if (m_pLevelSelectButton != null)
			{
				m_pLevelSelectButton.SetAlpha(0.0f);
			}
			if (m_pRetryButton != null)
			{
				m_pRetryButton.SetAlpha(0.0f);
			}
			if (m_pNextButton != null)
			{
				m_pNextButton.SetAlpha(0.0f);
			}
			if (m_pLock != null)
			{
				m_pLock.SetAlpha(0.0f);
			}
			m_show = false;
		}
		
		/// <summary>
		/// Create must have run first, because the next button and the lock are used here without
		/// null checks. When the next level is locked, the next button is disabled while the lock
		/// fades in over it through Update. When it is unlocked, the lock's alpha is zeroed so it
		/// does not appear.
		/// </summary>
		public void Show()
		{
			m_show = true;
			m_showCoef = 0.0f;
			m_tick = 0.0f;
			m_bounceMax = 0.1f;
			
			if (Globals.g_pGameManager != null)
			{
				if (Globals.g_pGameManager.CanGoToNextLevel() == false)
				{
					m_pNextButton.SetEnabled(false);
				}
				else
				{
					m_pLock.SetAlpha(0.0f);
				}	
			}
		}
	}
}

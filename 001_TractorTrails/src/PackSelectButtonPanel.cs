/*
 * Draws one tile of the pack selection screen. The tile shows a pack button with either the
 * two-line pack name and an unlocked-of-total star count, or a "More To Unlock" prompt with the
 * stars still missing. Create(packIndex) builds the children once from the global pack list and
 * the game manager, and Update drives a periodic wiggle of the button. UpdateMatrix stacks the
 * children below the button, choosing the layout by the same stars-can-unlock query Create used.
 * Pressing the button opens level selection only for a playable pack.
 */
using GarnoLio;

namespace TractorTrails
{
	public class PackSelectButtonPanel : UIPanel
	{
		public GameObjectSpriteBtn m_pButton = null;

		/// <summary>
		/// Two caption lines: the two halves of the pack name, or "More" and "To Unlock".
		/// </summary>
		protected GameObjectText[] m_pText = new GameObjectText[2];
		protected GameObjectText m_pStarNumText = null;
		protected GameObjectSprite m_pStar = null;

		/// <summary>
		/// Stays -1 until Create receives a valid index.
		/// </summary>
		protected int m_packIndex = -1;

		/// <summary>
		/// Wiggle state, enabled by Create. m_rotSleepTime is the rest before the next swing, and
		/// m_buttonRotOn marks the ramp-up phase. m_buttonRotCoef scales the swing from 0 to 1, and
		/// m_buttonTick is the phase fed to the sine.
		/// </summary>
		protected bool m_canWiggleButton = false;
		protected float m_rotSleepTime = 0.0f;
		protected bool m_buttonRotOn = false;
		protected float m_buttonRotCoef = 0.0f;
		protected float m_buttonTick = 0.0f;

		public PackSelectButtonPanel()
		{
			m_pButton = null;
			for(int i=0; i<2; i++){ m_pText[i] = null; }
			m_pStarNumText = null;
			m_pStar = null;

			m_packIndex = -1;

			m_canWiggleButton = false;
			m_rotSleepTime = 0.0f;
			m_buttonRotOn = false;
			m_buttonRotCoef = 0.0f;
			m_buttonTick = 0.0f;
		}
		
		public override void Dispose()
		{
			if(m_pButton != null)
			{
				MelbeTor.Engine.ObjectDestroy(m_pButton);
				m_pButton = null;
			}

			for(int i=0; i<2; i++)
			{
				if(m_pText[i] != null)
				{
					MelbeTor.Engine.ObjectDestroy(m_pText[i]);
					m_pText[i] = null;
				}
			}

			if(m_pStarNumText != null)
			{
				MelbeTor.Engine.ObjectDestroy(m_pStarNumText);
				m_pStarNumText = null;
			}

			if(m_pStar != null)
			{
				MelbeTor.Engine.ObjectDestroy(m_pStar);
				m_pStar = null;
			}

			base.Dispose();
		}

		public virtual void Create(int packIndex)
		{
			// Only indices 0 to 5 are accepted. Any other value returns before m_packIndex is set,
			// which leaves the panel empty.
			if(packIndex < 0 || packIndex >= 6)
			{
				return;
			}

			m_packIndex = packIndex;

			string caption = new string( new char[ 64 ] );

			// Children are spawned only when null, so a repeat Create keeps the existing objects
			// and their texts even if star counts have changed.
			if(m_pButton == null)
			{
				// Button
				m_pButton = MelbeTor.Engine.ObjectSpawnSpriteBtn(null, eObjectCategory.UI, GameDefines.LAYER_UI_MID1, 0, null, 0);
				m_pButton.SetNormalTexture(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UIFrontendA), GameDefines.g_gamePackList.list[m_packIndex].buttonRegion);
				m_pButton.SetSelectedTexture(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UIFrontendA), GameDefines.g_gamePackList.list[m_packIndex].buttonRegion);

				GameUtils.ApplyGameObjectSpriteToScaleFactor(m_pButton, GameDefines.g_gamePackList.list[m_packIndex].buttonRegion, 1.0f);
			}
			
			// Packs not in the Playable state get only the button, with no texts, no star and no
			// wiggle.
			if(GameDefines.g_gamePackList.list[m_packIndex].state == GamePackState.Playable)
			{
				int playerStarsUnlockedInPack = Globals.g_pGameManager.NumOfStarsUnlockedInPack(m_packIndex);
				int playerStarsCanUnlockInPack = Globals.g_pGameManager.NumOfStarsCanUnlockInPack(m_packIndex);
				// A positive count means stars can still be earned in this pack, so the tile shows
				// its name and progress.
				if(playerStarsCanUnlockInPack > 0)
				{
					if(m_pText[0] == null)
					{
						m_pText[0] = MelbeTor.Engine.ObjectSpawnText(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UIFont), eObjectCategory.UI, GameDefines.LAYER_UI_MID1);
						m_pText[0].SetJustification(eTextJustifyType.Centre);
						m_pText[0].SetText(GameUtils.MLT(GameDefines.g_gamePackList.list[m_packIndex].name[0]));
						
						GameUtils.ApplyGameObjectTextToScaleFactor(m_pText[0], 1.0f);
					}
					
					if(m_pText[1] == null)
					{
						m_pText[1] = MelbeTor.Engine.ObjectSpawnText(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UIFont), eObjectCategory.UI, GameDefines.LAYER_UI_MID1);
						m_pText[1].SetJustification(eTextJustifyType.Centre);
						m_pText[1].SetText(GameUtils.MLT(GameDefines.g_gamePackList.list[m_packIndex].name[1]));
						
						GameUtils.ApplyGameObjectTextToScaleFactor(m_pText[1], 1.0f);
					}
					
					if(m_pStarNumText == null)
					{
						// The caption reads unlocked/total: 7 of 15 stars gives "7/15".
						caption = string.Format("{0:D}/{1:D}", playerStarsUnlockedInPack, playerStarsCanUnlockInPack);
						m_pStarNumText = MelbeTor.Engine.ObjectSpawnText(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UICommon), eObjectCategory.UI, GameDefines.LAYER_UI_MID1);
						m_pStarNumText.SetText(caption);
						m_pStarNumText.SetJustification(eTextJustifyType.Centre);

						GameUtils.ApplyGameObjectTextToScaleFactor(m_pStarNumText, 0.5f);
					}
					
					if(m_pStar == null)
					{
						m_pStar = MelbeTor.Engine.ObjectSpawnSprite(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UICommon), eObjectCategory.UI, GameDefines.LAYER_UI_INFO, 0);
						m_pStar.SetDisplayedRegion(15, false);

						GameUtils.ApplyGameObjectSpriteToScaleFactor(m_pStar, 15, 1.0f);
					}
				}
				else
				{
					// With nothing to earn, the tile becomes a locked prompt and the button is
					// rescaled to 0.825.
					if(m_pButton != null)
					{
						GameUtils.ApplyGameObjectSpriteToScaleFactor(m_pButton, GameDefines.g_gamePackList.list[m_packIndex].buttonRegion, 0.825f);
					}

					if(m_pText[0] == null)
					{
						m_pText[0] = MelbeTor.Engine.ObjectSpawnText(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UIFont), eObjectCategory.UI, GameDefines.LAYER_UI_MID1);
						m_pText[0].SetJustification(eTextJustifyType.Centre);
						m_pText[0].SetText(GameUtils.MLT("More"));

						GameUtils.ApplyGameObjectTextToScaleFactor(m_pText[0], 0.925f);
					}

					if(m_pText[1] == null)
					{
						m_pText[1] = MelbeTor.Engine.ObjectSpawnText(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UIFont), eObjectCategory.UI, GameDefines.LAYER_UI_MID1);
						m_pText[1].SetJustification(eTextJustifyType.Centre);
						m_pText[1].SetText(GameUtils.MLT("To Unlock"));

						GameUtils.ApplyGameObjectTextToScaleFactor(m_pText[1], 0.925f);
					}
					
					GameData pGameData = Globals.g_pGameManager.GetGameData();
					if(pGameData != null)
					{
						// See how many stars needed to unlock
						int starsNeeded = GameDefines.g_gamePackList.list[m_packIndex].partInfo[0].numStarsToUnlock;
						int starsCurrent = pGameData.playerNumOfStars;
						int starsRequired = starsNeeded - starsCurrent;
						if(starsRequired < 0)
						{
							starsRequired = 0;
						}

						// If the game data is missing, no number text is created and UpdateMatrix
						// skips it.
						if(m_pStarNumText == null)
						{
							caption = string.Format("{0:D}", starsRequired );
							
							m_pStarNumText = MelbeTor.Engine.ObjectSpawnText(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UICommon), eObjectCategory.UI, GameDefines.LAYER_UI_MID1);

							m_pStarNumText.SetText(caption);
							m_pStarNumText.SetJustification(eTextJustifyType.Centre);

							GameUtils.ApplyGameObjectTextToScaleFactor(m_pStarNumText, 0.5f);
						}
					}
					
					if(m_pStar == null)
					{
						m_pStar = MelbeTor.Engine.ObjectSpawnSprite(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UICommon), eObjectCategory.UI, GameDefines.LAYER_UI_INFO, 0);
						m_pStar.SetDisplayedRegion(15, false);

						GameUtils.ApplyGameObjectSpriteToScaleFactor(m_pStar, 15, 1.0f);
					}
				}

				// The wiggle is enabled only while the pack still has an unplayed part, and
				// nothing here turns it off again.
				if(Globals.g_pGameManager.IsTherePartUnplayedInPack(m_packIndex))
				{
					m_canWiggleButton = true;
				}
			}
		}
		
		public override void Update(float TElapse)
		{
			if(m_canWiggleButton)
			{
				// Ramp phase: the coefficient grows by one per second up to 1, then the swing
				// switches to decay.
				if(m_buttonRotOn)
				{
					m_buttonRotCoef += TElapse;
					if(m_buttonRotCoef >= 1.0f)
					{
						m_buttonRotCoef = 1.0f;
						m_buttonRotOn = false;
					}

					this.SetUpdate();
				}
				else
				{
					// Decay phase: the coefficient shrinks by half a unit per second. SetUpdate is
					// requested before the decrement, so the frame that lands on 0 is still
					// refreshed and later frames are not.
					if(m_buttonRotCoef > 0.0f)
					{
						this.SetUpdate();
					}

					m_buttonRotCoef -= (TElapse * 0.5f);
					if(m_buttonRotCoef <= 0.0f)
					{
						m_buttonRotCoef = 0.0f;
					}
				}

				// The phase advances by 24 per second in both phases and restarts at each new
				// swing.
				m_buttonTick += TElapse * 24.0f;
				
				// Button rotation rest
				if(!m_buttonRotOn)
				{
					// The rest timer starts at 0, so the first Update with wiggling enabled starts
					// a swing at once. After that, each rest lasts 1 plus OEMaths.Rand() seconds,
					// counted only outside the ramp phase.
					m_rotSleepTime -= TElapse;
					if(m_rotSleepTime <= 0.0f)
					{
						m_rotSleepTime = 1.0f + (OEMaths.Rand() * 1.0f);
						m_buttonRotOn = true;
						m_buttonTick = 0.0f;
						
						m_buttonRotCoef = 0.0f;
					}
				}
			}

			base.Update(TElapse);
		}
		
		public override void UpdateMatrix()
		{
			float screenScaleFactor = GameUtils.GetScreenScaleFactor();

			OEVector3 pos = new OEVector3();
			pos.Set(0.0f, 0.0f, 0.0f);
			
			OEMatrix43 xform = new OEMatrix43(true);
			OEMaths.Matrix43_SetIdentity(ref xform);
			
			// Button
			if(m_pButton != null)
			{
				pos.x = 0.0f * screenScaleFactor;
				pos.y = 32.0f * screenScaleFactor;

				float fButtonRot = 0.0f;
				if(m_canWiggleButton)
				{
					// The angle is the sine of the phase times up to 0.1, and even pack indices
					// flip its sign. Coefficient 0.5 with sine 1 gives 0.05, or -0.05 for pack 2.
					fButtonRot = OEMaths.Sin(m_buttonTick) * (m_buttonRotCoef * 0.1f);
					if((m_packIndex % 2) == 0)
					{
						fButtonRot *= -1.0f;
					}
					OEMaths.Matrix43_RotateZ(ref xform, fButtonRot);
				}
				
				OEMaths.Matrix43_SetPosition(ref xform, pos);
				Utils.Matrix43_MultMatrix43(m_pButton, xform, m_mat);
			}

			// The star count is queried again on each call, so the layout matches Create's branch
			// only while the count stays on the same side of zero.
			int numStarsCanUnlockInPack = Globals.g_pGameManager.NumOfStarsCanUnlockInPack(m_packIndex);
			if(numStarsCanUnlockInPack > 0)
			{
				// Text
				if(m_pText[0] != null)
				{
					// Name layout at scale 1: button at y 32, name lines at -32 and -48, star at
					// (-34, -76) and its number at (10, -76).
					pos.x = 0.0f * screenScaleFactor;
					pos.y = -32.0f * screenScaleFactor;
					
					OEMaths.Matrix43_RotateZ(ref xform, 0.0f);
					OEMaths.Matrix43_SetPosition(ref xform, pos);
					Utils.Matrix43_MultMatrix43(m_pText[0], xform, m_mat);
				}
				
				// Text
				if(m_pText[1] != null)
				{
					pos.x = 0.0f * screenScaleFactor;
					// From here each y is relative to the previous child's, so dropping a child
					// moves the ones after it.
					pos.y -= 16.0f * screenScaleFactor;
					
					OEMaths.Matrix43_RotateZ(ref xform, 0.0f);
					OEMaths.Matrix43_SetPosition(ref xform, pos);
					Utils.Matrix43_MultMatrix43(m_pText[1], xform, m_mat);
				}

				// Star
				if(m_pStar != null)
				{
					pos.x = -34.0f * screenScaleFactor;
					pos.y -= 28.0f * screenScaleFactor;
					OEMaths.Matrix43_SetPosition(ref xform, pos);
					Utils.Matrix43_MultMatrix43(m_pStar, xform, m_mat);
				}
				
				// Star Text
				if(m_pStarNumText != null)
				{
					pos.x = 10.0f * screenScaleFactor;
					OEMaths.Matrix43_SetPosition(ref xform, pos);
					Utils.Matrix43_MultMatrix43(m_pStarNumText, xform, m_mat);
				}
			}
			else
			{
				// Star
				if(m_pStar != null)
				{
					// Prompt layout at scale 1: star at (-20, -40), number at (10, -40), then the
					// two lines at -62 and -78.
					pos.x = -20.0f * screenScaleFactor;
					pos.y = -40.0f * screenScaleFactor;
					OEMaths.Matrix43_SetPosition(ref xform, pos);
					Utils.Matrix43_MultMatrix43(m_pStar, xform, m_mat);
				}
				
				// Star Text
				if(m_pStarNumText != null)
				{
					pos.x = 10.0f * screenScaleFactor;
					OEMaths.Matrix43_SetPosition(ref xform, pos);
					Utils.Matrix43_MultMatrix43(m_pStarNumText, xform, m_mat);
				}

				// Text
				if(m_pText[0] != null)
				{
					pos.x = 0.0f * screenScaleFactor;
					pos.y -= 22.0f * screenScaleFactor;
					
					OEMaths.Matrix43_RotateZ(ref xform, 0.0f);
					OEMaths.Matrix43_SetPosition(ref xform, pos);
					Utils.Matrix43_MultMatrix43(m_pText[0], xform, m_mat);
				}
				
				// Text
				if(m_pText[1] != null)
				{
					pos.x = 0.0f * screenScaleFactor;
					pos.y -= 16.0f * screenScaleFactor;
					
					OEMaths.Matrix43_RotateZ(ref xform, 0.0f);
					OEMaths.Matrix43_SetPosition(ref xform, pos);
					Utils.Matrix43_MultMatrix43(m_pText[1], xform, m_mat);
				}
			}
		}

		public override void TouchBtnPressed( GameObjectSpriteBtn pBtn )
		{
			if(pBtn == m_pButton)
			{
				// Don't let the player go there they cant play there
				if(Globals.g_pGameManager.IsPackPlayable(m_packIndex))
				{
					FrontendManager pFrontendManager = Globals.g_pFrontendManager;
					if(pFrontendManager != null)
					{
						pFrontendManager.ShowLevelSelectScreen(m_packIndex);
					}

					CommonSoundManager pCommonSoundManager = Globals.g_pGameManager.GetCommonSoundManager();
					if(pCommonSoundManager != null)
					{
						pCommonSoundManager.Play(CommonSoundType.UIButton);
					}
					
					LogisticManager pLogisticManager = Globals.g_pGameManager.GetLogisticManager();
					if(pLogisticManager != null)
					{
						string strParam = new string( new char[32] );
						// The logged parameter carries the pack index, e.g. "PACK_3".
						strParam = string.Format("PACK_{0:D}", m_packIndex);
						pLogisticManager.LogEventParam(LogisticType.PackUI, "PRESS", strParam);
					}
				}
			}
		}
	}
}

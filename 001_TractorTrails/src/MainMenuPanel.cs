/*
 * Runs a menu of three tilted buttons with centred labels that open frontend screens and play a
 * button sound when pressed. Update drives a repeating wobble that passes from one button to the
 * next, and UpdateMatrix turns each button's phase and coefficient into a rotation while centring
 * the panel on the frontend grid. Update also watches the HD setting in GameData and swaps the
 * tick sprite's region when it changes. Every member null-checks its objects, which exist only
 * after Create.
 */
using GarnoLio;

namespace TractorTrails
{
	public class MainMenuPanel : UIPanel 
	{
		protected GameObjectSpriteBtn 		m_pPlayButton;
		protected GameObjectText 			m_pPlayText;
		protected GameObjectSpriteBtn 		m_pProfileButton;
		protected GameObjectText 			m_pProfileText;
		protected GameObjectSpriteBtn 		m_pAboutButton;
		protected GameObjectText 			m_pAboutText;
		protected GameObjectSpriteBtn 		m_pHDButton;
		protected GameObjectText 			m_pHDText;
		protected GameObjectSprite			m_pHDTick;
		
		/// <summary>
		/// Countdown until the next wobble starts: 2 seconds before the first, then reset to 3
		/// after each start. It only runs while no button's wobble flag is on.
		/// </summary>
		protected float						m_rotSleepTime = 2.0f;
		/// <summary>
		/// Selects which button wobbles next: 0 Play, 1 Profile, 2 About, wrapped with % 3.
		/// </summary>
		protected int						m_rotCounter = 0;
		protected bool						m_playRotOn = false;
		/// <summary>
		/// Each coefficient, 0 to 1, scales its button's wobble amplitude; each tick is the sine
		/// phase, advancing 8 radians per second.
		/// </summary>
		protected float						m_playRotCoef = 0.0f;
		protected float						m_playTick = 0.0f;
		protected bool						m_profileRotOn = false;
		protected float						m_profileRotCoef = 0.0f;
		protected float						m_profileTick = 0.0f;
		protected bool						m_aboutRotOn = false;
		protected float						m_aboutRotCoef = 0.0f;
		protected float						m_aboutTick = 0.0f;

		/// <summary>
		/// Last HD value seen, so the tick region is rewritten only when GameData.HDEnabled
		/// changes; starting at false means a true value is applied on the first Update.
		/// </summary>
		protected bool						m_cacheHDEnabled = false;

		protected int dialogIDTest = 1;

		public MainMenuPanel()
		{
			m_pPlayButton = null;
			m_pPlayText = null;
			m_pProfileButton = null;
			m_pProfileText = null;
			m_pAboutButton = null;
			m_pAboutText = null;
			m_pHDButton = null;
			m_pHDText = null;
			m_pHDTick = null;
		}
		
		/// <summary>
		/// Engine objects are released through ObjectDestroy and their fields nulled so a repeated
		/// Dispose skips them; base.Dispose runs last.
		/// </summary>
		public override void Dispose()
		{
			if (m_pPlayButton != null)
			{
				MelbeTor.Engine.ObjectDestroy(m_pPlayButton);
				m_pPlayButton = null;
			}
			if (m_pPlayText != null)
			{
				MelbeTor.Engine.ObjectDestroy(m_pPlayText);
				m_pPlayText = null;
			}
			if (m_pProfileButton != null)
			{
				MelbeTor.Engine.ObjectDestroy(m_pProfileButton);
				m_pProfileButton = null;
			}
			if (m_pProfileText != null)
			{
				MelbeTor.Engine.ObjectDestroy(m_pProfileText);
				m_pProfileText = null;
			}
			if (m_pAboutButton != null)
			{
				MelbeTor.Engine.ObjectDestroy(m_pAboutButton);
				m_pAboutButton = null;
			}
			if (m_pAboutText != null)
			{
				MelbeTor.Engine.ObjectDestroy(m_pAboutText);
				m_pAboutText = null;
			}
			if (m_pHDButton != null)
			{
				MelbeTor.Engine.ObjectDestroy(m_pHDButton);
				m_pHDButton = null;
			}
			if (m_pHDText != null)
			{
				MelbeTor.Engine.ObjectDestroy(m_pHDText);
				m_pHDText = null;
			}
			if (m_pHDTick != null)
			{
				MelbeTor.Engine.ObjectDestroy(m_pHDTick);
				m_pHDTick = null;
			}
			
			base.Dispose();
		}
		
		/// <summary>
		/// Each object is spawned only when its field is null, so repeated Create calls keep the
		/// existing ones. Play and About use regions 60 and 61 of one texture for their normal and
		/// selected states, Profile uses 66 and 67 of another, and the scale helper is given the
		/// normal region so each button is sized from it.
		/// </summary>
		public override void Create()
		{
			if (m_pPlayButton == null)
			{
				m_pPlayButton = MelbeTor.Engine.ObjectSpawnSpriteBtn(null, eObjectCategory.UI, GameDefines.LAYER_UI_MID2);
				m_pPlayButton.SetNormalTexture(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UIFrontendA), 60);
				m_pPlayButton.SetSelectedTexture(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UIFrontendA), 61);
				m_pPlayButton.SetAutoSizeToRegion(false);
				GameUtils.ApplyGameObjectSpriteToScaleFactor(m_pPlayButton, 60, 1.0f);
			}
			
			if (m_pPlayText == null)
			{
				m_pPlayText = MelbeTor.Engine.ObjectSpawnText(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UIFont), eObjectCategory.UI, GameDefines.LAYER_UI_MID2);
				m_pPlayText.SetText(GameUtils.MLT("Play"));
				m_pPlayText.SetJustification(eTextJustifyType.Centre);
				GameUtils.ApplyGameObjectTextToScaleFactor(m_pPlayText, 1.0f);
			}
			
			if (m_pProfileButton == null)
			{
				m_pProfileButton = MelbeTor.Engine.ObjectSpawnSpriteBtn(null, eObjectCategory.UI, GameDefines.LAYER_UI_MID2);
				m_pProfileButton.SetNormalTexture(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UICommon), 66);
				m_pProfileButton.SetSelectedTexture(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UICommon), 67);
				m_pProfileButton.SetAutoSizeToRegion(false);
				GameUtils.ApplyGameObjectSpriteToScaleFactor(m_pProfileButton, 66, 1.0f);
			}
			
			if (m_pProfileText == null)
			{
				m_pProfileText = MelbeTor.Engine.ObjectSpawnText(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UIFont), eObjectCategory.UI, GameDefines.LAYER_UI_MID2);
				m_pProfileText.SetText(GameUtils.MLT("Profile & Options"));
				m_pProfileText.SetJustification(eTextJustifyType.Centre);
				GameUtils.ApplyGameObjectTextToScaleFactor(m_pProfileText, 1.0f);
			}
			
			if (m_pAboutButton == null)
			{
				m_pAboutButton = MelbeTor.Engine.ObjectSpawnSpriteBtn(null, eObjectCategory.UI, GameDefines.LAYER_UI_MID2);
				m_pAboutButton.SetNormalTexture(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UIFrontendA), 60);
				m_pAboutButton.SetSelectedTexture(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UIFrontendA), 61);
				m_pAboutButton.SetAutoSizeToRegion(false);
				GameUtils.ApplyGameObjectSpriteToScaleFactor(m_pAboutButton, 60, 1.0f);
			}
			
			if (m_pAboutText == null)
			{
				m_pAboutText = MelbeTor.Engine.ObjectSpawnText(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UIFont), eObjectCategory.UI, GameDefines.LAYER_UI_MID2);
				m_pAboutText.SetText(GameUtils.MLT("About"));
				m_pAboutText.SetJustification(eTextJustifyType.Centre);
				GameUtils.ApplyGameObjectTextToScaleFactor(m_pAboutText, 1.0f);
			}
		}
		
		public override void Update(float TElapse)
		{
			// Rising phase: the coefficient grows by TElapse, reaching 1 after one second, and
			// then the flag clears so the decay branch takes over.
			if (m_playRotOn == true)
			{
				m_playRotCoef += TElapse;
				if (m_playRotCoef >= 1.0f)
				{
					m_playRotCoef = 1.0f;
					m_playRotOn = false;
				}
				SetUpdate();
			}
			else
			{
				// The check comes before the decrement so the frame that drives the coefficient to
				// 0 still requests a matrix update, drawing the button at its resting tilt. Decay
				// runs at half speed, so going from 1 to 0 takes 2 seconds.
				if (m_playRotCoef > 0.0f)
				{
					SetUpdate();
				}
				m_playRotCoef -= TElapse * 0.5f;
				if (m_playRotCoef <= 0.0f)
				{
					m_playRotCoef = 0.0f;
				}
			}
			m_playTick += (TElapse * 8.0f);
			
			if (m_profileRotOn == true)
			{
				m_profileRotCoef += TElapse;
				if (m_profileRotCoef >= 1.0f)
				{
					m_profileRotCoef = 1.0f;
					m_profileRotOn = false;
				}
				SetUpdate();
			}
			else
			{
				if (m_profileRotCoef > 0.0f)
				{
					SetUpdate();
				}
				m_profileRotCoef -= TElapse * 0.5f;
				if (m_profileRotCoef <= 0.0f)
				{
					m_profileRotCoef = 0.0f;
				}
			}
			m_profileTick += (TElapse * 8.0f);
			
			if (m_aboutRotOn == true)
			{
				m_aboutRotCoef += TElapse;
				if (m_aboutRotCoef >= 1.0f)
				{
					m_aboutRotCoef = 1.0f;
					m_aboutRotOn = false;
				}
				SetUpdate();
			}
			else
			{
				if (m_aboutRotCoef > 0.0f)
				{
					SetUpdate();
				}
				m_aboutRotCoef -= TElapse * 0.5f;
				if (m_aboutRotCoef <= 0.0f)
				{
					m_aboutRotCoef = 0.0f;
				}
			}
			m_aboutTick += (TElapse * 8.0f);
			
			// The sleep timer runs once the current wobble's rising phase ends, so its 3 seconds
			// outlast the 2-second decay. For example, Play starts at t=2s, peaks at t=3s and
			// settles by t=5s, and Profile starts at t=6s.
			if (m_playRotOn == false
			    && m_profileRotOn == false
			        && m_aboutRotOn == false)
			{
				m_rotSleepTime -= TElapse;
				if (m_rotSleepTime <= 0.0f)
				{
					m_rotSleepTime = 3.0f;
					if (m_rotCounter == 0)
					{
						m_playRotOn = true;
						// Resetting tick and coefficient makes each wobble start from sin(0) at
						// zero amplitude, so the button begins from its resting angle.
						m_playTick = 0.0f;
						m_playRotCoef = 0.0f;
					}
					else if (m_rotCounter == 1)
					{
						m_profileRotOn = true;
						m_profileTick = 0.0f;
						m_profileRotCoef = 0.0f;
					}
					else
					{
						m_aboutRotOn = true;
						m_aboutTick = 0.0f;
						m_aboutRotCoef = 0.0f;
					}
					m_rotCounter = (m_rotCounter + 1) % 3;
				}
			}
			
			// Only a change of HDEnabled re-selects the tick's region and requests a matrix
			// update.
			GameData pData = Globals.g_pGameManager.GetGameData();
			if (m_cacheHDEnabled != pData.HDEnabled)
			{
				m_cacheHDEnabled = pData.HDEnabled;
				if (m_cacheHDEnabled == true)
				{
					if (m_pHDTick != null)
					{
						m_pHDTick.SetDisplayedRegion(58, true);
					}
				}
				else
				{
					if (m_pHDTick != null)
					{
						m_pHDTick.SetDisplayedRegion(25, true);
					}
				}
				SetUpdate();
			}
			
			base.Update(TElapse);
		}
		
		/// <summary>
		/// Recomputes world matrices: first the panel's own matrix from its parent, then each
		/// button and label relative to it, with every offset multiplied by the screen scale factor
		/// s.
		/// </summary>
		public override void UpdateMatrix()
		{
			float s = GameUtils.GetScreenScaleFactor();
			OEConfig config = MelbeTor.Config;	
			
			OEVector3 pos = new OEVector3();
			pos.Set(0.0f, 0.0f, 0.0f);
			
			OEMatrix43 mat = new OEMatrix43(true);
			
			// Without a parent, m_mat keeps its previous value. The panel is centred on the
			// frontend grid, at the position of cell (0,0) plus half the grid width and height;
			// with no frontend manager both dimensions stay 0.
			if (m_pParent != null)
			{
				float maxWidth = 0.0f;
				float maxHeight = 0.0f;
				FrontendManager pFrontEnd = Globals.g_pFrontendManager;
				if (pFrontEnd != null)
				{
					//Moved the panel to the center of the area measured from the front end
					pFrontEnd.GetPositionFromGrid(0, 0, ref pos);
					pFrontEnd.GetGridDimensions(out maxWidth, out maxHeight);
				}
				pos.x += (maxWidth * 0.5f);
				pos.y += (maxHeight * 0.5f);
				
				OEMaths.Matrix43_SetPosition(ref mat, pos);
				Utils.Matrix43_MultMatrix43(ref m_mat, mat, m_pParent.GetMatrix());
			}
			
			// pos and mat are reused down the column. Play sits at (-140s, -30s), Profile 50s
			// below it and About 44s below that, so with s = 1 their y values are -30, -80 and
			// -124. Each label takes its button's position and keeps the rotation set on mat for
			// that button, so the text tilts with it.
			if (m_pPlayButton != null)
			{
				pos.x = -140.0f * s;
				pos.y = -30.0f * s;
				// A constant tilt of 0.035 radians plus a sine wobble of up to 0.05 radians at
				// coefficient 1, giving a range of -0.015 to 0.085.
				float radians = (OEMaths.Sin(m_playTick) * (m_playRotCoef * 0.05f)) + 0.035f;
				OEMaths.Matrix43_RotateZ(ref mat, radians);
				
				OEMaths.Matrix43_SetPosition(ref mat, pos);
				Utils.Matrix43_MultMatrix43(m_pPlayButton, mat, m_mat);
			}
			
			if (m_pPlayText != null)
			{
				OEMaths.Matrix43_SetPosition(ref mat, pos);
				Utils.Matrix43_MultMatrix43(m_pPlayText, mat, m_mat);
			}
			
			if (m_pProfileButton != null)
			{
				pos.y -= (50.0f * s);
				// Profile leans the other way, with a base of -0.04 radians and half the
				// amplitude, so at coefficient 1 it swings between -0.065 and -0.015.
				float radians = (OEMaths.Sin(m_profileTick) * (m_profileRotCoef * 0.025f)) - 0.04f;
				OEMaths.Matrix43_RotateZ(ref mat, radians);
				
				OEMaths.Matrix43_SetPosition(ref mat, pos);
				Utils.Matrix43_MultMatrix43(m_pProfileButton, mat, m_mat);
			}
			
			if (m_pProfileText != null)
			{
				OEMaths.Matrix43_SetPosition(ref mat, pos);
				Utils.Matrix43_MultMatrix43(m_pProfileText, mat, m_mat);
			}
			
			if (m_pAboutButton != null)
			{
				pos.y -= (44.0f * s);
				// Base tilt of 0.075 radians with Play's 0.05 amplitude, ranging from 0.025 to
				// 0.125 at full wobble.
				float radians = (OEMaths.Sin(m_aboutTick) * (m_aboutRotCoef * 0.05f)) + 0.075f;
				OEMaths.Matrix43_RotateZ(ref mat, radians);
				
				OEMaths.Matrix43_SetPosition(ref mat, pos);
				Utils.Matrix43_MultMatrix43(m_pAboutButton, mat, m_mat);
			}
			
			if (m_pAboutText != null)
			{
				OEMaths.Matrix43_SetPosition(ref mat, pos);
				Utils.Matrix43_MultMatrix43(m_pAboutText, mat, m_mat);
			}
		}
		
		/// <summary>
		/// Buttons are matched by reference against the fields, so a button not held by this panel
		/// does nothing.
		/// </summary>
		public override void TouchBtnPressed(GameObjectSpriteBtn pBtn)
		{
			if (pBtn == m_pPlayButton)
			{
				// With this flag set, each Play press shows the next dialog ID in turn, from 1 up
				// to 63, and any later press only logs a message.
				if (GameDefines.DEBUG__SHOW_DIALOGS_ON_PLAY == true)
				{
					DialogManager pDialogMan = Globals.g_pGameManager.GetDialogManager();
					if (pDialogMan != null)
					{
						if (dialogIDTest < 64)
						{
							OEUtils.Log("");
							pDialogMan.Show((DialogID)dialogIDTest, 0.0f, true);
							dialogIDTest++;
						}
						else
						{
							OEUtils.Log("ALL DIALOGS PLAYED!");
						}
					}
				}
				else
				{
					FrontendManager pFrontEndMan = Globals.g_pFrontendManager;
					if (pFrontEndMan != null)
					{
						pFrontEndMan.ShowPackSelectScreen(-1);
					}
					
					CommonSoundManager pCommonSoundMan = Globals.g_pGameManager.GetCommonSoundManager();
					if (pCommonSoundMan != null)
					{
						pCommonSoundMan.Play(CommonSoundType.UIButton);
					}
				}
			}
			else if (pBtn == m_pProfileButton)
			{
				FrontendManager pFrontEndMan = Globals.g_pFrontendManager;
                if (pFrontEndMan != null)
                {
                    pFrontEndMan.ShowProfileScreen();
                }
				
				CommonSoundManager pCommonSoundMan = Globals.g_pGameManager.GetCommonSoundManager();
				if (pCommonSoundMan != null)
				{
					pCommonSoundMan.Play(CommonSoundType.UIButton);
				}
			}
			else if (pBtn == m_pAboutButton)
			{
				FrontendManager pFrontEndMan = Globals.g_pFrontendManager;
                if (pFrontEndMan != null)
                {
                    pFrontEndMan.ShowAboutScreen();
                }
				
				CommonSoundManager pCommonSoundMan = Globals.g_pGameManager.GetCommonSoundManager();
				if (pCommonSoundMan != null)
				{
					pCommonSoundMan.Play(CommonSoundType.UIButton);
				}
			}
			else if (pBtn == m_pHDButton)
			{
				// HD is toggled only when GameData exists, and the sound plays either way. The
				// tick region follows on a later Update once HDEnabled differs from
				// m_cacheHDEnabled.
				GameData pData = Globals.g_pGameManager.GetGameData();
				if (pData != null)
				{
					Globals.g_pGameManager.ToggleHD();
				}
				
				CommonSoundManager pCommonSoundMan = Globals.g_pGameManager.GetCommonSoundManager();
				if (pCommonSoundMan != null)
				{
					pCommonSoundMan.Play(CommonSoundType.UIButton);
				}
			}
		}
	}
}

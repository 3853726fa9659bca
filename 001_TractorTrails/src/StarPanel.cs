/*
 * Shows a star icon with a count that slides in over 0.3 seconds, ticks the displayed count up
 * toward the player's real total, and slides back out. The shared state lives in GameData:
 * UpdateText raises UINumOfStars one at a time toward playerNumOfStars, and UpdateUIFromData
 * rewrites the text whenever that value differs from its cache. Show and Hide only set flags;
 * Update turns them into movement, counting and a throttled score sound.
 */
using GarnoLio;

namespace TractorTrails
{
	public class StarPanel : UIPanel
	{
		protected GameObjectText 	m_pStarNumText;
		protected GameObjectSprite 	m_pStar;
		
		/// <summary>
		/// m_showTime runs from 0 to 0.3 seconds and serves as the tween time between m_moveFrom
		/// and m_moveTo; 0.3 means fully in.
		/// </summary>
		protected bool 				m_show;
		protected float				m_showTime;
		protected float				m_updateTimeDelay;
		protected OEVector3 		m_moveFrom = new OEVector3();
		protected OEVector3 		m_moveTo = new OEVector3();
		
		/// <summary>
		/// Seconds left, once fully shown, before m_show clears by itself; Show sets it to 3.
		/// </summary>
		protected float				m_hideDelay;
		protected bool				m_canAutoHide;
		
		protected int				m_deltaCount;
		protected float				m_deltaIncreaseTime;
		
		/// <summary>
		/// Cooldown for the score sound, clamped at 0; a sound may play only when it is exactly 0.
		/// </summary>
		protected float				m_soundTime;
		
		/// <summary>
		/// -1 never matches a non-negative count, so the first UpdateUIFromData always writes the
		/// text.
		/// </summary>
		protected int				m_cachedUINumOfStars = -1;
		
		public StarPanel()
		{
			m_pStarNumText = null;
			m_pStar = null;
			m_show = false;
			m_showTime = 0.0f;
			m_updateTimeDelay = 0.0f;
			m_canAutoHide = false;
			m_hideDelay = 0.0f;
			m_moveFrom.Set(0.0f, 0.0f, 0.0f);
			m_moveTo.Set(0.0f, 0.0f, 0.0f);
			m_deltaCount = 1;
			m_deltaIncreaseTime = 3.0f;
			m_soundTime = 0.0f;
			m_cachedUINumOfStars = -1;
		}
		
		public override void Dispose()
		{
			if (m_pStarNumText != null)
			{
				MelbeTor.Engine.ObjectDestroy(m_pStarNumText);
				
				m_pStarNumText = null;
			}
			
			if (m_pStar != null)
			{
				MelbeTor.Engine.ObjectDestroy(m_pStar);
				
				m_pStar = null;
			}
			
			base.Dispose();
		}
		
		/// <summary>
		/// Returns before spawning anything when the game manager or its data is missing. The panel
		/// starts at m_moveFrom, and its slide moves it 48 * s along y, from -24 * s to 24 * s.
		/// </summary>
		public override void Create()
		{
			if (Globals.g_pGameManager == null)
			{
				return;
			}
			
			GameData pData = Globals.g_pGameManager.GetGameData();
			if (pData == null)
			{
				return;
			}
			
			float s = GameUtils.GetScreenScaleFactor();
			
			if (m_pStarNumText == null)
			{
				m_pStarNumText = MelbeTor.Engine.ObjectSpawnText(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UICommon), eObjectCategory.UI, GameDefines.LAYER_UI_INFO);
				m_pStarNumText.SetText("0");
				m_pStarNumText.SetJustification(eTextJustifyType.Left);
				m_pStarNumText.SetApplyHalfTexelFix(true);
				GameUtils.ApplyGameObjectTextToScaleFactor(m_pStarNumText, 0.66f);
			}
			
			if (m_pStar == null)
			{
				float sizeX = 48.0f * s;
				float sizeY = 48.0f * s;
				
				m_pStar = MelbeTor.Engine.ObjectSpawnSprite(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UICommon), eObjectCategory.UI, GameDefines.LAYER_UI_INFO);
				m_pStar.SetDisplayedRegion(76, false);
				m_pStar.SetApplyHalfTexelFix(true);
				m_pStar.SetSize(sizeX, sizeY);
			}
			
			m_moveFrom.x = 40.0f * s;
			m_moveFrom.y = -24.0f * s;
			m_moveTo.x = 40.0f * s;
			m_moveTo.y = 24.0f * s;
			SetPosition(m_moveFrom);
		}
		
		public override void Update(float TElapse)
		{
			bool needToUpdateNumText = false;
			
			m_soundTime -= TElapse;
			if (m_soundTime <= 0.0f)
			{
				m_soundTime = 0.0f;
			}
			
			bool needToUpdateMatrix = false;
			if (m_show == true)
			{
				// While sliding in, showTime is clamped at 0.3 and the position is re-tweened each
				// frame. Once the panel is fully in, m_hideDelay counts down and then clears
				// m_show.
				if (m_showTime < 0.3f)
				{
					m_showTime += TElapse;
					if (m_showTime >= 0.3f)
					{
						m_showTime = 0.3f;
					}
					needToUpdateMatrix = true;
				}
				else
				{
					if (m_hideDelay > 0.0f)
					{
						m_hideDelay -= TElapse;
						if (m_hideDelay <= 0.0f)
						{
							m_hideDelay = 0.0f;
							m_show = false;
						}
					}
				}
			}
			else
			{
				// The panel slides out only when auto-hide is allowed; after a Show(false)
				// expires, showTime stays at 0.3 and the panel remains in place until Hide.
				if (m_canAutoHide == true)
				{
					if (m_showTime > 0)
					{
						m_showTime -= TElapse;
						if (m_showTime <= 0.0f)
						{
							m_showTime = 0.0f;
						}
						needToUpdateMatrix = true;
					}
				}
			}

			if (NeedToUpdateText() == true)
			{
				// Counting waits until the panel is fully in. m_updateTimeDelay starts at 0, so
				// the first step is immediate and later ones come 0.2 s apart: a displayed 5 with
				// 8 earned reads 6, 7 and 8 at 0, 0.2 and 0.4 s.
				if (m_showTime >= 0.3f)
				{
					m_updateTimeDelay -= TElapse;
					if (m_updateTimeDelay <= 0.0f)
					{
						m_updateTimeDelay = 0.2f;

						needToUpdateNumText = true;
						UpdateText();
					}
				}
			}
			else
			{
				m_deltaCount = 1;
				m_deltaIncreaseTime = 3.0f;
			}

			if (needToUpdateMatrix == true)
			{
				OEVector3 pos = new OEVector3();
				pos.x = Utils.QuadEaseInOutTween(m_showTime, 0.3f, m_moveFrom.x, m_moveTo.x - m_moveFrom.x);
				pos.y = Utils.QuadEaseInOutTween(m_showTime, 0.3f, m_moveFrom.y, m_moveTo.y - m_moveFrom.y);
				pos.z = 0.0f;
				SetPosition(pos);
			}
			
			base.Update(TElapse);
			UpdateUIFromData();
			
			// The score sound plays only on a frame where a count step happened and the cooldown
			// has run out, then rearms the cooldown for 0.06 s.
			if (needToUpdateNumText == true)
			if (m_soundTime == 0.0f)
			{
				m_soundTime = 0.06f;

				CommonSoundManager pCommonSoundMan = Globals.g_pGameManager.GetCommonSoundManager();
				if (pCommonSoundMan != null)
				{
					pCommonSoundMan.Play(CommonSoundType.UIScore);
				}
			}
		}
		
		/// <summary>
		/// The count text sits at x = 8 * s and the icon at x = -16 * s, both relative to the panel
		/// matrix m_mat.
		/// </summary>
		public override void UpdateMatrix()
		{
			float s = GameUtils.GetScreenScaleFactor();
			
			OEVector3 pos = new OEVector3();
			pos.Set(0.0f, 0.0f, 0.0f);
			
			OEMatrix43 mat = new OEMatrix43(true);
			
			if (m_pStarNumText != null)
			{
				pos.x = 8.0f * s;
				pos.y = 0.0f;
				OEMaths.Matrix43_SetPosition(ref mat, pos);
				Utils.Matrix43_MultMatrix43(m_pStarNumText, mat, m_mat);
			}
			
			if (m_pStar != null)
			{
				pos.x = -16.0f * s;
				pos.y = 0.0f;
				OEMaths.Matrix43_SetPosition(ref mat, pos);
				Utils.Matrix43_MultMatrix43(m_pStar, mat, m_mat);
			}
		}
		
		//Animators
		public void Show(bool canAutoHide = true)
		{
			// Only flags are set here and Update performs the slide; each call restarts the
			// 3-second hide delay.
			m_show = true;
			m_canAutoHide = canAutoHide;
			m_hideDelay = 3.0f;
		}
		
		public void Hide()
		{
			// Forces auto-hide on, so the panel slides out even after Show(false).
			m_show = false;
			m_canAutoHide = true;
		}
		
		//********** GameData logic **********
		protected bool NeedToUpdateText()
		{
			// True only while the displayed count is below the earned count; a displayed count
			// above it is never lowered.
			GameData pData = Globals.g_pGameManager.GetGameData();
			if (pData == null)
			{
				return false;
			}
			
			if (pData.UINumOfStars < pData.playerNumOfStars)
			{
				return true;
			}
			
			return false;
		}
		
		/// <summary>
		/// Raises the displayed count by one, never past playerNumOfStars.
		/// </summary>
		protected void UpdateText()
		{
			if (Globals.g_pGameManager == null)
			{
				return;
			}
			
			GameData pData = Globals.g_pGameManager.GetGameData();
			if (pData == null)
			{
				return;
			}

			if(pData.UINumOfStars < pData.playerNumOfStars)
			{
				pData.UINumOfStars++;
			}
		}
		
		/// <summary>
		/// The text is rewritten only when UINumOfStars differs from the cached value, and {0:D}
		/// formats it as a plain decimal integer.
		/// </summary>
		protected void UpdateUIFromData()
		{
			if (Globals.g_pGameManager == null)
			{
				return;
			}
			
			GameData pData = Globals.g_pGameManager.GetGameData();
			if (pData == null)
			{
				return;
			}
			
			if (m_cachedUINumOfStars != pData.UINumOfStars)
			{	
				m_cachedUINumOfStars = pData.UINumOfStars;
				
				string strNumStars = new string(new char[64]);
				strNumStars = string.Format("{0:D}", pData.UINumOfStars);
				
				if (m_pStarNumText != null)
				{
					m_pStarNumText.SetText(strNumStars);
				}
			}
		}
	}
}

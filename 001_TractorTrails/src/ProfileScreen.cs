/*
 * Frontend screen for the profile, holding a back panel, a center panel and a cloud panel. It
 * creates all three with itself as parent, forwards updates to all of them and places itself at
 * the grid cell to the right of centre. Touches go only to the back and center panels. A hardware
 * back press returns to the main screen, logs the press and plays a sound.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;
using GarnoLio;
 
namespace TractorTrails
{
	public class ProfileScreen : FrontendScreen
	{
		protected ProfileBackPanel				m_pBackPanel;
		protected ProfileCenterPanel			m_pCenterPanel;
		protected ProfileCloudPanel				m_pProfileCloudPanel;

		public ProfileScreen()
		{
			m_pBackPanel		= null;
			m_pCenterPanel		= null;
			m_pProfileCloudPanel = null;
		}

		public override void Dispose()
		{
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
			if(m_pProfileCloudPanel != null)
			{
				m_pProfileCloudPanel.Dispose();
				m_pProfileCloudPanel = null;
			}

			base.Dispose();
		}

		public void Reset()
		{
		}

		public override void Create()
		{

			if(m_pBackPanel == null)
			{
				m_pBackPanel = new ProfileBackPanel();
				m_pBackPanel.SetParent(this);
				m_pBackPanel.Create();
			}

			if(m_pCenterPanel == null)
			{
				m_pCenterPanel = new ProfileCenterPanel();
				m_pCenterPanel.SetParent(this);
				// Only the center panel is sized from this screen's own width and height, and the
				// size is set before its Create runs.
				m_pCenterPanel.SetDimension(m_width, m_height);
				m_pCenterPanel.Create();
			}

			if(m_pProfileCloudPanel == null)
			{
				m_pProfileCloudPanel = new ProfileCloudPanel();
				m_pProfileCloudPanel.SetParent(this);
				m_pProfileCloudPanel.Create();
			}

			LogisticManager		pLog = Globals.g_pGameManager.GetLogisticManager();
			if(pLog != null)
			{
				// Log opening the Profile to omniture
				pLog.LogEvent((int)LogisticType.ViewProfile);
			}


		}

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
			if(m_pProfileCloudPanel != null)
			{
				m_pProfileCloudPanel.Update(TElapse);
			}
		}
		

		public override void UpdateMatrix()
		{
			OEVector3	emptypos = new OEVector3();
			emptypos.Set(0.0f, 0.0f, 0.0f);

			OEMatrix43 tmpMat = new OEMatrix43(true);
			
			// Makes the identity explicit before the grid offset is written into the position
			// part.
			OEMaths.Matrix43_SetIdentity(ref tmpMat);

			if(m_pParent != null)
			{
				FrontendManager		pFM = Globals.g_pFrontendManager;
				if(pFM != null)
				{
					// Uses the RightCenter cell, whereas the about screen uses BelowCenter; if the
					// frontend manager is missing, the offset stays at zero.
					pFM.GetPositionFromGrid(0, (int)(FrontendManager.frontPageLocations.RightCenter), ref emptypos);
				}

				OEMaths.Matrix43_SetPosition(ref tmpMat, emptypos);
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
			if(m_pProfileCloudPanel != null)
			{
				m_pProfileCloudPanel.SetUpdate();
			}
		}

		/// <summary>
		/// The cloud panel gets updates but no button presses, since only the back and center
		/// panels are forwarded here.
		/// </summary>
		public override void TouchBtnPressed(GameObjectSpriteBtn pBtn)
		{
			if(m_pBackPanel != null)
			{
				m_pBackPanel.TouchBtnPressed(pBtn);
			}
			if(m_pCenterPanel != null)
			{
				m_pCenterPanel.TouchBtnPressed(pBtn);
			}
		}

		/// <summary>
		/// Logs under ProfileUI instead of AboutUI, so back presses from the two screens are kept
		/// apart.
		/// </summary>
		public override void TouchHardwareBackPressed()
		{
			// Change back to the main menu
			FrontendManager		pFM = Globals.g_pFrontendManager;
			if(pFM != null)
			{
				pFM.ShowMainScreen();
			}

			// Log to Omniture
			LogisticManager		pLog = Globals.g_pGameManager.GetLogisticManager();
			if(pLog != null)
			{
				pLog.LogEventParam((int)LogisticType.ProfileUI, "PRESS", "BACK_HARDWARE");
			}

			// Play a sound
			CommonSoundManager		pSfx = Globals.g_pGameManager.GetCommonSoundManager();
			if(pSfx != null)
			{
				pSfx.Play((int)CommonSoundType.UIButtonBack);
			}
		}

		public override FrontendScreenType GetFrontendScreenType()
		{
			return FrontendScreenType.ProfileScreen;
		}

		/// <summary>
		/// The screen waits 0.3 seconds before it exits, the same delay as the about screen.
		/// </summary>
		public override float GetExitDelay()
		{
			return 0.3f;
		}

		public override void OnWillAppear()
		{

		}

	}

}

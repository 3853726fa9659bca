/*
 * Shows the achievements screen, built from a back panel and a centre panel. Create builds both
 * panels and logs a view event. Update, matrix refreshes and input go to the panels. The hardware
 * back key returns to the profile screen. The appear and disappear callbacks show and hide the
 * centre panel's scroll area.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Graphics;
using GarnoLio;

namespace TractorTrails
{
	public class AchievementScreen : FrontendScreen
	{


		
		/// <summary>
		/// Built in Create. It gets updates, matrix refreshes and button presses, but no touch
		/// positions and no drawing.
		/// </summary>
		protected AchievementBackPanel	    	m_pBackPanel;
		protected AchievementCenterPanel		m_pCenterPanel;
		
		/// <summary>
		/// Both panels stay null until Create, so every method that passes work on checks for null
		/// first.
		/// </summary>
		public AchievementScreen()
		{
			m_pBackPanel = null;
			m_pCenterPanel = null;
		}
		
		public override void Dispose()
		{
			if ( m_pBackPanel != null )
			{
				m_pBackPanel.Dispose();
				m_pBackPanel = null;
			}
			
			if ( m_pCenterPanel != null )
			{
				m_pCenterPanel.Dispose();
				m_pCenterPanel = null;
			}		
			
			base.Dispose();
		}
		
		public void Reset()
		{
		}
		
		/// <summary>
		/// The null checks mean a second call keeps the existing panels, but it still logs another
		/// view event. Only the centre panel is sized to this screen, and it is sized before its
		/// own Create runs.
		/// </summary>
		public override void Create()
		{
			if ( m_pBackPanel == null )
			{
				m_pBackPanel = new AchievementBackPanel();
				m_pBackPanel.SetParent( this );
				m_pBackPanel.Create();
			}
		
			if ( m_pCenterPanel == null )
			{
				m_pCenterPanel = new AchievementCenterPanel();
				m_pCenterPanel.SetParent( this );
				m_pCenterPanel.SetDimension( m_width, m_height );
				m_pCenterPanel.Create();
			}		

			LogisticManager pLogisticManager = Globals.g_pGameManager.GetLogisticManager();
			if( pLogisticManager != null )
			{
				pLogisticManager.LogEvent( LogisticType.ViewAchievement );
			}
		}
		
		public override void Update( float TElapse )
		{
			base.Update( TElapse );
			
			if ( m_pBackPanel != null )
			{
				m_pBackPanel.Update( TElapse );
			}
			
			if ( m_pCenterPanel != null )
			{
				m_pCenterPanel.Update( TElapse );
			}
		}
		
		/// <summary>
		/// Offsets the screen to grid cell (0, 1) and combines that with the parent matrix into
		/// m_mat. With no parent, m_mat is left as it was. If there is no frontend manager, the
		/// offset stays zero. Both panels are flagged afterwards so they rebuild against the new
		/// matrix.
		/// </summary>
		public override void UpdateMatrix()
		{
			OEVector3 trans = new OEVector3();
			trans.Set( 0, 0, 0 );
			
			OEMatrix43 transMat = new OEMatrix43( true );
			OEMaths.Matrix43_SetIdentity( ref transMat );
			
			if ( m_pParent != null )
			{
				FrontendManager pFrontendManager = Globals.g_pFrontendManager;
				if ( pFrontendManager != null )
				{
					pFrontendManager.GetPositionFromGrid( 0, 1, ref trans );
				}
				
				OEMaths.Matrix43_SetPosition( ref transMat, trans );
				
				Utils.Matrix43_MultMatrix43( ref m_mat, transMat, m_pParent.GetMatrix() );
			}
				
			if ( m_pBackPanel != null )
			{
				m_pBackPanel.SetUpdate();
			}
			
			if ( m_pCenterPanel != null )
			{
				m_pCenterPanel.SetUpdate();
			}			
		}
		
		/// <summary>
		/// The centre panel is the only thing drawn, and only on LAYER_UI_FRAMES1.
		/// </summary>
		public override void UIDraw( int layer )
		{
			if ( layer == GameDefines.LAYER_UI_FRAMES1 )
			{
				if ( m_pCenterPanel != null )
				{
					m_pCenterPanel.DrawFrames();
				}
			}
		}
		
		/// <summary>
		/// Touch positions go only to the centre panel.
		/// </summary>
		public override void TouchAdded( int index, OEVector2 pPos )
		{
			if ( m_pCenterPanel != null )
			{
				m_pCenterPanel.TouchAdded( index, pPos );
			}
		}
	
		public override void TouchMoved( int index, OEVector2 pFrom, OEVector2 pTo )
		{
			if ( m_pCenterPanel != null )
			{	
				m_pCenterPanel.TouchMoved( index, pFrom, pTo );
			}
		}
		
		public override void TouchRemoved( int index, OEVector2 pPos )
		{
			if ( m_pCenterPanel != null )
			{	
				m_pCenterPanel.TouchRemoved( index, pPos );
			}
		}
		
		/// <summary>
		/// Both panels get the same button and each decides whether it is theirs.
		/// </summary>
		public override void TouchBtnPressed( GameObjectSpriteBtn pBtn )
		{
			if ( m_pBackPanel != null )
			{
				m_pBackPanel.TouchBtnPressed( pBtn );
			}
			
			if ( m_pCenterPanel != null )
			{
				m_pCenterPanel.TouchBtnPressed( pBtn );
			}			
		}
		
		/// <summary>
		/// Runs in this order: switch to the profile screen, log the back press, then play the back
		/// sound.
		/// </summary>
		public override void TouchHardwareBackPressed()
		{
			FrontendManager pFrontendManager = Globals.g_pFrontendManager;
			if ( pFrontendManager != null )
			{
				pFrontendManager.ShowProfileScreen();
			}
			
			LogisticManager pLogisticManager = Globals.g_pGameManager.GetLogisticManager();
			if( pLogisticManager != null )
			{
			    pLogisticManager.LogEventParam( LogisticType.ProfileUI, "PRESS", "BACK_HARDWARE" );
			}	

			CommonSoundManager pSoundManager = Globals.g_pGameManager.GetCommonSoundManager();
			if ( pSoundManager != null )
			{
				pSoundManager.Play( CommonSoundType.UIButtonBack );
			}		
		}
		
		public override FrontendScreenType GetFrontendScreenType()
		{ 
			return FrontendScreenType.AchievementScreen; 
		}
		
		public override float GetExitDelay()
		{
			// The frontend system reads this 0.35 as the exit delay for this screen.
			return 0.35f;
		}

		/// <summary>
		/// The scroll panel is shown only once the screen has appeared and hidden as soon as it
		/// starts to leave.
		/// </summary>
		public override void OnDidAppear()
		{
			if ( m_pCenterPanel != null )
			{
				m_pCenterPanel.ShowScrollPanel( true );		
			}
		}
	
		public override void OnWillDisappear()
		{
			if ( m_pCenterPanel != null )
			{
				m_pCenterPanel.ShowScrollPanel( false );
			}
		}
	}
}

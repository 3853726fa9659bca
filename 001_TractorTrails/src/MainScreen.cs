/*
 * Builds the front-end main screen from three child panels: title, menu and clouds. Create builds
 * each panel, gives it this screen as parent and creates it. Update and Dispose pass through to
 * each panel in the same order. UpdateMatrix places the screen at the grid's centre-left cell
 * relative to its parent, then calls SetUpdate on every panel so they can rebuild from the new
 * matrix. Touch presses go only to the menu panel.
 */
using GarnoLio;


namespace TractorTrails
{
	public class MainScreen : FrontendScreen
	{
		/// <summary>
		/// Owned panels: null until Create, and null again after Dispose, so a later Create builds
		/// fresh ones.
		/// </summary>
		protected 	MainTitlePanel 		m_pTitlePanel;
		protected 	MainMenuPanel 		m_pMenuPanel;
		protected 	MainCloudPanel 		m_pCloudPanel;

		public MainScreen():
		base()
		{
			m_pTitlePanel=null;
			m_pMenuPanel=null;
			m_pCloudPanel=null;
		}
		public override void Dispose()
		{
			if(m_pTitlePanel!=null) 	{ m_pTitlePanel.Dispose(); 		m_pTitlePanel=null; }
			if(m_pMenuPanel!=null) 		{ m_pMenuPanel.Dispose(); 		m_pMenuPanel=null; }
			if(m_pCloudPanel!=null) 	{ m_pCloudPanel.Dispose(); 		m_pCloudPanel=null; }

			base.Dispose();
		}

		public void Reset()
		{
		}

		public override void Create()
		{
			// SetParent must come before Create, because a panel's Create reads m_pParent (the
			// title panel sizes its position from the parent's width and height).
			if(m_pTitlePanel==null) 	{ m_pTitlePanel = new MainTitlePanel(); m_pTitlePanel.SetParent(this); m_pTitlePanel.Create();	}
			if(m_pMenuPanel==null) 		{ m_pMenuPanel = new MainMenuPanel(); m_pMenuPanel.SetParent(this); m_pMenuPanel.Create();		}
			if(m_pCloudPanel==null) 	{ m_pCloudPanel = new MainCloudPanel(); m_pCloudPanel.SetParent(this); m_pCloudPanel.Create();	}
		}
		public override void Update(float TElapse)
		{
			base.Update(TElapse);

			if(m_pTitlePanel!=null) 	m_pTitlePanel.Update(TElapse);
			if(m_pMenuPanel!=null) 		m_pMenuPanel.Update(TElapse);
			if(m_pCloudPanel!=null) 	m_pCloudPanel.Update(TElapse);
		}
		public override void UpdateMatrix()
		{
			OEVector3 pos = new OEVector3();
			pos.Set(0.0f, 0.0f, 0.0f);

			OEMatrix43 matTran = new OEMatrix43(true);

			// Without a parent, m_mat is left as it was. Without a frontend manager, pos stays
			// zero and the screen sits at the parent's origin.
			if(m_pParent!=null)
			{
				FrontendManager frontend = Globals.g_pFrontendManager;
				if(frontend!=null) { frontend.GetPositionFromGrid(OE_SCREEN_Y_POS_CENTRE, OE_SCREEN_X_POS_LEFT, ref pos); }

				OEMaths.Matrix43_SetPosition(ref matTran, pos);
				Utils.Matrix43_MultMatrix43(ref m_mat, matTran, m_pParent.GetMatrix());
			}

			// Called after m_mat is rebuilt, since the title and cloud panels build their matrices
			// from this screen's matrix.
			if(m_pTitlePanel!=null) 	m_pTitlePanel.SetUpdate();
			if(m_pMenuPanel!=null) 		m_pMenuPanel.SetUpdate();
			if(m_pCloudPanel!=null) 	m_pCloudPanel.SetUpdate();

		}

		public override void TouchBtnPressed(GameObjectSpriteBtn pBtn)
		{
			if(m_pMenuPanel!=null) m_pMenuPanel.TouchBtnPressed(pBtn);
		}
		public override void TouchHardwareBackPressed()
		{
		}

		public override FrontendScreenType GetFrontendScreenType() 	{ return FrontendScreenType.MainScreen; }
		public override float GetExitDelay() 						{ return 0.3f; }

		public override void OnDidAppear()
		{
		}
		public override void OnWillAppear()
		{
			FrontendManager frontend = Globals.g_pFrontendManager;
			// Hides the star, coin, item and key displays before this screen is shown.
			if(frontend!=null)	{ frontend.ShowStars(false);	frontend.ShowCoins(false);	frontend.ShowItems(false); frontend.ShowKey(false); }
		}
	}
}

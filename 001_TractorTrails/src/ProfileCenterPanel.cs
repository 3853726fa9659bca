/*
 * Builds the profile screen's centre area: a centred title text plus stats, buttons and bottom
 * child panels, all parented to this panel. Create builds each part once, Update passes the frame
 * time to the children, and UpdateMatrix places the title and then calls SetUpdate on each child
 * so that they reposition against this panel's new matrix. Touch presses are forwarded to the
 * buttons and bottom panels only. Dispose releases the title and the three children.
 */
using GarnoLio;

namespace TractorTrails
{
	public class ProfileCenterPanel : UIPanel
	{
		public ProfileCenterPanel() 
		{
			m_pName = null;
			m_pStatsPanel = null;
			m_pButtonsPanel = null;
			m_pBottomPanel = null;
		}
		
		/// <summary>
		/// Each reference is nulled after release, so Dispose can run twice without touching a
		/// released object.
		/// </summary>
		public override void Dispose()
		{
			if (m_pName != null) 
			{
				MelbeTor.Engine.ObjectDestroy(m_pName);
				m_pName = null;
			}

			if (m_pStatsPanel != null) 
			{
				m_pStatsPanel.Dispose();
				m_pStatsPanel = null;
			}
			
			if (m_pButtonsPanel != null) 
			{
				m_pButtonsPanel.Dispose();
				m_pButtonsPanel = null;
			}
	
			if (m_pBottomPanel != null) 
			{
				m_pBottomPanel.Dispose();
				m_pBottomPanel = null;
			}
		}

		public override void Create()
		{	
			// If no game data is available, nothing is created, and a later Create call will try
			// again from scratch.
			GameData pGameData = Globals.g_pGameManager.GetGameData();
			if (pGameData == null)
				return;
			
			if (m_pName == null) 
			{
				m_pName = MelbeTor.Engine.ObjectSpawnText(Globals.g_pAsset.GetTexture((int)AssetDefines.Texture.UIFont), 
				                eObjectCategory.UI, GameDefines.LAYER_UI_MID2);
				m_pName.SetText(GameUtils.MLT("Profile & Options"));
				m_pName.SetJustification(eTextJustifyType.Centre);
				GameUtils.ApplyGameObjectTextToScaleFactor(m_pName, 1.0f);
			}

			// SetParent is called before each child's Create, so the child can read this panel as
			// its parent while it builds.
			if (m_pStatsPanel == null) 
			{
				m_pStatsPanel = new ProfileStatsPanel();
				m_pStatsPanel.SetParent(this);
				m_pStatsPanel.Create();
			}	

			if (m_pButtonsPanel == null) 
			{
				m_pButtonsPanel = new ProfileButtonsPanel();
				m_pButtonsPanel.SetParent(this);
				m_pButtonsPanel.Create();
			}
			
			if (m_pBottomPanel == null) 
			{
				m_pBottomPanel = new ProfileBottomPanel();
				m_pBottomPanel.SetParent(this);
				m_pBottomPanel.Create();
			}		
		}
		
		public override void Update(float TElapse)
		{
			// The stats, buttons and bottom panels are updated in a fixed order after the base
			// panel.
			base.Update(TElapse);
			
			if (m_pStatsPanel != null) 
			{
				m_pStatsPanel.Update(TElapse);
			}
			
			if (m_pButtonsPanel != null) 
			{
				m_pButtonsPanel.Update(TElapse);
			}			
			
			if (m_pBottomPanel != null) 
			{
				m_pBottomPanel.Update(TElapse);
			}				
		}

		public override void UpdateMatrix()
		{
			if (m_pParent == null)
				return;
			
			// update local model matrix
			OEVector3 pos = new OEVector3();
			pos.Set(0.0f, 0.0f, 0.0f);
			OEMatrix43 tempMat = new OEMatrix43(true);
			// The offset is zero, so this panel's matrix follows the parent's matrix unchanged.
			if (m_pParent != null) 
			{
				OEMaths.Matrix43_SetPosition(ref tempMat, pos);
				Utils.Matrix43_MultMatrix43(ref m_mat, tempMat, m_pParent.GetMatrix());
			}

			// update name
			if (m_pName != null) 
			{
				// The title is centred at half the parent's width and 90% of its height. For a 640
				// by 960 parent, that puts it at (320, 864).
				pos.x = m_pParent.GetWidth() * 0.5f;
				pos.y = m_pParent.GetHeight() * 0.9f;				
				OEMaths.Matrix43_SetPosition(ref tempMat, pos);
				Utils.Matrix43_MultMatrix43(m_pName, tempMat, m_mat);
			}
			
			if (m_pStatsPanel != null) 
			{
				// The children are flagged only after m_mat has been recomputed above, so they see
				// the current position.
				m_pStatsPanel.SetUpdate();
			}
			
			if (m_pButtonsPanel != null) 
			{
				m_pButtonsPanel.SetUpdate();
			}

			if (m_pBottomPanel != null) 
			{
				m_pBottomPanel.SetUpdate();
			}
		}
		
		public override void TouchBtnPressed(GameObjectSpriteBtn pBtn) 
		{
			// Both panels receive every press, and each one checks whether the button belongs to
			// it. The stats panel gets no touches.
			if (m_pButtonsPanel != null) 
			{
				m_pButtonsPanel.TouchBtnPressed(pBtn);
			}
			
			if (m_pBottomPanel != null) 
			{
				m_pBottomPanel.TouchBtnPressed(pBtn);
			}
		}		
		
		protected GameObjectText m_pName;		
		protected ProfileStatsPanel m_pStatsPanel;
		protected ProfileButtonsPanel m_pButtonsPanel;		
		protected ProfileBottomPanel m_pBottomPanel;
	}
}

/*
 * Shows a single back button for the About screen that returns to the main screen when pressed.
 * Create spawns the button, UpdateMatrix anchors this panel at the parent's height and offsets the
 * button from it, and TouchBtnPressed reacts only to that button. Dispose destroys the button
 * before the base panel is released.
 */
using GarnoLio;

namespace TractorTrails
{
	public class AboutBackPanel : UIPanel
	{
		public AboutBackPanel() 
		{
			m_pBackButton = null;
		}
		
		public override void Dispose()
		{
			// The reference is cleared after destruction, so a second Dispose does nothing and a
			// later Create spawns a fresh button.
			if (m_pBackButton != null) {
				MelbeTor.Engine.ObjectDestroy(m_pBackButton);
				m_pBackButton = null;
			}
			
			base.Dispose();
		}

		public override void Create()
		{			
			// The null guard means repeated Create calls reuse the existing button instead of
			// spawning duplicates.
			if (m_pBackButton == null) 
			{
				m_pBackButton = MelbeTor.Engine.ObjectSpawnSpriteBtn(null, eObjectCategory.UI, GameDefines.LAYER_UI_MID2,
								0, null, 0);
				m_pBackButton.SetNormalTexture(Globals.g_pAsset.GetTexture((int)AssetDefines.Texture.UICommon), (int)AssetDefines.UICommon_TextureRegion.ButtonBack);
				m_pBackButton.SetSelectedTexture(Globals.g_pAsset.GetTexture((int)AssetDefines.Texture.UICommon), (int)AssetDefines.UICommon_TextureRegion.ButtonBackPushed);
				// Auto-sizing is turned off so that the size applied from the ButtonBack region on
				// the next line governs the button.
				m_pBackButton.SetAutoSizeToRegion(false);
				GameUtils.ApplyGameObjectSpriteToScaleFactor(m_pBackButton, (int)AssetDefines.UICommon_TextureRegion.ButtonBack, 1.0f);
			}
		}

		public override void UpdateMatrix()
		{
			OEVector3 pos = new OEVector3();
			pos.Set(0.0f, 0.0f, 0.0f);
			OEMatrix43 tempMat = new OEMatrix43(true);

			// Without a parent, m_mat keeps its previous value, and the button below is still
			// placed relative to it.
			if (m_pParent != null) 
			{
				pos.x = 0.0f;
				pos.y = m_pParent.GetHeight();
				OEMaths.Matrix43_SetPosition(ref tempMat, pos);
				Utils.Matrix43_MultMatrix43(ref m_mat, tempMat, m_pParent.GetMatrix());
			}

			if (m_pBackButton != null) 
			{	
				// The button sits half its scaled width to the right and half its scaled height
				// below the panel origin. For example, a 64 by 32 button ends up at (32, -16).
				pos.x = m_pBackButton.GetUVScaledWidth() * 0.5f;
				pos.y = -m_pBackButton.GetUVScaledHeight() * 0.5f;
				OEMaths.Matrix43_SetPosition(ref tempMat, pos);
				Utils.Matrix43_MultMatrix43(m_pBackButton, tempMat, m_mat);
			}			
			
		}
		
		public override void TouchBtnPressed(GameObjectSpriteBtn pBtn) 
		{
			// Presses on any other button are ignored. Each manager below is null-checked
			// separately, so a missing one skips only its own step.
			if (pBtn == m_pBackButton) 
			{
				FrontendManager frontendMgr = Globals.g_pFrontendManager;
				if (frontendMgr != null) {
					frontendMgr.ShowMainScreen();
				}
				
				LogisticManager pLogMan = Globals.g_pGameManager.GetLogisticManager();
				if (pLogMan != null) 
				{
					pLogMan.LogEventParam((int)LogisticType.AboutUI, "PRESS", "BACK");
				}		

				CommonSoundManager pSoundMgr = Globals.g_pGameManager.GetCommonSoundManager();
				if (pSoundMgr != null) 
				{
					pSoundMgr.Play((int)CommonSoundType.UIButton);
				}				
			}
		}
		
		protected GameObjectSpriteBtn m_pBackButton;
	}



}

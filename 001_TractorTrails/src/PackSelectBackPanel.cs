/*
 * Holds one back button anchored at x 0, with y equal to the parent's height. Pressing it returns
 * to the main screen, logs the press and plays the back sound.
 */
using GarnoLio;

namespace TractorTrails
{
	public class PackSelectBackPanel : UIPanel
	{
		protected GameObjectSpriteBtn   m_pBackButton = null;

		public PackSelectBackPanel()
		{
			m_pBackButton = null;
		}
		
		public override void Dispose()
		{
			if(m_pBackButton != null)
			{
				MelbeTor.Engine.ObjectDestroy(m_pBackButton);
				m_pBackButton = null;
			}

			base.Dispose();
		}
		
		public override void Create()
		{
			if(m_pBackButton == null)
			{
				m_pBackButton = MelbeTor.Engine.ObjectSpawnSpriteBtn(null, eObjectCategory.UI, GameDefines.LAYER_UI_MID2, 0, null, 0);
				// The normal and pressed looks use different UICommon regions, while the size
				// comes from region 78 at scale 1.
				m_pBackButton.SetNormalTexture(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UICommon), 78);
				m_pBackButton.SetSelectedTexture(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UICommon), 48);
				m_pBackButton.SetAutoSizeToRegion(false);
				
				GameUtils.ApplyGameObjectSpriteToScaleFactor(m_pBackButton, 78, 1.0f);
			}
		}

		public override void UpdateMatrix()
		{
			OEVector3 pos = new OEVector3();
			pos.Set(0.0f, 0.0f, 0.0f);
			
			OEMatrix43 xform = new OEMatrix43(true);
			OEMaths.Matrix43_SetIdentity(ref xform);
			
			// Without a parent m_mat is not recomputed here, and the button follows whatever
			// matrix the panel already holds.
			if(m_pParent != null)
			{
				pos.x = 0.0f;
				pos.y = m_pParent.GetHeight();

				OEMaths.Matrix43_SetPosition(ref xform, pos);
				Utils.Matrix43_MultMatrix43(ref m_mat, xform, m_pParent.GetMatrix());
			}
			
			// Button
			if(m_pBackButton != null)
			{
				// Offsetting by half the width and minus half the height keeps the button beside
				// the anchor rather than centred on it; a 96 by 64 button sits at (48, -32).
				pos.x = m_pBackButton.GetUVScaledWidth() * 0.5f;
				pos.y = -m_pBackButton.GetUVScaledHeight() * 0.5f;
				
				OEMaths.Matrix43_SetPosition(ref xform, pos);
				Utils.Matrix43_MultMatrix43(m_pBackButton, xform, m_mat);
			}
		}

		public override void TouchBtnPressed( GameObjectSpriteBtn pBtn )
		{
			// Only the panel's own button reacts; the main screen is shown before the log and the
			// sound.
			if( pBtn == m_pBackButton )
			{
				FrontendManager mgr = Globals.g_pFrontendManager;
				if(mgr != null)
				{
					mgr.ShowMainScreen();
				}
				
				LogisticManager pLogisticManager = Globals.g_pGameManager.GetLogisticManager();
				if(pLogisticManager != null)
				{
					pLogisticManager.LogEventParam(LogisticType.PackUI, "PRESS", "BACK");
				}
				
				CommonSoundManager pCommonSoundManager = Globals.g_pGameManager.GetCommonSoundManager();
				if(pCommonSoundManager != null)
				{
					pCommonSoundManager.Play(CommonSoundType.UIButtonBack);
				}
			}
		}
	}
}

/*
 * Shows a "Gift This App!" tile on the pack selection screen: a button from UIFrontendA region 16
 * with two caption lines, all at 0.8 scale. Pressing the button opens the LaunchStore dialog, logs
 * a GIFT press and plays the button sound.
 */
using GarnoLio;

namespace TractorTrails
{
	public class PackSelectGiftButtonPanel : UIPanel
	{
		public GameObjectSpriteBtn m_pButton = null;

		protected GameObjectText[] m_pText = new GameObjectText[2];

		public PackSelectGiftButtonPanel()
		{
			m_pButton = null;
			for(int i=0; i<2; i++){ m_pText[i] = null; }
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
			base.Dispose();
		}


		public override void Create()
		{
			// Each child is spawned only if absent, so calling Create twice does not duplicate
			// objects.
			if(m_pButton == null)
			{
				// Button
				m_pButton = MelbeTor.Engine.ObjectSpawnSpriteBtn(null, eObjectCategory.UI, GameDefines.LAYER_UI_MID1, 0, null, 0);
				m_pButton.SetNormalTexture(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UIFrontendA), 16);
				m_pButton.SetSelectedTexture(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UIFrontendA), 16);
				
				// The button's size follows region 16 at 0.8 scale, matching the captions.
				GameUtils.ApplyGameObjectSpriteToScaleFactor(m_pButton, 16, 0.8f);
			}

			if(m_pText[0] == null)
			{
				m_pText[0] = MelbeTor.Engine.ObjectSpawnText(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UIFont), eObjectCategory.UI, GameDefines.LAYER_UI_MID1);
				m_pText[0].SetJustification(eTextJustifyType.Centre);
				m_pText[0].SetText(GameUtils.MLT("Gift This"));

				GameUtils.ApplyGameObjectTextToScaleFactor(m_pText[0], 0.8f);
			}
			
			if(m_pText[1] == null)
			{
				m_pText[1] = MelbeTor.Engine.ObjectSpawnText(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UIFont), eObjectCategory.UI, GameDefines.LAYER_UI_MID1);
				m_pText[1].SetJustification(eTextJustifyType.Centre);
				m_pText[1].SetText(GameUtils.MLT("App!"));

				GameUtils.ApplyGameObjectTextToScaleFactor(m_pText[1], 0.8f);
			}
		}
		
		/// <summary>
		/// There is no per-frame state of its own; only the base panel update runs.
		/// </summary>
		public override void Update(float TElapse)
		{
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
				pos.x = 0.0f;
				pos.y = 32.0f * screenScaleFactor;

				OEMaths.Matrix43_SetPosition(ref xform, pos);
				Utils.Matrix43_MultMatrix43(m_pButton, xform, m_mat);
			}
			
			// Text
			if(m_pText[0] != null)
			{
				pos.x = 0.0f;
				pos.y = -16.0f * screenScaleFactor;

				OEMaths.Matrix43_SetPosition(ref xform, pos);
				Utils.Matrix43_MultMatrix43(m_pText[0], xform, m_mat);
			}
			
			// Text
			if(m_pText[1] != null)
			{
				pos.x = 0.0f;
				pos.y -= 16.0f * screenScaleFactor;
				
				OEMaths.Matrix43_RotateZ(ref xform, 0.0f);
				OEMaths.Matrix43_SetPosition(ref xform, pos);
				Utils.Matrix43_MultMatrix43(m_pText[1], xform, m_mat);
			}
		}

		public override void TouchBtnPressed( GameObjectSpriteBtn pBtn )
		{
			// Only this panel's button reacts. The dialog is shown first, then the press is logged
			// and the sound played, and each step is skipped when its manager is null.
			if(pBtn == m_pButton)
			{
				DialogManager pDialogManager = Globals.g_pGameManager.GetDialogManager();
				if(pDialogManager != null)
				{
					pDialogManager.Show(DialogID.LaunchStore, 0.0f, false);
				}

				LogisticManager pLogisticManager = Globals.g_pGameManager.GetLogisticManager();
				if(pLogisticManager != null)
				{
					pLogisticManager.LogEventParam(LogisticType.PackUI, "PRESS", "GIFT");
				}
				
				CommonSoundManager pCommonSoundManager = Globals.g_pGameManager.GetCommonSoundManager();
				if(pCommonSoundManager != null)
				{
					pCommonSoundManager.Play(CommonSoundType.UIButton);
				}
			}
		}
	}
}

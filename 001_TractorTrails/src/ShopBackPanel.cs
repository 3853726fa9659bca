/*
 * Shows a strip holding one back button, placed at the parent's height offset on y. The button
 * sits half its scaled size right of the strip origin and half below it, so its corner lines up
 * with that origin. Pressing it asks the frontend manager for the pack select screen and plays the
 * back sound. Create spawns the button once, and Dispose destroys it through the engine.
 */
using CSharpCommon;

namespace TractorTrails
{
	public class ShopBackPanel : UIPanel
	{
		protected GarnoLio.GameObjectSpriteBtn m_pBackButton = null;

		public ShopBackPanel() : base()
		{
			m_pBackButton = null;
		}

		public override void Dispose()
		{
			if (m_pBackButton != null)
			{
				GarnoLio.MelbeTor.Engine.ObjectDestroy(m_pBackButton);
				m_pBackButton = null;
			}
			base.Dispose();
		}

		public override void Create()
		{
			if (m_pBackButton == null)
			{
				// back button
				m_pBackButton = GarnoLio.MelbeTor.Engine.ObjectSpawnSpriteBtn(null,
                     GarnoLio.eObjectCategory.UI, GameDefines.LAYER_UI_MID2, 0, null, 0);

				m_pBackButton.SetNormalTexture(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UICommon),
					(int)(AssetDefines.UICommon_TextureRegion.ButtonBack));
				m_pBackButton.SetSelectedTexture(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UICommon),
                    (int)(AssetDefines.UICommon_TextureRegion.ButtonBackPushed));
				m_pBackButton.SetAutoSizeToRegion(false);
				// Auto-size is turned off, so the button's size comes from this scale-factor call
				// on the normal region.
				GameUtils.ApplyGameObjectSpriteToScaleFactor(m_pBackButton,(int)(AssetDefines.UICommon_TextureRegion.ButtonBack),1.0f);
			}
		}

		public override void UpdateMatrix()
		{
			GarnoLio.OEVector3 currPos = new GarnoLio.OEVector3();
			currPos.Set(0, 0, 0);

			GarnoLio.OEMatrix43 identity = new GarnoLio.OEMatrix43(true);
			GarnoLio.OEMaths.Matrix43_SetIdentity(ref identity);

			if (m_pParent != null)
			{
				currPos.x = 0;
				// The strip origin is offset by the parent's full height on y and composed with
				// the parent's matrix, so the parent must be updated first.
				currPos.y = m_pParent.GetHeight(); ;

				GarnoLio.OEMaths.Matrix43_SetPosition(ref identity, currPos);

				Utils.Matrix43_MultMatrix43(ref m_mat, identity, m_pParent.GetMatrix());
			}

			if (m_pBackButton != null)
			{  // update back button
				// Offsetting by half the scaled width and minus half the scaled height places the
				// button's centre so its corner sits at the strip origin.
				currPos.x = m_pBackButton.GetUVScaledWidth() * 0.5f;
				currPos.y = -m_pBackButton.GetUVScaledHeight() * 0.5f;

				GarnoLio.OEMaths.Matrix43_SetPosition(ref identity, currPos);

				Utils.Matrix43_MultMatrix43(m_pBackButton, identity, m_mat);
			}
		}

		public override void TouchBtnPressed(GarnoLio.GameObjectSpriteBtn pBtn)
		{
			// Only this panel's own button is handled; presses on any other button fall through.
			if (pBtn == m_pBackButton)
			{
				FrontendManager pFrontendManager = Globals.g_pFrontendManager;
				if (pFrontendManager != null)
				{
					pFrontendManager.ShowPackSelectScreen( -1);
				}

				// The back sound plays even when no frontend manager exists to change screens.
				CommonSoundManager commonSoundManager = Globals.g_pGameManager.GetCommonSoundManager();

				if (commonSoundManager != null)
				{
					commonSoundManager.Play(CommonSoundType.UIButtonBack);
				}
			}
		}
	}
}

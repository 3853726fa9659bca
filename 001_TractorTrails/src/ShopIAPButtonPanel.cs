/*
 * Shows a button with two centred caption lines, placed as a child of a shop panel. Create spawns
 * the button and captions once. UpdateMatrix positions them by composing offsets with the parent's
 * matrix. A press on the button asks the parent, as a ShopCenterPanel, to show the purchase panel,
 * then plays the UI button sound. Show and Hide only set alpha; every object stays spawned.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using GarnoLio;

namespace TractorTrails
{
	public class ShopIAPButtonPanel : UIPanel
	{
		/// <summary>
		/// Compared by reference in TouchBtnPressed to recognise a press on this panel's own
		/// button.
		/// </summary>
		public GameObjectSpriteBtn m_pButton;
		/// <summary>
		/// Two caption lines stacked on the button; slot 0 is the upper line.
		/// </summary>
		protected GameObjectText[] m_pButtonText = new GameObjectText[2];

		public ShopIAPButtonPanel()
		{
			m_pButton = null;
			for (int i=0; i<2; i++)
			{
				m_pButtonText[i] = null;
			}
		}


		public override void Dispose()
		{
			if (m_pButton != null)
			{
				MelbeTor.Engine.ObjectDestroy(m_pButton);
				m_pButton = null;
			}
			for (int i=0; i<2; i++)
			{
				MelbeTor.Engine.ObjectDestroy(m_pButtonText[i]);
				m_pButtonText[i] = null;
			}

			base.Dispose();
		}


		/// <summary>
		/// Each object is spawned only while its slot is null, so a second Create call leaves
		/// existing objects untouched.
		/// </summary>
		public override void Create()
		{
			if (m_pButton == null)
			{
				m_pButton = MelbeTor.Engine.ObjectSpawnSpriteBtn(null, eObjectCategory.UI, GameDefines.LAYER_UI_MID1, 0, null, 0);
				m_pButton.SetNormalTexture(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UIFrontendA), 33);
				m_pButton.SetSelectedTexture(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UIFrontendA), 19);
				m_pButton.SetAutoSizeToRegion(false);

				GameUtils.ApplyGameObjectSpriteToScaleFactor(m_pButton, 33, 0.8f);	// scaled
			}

			string[] buttonStaticText = new string[4] { "Get Some", "More Corn!", "", "" };

			for (int i=0; i<2; i++)
			{
				if (m_pButtonText[i] == null)
				{
					m_pButtonText[i] = MelbeTor.Engine.ObjectSpawnText(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UIFont), eObjectCategory.UI, GameDefines.LAYER_UI_MID1);
					m_pButtonText[i].SetText(GameUtils.MLT(buttonStaticText[i]));
					m_pButtonText[i].SetJustification(eTextJustifyType.Centre);

					GameUtils.ApplyGameObjectTextToScaleFactor(m_pButtonText[i], 0.85f);
				}
			}
		}


		/// <summary>
		/// The panel origin is half the parent's width across and 24 times the scale factor on y,
		/// in the parent's space, so the panel moves with the parent.
		/// </summary>
		public override void UpdateMatrix()
		{
			float screenScaleFactor = GameUtils.GetScreenScaleFactor();

			OEVector3 finalPos = new OEVector3();
			finalPos.Set(0.0f, 0.0f, 0.0f);

			OEMatrix43 matTransform = new OEMatrix43(true);
			OEMaths.Matrix43_SetIdentity(ref matTransform);

			if (m_pParent != null)
			{
				finalPos.x = m_pParent.GetWidth() / 2.0f;
				finalPos.y = 24.0f * screenScaleFactor;

				OEMaths.Matrix43_SetPosition(ref matTransform, finalPos);

				Utils.Matrix43_MultMatrix43(ref m_mat, matTransform, m_pParent.GetMatrix());
			}

			if (m_pButton != null)
			{
				finalPos.Set(0.0f, 0.0f, 0.0f);

				OEMaths.Matrix43_SetPosition(ref matTransform, finalPos);

				Utils.Matrix43_MultMatrix43(m_pButton, matTransform, m_mat);
			}

			// With the button present, finalPos was reset to zero, so caption 0 sits on the
			// button's origin and caption 1 sits 14 times the scale factor lower: y 0 then -14 at
			// scale 1.
			for (int i=0; i<2; i++)
			{
				if (m_pButtonText[i] != null)
				{
					OEMaths.Matrix43_SetPosition(ref matTransform, finalPos);

					Utils.Matrix43_MultMatrix43(m_pButtonText[i], matTransform, m_mat);

					finalPos.y = finalPos.y - (14.0f * screenScaleFactor);
				}
			}
		}


		public override void TouchBtnPressed(GameObjectSpriteBtn pBtn)
		{
			if (pBtn == m_pButton)
			{
				// The cast gives null for a null parent, which the following check skips.
				ShopCenterPanel shopCenterPanel = (ShopCenterPanel)m_pParent;
				if (shopCenterPanel != null)
				{
					shopCenterPanel.ShowIAPPanel();
				}

				CommonSoundManager commonSoundManager = Globals.g_pGameManager.GetCommonSoundManager();
				if (commonSoundManager != null)
				{
					commonSoundManager.Play(CommonSoundType.UIButton);
				}
			}
		}


		public void Show()
		{
			if (m_pButton != null)
			{
				m_pButton.SetAlpha(1.0f);
			}

			for (int i=0; i<2; i++)
			{
				if (m_pButtonText[i] != null)
				{
					m_pButtonText[i].SetAlpha(1.0f);
				}
			}
		}


		public void Hide()
		{
			if (m_pButton != null)
			{
				m_pButton.SetAlpha(0.0f);
			}

			for (int i=0; i<2; i++)
			{
				if (m_pButtonText[i] != null)
				{
					m_pButtonText[i].SetAlpha(0.0f);
				}
			}
		}
	}
}

/*
 * Shows a popup offering three purchases, plus a close button and two heading lines. Each purchase
 * row has a buy button, an amount label, a corn sprite and a price. Create spawns the objects once
 * and seeds the prices from GameData. Update runs a grow-and-bounce animation and then calls
 * UpdateUIFromData to pull current prices from the IAPManager. UpdateMatrix turns the animation
 * coefficient into the panel scale, child positions and alpha, and rebuilds the frame vertices
 * that IsInsideFrames later tests touches against. Button presses start a purchase or ask the
 * parent ShopCenterPanel to hide this panel.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using GarnoLio;

namespace TractorTrails
{
	public class ShopIAPPanel : UIPanel
	{
		protected GameObjectSpriteBtn m_pClose;
		protected GameObjectText[] m_pText = new GameObjectText[4];
		protected GameObjectSpriteBtn[] m_pBuyButton = new GameObjectSpriteBtn[3];
		protected GameObjectText[] m_pBuyText1 = new GameObjectText[3];
		protected GameObjectText[] m_pBuyText2 = new GameObjectText[3];
		protected GameObjectSprite[] m_pCorn = new GameObjectSprite[3];
		protected GameObjectText[] m_pPrice = new GameObjectText[3];
		/// <summary>
		/// Set once the first price string is non-empty. It moves each row's amount label and corn
		/// sprite 38 units left. Nothing in this class sets it back to false.
		/// </summary>
		protected bool m_priceIncluded;
		/// <summary>
		/// 54 interleaved x,y pairs for the frame mesh. UpdateMatrix rebuilds them and multiplies
		/// them by the panel matrix, so IsInsideFrames can compare them directly with touch
		/// positions.
		/// </summary>
		protected float[] m_frameVerts = new float[108];
		protected float[] m_frameTexCoords = new float[108];
		/// <summary>
		/// m_grow chooses between growing and shrinking. m_growTime runs from 0 to 0.15 seconds,
		/// and m_growCoef is that time divided by 0.15, giving a value from 0 to 1.
		/// </summary>
		protected bool m_grow;
		protected float m_growTime;
		protected float m_growCoef;
		/// <summary>
		/// Phase fed to Sin for the bounce, and the bounce amplitude. The amplitude starts at 0.1
		/// and decays to 0 once full size is reached.
		/// </summary>
		protected float m_tick;
		protected float m_bounceMax;
		/// <summary>
		/// Scratch vector reused for every frame vertex transform in UpdateMatrix.
		/// </summary>
		protected OEVector2 tempVec = new OEVector2();

		public ShopIAPPanel()
		{
			m_pClose = null;
			for (int i=0; i<4; i++)
			{
				m_pText[i] = null;
			}
			for (int i=0; i<3; i++)
			{
				m_pBuyButton[i] = null;
				m_pBuyText1[i] = null;
				m_pBuyText2[i] = null;
				m_pCorn[i] = null;
				m_pPrice[i] = null;
			}
			m_priceIncluded = false;
			for (int i=0; i<108; i++)
			{
				m_frameVerts[i] = 0.0f;
			}
			for (int i=0; i<108; i++)
			{
				m_frameTexCoords[i] = 0.0f;
			}
			m_grow = false;
			m_growTime = 0.0f;
			m_growCoef = 0.0f;
			m_tick = 0.0f;
			m_bounceMax = 0.1f;
		}


		public override void Dispose()
		{
			if (m_pClose != null)
			{
				MelbeTor.Engine.ObjectDestroy(m_pClose);
				m_pClose = null;
			}
			for (int i=0; i<4; i++)
			{
				if (m_pText[i] != null)
				{
					MelbeTor.Engine.ObjectDestroy(m_pText[i]);
					m_pText[i] = null;
				}
			}
			for (int i=0; i<3; i++)
			{
				if (m_pBuyButton[i] != null)
				{
					MelbeTor.Engine.ObjectDestroy(m_pBuyButton[i]);
					m_pBuyButton[i] = null;
				}
				if (m_pBuyText1[i] != null)
				{
					MelbeTor.Engine.ObjectDestroy(m_pBuyText1[i]);
					m_pBuyText1[i] = null;
				}
				if (m_pBuyText2[i] != null)
				{
					MelbeTor.Engine.ObjectDestroy(m_pBuyText2[i]);
					m_pBuyText2[i] = null;
				}
				if (m_pCorn[i] != null)
				{
					MelbeTor.Engine.ObjectDestroy(m_pCorn[i]);
					m_pCorn[i] = null;
				}
				if (m_pPrice[i] != null)
				{
					MelbeTor.Engine.ObjectDestroy(m_pPrice[i]);
					m_pPrice[i] = null;
				}
			}
			base.Dispose();
		}


		/// <summary>
		/// Each object is spawned only while its slot is null, but the price texts are refreshed
		/// from GameData on every call.
		/// </summary>
		public override void Create()
		{
			if (m_pClose == null)
			{
				m_pClose = MelbeTor.Engine.ObjectSpawnSpriteBtn(null, eObjectCategory.UI, GameDefines.LAYER_UI_MID2, 0, null, 0);
				m_pClose.SetAutoSizeToRegion(true);
				m_pClose.SetNormalTexture(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UICommon), 26);
				m_pClose.SetSelectedTexture(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UICommon), 27);
				m_pClose.SetAutoSizeToRegion(false);

				GameUtils.ApplyGameObjectSpriteToScaleFactor(m_pClose, 26, 1.0f);	// scaled
			}

			if (m_pText[0] == null)
			{
				m_pText[0] = MelbeTor.Engine.ObjectSpawnText(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UIFont), eObjectCategory.UI, GameDefines.LAYER_UI_MID2);
				m_pText[0].SetText(GameUtils.MLT("Want some more corn to"));
				m_pText[0].SetJustification(eTextJustifyType.Centre);

				GameUtils.ApplyGameObjectTextToScaleFactor(m_pText[0], 1.0f);
			}

			if (m_pText[1] == null)
			{
				m_pText[1] = MelbeTor.Engine.ObjectSpawnText(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UIFont), eObjectCategory.UI, GameDefines.LAYER_UI_MID2);
				m_pText[1].SetText(GameUtils.MLT("help out with your game?"));
				m_pText[1].SetJustification(eTextJustifyType.Centre);

				GameUtils.ApplyGameObjectTextToScaleFactor(m_pText[1], 1.0f);
			}

			// Amount labels for the three rows, in the same order as the buy buttons and purchase
			// indices 0 to 2.
			string[] cornAmounts = new string[3] { "500", "1500", "4000" };

			for (int i=0; i<3; i++)
			{
				if (m_pBuyButton[i] == null)
				{
					m_pBuyButton[i] = MelbeTor.Engine.ObjectSpawnSpriteBtn(null, eObjectCategory.UI, GameDefines.LAYER_UI_MID2, 0, null, 0);
					m_pBuyButton[i].SetNormalTexture(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UICommon), 66);
					m_pBuyButton[i].SetSelectedTexture(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UICommon), 67);
					m_pBuyButton[i].SetAutoSizeToRegion(false);

					GameUtils.ApplyGameObjectSpriteToScaleFactor(m_pBuyButton[i], 66, 1.0f);	// scaled
				}

				if (m_pBuyText1[i] == null)
				{
					m_pBuyText1[i] = MelbeTor.Engine.ObjectSpawnText(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UICommon), eObjectCategory.UI, GameDefines.LAYER_UI_MID2);
					m_pBuyText1[i].SetText(cornAmounts[i]);
					m_pBuyText1[i].SetJustification(eTextJustifyType.Centre);

					GameUtils.ApplyGameObjectTextToScaleFactor(m_pBuyText1[i], 0.5f);
				}

				if (m_pCorn[i] == null)
				{
					m_pCorn[i] = MelbeTor.Engine.ObjectSpawnSprite(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UICommon), eObjectCategory.UI, GameDefines.LAYER_UI_MID2, 0);
					m_pCorn[i].SetDisplayedRegion(118, false);
					m_pCorn[i].SetApplyHalfTexelFix(true);

					GameUtils.ApplyGameObjectSpriteToScaleFactor(m_pCorn[i], 118, 0.5f);	// scaled
				}

				if (m_pPrice[i] == null)
				{
					m_pPrice[i] = MelbeTor.Engine.ObjectSpawnText(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UIFont), eObjectCategory.UI, GameDefines.LAYER_UI_MID2);
					m_pPrice[i].SetJustification(eTextJustifyType.Centre);

					GameUtils.ApplyGameObjectTextToScaleFactor(m_pPrice[i], 0.9f);
				}
			}

			GameData gameData = Globals.g_pGameManager.GetGameData();
			if (gameData != null)
			{
				for (int i=0; i<3; i++)
				{
					if (i < 3)
					{
						if (m_pPrice[i] != null)
						{
							m_pPrice[i].SetText(gameData.IAPCoinPrice[i]);
						}
					}
				}

				// A non-empty first price turns on the left shift of the labels and corn sprites
				// in UpdateMatrix.
				if (Convert.ToString(gameData.IAPCoinPrice[0]).Length > 0)
				{
					m_priceIncluded = true;
				}
			}
		}


		/// <summary>
		/// Growing with TElapse 0.05 gives m_growTime 0.05, 0.10 and 0.15, and m_growCoef 0.33,
		/// 0.67 and 1.0. The clamp assigns exactly 0.15f, so the equality test below holds and the
		/// bounce begins in that same frame.
		/// </summary>
		public override void Update(float TElapse)
		{
			if (m_grow == true)
			{
				if (m_growTime < 0.15f)
				{
					m_growTime += TElapse;
					if (m_growTime >= 0.15f)
					{
						m_growTime = 0.15f;
					}
					m_growCoef = m_growTime / 0.15f;
					m_update = true;
				}

				if (m_growTime == 0.15f)
				{
					// The phase advances 20 per second while the amplitude drops 0.25 per second,
					// so the bounce dies out 0.4 seconds after full size. m_update is set only
					// while the amplitude is still decaying.
					m_tick += TElapse * 20.0f;
					if (m_bounceMax > 0.0f)
					{
						m_bounceMax -=TElapse * 0.25f;
						if (m_bounceMax <= 0.0f)
						{
							m_bounceMax = 0.0f;
						}
						m_update = true;
					}
				}
			}
			else
			{
				// Shrinking runs at the same rate as growth, so from full size the panel takes
				// 0.15 seconds to reach m_growCoef 0.
				if (m_growTime > 0.0f)
				{
					m_growTime -= TElapse;
					if (m_growTime <= 0.0f)
					{
						m_growTime = 0.0f;
					}
					m_growCoef = m_growTime / 0.15f;
					m_update = true;
				}
			}

			base.Update(TElapse);
			
			// Prices are polled from the IAPManager on every Update, after the animation step.
			UpdateUIFromData();
		}


		public void DrawFrame()
		{
		}


		/// <summary>
		/// The panel origin sits at the parent's centre. Every child offset below is multiplied by
		/// m_growCoef, so the children slide out from that centre as the panel grows.
		/// </summary>
		public override void UpdateMatrix()
		{
			float screenScaleFactor = GameUtils.GetScreenScaleFactor();

			OEVector3 growTopLeft = new OEVector3();
			OEVector3 growFinalPos = new OEVector3();
			OEVector3 finalPos = new OEVector3();
			OEVector2 frameSizeOE = new OEVector2();

			OEVector3 cornPosition = new OEVector3();
			OEVector3 buyText1Position = new OEVector3();
			OEVector3 pricePosition = new OEVector3();

			growTopLeft.Set(0.0f, 0.0f, 0.0f);
			growFinalPos.Set(0.0f, 0.0f, 0.0f);
			finalPos.Set(0.0f, 0.0f, 0.0f);
			frameSizeOE.Set(0.0f, 0.0f);

			cornPosition.Set(0.0f, 0.0f, 0.0f);
			buyText1Position.Set(0.0f, 0.0f, 0.0f);
			pricePosition.Set(0.0f, 0.0f, 0.0f);

			OEMatrix43 matTransform = new OEMatrix43(true);
			OEMaths.Matrix43_SetIdentity(ref matTransform);

			if (m_pParent != null)
			{
				growFinalPos.x = (float)m_pParent.GetWidth() * 0.5f;
				growFinalPos.y = (float)m_pParent.GetHeight() * 0.5f;

				OEMaths.Matrix43_SetPosition(ref matTransform, growFinalPos);

				Utils.Matrix43_MultMatrix43(ref m_mat, matTransform, m_pParent.GetMatrix());
			}


			frameSizeOE.x = 384.0f * screenScaleFactor;
			frameSizeOE.y = 260.0f * screenScaleFactor;

			// The diagonal of the panel matrix is overwritten, not multiplied, with the grow
			// coefficient plus the bounce. With m_growCoef 1, m_bounceMax 0.05 and Sin 1 the scale
			// is 1.05. While m_tick is 0, the scale equals m_growCoef alone.
			float scaleX = m_growCoef + OEMaths.Sin(m_tick) * m_bounceMax;
			float scaleY = m_growCoef + OEMaths.Sin(m_tick) * m_bounceMax;
			m_mat.M[0,0] = scaleX;
			m_mat.M[1,1] = scaleY;

			if (m_pClose != null)
			{
				growTopLeft.Set(0.0f, 0.0f, 0.0f);

				// The close button goes to the frame's corner: at scale factor 1 that is (-192,
				// 130) for the 384 by 260 frame.
				finalPos.x = -(frameSizeOE.x / 2.0f);	// TOP LEFT
				finalPos.y = (frameSizeOE.y / 2.0f);		// TOP LEFT

				growFinalPos = growTopLeft + (finalPos - growTopLeft) * m_growCoef;

				OEMaths.Matrix43_SetPosition(ref matTransform, growFinalPos);

				Utils.Matrix43_MultMatrix43(m_pClose, matTransform, m_mat);
			}


			if (m_pText[0] != null)
			{
				growTopLeft.Set(0.0f, 0.0f, 0.0f);

				finalPos.x = 0.0f;
				finalPos.y = 96.0f * screenScaleFactor;

				growFinalPos = growTopLeft + (finalPos - growTopLeft) * m_growCoef;

				OEMaths.Matrix43_SetPosition(ref matTransform, growFinalPos);

				Utils.Matrix43_MultMatrix43(m_pText[0], matTransform, m_mat);
			}

			if (m_pText[1] != null)
			{
				growTopLeft.Set(0.0f, 0.0f, 0.0f);

				finalPos.x = 0.0f;
				// finalPos.y still holds the first heading's value, so the second line lands 16
				// units below it: 96 then 80 at scale 1.
				finalPos.y = finalPos.y - (16.0f * screenScaleFactor);

				growFinalPos = growTopLeft + (finalPos - growTopLeft) * m_growCoef;

				OEMaths.Matrix43_SetPosition(ref matTransform, growFinalPos);

				Utils.Matrix43_MultMatrix43(m_pText[1], matTransform, m_mat);
			}

			float priceOffset = 0.0f;

			// With prices shown, the amount label and corn move 38 units left; the price itself
			// always sits at x 48.
			if (m_priceIncluded == true)
			{
				priceOffset -= 38.0f;
			}

			growTopLeft.Set(0.0f, 0.0f, 0.0f);

			finalPos.x = 0.0f;
			// Rows start at y 28 and step down 54 per row, giving 28, -26 and -80 at scale factor
			// 1.
			finalPos.y = 28.0f * screenScaleFactor;

			for (int i=0; i<3; i++)
			{
				if (m_pBuyButton[i] != null)
				{
					growFinalPos = growTopLeft + (finalPos - growTopLeft) * m_growCoef;

					OEMaths.Matrix43_SetPosition(ref matTransform, growFinalPos);
					Utils.Matrix43_MultMatrix43(m_pBuyButton[i], matTransform, m_mat);
				}

				if (m_pBuyText1[i] != null)
				{
					// The label, corn and price reuse the position just computed for the button,
					// so they follow its growth. With prices shown and scale 1, the label sits at
					// x -38, the corn at -4 and the price at 48. Without prices, the label sits at
					// 0 and the corn at 34.
					buyText1Position = growFinalPos;

					buyText1Position.x = buyText1Position.x + (priceOffset * screenScaleFactor);
					buyText1Position.y = buyText1Position.y + (2.0f * screenScaleFactor);

					OEMaths.Matrix43_SetPosition(ref matTransform, buyText1Position);
					Utils.Matrix43_MultMatrix43(m_pBuyText1[i], matTransform, m_mat);
				}

				if (m_pCorn[i] != null)
				{
					cornPosition = growFinalPos;

					cornPosition.x = cornPosition.x + ((priceOffset + 34) * screenScaleFactor);
					cornPosition.y = cornPosition.y + (2.0f * screenScaleFactor);

					OEMaths.Matrix43_SetPosition(ref matTransform, cornPosition);
					Utils.Matrix43_MultMatrix43(m_pCorn[i], matTransform, m_mat);
				}

				if (m_pPrice[i] != null)
				{
					pricePosition = growFinalPos;

					pricePosition.x = pricePosition.x + (48.0f * screenScaleFactor);
					pricePosition.y = pricePosition.y + (2.0f * screenScaleFactor);

					OEMaths.Matrix43_SetPosition(ref matTransform, pricePosition);
					Utils.Matrix43_MultMatrix43(m_pPrice[i], matTransform, m_mat);
				}
				
				finalPos.y = finalPos.y - (54.0f * screenScaleFactor);
			}

			// Alpha follows m_growCoef, so these row objects fade in and out together with the
			// scale.
			for (int i=0; i<3; i++)
			{
				if (m_pBuyButton[i] != null)
				{
					m_pBuyButton[i].SetAlpha(m_growCoef);
				}

				if (m_pBuyText1[i] != null)
				{
					m_pBuyText1[i].SetAlpha(m_growCoef);
				}

				if (m_pBuyText2[i] != null)
				{
					m_pBuyText2[i].SetAlpha(m_growCoef);
				}

				if (m_pPrice[i] != null)
				{
					m_pPrice[i].SetAlpha(m_growCoef);
				}
			}

			OEVector2 edgeSizeOE = new OEVector2();
			edgeSizeOE.x = 32.0f * screenScaleFactor;
			edgeSizeOE.y = 32.0f * screenScaleFactor;
			// The frame mesh is generated in panel-local units, and each x,y pair is then passed
			// through m_mat. Because m_mat already carries the grow scale, the hit area shrinks
			// and grows with the drawn frame.
			GameUtils.GenerateFrameVertsTexCoords(frameSizeOE, edgeSizeOE, AssetDefines.Texture.UICommon, 57, ref m_frameVerts, ref m_frameTexCoords);

			for (int i=0; i<(108); i+=2)
			{
				tempVec.x = m_frameVerts[i+0];
				tempVec.y = m_frameVerts[i+1];

				OEMaths.Matrix43_ApplyVector2(m_mat, ref tempVec);

				m_frameVerts[i+0] = tempVec.x;
				m_frameVerts[i+1] = tempVec.y;
			}
		}


		/// <summary>
		/// Overridden with an empty body, so the base handler does not run when a touch begins.
		/// </summary>
		public override void TouchAdded(int index, OEVector2 pPos)
		{

		}


		/// <summary>
		/// A touch released outside the frame closes the panel. This happens only while the
		/// MessageScreen exists and is not showing a dialog, so a release made while a dialog is up
		/// never closes it.
		/// </summary>
		public override void TouchRemoved(int index, OEVector2 pPos)
		{
			base.TouchRemoved(index, pPos);

			MessageScreen msgScreen = Globals.g_pGameManager.GetMessageScreen();
			if (msgScreen != null)
			{
				if (msgScreen.IsShowingDialog() == false)
				{
					if (IsInsideFrames(pPos) == false)
					{
						// The cast gives null for a null parent, which the following check skips.
						ShopCenterPanel shopCenterPanel = (ShopCenterPanel)m_pParent;
						if (shopCenterPanel != null)
						{
							shopCenterPanel.HideIAPPanel();
						}

						CommonSoundManager commonSoundManager = Globals.g_pGameManager.GetCommonSoundManager();
						if (commonSoundManager != null)
						{
							commonSoundManager.Play(CommonSoundType.UIButton);
						}
					}
				}
			}
		}


		/// <summary>
		/// Buy button i starts purchase i and logs CORN_ followed by i+1. The close button asks the
		/// parent to hide this panel. Any matched button plays the UI click.
		/// </summary>
		public override void TouchBtnPressed(GameObjectSpriteBtn pBtn)
		{
			if (pBtn == m_pClose)
			{
				ShopCenterPanel shopCenterPanel = (ShopCenterPanel)m_pParent;
				if (shopCenterPanel != null)
				{
					shopCenterPanel.HideIAPPanel();
				}
				
				CommonSoundManager commonSoundManager = Globals.g_pGameManager.GetCommonSoundManager();
				if (commonSoundManager != null)
				{
					commonSoundManager.Play(CommonSoundType.UIButton);
				}
			}
			else if (pBtn == m_pBuyButton[0])
			{
				IAPManager iapManager = Globals.g_pGameManager.GetIAPManager();
				if (iapManager != null)
				{
					iapManager.ActivatePurchase(0);
				}

				LogisticManager logisticManager = Globals.g_pGameManager.GetLogisticManager();
				if (logisticManager != null)
				{
					logisticManager.LogEventParam(LogisticType.IAP, "PRESS", "CORN_1");
				}

				CommonSoundManager commonSoundManager = Globals.g_pGameManager.GetCommonSoundManager();
				if (commonSoundManager != null)
				{
					commonSoundManager.Play(CommonSoundType.UIButton);
				}
			}
			else if (pBtn == m_pBuyButton[1])
			{
				IAPManager iapManager = Globals.g_pGameManager.GetIAPManager();
				if (iapManager != null)
				{
					iapManager.ActivatePurchase(1);
				}

				LogisticManager logisticManager = Globals.g_pGameManager.GetLogisticManager();
				if (logisticManager != null)
				{
					logisticManager.LogEventParam(LogisticType.IAP, "PRESS", "CORN_2");
				}

				CommonSoundManager commonSoundManager = Globals.g_pGameManager.GetCommonSoundManager();
				if (commonSoundManager != null)
				{
					commonSoundManager.Play(CommonSoundType.UIButton);
				}
			}
			else if (pBtn == m_pBuyButton[2])
			{
				IAPManager iapManager = Globals.g_pGameManager.GetIAPManager();
				if (iapManager != null)
				{
					iapManager.ActivatePurchase(2);
				}

				LogisticManager logisticManager = Globals.g_pGameManager.GetLogisticManager();
				if (logisticManager != null)
				{
					logisticManager.LogEventParam(LogisticType.IAP, "PRESS", "CORN_3");
				}

				CommonSoundManager commonSoundManager = Globals.g_pGameManager.GetCommonSoundManager();
				if (commonSoundManager != null)
				{
					commonSoundManager.Play(CommonSoundType.UIButton);
				}
			}
		}


		public void Grow()
		{
			m_grow = true;
		}


		/// <summary>
		/// Tests the point against the axis-aligned bounding box of the transformed frame vertices,
		/// with edges counted as inside. The extremes start at the largest float magnitude so the
		/// first vertex replaces them. Before UpdateMatrix has run, every vertex is zero and only
		/// the origin counts as inside.
		/// </summary>
		public bool IsInsideFrames(OEVector2 pPos)
		{
			OEVector2 minVerts;
			minVerts.x = 3.402823e38f;
			OEVector2 maxVerts;
			maxVerts.x = -3.402823e38f;
			minVerts.y = 3.402823e38f;
			maxVerts.y = -3.402823e38f;

			for (int i=0; i<108; i+=2)
			{
				if (m_frameVerts[i+0] < minVerts.x)
				{
					minVerts.x = m_frameVerts[i+0];
				}

				if (m_frameVerts[i+0] > maxVerts.x)
				{
					maxVerts.x = m_frameVerts[i+0];
				}

				if (m_frameVerts[i+1] < minVerts.y)
				{
					minVerts.y = m_frameVerts[i+1];
				}

				if (m_frameVerts[i+1] > maxVerts.y)
				{
					maxVerts.y = m_frameVerts[i+1];
				}
			}

			if (pPos.x >= minVerts.x && pPos.x <= maxVerts.x && pPos.y >= minVerts.y && pPos.y <= maxVerts.y)
			{
				return true;
			}

			return false;
		}


		/// <summary>
		/// Asks the IAPManager for each product's cost and writes it to GameData and to its price
		/// text only when it differs from the stored string. When GetProductCost returns false, the
		/// stored price is kept. Returns early if either GameData or the IAPManager is missing.
		/// </summary>
		public void UpdateUIFromData()
		{
			GameData gameData = Globals.g_pGameManager.GetGameData();
			if (gameData == null)
			{
				return;
			}

			IAPManager iapManager = Globals.g_pGameManager.GetIAPManager();
			if (iapManager == null)
			{
				return;
			}

			int[] productIDs = new int[3] { 0,
											1,
											2, };
			// As an out argument, buf is assigned by GetProductCost before it is read, so this
			// initial value is never used.
			string buf = new string((char)0x0, 64);

			bool somethingChanged = false;
			for (int i=0; i<3; i++)
			{
				if (i < 3)
				{
		            if (iapManager.GetProductCost(productIDs[i], out buf) == true)
					{
						if (string.Compare(buf, gameData.IAPCoinPrice[i]) != 0)
						{
							gameData.IAPCoinPrice[i] = buf;

							if (m_pPrice[i] != null)
							{
								m_pPrice[i].SetText(gameData.IAPCoinPrice[i]);
							}

							somethingChanged = true;
						}
					}
				}
			}

			// m_update is raised only when some price changed and the first price is non-empty,
			// the same condition that turns on the shifted layout.
			if (somethingChanged == true)
			{
				if (Convert.ToString(gameData.IAPCoinPrice[0]).Length > 0)
				{
					m_priceIncluded = true;

					m_update = true;
				}
			}
		}
	}
}

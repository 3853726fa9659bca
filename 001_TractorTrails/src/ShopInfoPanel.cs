/*
 * Shows a pop-up panel for one shop item and lets the player buy, equip or toggle it. Create
 * spawns the panel's sprites, texts and buttons from the entry at m_itemIndex in
 * GameDefines.g_itemInfoList. Update runs a grow-in or shrink-out animation with a fading bounce.
 * UpdateMatrix places every child against the panel's scaled matrix, rebuilds the frame and badge
 * geometry and calls UpdateUIFromData. The touch handlers close the panel through its
 * ShopCenterPanel parent when a tap starts and ends outside both the frame and the item slots.
 * SetItemIndex must run before Create, which does nothing for an index outside 0 to 8.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Audio;
using GarnoLio;

namespace TractorTrails
{
	/// <summary>
	/// The touch and button handlers cast m_pParent with an explicit ShopCenterPanel cast, so the
	/// panel must be parented to a ShopCenterPanel or to nothing.
	/// </summary>
	public class ShopInfoPanel : UIPanel
	{
		protected GameObjectSprite			m_pIcon;
		protected GameObjectSpriteBtn		m_pClose;
		protected GameObjectText			m_pText;
		protected GameObjectText			m_pCoinNumText;
		protected GameObjectSprite			m_pMax;
		protected GameObjectSprite			m_pCoin;
		/// <summary>
		/// Five description lines, filled by Utils.SetTextWithWidth in Create and stacked 16 scaled
		/// units apart in UpdateMatrix.
		/// </summary>
		protected GameObjectText[]			m_pDescriptionText = new GameObjectText[5];
		protected GameObjectSpriteBtn		m_pEquipButton;
		protected GameObjectText			m_pEquipText;
		protected GameObjectSpriteBtn		m_pBuyButton;
		protected GameObjectText			m_pBuyText;
		protected GameObjectSpriteBtn		m_pEnableButton;
		protected GameObjectText			m_pEnableText;
		protected GameObjectSprite			m_pEnableTick;
		protected GameObjectText			m_pItemNumText;

		/// <summary>
		/// Stays -1 until SetItemIndex; it is also used as an index into g_itemInfoList.list and
		/// cast to ItemType, so the two must line up.
		/// </summary>
		protected int						m_itemIndex;
		/// <summary>
		/// Direction of the animation: true grows toward full size, false shrinks back to zero.
		/// </summary>
		protected bool						m_grow;
		/// <summary>
		/// Seconds into the grow animation, clamped to the range 0 to 0.15.
		/// </summary>
		protected float						m_growTime;
		/// <summary>
		/// m_growTime / 0.15, so 0 to 1. It is the panel's base scale and the alpha of most
		/// children.
		/// </summary>
		protected float						m_growCoef;
		/// <summary>
		/// Phase of the sine bounce, advancing 20 radians per second once the panel is fully grown.
		/// </summary>
		protected float						m_tick;
		/// <summary>
		/// Bounce amplitude. It starts at 0.1 and falls by 0.25 per second, so it reaches 0 after
		/// 0.4 seconds.
		/// </summary>
		protected float						m_bounceMax;
		/// <summary>
		/// Set when a touch goes down outside both the frame and the item slots. TouchRemoved
		/// closes the panel only when this is set, and always clears it.
		/// </summary>
		protected bool						m_touchDownOutside;
		private GfxFrame					m_pGfxFrame;
		private GfxFrame					m_pGfxBadgeFrame;
		/// <summary>
		/// Holds 108 floats written by GameUtils.GenerateFrameVertsTexCoords; IsInsideFrames also
		/// reads them for hit testing.
		/// </summary>
		protected float[]					m_frameVerts = new float[12 * 3 * 3];
		protected float[]					m_frameTexCoords = new float[12 * 3 * 3];
		/// <summary>
		/// Holds 216 floats, all set to 1.0 in UpdateMatrix; the badge frame uses the same array.
		/// </summary>
		protected float[]					m_frameTexColor = new float[12 * 3 * 6];
		protected float[]					m_badgeVerts = new float[12 * 3 * 3];
		protected float[]					m_badgeTexCoords = new float[12 * 3 * 3];
		/// <summary>
		/// Each cache starts at -1 so the first UpdateUIFromData always writes the texts. A cached
		/// count of 0 also hides the badge in DrawBadgeFrame.
		/// </summary>
		protected int						m_cacheItemNum;
		protected int						m_cacheCost;
		protected bool						m_cacheEnabled;

		/// <summary>
		/// Only stores defaults here; the children are spawned later in Create.
		/// </summary>
		public ShopInfoPanel() : base()
		{
			m_pIcon = null;
			m_pClose = null;
			m_pText = null;
			m_pCoinNumText = null;
			m_pMax = null;
			m_pCoin = null;
			for(int i=0; i < 5; ++i) { m_pDescriptionText[i] = null; }
			m_pEquipButton = null;
			m_pEquipText = null;
			m_pBuyButton = null;
			m_pBuyText = null;
			m_pEnableButton = null;
			m_pEnableText = null;
			m_pEnableTick = null;
			m_pItemNumText = null;
			for(int i=0; i < (12 * 3 * 3); ++i) { m_frameVerts[i] = 0.0f; }
			for(int i=0; i < (12 * 3 * 3); ++i) { m_frameTexCoords[i] = 0.0f; }
			for(int i=0; i < (12 * 3 * 3); ++i) { m_badgeVerts[i] = 0.0f; }
			for(int i=0; i < (12 * 3 * 3); ++i) { m_badgeTexCoords[i] = 0.0f; }

			m_itemIndex = -1;
			m_grow = false;
			m_growTime = 0.0f;
			m_growCoef = 0.0f;
			m_tick = 0.0f;
			m_bounceMax = 0.1f;
			m_touchDownOutside = false;
			// The two GfxFrame objects are made here, not in Create, so UpdateMatrix and the draw
			// methods find them whether or not Create has run.
			m_pGfxFrame = new GfxFrame();
			m_pGfxBadgeFrame  = new GfxFrame();
			m_cacheItemNum = -1;
			m_cacheCost = -1;
			m_cacheEnabled = false;
		}

		/// <summary>
		/// Destroys each spawned child through MelbeTor.Engine and nulls its field, so a second
		/// Dispose skips them. It then disposes both frames and finally the base panel.
		/// </summary>
		public override void Dispose()
		{
			if(m_pIcon != null) { MelbeTor.Engine.ObjectDestroy(m_pIcon); m_pIcon = null; }
			if(m_pClose != null) { MelbeTor.Engine.ObjectDestroy(m_pClose); m_pClose = null; }
			if(m_pText != null) { MelbeTor.Engine.ObjectDestroy(m_pText); m_pText = null; }
			if(m_pCoinNumText != null) { MelbeTor.Engine.ObjectDestroy(m_pCoinNumText); m_pCoinNumText = null; }
			if(m_pMax != null) { MelbeTor.Engine.ObjectDestroy(m_pMax); m_pMax = null; }
			if(m_pCoin != null) { MelbeTor.Engine.ObjectDestroy(m_pCoin); m_pCoin = null; }
			for(int i=0; i < 5; ++i) { if(m_pDescriptionText[i] != null) { MelbeTor.Engine.ObjectDestroy(m_pDescriptionText[i]); m_pDescriptionText[i] = null; } }
			if(m_pEquipButton != null) { MelbeTor.Engine.ObjectDestroy(m_pEquipButton); m_pEquipButton = null; }
			if(m_pEquipText != null) { MelbeTor.Engine.ObjectDestroy(m_pEquipText); m_pEquipText = null; }
			if(m_pBuyButton != null) { MelbeTor.Engine.ObjectDestroy(m_pBuyButton); m_pBuyButton = null; }
			if(m_pEnableButton != null) { MelbeTor.Engine.ObjectDestroy(m_pEnableButton); m_pEnableButton = null; }
			if(m_pEnableText != null) { MelbeTor.Engine.ObjectDestroy(m_pEnableText); m_pEnableText = null; }
			if(m_pEnableTick != null) { MelbeTor.Engine.ObjectDestroy(m_pEnableTick); m_pEnableTick = null; }
			if(m_pBuyText != null) { MelbeTor.Engine.ObjectDestroy(m_pBuyText); m_pBuyText = null; }
			if(m_pItemNumText != null) { MelbeTor.Engine.ObjectDestroy(m_pItemNumText); m_pItemNumText = null; }
			if(m_pGfxFrame != null) { m_pGfxFrame.Dispose(); m_pGfxFrame = null; }
			if(m_pGfxBadgeFrame != null) { m_pGfxBadgeFrame.Dispose(); m_pGfxBadgeFrame = null; }
			base.Dispose();
		}

		/// <summary>
		/// Each child is spawned only while its field is null, so calling Create again adds nothing
		/// already built. The description lines are rewritten on every call. The equip and enable
		/// controls exist only for items whose flags ask for them.
		/// </summary>
		public override void Create()
		{
			if(m_itemIndex < 0 || m_itemIndex >= 9)
			{
				return;
			}
			// Design-space sizes are multiplied by this factor. For example, a factor of 2 makes
			// the 368-unit text width 736.
			float pScaleFactor = GameUtils.GetScreenScaleFactor();
			float width;
			string text = new string('\0', 128);

			if(m_pIcon == null)
			{
				m_pIcon = MelbeTor.Engine.ObjectSpawnSprite(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UICommon), eObjectCategory.UI, GameDefines.LAYER_UI_MID2, 0);
				m_pIcon.SetDisplayedRegion(GameDefines.g_itemInfoList.list[m_itemIndex].buttonRegion, true);
				m_pIcon.SetApplyHalfTexelFix(true);
				GameUtils.ApplyGameObjectSpriteToScaleFactor(m_pIcon, GameDefines.g_itemInfoList.list[m_itemIndex].buttonRegion);
			}
			if(m_pClose == null)
			{
				// Auto-size is on only while the normal and selected textures are assigned. It is
				// off again before the scale factor resizes the button.
				m_pClose = MelbeTor.Engine.ObjectSpawnSpriteBtn(null, eObjectCategory.UI, GameDefines.LAYER_UI_MID2, 0, null, 0);
				m_pClose.SetAutoSizeToRegion(true);
				m_pClose.SetNormalTexture(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UICommon), 26);
				m_pClose.SetSelectedTexture(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UICommon), 27);
				m_pClose.SetAutoSizeToRegion(false);
				GameUtils.ApplyGameObjectSpriteToScaleFactor(m_pClose, 26);
			}
			if(m_pText == null)
			{
				m_pText = MelbeTor.Engine.ObjectSpawnText(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UIFont), eObjectCategory.UI, GameDefines.LAYER_UI_MID2);
				m_pText.SetText(GameUtils.MLT(GameDefines.g_itemInfoList.list[m_itemIndex].name));
				m_pText.SetJustification(eTextJustifyType.Centre);
				GameUtils.ApplyGameObjectTextToScaleFactor(m_pText);
			}
			if(m_pCoinNumText == null)
			{
				if(Globals.g_pGameManager != null)
				{
					// Sets the first cost text. UpdateUIFromData rewrites it whenever the cost
					// differs from m_cacheCost.
					text = string.Format("{0:D}", Globals.g_pGameManager.GetItemCost((ItemType)m_itemIndex));
				}
				// Unlike the other texts, this one draws with the UICommon texture instead of
				// UIFont, and it is scaled by 0.5.
				m_pCoinNumText = MelbeTor.Engine.ObjectSpawnText(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UICommon), eObjectCategory.UI, GameDefines.LAYER_UI_MID2);	//non standard font
				m_pCoinNumText.SetText(text);
				m_pCoinNumText.SetJustification(eTextJustifyType.Right);
				m_pCoinNumText.SetApplyHalfTexelFix(true);
				GameUtils.ApplyGameObjectTextToScaleFactor(m_pCoinNumText, 0.5f);
			}
			if(m_pMax == null)
			{
				m_pMax = MelbeTor.Engine.ObjectSpawnSprite(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UICommon), eObjectCategory.UI, GameDefines.LAYER_UI_MID2, 0);
				m_pMax.SetDisplayedRegion(86, false);
				m_pMax.SetApplyHalfTexelFix(true);
				GameUtils.ApplyGameObjectSpriteToScaleFactor(m_pMax, 86, 0.5f);
			}
			if(m_pCoin == null)
			{
				DataTexture pTexture = Globals.g_pAsset.GetTexture(AssetDefines.Texture.UICommon);
				if(pTexture != null)
				{
					width = pTexture.GetRegionSourceWidth(118) * 0.5f;
					pTexture.GetRegionSourceHeight(118);
				}
				m_pCoin = MelbeTor.Engine.ObjectSpawnSprite(pTexture, eObjectCategory.UI, GameDefines.LAYER_UI_MID2, 0);
				m_pCoin.SetDisplayedRegion(118, false);
				m_pCoin.SetApplyHalfTexelFix(true);
				GameUtils.ApplyGameObjectSpriteToScaleFactor(m_pCoin, 118, 0.5f);
			}
			for(int i=0; i < 5; ++i)
			{
				if(m_pDescriptionText[i] == null)
				{
					m_pDescriptionText[i] = MelbeTor.Engine.ObjectSpawnText(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UIFont), eObjectCategory.UI, GameDefines.LAYER_UI_MID2);
					m_pDescriptionText[i].SetJustification(eTextJustifyType.Left);
					GameUtils.ApplyGameObjectTextToScaleFactor(m_pDescriptionText[i]);
				}
			}
			width = (368.0f * pScaleFactor);
			// Wraps the translated description across the five lines at 368 scaled units wide.
			Utils.SetTextWithWidth(m_pDescriptionText, 5, width, GameUtils.MLT(GameDefines.g_itemInfoList.list[m_itemIndex].description));
			// Only items with ITEM_FLAG_EQUIP get the equip button and label. For other items both
			// fields stay null, and every later method skips them.
			if((GameDefines.g_itemInfoList.list[m_itemIndex].flag & GameDefines.ITEM_FLAG_EQUIP) == GameDefines.ITEM_FLAG_EQUIP)
			{
				if(m_pEquipButton == null)
				{
					m_pEquipButton = MelbeTor.Engine.ObjectSpawnSpriteBtn(null, eObjectCategory.UI, GameDefines.LAYER_UI_MID2, 0, null, 0);
					m_pEquipButton.SetAutoSizeToRegion(true);
					m_pEquipButton.SetNormalTexture(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UIFrontendA), 60);
					m_pEquipButton.SetSelectedTexture(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UIFrontendA), 61);
					m_pEquipButton.SetAutoSizeToRegion(false);
					GameUtils.ApplyGameObjectSpriteToScaleFactor(m_pEquipButton, 60);
				}
				if(m_pEquipText == null)
				{
					m_pEquipText = MelbeTor.Engine.ObjectSpawnText(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UIFont), eObjectCategory.UI, GameDefines.LAYER_UI_MID2);
					m_pEquipText.SetText(GameUtils.MLT("Equip"));
					m_pEquipText.SetJustification(eTextJustifyType.Centre);
					GameUtils.ApplyGameObjectTextToScaleFactor(m_pEquipText);
				}
			}
			if(m_pBuyButton == null)
			{
				m_pBuyButton = MelbeTor.Engine.ObjectSpawnSpriteBtn(null, eObjectCategory.UI, GameDefines.LAYER_UI_MID2, 0, null, 0);
				m_pBuyButton.SetAutoSizeToRegion(true);
				m_pBuyButton.SetNormalTexture(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UIFrontendA), 60);
				m_pBuyButton.SetSelectedTexture(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UIFrontendA), 61);
				m_pBuyButton.SetAutoSizeToRegion(false);
				GameUtils.ApplyGameObjectSpriteToScaleFactor(m_pBuyButton, 60);
			}
			if(m_pBuyText == null)
			{
				// The label is chosen once, when the text is spawned: "Upgrade" for
				// ITEM_FLAG_UPGRADE items, otherwise "Buy".
				if((GameDefines.g_itemInfoList.list[m_itemIndex].flag & GameDefines.ITEM_FLAG_UPGRADE) == GameDefines.ITEM_FLAG_UPGRADE)
				{
					text = GameUtils.MLT("Upgrade");
				}
				else
				{
					text = GameUtils.MLT("Buy");
				}
				m_pBuyText = MelbeTor.Engine.ObjectSpawnText(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UIFont), eObjectCategory.UI, GameDefines.LAYER_UI_MID2);
				m_pBuyText.SetText(text);
				m_pBuyText.SetJustification(eTextJustifyType.Centre);
				GameUtils.ApplyGameObjectTextToScaleFactor(m_pBuyText);
			}
			// The enable button, label and tick exist only for ITEM_FLAG_UPGRADE_CHOICE items.
			// SetTickRegion gives the tick its first region.
			if((GameDefines.g_itemInfoList.list[m_itemIndex].flag & GameDefines.ITEM_FLAG_UPGRADE_CHOICE) == GameDefines.ITEM_FLAG_UPGRADE_CHOICE)
			{
				if(m_pEnableButton == null)
				{
					m_pEnableButton = MelbeTor.Engine.ObjectSpawnSpriteBtn(null, eObjectCategory.UI, GameDefines.LAYER_UI_MID2, 0, null, 0);
					m_pEnableButton.SetAutoSizeToRegion(true);
					m_pEnableButton.SetNormalTexture(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UIFrontendA), 60);
					m_pEnableButton.SetSelectedTexture(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UIFrontendA), 61);
					m_pEnableButton.SetAutoSizeToRegion(false);
					GameUtils.ApplyGameObjectSpriteToScaleFactor(m_pEnableButton, 60);
				}
				if(m_pEnableText == null)
				{
					m_pEnableText = MelbeTor.Engine.ObjectSpawnText(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UIFont), eObjectCategory.UI, GameDefines.LAYER_UI_MID2);
					m_pEnableText.SetText(GameUtils.MLT("Enable"));
					m_pEnableText.SetJustification(eTextJustifyType.Centre);
					GameUtils.ApplyGameObjectTextToScaleFactor(m_pEnableText);
				}
				if(m_pEnableTick == null)
				{
					m_pEnableTick = MelbeTor.Engine.ObjectSpawnSprite(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UICommon), eObjectCategory.UI, GameDefines.LAYER_UI_MID2, 0);
				}
				SetTickRegion();
			}
			if(m_pItemNumText == null)
			{
				// This is the only child on LAYER_UI_MID3; all the others use LAYER_UI_MID2.
				m_pItemNumText = MelbeTor.Engine.ObjectSpawnText(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UIFont), eObjectCategory.UI, GameDefines.LAYER_UI_MID3);
				m_pItemNumText.SetJustification(eTextJustifyType.Centre);
				GameUtils.ApplyGameObjectTextToScaleFactor(m_pItemNumText);
			}
		}

		/// <summary>
		/// While growing, m_growTime climbs to 0.15. At 60 frames per second (TElapse about 0.0167)
		/// that takes about 9 frames, with m_growCoef following as m_growTime / 0.15. After that
		/// the bounce phase advances and its amplitude fades. When not growing, the same timer
		/// counts back down to 0. m_update is set whenever the scale changes.
		/// </summary>
		public override void Update(float TElapse)
		{
			if(m_grow)
			{
				if(m_growTime < 0.15f)
				{
					m_growTime += TElapse;
					// Clamping to the exact literal is what lets the == 0.15f test below succeed.
					if(m_growTime >= 0.15f) { m_growTime = 0.15f; }
					m_growCoef = m_growTime / 0.15f;
					m_update = true;
				}
				if(m_growTime == 0.15f)
				{
					// The phase keeps advancing after m_bounceMax reaches 0, but then sin(m_tick)
					// * 0 adds nothing to the scale.
					m_tick += TElapse * 20.0f;
					if(m_bounceMax > 0.0f)
					{
						m_bounceMax -= TElapse * 0.25f;
						if(m_bounceMax <= 0.0f) { m_bounceMax = 0.0f; }
						m_update = true;
					}
				}
			}
			else
			{
				if(m_growTime > 0.0f)
				{
					m_growTime -= TElapse;
					if(m_growTime <= 0.0f) { m_growTime = 0.0f; }
					m_growCoef = m_growTime / 0.15f;
					m_update = true;
				}
			}
			base.Update(TElapse);
		}

		/// <summary>
		/// Builds m_mat from the parent's matrix moved to the parent's centre, then overwrites its
		/// diagonal with the animated size. Each child gets a local translation multiplied by
		/// m_mat, so positions and sizes scale with the bounce. m_mat is rebuilt from the parent
		/// only when a parent exists.
		/// </summary>
		public override void UpdateMatrix()
		{
			float pScaleFactor = GameUtils.GetScreenScaleFactor();
			OEVector3 v = default(OEVector3);
			OEVector2 v2 = default(OEVector2);
			v.Set(0.0f, 0.0f, 0.0f);
			v2.Set(0.0f, 0.0f);
			OEMatrix43 localMat = new OEMatrix43(true);
			OEMaths.Matrix43_SetIdentity(ref localMat);
			if (m_pParent != null)
			{
				v.x = m_pParent.GetWidth() * 0.5f;
				v.y = m_pParent.GetHeight() * 0.5f;
				OEMaths.Matrix43_SetPosition (ref localMat, v);
				Utils.Matrix43_MultMatrix43(ref m_mat, localMat, m_pParent.GetMatrix());
			}
			// Base scale plus bounce. For example, m_growCoef 1, sin 1 and m_bounceMax 0.1 give
			// 1.1; m_growCoef 0.5 with no bounce gives 0.5.
			float size = m_growCoef + (OEMaths.Sin(m_tick) * m_bounceMax);
			m_mat.M[0,0] = size;
			m_mat.M[1,1] = size;
			// The panel's design size, 384 by 260. It sets the close button corner, the left edge
			// of the description and the frame size.
			v2.x = 384.0f * pScaleFactor;
			v2.y = 260.0f * pScaleFactor;
			if(m_pIcon != null)
			{
				v.x = 0.0f;
				v.y = 48 * pScaleFactor;
				OEMaths.Matrix43_SetPosition (ref localMat, v);
				Utils.Matrix43_MultMatrix43(m_pIcon, localMat, m_mat);
			}
			if(m_pItemNumText != null)
			{
				// The offset adds to v as the icon step left it, so with an icon the count text
				// lands at (24, 72) times the scale factor.
				v.x += 24 * pScaleFactor;
				v.y += 24 * pScaleFactor;
				OEMaths.Matrix43_SetPosition (ref localMat, v);
				Utils.Matrix43_MultMatrix43(m_pItemNumText, localMat, m_mat);
			}
			if(m_pClose != null)
			{
				// Top-left corner of the panel: (-192, 130) times the scale factor.
				v.x = -(v2.x * 0.5f);
				v.y = (v2.y * 0.5f);
				OEMaths.Matrix43_SetPosition (ref localMat, v);
				Utils.Matrix43_MultMatrix43(m_pClose, localMat, m_mat);
			}
			if(m_pText != null)
			{
				v.x = 0.0f * pScaleFactor;
				v.y = 96 * pScaleFactor;
				OEMaths.Matrix43_SetPosition (ref localMat, v);
				Utils.Matrix43_MultMatrix43(m_pText, localMat, m_mat);
			}
			if(m_pCoinNumText != null)
			{
				v.x = 104 * pScaleFactor;
				v.y = 48 * pScaleFactor;
				OEMaths.Matrix43_SetPosition (ref localMat, v);
				Utils.Matrix43_MultMatrix43(m_pCoinNumText, localMat, m_mat);
			}
			if(m_pCoin != null)
			{
				// Only x is set here, so the coin keeps y = 48 from the cost text step.
				v.x = 116 * pScaleFactor;
				OEMaths.Matrix43_SetPosition (ref localMat, v);
				Utils.Matrix43_MultMatrix43(m_pCoin, localMat, m_mat);
			}
			if(m_pMax != null)
			{
				v.x = 88 * pScaleFactor;
				v.y = 48 * pScaleFactor;
				OEMaths.Matrix43_SetPosition (ref localMat, v);
				Utils.Matrix43_MultMatrix43(m_pMax, localMat, m_mat);
			}
			// The description starts at the left edge, x = -192 scaled. y starts at 16 and drops
			// 16 scaled units per line, and each line's alpha follows m_growCoef so the text fades
			// in with the panel.
			v.x = -(v2.x * 0.5f) + (0.0f * pScaleFactor);
			v.y = 16;
			for(int i=0; i < 5; ++i)
			{
				if(m_pDescriptionText[i] != null)
				{
					OEMaths.Matrix43_SetPosition(ref localMat, v);
					Utils.Matrix43_MultMatrix43(m_pDescriptionText[i], localMat, m_mat);
					m_pDescriptionText[i].SetAlpha(m_growCoef);
					v.y -= 16 * pScaleFactor;
				}
			}
			if(m_pEquipButton != null)
			{
				v.x = -64 * pScaleFactor;
				v.y = -96 * pScaleFactor;
				OEMaths.Matrix43_SetPosition (ref localMat, v);
				Utils.Matrix43_MultMatrix43(m_pEquipButton, localMat, m_mat);
			}
			if(m_pEquipText != null)
			{
				// The equip label uses the button's position unchanged, so it sits centred on the
				// button.
				OEMaths.Matrix43_SetPosition (ref localMat, v);
				Utils.Matrix43_MultMatrix43(m_pEquipText, localMat, m_mat);
			}
			if(m_pEnableButton != null)
			{
				// This is the same spot as the equip button, (-64, -96) scaled; both are shown
				// only if an item has both flags.
				v.x = -64 * pScaleFactor;
				v.y = -96 * pScaleFactor;
				OEMaths.Matrix43_SetPosition (ref localMat, v);
				Utils.Matrix43_MultMatrix43(m_pEnableButton, localMat, m_mat);
			}
			if(m_pEnableText != null)
			{
				// The label moves 16 right of the button, and the tick then moves 48 left of the
				// label. That puts the tick at x = -96 scaled.
				v.x += 16 * pScaleFactor;
				OEMaths.Matrix43_SetPosition (ref localMat, v);
				Utils.Matrix43_MultMatrix43(m_pEnableText, localMat, m_mat);
			}
			if(m_pEnableTick != null)
			{
				v.x -= 48 * pScaleFactor;
				OEMaths.Matrix43_SetPosition (ref localMat, v);
				Utils.Matrix43_MultMatrix43(m_pEnableTick, localMat, m_mat);
			}
			if(m_pBuyButton != null)
			{
				// The buy button sits at (64, -96) scaled, mirroring the left-hand button.
				v.x = 64 * pScaleFactor;
				v.y = -96 * pScaleFactor;
				OEMaths.Matrix43_SetPosition (ref localMat, v);
				Utils.Matrix43_MultMatrix43(m_pBuyButton, localMat, m_mat);
			}
			if(m_pBuyText != null)
			{
				OEMaths.Matrix43_SetPosition (ref localMat, v);
				Utils.Matrix43_MultMatrix43(m_pBuyText, localMat, m_mat);
			}
			// Called on every matrix update so that alphas scaled by m_growCoef follow the
			// animation.
			UpdateUIFromData();
			//setup frame
			OEVector2 frameSize = default(OEVector2);
			frameSize.x = 32.0f * pScaleFactor;
			frameSize.y = 32.0f * pScaleFactor;
			// The frame is 384 by 260 with 32-unit corner pieces, taken from UICommon region 57.
			GameUtils.GenerateFrameVertsTexCoords( v2, frameSize, AssetDefines.Texture.UICommon, 57, ref m_frameVerts, ref m_frameTexCoords);
			// Steps 4 floats at a time, so each RGBA group in the 216-float array is set to opaque
			// white.
			for(int i=0; i < (12 * 3 * 6); i += 4)
			{
				m_frameTexColor[i + 0] = 1.0f;
				m_frameTexColor[i + 1] = 1.0f;
				m_frameTexColor[i + 2] = 1.0f;
				m_frameTexColor[i + 3] = 1.0f;
			}
			m_pGfxFrame.SetVertices(m_frameVerts);
			m_pGfxFrame.SetTexCoords(m_frameTexCoords);
			m_pGfxFrame.SetTexColor(m_frameTexColor);
			m_pGfxFrame.SetDataTexture(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UICommon));
			// The frame takes m_mat, so it grows and bounces together with the children.
			m_pGfxFrame.SetMatrix43(m_mat);

			//setup badge
			OEVector2 tSize = default(OEVector2);
			tSize.x = 0.0f;
			tSize.y = 0.0f;
			if(m_pItemNumText != null)
			{
				// The badge is sized to the count text's measured size, plus 16 scaled units wide
				// and 8 high. It uses 8-unit corners from region 87.
				m_pItemNumText.GetTextDimension(m_pItemNumText.GetText(), ref tSize.x, ref tSize.y);
			}
			tSize.x += 16.0f * pScaleFactor;
			tSize.y += 8.0f * pScaleFactor;
			frameSize.x = 8.0f * pScaleFactor;
			frameSize.y = 8.0f * pScaleFactor;
			GameUtils.GenerateFrameVertsTexCoords( tSize, frameSize, AssetDefines.Texture.UICommon, 87, ref m_badgeVerts, ref m_badgeTexCoords);
			m_pGfxBadgeFrame.SetVertices(m_badgeVerts);
			m_pGfxBadgeFrame.SetTexCoords(m_badgeTexCoords);
			m_pGfxBadgeFrame.SetTexColor(m_frameTexColor);
			m_pGfxBadgeFrame.SetDataTexture(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UICommon));
			// The badge takes the count text's matrix, so it follows that text's position and the
			// panel's scale.
			m_pGfxBadgeFrame.SetMatrix43(m_pItemNumText.Matrix);
		}

		/// <summary>
		/// Draws the background frame built in UpdateMatrix; it is drawn separately from the
		/// engine-spawned children.
		/// </summary>
		public void DrawFrame()
		{
			if(m_pGfxFrame != null) { m_pGfxFrame.Draw(); }
		}

		public void DrawBadgeFrame()
		{
			// Hidden when the cached count is 0, matching the count text whose alpha is 0 then. A
			// cache of -1, before any refresh, still draws.
			if(m_cacheItemNum == 0)
			{
				return;
			}
			if(m_pGfxBadgeFrame != null) { m_pGfxBadgeFrame.Draw(); }
		}

		/// <summary>
		/// Only records whether the press began outside the frame and the item slots. Without a
		/// FrontendManager the flag stays false, and that touch cannot close the panel.
		/// </summary>
		public override void TouchAdded( int index, OEVector2 pPos )
		{
			FrontendManager pFrontendManager = Globals.g_pFrontendManager;
			if(pFrontendManager != null)
			{
				bool insideFrame = IsInsideFrames(pPos);
				bool insideSlot = pFrontendManager.IsInsideItemSlots(pPos);
				if(insideFrame == false && insideSlot == false)
				{
					m_touchDownOutside = true;
				}
			}
		}

		/// <summary>
		/// Closing needs three things: no message dialog showing, a press that began outside, and a
		/// release that is also outside both areas. A tap that starts outside but ends on the panel
		/// does nothing.
		/// </summary>
		public override void TouchRemoved( int index, OEVector2 pPos )
		{
			base.TouchRemoved(index, pPos);
			MessageScreen	pMessageScreen = Globals.g_pGameManager.GetMessageScreen();
			if(pMessageScreen != null)
			{
				if(pMessageScreen.IsShowingDialog() == false)
				{
					if(m_touchDownOutside == true)
					{
						FrontendManager pFrontendManager = Globals.g_pFrontendManager;
						if(pFrontendManager != null)
						{
							if(IsInsideFrames(pPos) == false && pFrontendManager.IsInsideItemSlots(pPos) == false)
							{
								// The explicit cast throws if the parent is some other panel type;
								// the null check only covers a missing parent.
								ShopCenterPanel cp = (ShopCenterPanel)m_pParent;
								if(cp != null) { cp.HideInfoPanel(); }
								CommonSoundManager pSoundManager = Globals.g_pGameManager.GetCommonSoundManager();
								if(pSoundManager != null)
								{
									pSoundManager.Play(CommonSoundType.UIButton);
								}
							}
						}
					}
				}
			}
			m_touchDownOutside = false;
		}

		/// <summary>
		/// Tells the buttons apart by reference, so only these fields trigger actions.
		/// </summary>
		public override void TouchBtnPressed(GameObjectSpriteBtn pBtn)
		{
			if(pBtn == m_pClose)
			{
				ShopCenterPanel cp = (ShopCenterPanel)m_pParent;
				if(cp != null) { cp.HideInfoPanel(); }
				CommonSoundManager pSoundManager = Globals.g_pGameManager.GetCommonSoundManager();
				if(pSoundManager != null)
				{
					pSoundManager.Play(CommonSoundType.UIButton);
				}
			}
			else if(pBtn == m_pBuyButton)
			{
				if(Globals.g_pGameManager != null)
				{
					// Purchase goes through the game manager. The frontend item display and this
					// panel are then refreshed, so the count, cost and max state show at once.
					Globals.g_pGameManager.BuyItem(GameDefines.g_itemInfoList.list[m_itemIndex].type);
					FrontendManager pFrontendManager = Globals.g_pFrontendManager;
					if(pFrontendManager != null)
					{
						pFrontendManager.ShowItems(true);
					}
				}
				UpdateUIFromData();
				ShopCenterPanel sp = (ShopCenterPanel)m_pParent;
				// Asks the parent to save when the panel closes rather than saving here.
				if(sp != null) { sp.SaveWhenPanelIsClosed(); }
				CommonSoundManager pSoundManager = Globals.g_pGameManager.GetCommonSoundManager();
				if(pSoundManager != null)
				{
					pSoundManager.Play(CommonSoundType.UIPurchase);
				}
				GameData gameData;
				DialogManager pDialogManager;
				if(m_itemIndex == (int)ItemType.ItemSlot)
				{
					gameData = Globals.g_pGameManager.GetGameData();
					// The item-slot dialog is shown once per save, tracked in dialogPlayed[2]. The
					// flag is set only when a dialog manager exists, so without one a later
					// purchase tries again.
					if(gameData.dialogPlayed[2] == false)
					{
						pDialogManager = Globals.g_pGameManager.GetDialogManager();
						if(pDialogManager != null)
						{
							pDialogManager.Show(DialogID.ItemSlot, 0.5f, false);
							gameData.dialogPlayed[2] = true;
						}
					}
				}
				// Logs one analytics event per purchase for the listed item types; types with no
				// branch log nothing.
				LogisticManager pLogisticManager = Globals.g_pGameManager.GetLogisticManager();
				if(pLogisticManager != null)
				{
					if(m_itemIndex == (int)ItemType.Undo)
					{
						pLogisticManager.LogEventParam(LogisticType.Item, "BUY", "UNDO");
					}
					else if(m_itemIndex == (int)ItemType.CoinTime)
					{
						pLogisticManager.LogEventParam(LogisticType.Item, "BUY", "COIN_TIME");
					}
					else if(m_itemIndex == (int)ItemType.Hint)
					{
						pLogisticManager.LogEventParam(LogisticType.Item, "BUY", "HINT");
					}
					else if(m_itemIndex == (int)ItemType.SuperHint)
					{
						pLogisticManager.LogEventParam(LogisticType.Item, "BUY", "SUPER_HINT");
					}
					else if(m_itemIndex == (int)ItemType.ItemSlot)
					{
						pLogisticManager.LogEventParam(LogisticType.Item, "BUY", "ITEM_SLOT");
					}
					else if(m_itemIndex == (int)ItemType.VehicleQueue)
					{
						pLogisticManager.LogEventParam(LogisticType.Item, "BUY", "QUEUE");
					}
					else if(m_itemIndex == (int)ItemType.VehicleSpeed)
					{
						pLogisticManager.LogEventParam(LogisticType.Item, "BUY", "SPEED");
					}
					else if(m_itemIndex == (int)ItemType.HotRod)
					{
						pLogisticManager.LogEventParam(LogisticType.Item, "BUY", "HOT_ROD");
					}
				}
			}
			else if(pBtn == m_pEquipButton)
			{
				if(Globals.g_pGameManager != null)
				{
					Globals.g_pGameManager.EquipItem(GameDefines.g_itemInfoList.list[m_itemIndex].type);
					FrontendManager pFrontendManager = Globals.g_pFrontendManager;
					if(pFrontendManager != null)
					{
						pFrontendManager.ShowItems(true);
					}
				}
				UpdateUIFromData();
				CommonSoundManager pSoundManager = Globals.g_pGameManager.GetCommonSoundManager();
				if(pSoundManager != null)
				{
					pSoundManager.Play(CommonSoundType.UIButton);
				}
			}
			else if(pBtn == m_pEnableButton)
			{
				// The enable button acts only for the HotRod item. It flips hotRodEnabled, updates
				// the tick image and marks a save for when the panel closes.
				if(m_itemIndex == (int)ItemType.HotRod)
				{
					GameData gameData = Globals.g_pGameManager.GetGameData();
					if(gameData != null)
					{
						if(gameData.hotRodEnabled == true) { gameData.hotRodEnabled = false; }
						else { gameData.hotRodEnabled = true; }
						SetTickRegion();
					}
					ShopCenterPanel sp = (ShopCenterPanel)m_pParent;
					if(sp != null) { sp.SaveWhenPanelIsClosed(); }
					CommonSoundManager pSoundManager = Globals.g_pGameManager.GetCommonSoundManager();
					if(pSoundManager != null)
					{
						pSoundManager.Play(CommonSoundType.UIButton);
					}
				}
			}
		}
		
		/// <summary>
		/// Must come before Create. Children built earlier keep the old item's icon and name, since
		/// Create only sets those when it spawns them.
		/// </summary>
		public void SetItemIndex(int itemIndex) { m_itemIndex = itemIndex; }

		/// <summary>
		/// Starts the grow animation that Update and UpdateMatrix carry out. Nothing in this class
		/// sets m_grow back to false.
		/// </summary>
		public void Grow()
		{
			m_grow = true;
			if(m_pText != null) { m_pText.SetJustification(eTextJustifyType.Centre); }
		}

		/// <summary>
		/// Pushes the game manager's current data into the children. Text is rewritten only when
		/// the count or cost differs from its cache, while the alphas are reapplied on every call
		/// from the current m_growCoef. It returns early without a game manager or game data.
		/// </summary>
		public void UpdateUIFromData()
		{
			if(Globals.g_pGameManager == null)
			{
				return;
			}
			string text = new string('\0', 64);
			GameData gameData;
			gameData = Globals.g_pGameManager.GetGameData();
			if(gameData == null)
			{
				return;
			}
			if(m_pItemNumText != null)
			{
				if(m_cacheItemNum != Globals.g_pGameManager.GetItemCount(GameDefines.g_itemInfoList.list[m_itemIndex].type))
				{
					m_cacheItemNum = Globals.g_pGameManager.GetItemCount(GameDefines.g_itemInfoList.list[m_itemIndex].type);
					if(GameDefines.g_itemInfoList.list[m_itemIndex].incrementType == UIItemIncrementType.Count)
					{
						text = string.Format("{0:D}", m_cacheItemNum);
						m_pItemNumText.SetText(text);
					}
					else if(GameDefines.g_itemInfoList.list[m_itemIndex].incrementType == UIItemIncrementType.Percentage)
					{
						// Percentage items show count × increment × 100. For example, a count of 3
						// and an increment of 0.05 give "+15%".
						float p = m_cacheItemNum * GameDefines.g_itemInfoList.list[m_itemIndex].increment * 100;
						text = string.Format("+{0:f0}%", p);
						m_pItemNumText.SetText(text);
					}
					if(m_cacheItemNum == 0)
					{
						m_pItemNumText.SetAlpha(0.0f);
					}
					else
					{
						m_pItemNumText.SetAlpha(1.0f);
					}
				}
			}
			if(m_pCoinNumText != null)
			{
				int tempCost = Globals.g_pGameManager.GetItemCost((ItemType)m_itemIndex);
				if(m_cacheCost != tempCost)
				{
					m_cacheCost = tempCost;
					// Once the count reaches maxCount, the cost text is hidden and the max sprite
					// is shown. This check runs only when the cost differs from m_cacheCost.
					if(Globals.g_pGameManager.GetItemCount(GameDefines.g_itemInfoList.list[m_itemIndex].type) < GameDefines.g_itemInfoList.list[m_itemIndex].maxCount)
					{
						text = string.Format("{0:D}", m_cacheCost);
						m_pCoinNumText.SetText(text);
						m_pCoinNumText.SetAlpha(1.0f);
						m_pMax.SetAlpha(0.0f);
					}
					else
					{
						m_pCoinNumText.SetAlpha(0.0f);
						m_pMax.SetAlpha(1.0f);
					}
				}
			}
			if(m_pCoin != null)
			{
				m_pCoin.SetAlpha(m_growCoef);
			}
			if(m_pEquipButton != null && m_pEquipText != null)
			{
				if(Globals.g_pGameManager.CanEquipItem(GameDefines.g_itemInfoList.list[m_itemIndex].type) == false)
				{
					// Unavailable controls are dimmed to a quarter of the current fade and
					// disabled. For example, m_growCoef 1 gives alpha 0.25.
					m_pEquipButton.SetAlpha(m_growCoef * 0.25f);
					m_pEquipButton.SetEnabled(false);
					m_pEquipText.SetAlpha(m_growCoef * 0.25f);
				}
				else
				{
					m_pEquipButton.SetAlpha(m_growCoef);
					m_pEquipButton.SetEnabled(true);
					m_pEquipText.SetAlpha(m_growCoef);
				}
			}
			if(m_pEnableButton != null && m_pEnableText != null && m_pEnableTick != null)
			{
				// The enable controls depend on owning at least one HotRod, whatever item this
				// panel shows.
				if(Globals.g_pGameManager.GetItemCount(ItemType.HotRod) == 0)
				{
					m_pEnableButton.SetAlpha(m_growCoef * 0.25f);
					m_pEnableButton.SetEnabled(false);
					m_pEnableText.SetAlpha(m_growCoef * 0.25f);
					m_pEnableTick.SetAlpha(m_growCoef * 0.25f);
				}
				else
				{
					m_pEnableButton.SetAlpha(m_growCoef);
					m_pEnableButton.SetEnabled(true);
					m_pEnableText.SetAlpha(m_growCoef);
					m_pEnableTick.SetAlpha(m_growCoef);
				}
			}
			if(m_pBuyButton != null && m_pBuyText != null)
			{
				if(Globals.g_pGameManager.CanBuyItem(GameDefines.g_itemInfoList.list[m_itemIndex].type) == false)
				{
					m_pBuyButton.SetAlpha(m_growCoef * 0.25f);
					m_pBuyButton.SetEnabled(false);
					m_pBuyText.SetAlpha(m_growCoef * 0.25f);
				}
				else
				{
					m_pBuyButton.SetAlpha(m_growCoef);
					m_pBuyButton.SetEnabled(true);
					m_pBuyText.SetAlpha(m_growCoef);
				}
			}
		}
		
		/// <summary>
		/// Finds the minimum and maximum values in m_frameVerts and runs those two corners through
		/// m_mat. It then tests the touch point against that axis-aligned box. Before UpdateMatrix
		/// fills the array, every value is 0, so the box shrinks to the transformed origin.
		/// </summary>
		protected bool IsInsideFrames(OEVector2 pPos)
		{
			OEVector2 v;
			OEVector2 maxV;
			v.x = float.MaxValue;
			maxV.x = float.MinValue;
			v.y = float.MaxValue;
			maxV.y = float.MinValue;
			for(int i=0; i < (12 * 3 * 3); i += 2)
			{
				if(m_frameVerts[i] < v.x) { v.x = m_frameVerts[i]; }
				if(m_frameVerts[i] > maxV.x) { maxV.x = m_frameVerts[i]; }
				if(m_frameVerts[i + 1] < v.y) { v.y = m_frameVerts[i + 1]; }
				if(m_frameVerts[i + 1] > maxV.y) { maxV.y = m_frameVerts[i + 1]; }
			}
			OEMaths.Matrix43_ApplyVector2(m_mat, ref v);
			OEMaths.Matrix43_ApplyVector2(m_mat, ref maxV);
			if(pPos.x >= v.x && pPos.x <= maxV.x && pPos.y >= v.y && pPos.y <= maxV.y)
			{
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// Chooses the tick image from hotRodEnabled: region 58 when true, region 25 when false. It
		/// then rescales the sprite to that region, and it only acts for the HotRod item when the
		/// tick exists.
		/// </summary>
		protected void SetTickRegion()
		{
			if(m_pEnableTick == null)
			{
				return;
			}
			GameData gameData = Globals.g_pGameManager.GetGameData();
			if(m_itemIndex == (int)ItemType.HotRod)
			{
				if(gameData.hotRodEnabled == true)
				{
					m_pEnableTick.SetDisplayedRegion(58, true);
					GameUtils.ApplyGameObjectSpriteToScaleFactor(m_pEnableTick, 58);
				}
				else
				{
					m_pEnableTick.SetDisplayedRegion(25, true);
					GameUtils.ApplyGameObjectSpriteToScaleFactor(m_pEnableTick, 25);
				}
			}
		}
	}
}

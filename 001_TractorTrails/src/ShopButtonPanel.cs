/*
 * Shows one shop item: a nest sprite with a shadow, an item button textured from the
 * g_itemInfoList entry at m_itemIndex, a count badge, and either the coin cost or a "max" sprite.
 * SetItemIndex must be called before Create, because Create returns without spawning anything for
 * an out-of-range index. Update runs an idle wobble: after a random sleep, a rotation amplitude
 * ramps up and then decays, and UpdateMatrix applies it as a sine rotation. UpdateMatrix also
 * refreshes the texts from game data through cached values and rebuilds the badge frame. DrawFrame
 * then draws that frame unless the cached count is zero.
 */
using System;
using GarnoLio;

using CSharpCommon;

namespace TractorTrails
{
	public class ShopButtonPanel : UIPanel
	{
		protected GarnoLio.GameObjectSprite		m_pNest;
		protected GarnoLio.GameObjectSprite		m_pNestShadow;
		public GarnoLio.GameObjectSpriteBtn		m_pButton;

		protected GarnoLio.GameObjectText		m_pItemNumText;

		protected GarnoLio.GameObjectText		m_pCoinNumText;

		protected GarnoLio.GameObjectSprite		m_pMax;

		/// <summary>
		/// Indexes GameDefines.g_itemInfoList.list and is also cast to ItemType for cost lookups,
		/// so both orderings must match; -1 until set.
		/// </summary>
		public	  int									m_itemIndex;
		/// <summary>
		/// Only passed to the parent's ShowInfoPanel on press; it is not used for any lookup here.
		/// </summary>
		protected int									m_buttonIndex;

		/// <summary>
		/// Seconds left before the next wobble starts; counts down only while no wobble is ramping.
		/// </summary>
		protected float									m_rotSleepTime;

		protected bool									m_buttonRotOn;
		/// <summary>
		/// Wobble amplitude from 0 to 1; rises at 1 per second while m_buttonRotOn is set, then
		/// falls at 1 per second.
		/// </summary>
		protected float									m_buttonRotCoef;
		/// <summary>
		/// Phase fed to Sin for the wobble, advanced by 12 per second and reset to 0 when a wobble
		/// starts.
		/// </summary>
		protected float									m_buttonTick;

		private GfxFrame								m_pGfxBadgeFrame;
		/// <summary>
		/// Badge geometry buffers filled by GameUtils.GenerateFrameVertsTexCoords each
		/// UpdateMatrix; the colour buffer is larger and filled with white.
		/// </summary>
		protected float[]								m_badgeVerts   = new float[18 * 6];
		protected float[] 								m_badgeTexCoords = new float[18 * 6];
		protected float[]                               m_frameTexColor = new float[36 * 6];
		/// <summary>
		/// Last values written to the texts; -1 forces the first UpdateUIFromData to write. A
		/// cached count of 0 also hides the badge in DrawFrame.
		/// </summary>
		protected int									m_cacheItemNum;
		protected int									m_cacheCost;

		public ShopButtonPanel() : base()
		{
			m_pNest			       = null;
			m_pNestShadow		   = null;
			m_pButton              = null;

			m_pItemNumText         = null;
			m_pCoinNumText         = null;
			m_pMax                 = null;

			m_itemIndex            = -1;
			m_buttonIndex          = -1;

			for( int i=0; i<18*6; ++i )
			{
				m_badgeVerts[i] = 0.0f;
			}

			for( int i=0; i<18*6; ++i )
			{
				m_badgeTexCoords[i] = 0.0f;
			}


			// Random starting sleep, so the first wobble time varies from button to button.
			m_rotSleepTime         = (GarnoLio.OEMaths.Rand()) * 5.0f;
			m_buttonRotOn          = false;
			m_buttonRotCoef        = 0.0f;
			m_buttonTick           = 0.0f;

			m_cacheItemNum         = -1;
			m_cacheCost            = -1;

			// Created here rather than in Create because UpdateMatrix uses it even when Create
			// returned early.
			m_pGfxBadgeFrame	   = new GfxFrame();
		}

		public override void Dispose()
		{
			if( m_pNest != null )
			{
				GarnoLio.MelbeTor.Engine.ObjectDestroy( m_pNest );
				m_pNest = null;
			}

			if( m_pNestShadow != null )
			{
				GarnoLio.MelbeTor.Engine.ObjectDestroy( m_pNestShadow );
				m_pNestShadow = null;
			}

			if( m_pButton != null )
			{
				GarnoLio.MelbeTor.Engine.ObjectDestroy( m_pButton );
				m_pButton = null;
			}

			if( m_pItemNumText != null )
			{
				GarnoLio.MelbeTor.Engine.ObjectDestroy( m_pItemNumText );
				m_pItemNumText = null;
			}

			if( m_pCoinNumText != null )
			{
				GarnoLio.MelbeTor.Engine.ObjectDestroy( m_pCoinNumText );
				m_pCoinNumText = null;
			}

			if( m_pMax != null )
			{
				GarnoLio.MelbeTor.Engine.ObjectDestroy( m_pMax );
				m_pMax = null;
			}

			if( m_pGfxBadgeFrame != null )
			{
				m_pGfxBadgeFrame.Dispose ();
				m_pGfxBadgeFrame = null;
			}

			base.Dispose();
		}


		public override void Create()
		{
			// Guards every later g_itemInfoList lookup, since an index of -1 would throw.
			if( m_itemIndex < 0 || m_itemIndex >= (int)ItemType.Max )
			{
				return;
			}

			string wstr = new string( new char[128] );

			if( m_pNestShadow == null )
			{
				m_pNestShadow = GarnoLio.MelbeTor.Engine.ObjectSpawnSprite( Globals.g_pAsset.GetTexture(AssetDefines.Texture.UIFrontendA), 
					GarnoLio.eObjectCategory.UI, GameDefines.LAYER_UI_FRAMES1, 0);
				m_pNestShadow.SetDisplayedRegion( (int)AssetDefines.UIFrontendA_TextureRegion.ButtonShadow, true );
				// anti-filtering
				m_pNestShadow.SetApplyHalfTexelFix( true );
				// set to default scale factor
				GameUtils.ApplyGameObjectSpriteToScaleFactor( m_pNestShadow, 
					(int)AssetDefines.UIFrontendA_TextureRegion.ButtonShadow );
			}

			if( m_pNest == null )
			{
				m_pNest = GarnoLio.MelbeTor.Engine.ObjectSpawnSprite( Globals.g_pAsset.GetTexture(AssetDefines.Texture.UIFrontendA), 
					GarnoLio.eObjectCategory.UI, GameDefines.LAYER_UI_FRAMES1, 0);
				m_pNest.SetDisplayedRegion( (int)AssetDefines.UIFrontendA_TextureRegion.ButtonNest, true );
				// anti-filtering
				m_pNest.SetApplyHalfTexelFix( true );
				// set to default scale factor
				GameUtils.ApplyGameObjectSpriteToScaleFactor( m_pNest, 
					(int)AssetDefines.UIFrontendA_TextureRegion.ButtonNest );
			}

			if( m_pButton == null )
			{
				m_pButton = GarnoLio.MelbeTor.Engine.ObjectSpawnSpriteBtn( null, GarnoLio.eObjectCategory.UI, GameDefines.LAYER_UI_FRAMES1, 0, null, 0 );
				// Normal and selected states use the same region, so pressing gives no visual
				// change; size follows that region.
				m_pButton.SetAutoSizeToRegion( true );
				m_pButton.SetNormalTexture( Globals.g_pAsset.GetTexture(AssetDefines.Texture.UICommon), 
					GameDefines.g_itemInfoList.list[m_itemIndex].buttonRegion );
				m_pButton.SetSelectedTexture( Globals.g_pAsset.GetTexture(AssetDefines.Texture.UICommon), 
					GameDefines.g_itemInfoList.list[m_itemIndex].buttonRegion );
				GameUtils.ApplyGameObjectSpriteToScaleFactor(m_pButton, 
					GameDefines.g_itemInfoList.list[m_itemIndex].buttonRegion );
			}

            if (m_pItemNumText == null)
            {
                m_pItemNumText = GarnoLio.MelbeTor.Engine.ObjectSpawnText(
                    Globals.g_pAsset.GetTexture(AssetDefines.Texture.UIFont), GarnoLio.eObjectCategory.UI, GameDefines.LAYER_UI_MID1);
                // setting justification
                m_pItemNumText.SetJustification(eTextJustifyType.Right);
                // set to default scale factor
                GameUtils.ApplyGameObjectTextToScaleFactor(m_pItemNumText);
            }
			if( m_pCoinNumText == null )
			{
				if( Globals.g_pGameManager != null )
				{
					// Writes an initial cost string; UpdateUIFromData rewrites it whenever the
					// cost changes.
					wstr = string.Format( "{0:D}", Globals.g_pGameManager.GetItemCost( (ItemType)m_itemIndex ) );
				}

				m_pCoinNumText = GarnoLio.MelbeTor.Engine.ObjectSpawnText(
					Globals.g_pAsset.GetTexture(AssetDefines.Texture.UICommon), GarnoLio.eObjectCategory.UI, GameDefines.LAYER_UI_MID1);
				// setting text
				m_pCoinNumText.SetText(wstr);
				// setting justification
				m_pCoinNumText.SetJustification(eTextJustifyType.Right);
				// set to default scale factor
				GameUtils.ApplyGameObjectTextToScaleFactor(m_pCoinNumText, 1.0f * 0.5f);
			}

			if( m_pMax == null )
			{
				m_pMax = GarnoLio.MelbeTor.Engine.ObjectSpawnSprite( Globals.g_pAsset.GetTexture(AssetDefines.Texture.UICommon), 
					GarnoLio.eObjectCategory.UI, GameDefines.LAYER_UI_MID1, 0);
				m_pMax.SetDisplayedRegion( (int)AssetDefines.UICommon_TextureRegion.ShopMax, false );
				// anti-filtering
				m_pMax.SetApplyHalfTexelFix( true );
				// set to default scale factor
				GameUtils.ApplyGameObjectSpriteToScaleFactor( m_pMax, 
					(int)AssetDefines.UICommon_TextureRegion.ShopMax, 1.0f * 0.5f );
			}
		}

		public override void Update( float TElapse )
		{
			if( m_buttonRotOn )
			{
				// Ramp takes one second from 0 to 1; when it reaches 1 the wobble switches off and
				// decay begins.
				m_buttonRotCoef = m_buttonRotCoef + 1.0f * TElapse;
				if( m_buttonRotCoef >= 1.0f )
				{
					m_buttonRotCoef = 1.0f;
					m_buttonRotOn = false;
				}

				SetUpdate();
			}
			else
			{
				// SetUpdate is still requested while the amplitude decays, so the settling
				// rotation keeps being redrawn.
				if( m_buttonRotCoef > 0.0f )
				{
					SetUpdate();
				}

				m_buttonRotCoef -= (TElapse);
				if( m_buttonRotCoef <= 0.0f )
				{
					m_buttonRotCoef = 0.0f;
				}
			}

			m_buttonTick += TElapse * 12.0f;

			if( !m_buttonRotOn )
			{
				// The sleep also runs during decay. The next sleep is 5 seconds plus Rand() × 5,
				// and the tick reset makes the sine start from 0.
				m_rotSleepTime = m_rotSleepTime - TElapse;
				if( m_rotSleepTime <= 0.0f )
				{
					m_rotSleepTime = 5.0f + (GarnoLio.OEMaths.Rand()) * 5.0f;
					m_buttonRotOn  = true;
					m_buttonTick   = 0.0f;
					m_buttonRotCoef = 0.0f;
				}
			}

			base.Update( TElapse );
		}

		public override void UpdateMatrix()
		{
			float scaleFactor = GameUtils.GetScreenScaleFactor();

			GarnoLio.OEVector3 currPos = new GarnoLio.OEVector3();

			GarnoLio.OEVector2 dim = new GarnoLio.OEVector2();
			
			currPos.Set( 0, 0, 0 );
			dim.Set( 0, 0 );

			GarnoLio.OEMatrix43 identity = new GarnoLio.OEMatrix43(true);
			
			GarnoLio.OEMaths.Matrix43_SetIdentity( ref identity );


			dim.x = (48.0f + 8.0f)*scaleFactor;
			dim.y = (48.0f + 8.0f)*scaleFactor;

			if( m_pNestShadow != null )
			{
				// Offsets accumulate: the shadow goes to (8, -40) × scale, and the nest then goes
				// to (0, -32) × scale relative to the panel.
				currPos.x = currPos.x + 8.0f * scaleFactor;
				currPos.y = currPos.y - 40.0f * scaleFactor;

				GarnoLio.OEMaths.Matrix43_SetPosition( ref identity, currPos );
				
				Utils.Matrix43_MultMatrix43( m_pNestShadow, identity, m_mat );
			}
			
			if( m_pNest != null )
			{
				currPos.x = currPos.x - 8.0f * scaleFactor;
				currPos.y = currPos.y + 8.0f * scaleFactor;

				GarnoLio.OEMaths.Matrix43_SetPosition( ref identity, currPos );

				Utils.Matrix43_MultMatrix43( m_pNest, identity, m_mat );
			}

			if( m_pButton != null )
			{
				// The button is centred at the panel origin.
				currPos.Set( 0, 0, 0 );

				float rot = 0;

				// Rotation is sin(tick) × coef × 0.1, so at most 0.1; for example, coef 0.5 with
				// sin = 1 gives 0.05.
				rot = GarnoLio.OEMaths.Sin( m_buttonTick )*(m_buttonRotCoef*0.1f);

				GarnoLio.OEMaths.Matrix43_RotateZ(ref identity, rot );
				GarnoLio.OEMaths.Matrix43_SetPosition( ref identity, currPos );
				
				Utils.Matrix43_MultMatrix43( m_pButton, identity, m_mat );
			}

			if( m_pItemNumText != null )
			{
				// Starts from the button's origin, so the count text sits at (24, 24) × scale.
				currPos.x = currPos.x + 24.0f * scaleFactor;
				currPos.y = currPos.y + 24.0f * scaleFactor;

				GarnoLio.OEMaths.Matrix43_RotateZ(ref identity, 0.0f );
				GarnoLio.OEMaths.Matrix43_SetPosition( ref identity, currPos );
				
				Utils.Matrix43_MultMatrix43( m_pItemNumText, identity, m_mat );
			}

			if( m_pCoinNumText != null )
			{
				// Cost text and max sprite share (0, -48) × scale; UpdateUIFromData makes only one
				// of them visible through alpha.
				currPos.x = 0.0f;
				currPos.y = -48.0f * scaleFactor;

				GarnoLio.OEMaths.Matrix43_SetPosition( ref identity, currPos );
				
				Utils.Matrix43_MultMatrix43( m_pCoinNumText, identity, m_mat );
			}	

			if( m_pMax != null )
			{
				GarnoLio.OEMaths.Matrix43_SetPosition( ref identity, currPos );
				
				Utils.Matrix43_MultMatrix43( m_pMax, identity, m_mat );
			}

			// Texts are refreshed before measuring, so the badge is sized to the current count
			// string.
			UpdateUIFromData();


			// badge dimension
			GarnoLio.OEVector2 badgeDim = new GarnoLio.OEVector2();
			if( m_pItemNumText != null )
			{
				m_pItemNumText.GetTextDimension( m_pItemNumText.GetText(), ref badgeDim.x, ref badgeDim.y );
			}
			// The badge is the text size plus 16 × scale wide and 8 × scale tall of padding. With
			// no count text, it is padding only.
			badgeDim.x = badgeDim.x + 16.0f * scaleFactor;
			badgeDim.y = badgeDim.y + 8.0f * scaleFactor;
			// corner dimesion
			GarnoLio.OEVector2 cornerDim = new GarnoLio.OEVector2();
			// The corner size is passed to the frame generator alongside the ShopBadgeFrame
			// region.
			cornerDim.x = 8.0f * scaleFactor;
			cornerDim.y = 8.0f * scaleFactor;
			GameUtils.GenerateFrameVertsTexCoords( badgeDim, cornerDim, AssetDefines.Texture.UICommon, 
				(int)AssetDefines.UICommon_TextureRegion.ShopBadgeFrame, ref m_badgeVerts, ref  m_badgeTexCoords );
			// Stepping by 4 fills each RGBA group with opaque white, 54 groups across the 216
			// entries.
			for( int i=0; i<(36*6); i=i+4 )
			{
				m_frameTexColor[i]   = 1.0f;
				m_frameTexColor[i+1] = 1.0f;
				m_frameTexColor[i+2] = 1.0f;
				m_frameTexColor[i+3] = 1.0f;
			}
			m_pGfxBadgeFrame.SetVertices( m_badgeVerts );
			m_pGfxBadgeFrame.SetTexCoords( m_badgeTexCoords );
			m_pGfxBadgeFrame.SetTexColor( m_frameTexColor );
			m_pGfxBadgeFrame.SetDataTexture( Globals.g_pAsset.GetTexture ( AssetDefines.Texture.UICommon ) );
			// The frame uses the count text's matrix, so it moves with that text.
			m_pGfxBadgeFrame.SetMatrix43( m_pItemNumText.Matrix );
		}

		public void DrawFrame()
		{
			// A zero count hides the badge, matching the zero alpha given to the count text.
			if( m_cacheItemNum == 0 )
			{
				return;
			}

			if( m_pGfxBadgeFrame != null )
			{
				m_pGfxBadgeFrame.Draw();
			}
		}

		public override void TouchBtnPressed( GarnoLio.GameObjectSpriteBtn pBtn )
		{
			if( pBtn == m_pButton )
			{
				// The parent must be a ShopCenterPanel; a direct cast throws for another type,
				// while a null parent just skips ShowInfoPanel.
				ShopCenterPanel parent = (ShopCenterPanel)m_pParent;
				if( parent != null )
				{
					parent.ShowInfoPanel( m_buttonIndex );
				}

				CommonSoundManager commonSoundManager = Globals.g_pGameManager.GetCommonSoundManager();
				if( commonSoundManager != null )
				{
					commonSoundManager.Play( CommonSoundType.UIButton );
				}
			}
		}

		public void SetItemIndex( int itemIndex )
		{
			m_itemIndex = itemIndex;
		}

		public void SetButtonIndex( int buttonIndex )
		{
			m_buttonIndex = buttonIndex;
		}

		/// <summary>
		/// Called from UpdateMatrix. It needs a valid m_itemIndex, because g_itemInfoList is
		/// indexed without a range check here.
		/// </summary>
		public void UpdateUIFromData()
		{
			if( Globals.g_pGameManager == null )
			{
				return;
			}

			string wstr = new string( new char[64] );

			GameData gameData = Globals.g_pGameManager.GetGameData();
			if(gameData == null)
			{
				return;
			}


			// Text is rewritten only when the item count differs from the cache, which avoids
			// reformatting on every matrix update.
			if( m_pItemNumText != null && 
				m_cacheItemNum != Globals.g_pGameManager.GetItemCount( GameDefines.g_itemInfoList.list[m_itemIndex].type ) )
			{
				m_cacheItemNum = Globals.g_pGameManager.GetItemCount( GameDefines.g_itemInfoList.list[m_itemIndex].type );

				// Count items show the raw number, for example "3".
				if( GameDefines.g_itemInfoList.list[m_itemIndex].incrementType == UIItemIncrementType.Count )
				{
					wstr = string.Format( "{0:D}", m_cacheItemNum );

					m_pItemNumText.SetText( wstr );
				}
				else if( GameDefines.g_itemInfoList.list[m_itemIndex].incrementType == UIItemIncrementType.Percentage )
				{
					// Percentage items show count × increment; for example, 3 × 0.05 = 0.15 is
					// shown as "+15%", rounded to whole percent.
					float val = m_cacheItemNum * GameDefines.g_itemInfoList.list[m_itemIndex].increment;

					wstr = string.Format( "+{0:f0}%", val*100.0f );
					m_pItemNumText.SetText( wstr );
				}

				if( m_cacheItemNum == 0 )
				{
					m_pItemNumText.SetAlpha( 0.0f );
				}
				else
				{
					m_pItemNumText.SetAlpha( 1.0f );
				}
			}

			if( m_pCoinNumText != null && m_pMax != null )
			{
				int cost = Globals.g_pGameManager.GetItemCost( (ItemType)m_itemIndex );
				// Switching between cost and max is re-evaluated only when the cost value changes.
				if( m_cacheCost != cost )
				{
					m_cacheCost = cost;

					// Below the item's maxCount the cost is shown and the max sprite hidden; at or
					// above it, only the max sprite is visible.
					if(  Globals.g_pGameManager.GetItemCount( GameDefines.g_itemInfoList.list[m_itemIndex].type ) < 
					     GameDefines.g_itemInfoList.list[m_itemIndex].maxCount )
					{
						wstr = string.Format( "{0:D}", m_cacheCost );
						m_pCoinNumText.SetText( wstr );

						m_pCoinNumText.SetAlpha( 1.0f );
						m_pMax.SetAlpha( 0.0f );
					}
					else
					{
						m_pCoinNumText.SetAlpha( 0.0f );
						m_pMax.SetAlpha( 1.0f );
					}
				}
			}
		}
	}
}

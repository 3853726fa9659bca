/*
 * Builds and lays out the credits panel of the about screen: credit and legal text lines, a logo
 * sprite, social link buttons and a further link button. Create spawns every engine object it
 * needs only if its slot is still null and then fills the texts from creditsString. UpdateMatrix
 * then places each object by combining a local offset with the panel matrix, which itself follows
 * the parent. TouchBtnPressed matches a pressed button by reference, then shows a dialog, logs an
 * event and plays a sound. Dispose hands every spawned object back to MelbeTor.Engine, so Create
 * must run before the other methods have anything to act on.
 */
using Sce.PlayStation.Core;
using GarnoLio;

namespace TractorTrails
{
	public class AboutCenterPanel : UIPanel
	{
		protected GameObjectSprite		m_pSelratorLogo;
		protected GameObjectSpriteBtn	m_pFacebookButton;
		protected GameObjectSpriteBtn	m_pTwitterButton;
		protected GameObjectSpriteBtn	m_pTelrebexButton;
		/// <summary>
		/// One text object per AboutTextType value, indexed by that value cast to int; every slot
		/// stays null until Create spawns it, and the FollowUs slot stays null on systems that
		/// cannot launch a browser.
		/// </summary>
		protected GameObjectText[]		m_pText = new GameObjectText[(int)(AboutTextType.Max)];

		/// <summary>
		/// Read in Create as creditsString[i] for every i below AboutTextType.Max except Version,
		/// so the order of these entries must follow the AboutTextType values and the array must
		/// hold at least Max entries or that loop throws an index error.
		/// </summary>
		public static string[] creditsString = new string[]
		{
			"v0.0.0",
			"Concept, Code & Design",
			"Sam Porter",
			"Graphics & Design",
			"Alex Morgan",
			"\x00A92012 Telrebex Technologies Ltd.",
			"Special thanks for feedback, testing & ideas",
			"Jordan, Chris, Dana, Eli, Fern & Hana",
			"Legals",
			"\x00A92012 Telrebex Technologies Ltd. Additional legals TBA",
			"Music & SFX",
			"Jordan Reed",
			"This line to be used for additional legals",
			"Follow Us",
			"More Games"
		};

		/// <summary>
		/// Only clears the slots; nothing is spawned here, so the panel holds no engine objects
		/// until Create is called.
		/// </summary>
		public AboutCenterPanel()
		{
			for(int i = 0; i < (int)(AboutTextType.Max); i++)
			{
				m_pText[i]	= null;
			}
			
			m_pSelratorLogo = null;

			m_pFacebookButton = null;

			m_pTwitterButton = null;

			m_pTelrebexButton = null;

			m_pSelratorLogo = null;
		}

		/// <summary>
		/// Each object is destroyed through MelbeTor.Engine and its field nulled, so a second
		/// Dispose finds only nulls and does nothing; base.Dispose runs last, after the children
		/// are gone.
		/// </summary>
		public override void Dispose()
		{
			for(int i = 0; i < (int)(AboutTextType.Max); i++)
			{
				if(m_pText[i] != null)
				{
					MelbeTor.Engine.ObjectDestroy(m_pText[i]);
					m_pText[i] = null;
				}
			}

			if(m_pSelratorLogo != null)
			{
				MelbeTor.Engine.ObjectDestroy(m_pSelratorLogo);
				m_pSelratorLogo = null;
			}

			if(m_pFacebookButton != null)
			{
				MelbeTor.Engine.ObjectDestroy(m_pFacebookButton);
				m_pFacebookButton = null;
			}

			if(m_pTwitterButton != null)
			{
				MelbeTor.Engine.ObjectDestroy(m_pTwitterButton);
				m_pTwitterButton = null;
			}

			if(m_pTelrebexButton != null)
			{
				MelbeTor.Engine.ObjectDestroy(m_pTelrebexButton);
				m_pTelrebexButton = null;
			}

			base.Dispose();
		}

		/// <summary>
		/// Every spawn sits behind a null check, so calling Create again keeps the existing objects
		/// and only sets their text again instead of spawning duplicates.
		/// </summary>
		public override void Create()
		{
			///init texts
			DataTexture	pTexture = Globals.g_pAsset.GetTexture((int)(AssetDefines.Texture.UIFont));

			// Shared RGBA colour (1, 0.85, 0.2, 1) given to the heading lines (CodeDesc, ArtDesc,
			// Thanks, People2, AudioDesc, FollowUs); the other lines keep the default colour of
			// the text object.
			OEColor4	tempColor = new OEColor4();
			tempColor.Set(1.0f, 0.85f, 0.2f, 1.0f);
		
			// Right-justified so that UpdateMatrix can anchor the version string at its right end,
			// close to the parent's right edge.
			if(m_pText[(int)(AboutTextType.Version)] == null)
			{
				m_pText[(int)(AboutTextType.Version)] = MelbeTor.Engine.ObjectSpawnText(pTexture, eObjectCategory.UI, GameDefines.LAYER_UI_MID2);
				m_pText[(int)(AboutTextType.Version)].SetJustification(eTextJustifyType.Right);
				GameUtils.ApplyGameObjectTextToScaleFactor(m_pText[(int)(AboutTextType.Version)], 0.75f);
			}

			// Headings use the shared colour and a 0.75 scale; the name lines below them use a 1.0
			// scale, which keeps the two kinds of line apart.
			if(m_pText[(int)(AboutTextType.CodeDesc)] == null)
			{
				m_pText[(int)(AboutTextType.CodeDesc)] = MelbeTor.Engine.ObjectSpawnText(pTexture, eObjectCategory.UI, GameDefines.LAYER_UI_MID2);
				m_pText[(int)(AboutTextType.CodeDesc)].SetJustification(eTextJustifyType.Left);
				m_pText[(int)(AboutTextType.CodeDesc)].SetColor(tempColor);
				GameUtils.ApplyGameObjectTextToScaleFactor(m_pText[(int)(AboutTextType.CodeDesc)], 0.75f);
			}
		
			if(m_pText[(int)(AboutTextType.Code)] == null)
			{
				m_pText[(int)(AboutTextType.Code)] = MelbeTor.Engine.ObjectSpawnText(pTexture, eObjectCategory.UI, GameDefines.LAYER_UI_MID2);
				m_pText[(int)(AboutTextType.Code)].SetJustification(eTextJustifyType.Left);
				GameUtils.ApplyGameObjectTextToScaleFactor(m_pText[(int)(AboutTextType.Code)], 1.0f);
			}

			if(m_pText[(int)(AboutTextType.ArtDesc)] == null)
			{
				m_pText[(int)(AboutTextType.ArtDesc)] = MelbeTor.Engine.ObjectSpawnText(pTexture, eObjectCategory.UI, GameDefines.LAYER_UI_MID2);
				m_pText[(int)(AboutTextType.ArtDesc)].SetJustification(eTextJustifyType.Left);
				m_pText[(int)(AboutTextType.ArtDesc)].SetColor(tempColor);
				GameUtils.ApplyGameObjectTextToScaleFactor(m_pText[(int)(AboutTextType.ArtDesc)], 0.75f);
			}

			if(m_pText[(int)(AboutTextType.Art)] == null)
			{
				m_pText[(int)(AboutTextType.Art)] = MelbeTor.Engine.ObjectSpawnText(pTexture, eObjectCategory.UI, GameDefines.LAYER_UI_MID2);
				m_pText[(int)(AboutTextType.Art)].SetJustification(eTextJustifyType.Left);
				GameUtils.ApplyGameObjectTextToScaleFactor(m_pText[(int)(AboutTextType.Art)], 1.0f);
			}

			if(m_pText[(int)(AboutTextType.Thanks)] == null)
			{
				m_pText[(int)(AboutTextType.Thanks)] = MelbeTor.Engine.ObjectSpawnText(pTexture, eObjectCategory.UI, GameDefines.LAYER_UI_MID2);
				m_pText[(int)(AboutTextType.Thanks)].SetJustification(eTextJustifyType.Left);
				m_pText[(int)(AboutTextType.Thanks)].SetColor(tempColor);
				GameUtils.ApplyGameObjectTextToScaleFactor(m_pText[(int)(AboutTextType.Thanks)], 0.75f);
			}

			if(m_pText[(int)(AboutTextType.People1)] == null)
			{
				m_pText[(int)(AboutTextType.People1)] = MelbeTor.Engine.ObjectSpawnText(pTexture, eObjectCategory.UI, GameDefines.LAYER_UI_MID2);
				m_pText[(int)(AboutTextType.People1)].SetJustification(eTextJustifyType.Left);
				GameUtils.ApplyGameObjectTextToScaleFactor(m_pText[(int)(AboutTextType.People1)], 1.0f);
			}

			if(m_pText[(int)(AboutTextType.People2)] == null)
			{
				m_pText[(int)(AboutTextType.People2)] = MelbeTor.Engine.ObjectSpawnText(pTexture, eObjectCategory.UI, GameDefines.LAYER_UI_MID2);
				m_pText[(int)(AboutTextType.People2)].SetJustification(eTextJustifyType.Left);
				m_pText[(int)(AboutTextType.People2)].SetColor(tempColor);
				GameUtils.ApplyGameObjectTextToScaleFactor(m_pText[(int)(AboutTextType.People2)], 0.75f);
			}

			if(m_pText[(int)(AboutTextType.People3)] == null)
			{
				m_pText[(int)(AboutTextType.People3)] = MelbeTor.Engine.ObjectSpawnText(pTexture, eObjectCategory.UI, GameDefines.LAYER_UI_MID2);
				m_pText[(int)(AboutTextType.People3)].SetJustification(eTextJustifyType.Left);
				GameUtils.ApplyGameObjectTextToScaleFactor(m_pText[(int)(AboutTextType.People3)], 1.0f);
			}

			if(m_pText[(int)(AboutTextType.AudioDesc)] == null)
			{
				m_pText[(int)(AboutTextType.AudioDesc)] = MelbeTor.Engine.ObjectSpawnText(pTexture, eObjectCategory.UI, GameDefines.LAYER_UI_MID2);
				m_pText[(int)(AboutTextType.AudioDesc)].SetJustification(eTextJustifyType.Left);
				m_pText[(int)(AboutTextType.AudioDesc)].SetColor(tempColor);
				GameUtils.ApplyGameObjectTextToScaleFactor(m_pText[(int)(AboutTextType.AudioDesc)], 0.75f);
			}

			if(m_pText[(int)(AboutTextType.Audio)] == null)
			{
				m_pText[(int)(AboutTextType.Audio)] = MelbeTor.Engine.ObjectSpawnText(pTexture, eObjectCategory.UI, GameDefines.LAYER_UI_MID2);
				m_pText[(int)(AboutTextType.Audio)].SetJustification(eTextJustifyType.Left);
				GameUtils.ApplyGameObjectTextToScaleFactor(m_pText[(int)(AboutTextType.Audio)], 1.0f);
			}

			if(m_pText[(int)(AboutTextType.People4)] == null)
			{
				m_pText[(int)(AboutTextType.People4)] = MelbeTor.Engine.ObjectSpawnText(pTexture, eObjectCategory.UI, GameDefines.LAYER_UI_MID2);
				m_pText[(int)(AboutTextType.People4)].SetJustification(eTextJustifyType.Left);
				GameUtils.ApplyGameObjectTextToScaleFactor(m_pText[(int)(AboutTextType.People4)], 1.0f);
			}

			// If there's a browser enabled for this platform spawn some text
			System		pSystem = Globals.g_pGameManager.GetSystem();

			// When the system is missing or cannot launch a browser, the FollowUs text and both
			// social buttons are never spawned; UpdateMatrix and TouchBtnPressed then skip them
			// through their null checks.
			if(pSystem != null && pSystem.CanLaunchBrowser())
			{
				if(m_pText[(int)(AboutTextType.FollowUs)] == null)
				{
					m_pText[(int)(AboutTextType.FollowUs)] = MelbeTor.Engine.ObjectSpawnText(pTexture, eObjectCategory.UI, GameDefines.LAYER_UI_MID2);
					m_pText[(int)(AboutTextType.FollowUs)].SetJustification(eTextJustifyType.Centre);
					m_pText[(int)(AboutTextType.FollowUs)].SetColor(tempColor);
					GameUtils.ApplyGameObjectTextToScaleFactor(m_pText[(int)(AboutTextType.FollowUs)], 0.75f);
				}

				if(m_pFacebookButton == null)
				{
					// Spawned with no texture, then given normal and pressed regions from the
					// UIFrontendA texture; auto sizing to the region is turned off so that the
					// scale-factor helper sets the size from the normal region.
					m_pFacebookButton = MelbeTor.Engine.ObjectSpawnSpriteBtn(null, eObjectCategory.UI, GameDefines.LAYER_UI_MID1, 0, null, 0);
					m_pFacebookButton.SetNormalTexture(Globals.g_pAsset.GetTexture((int)(AssetDefines.Texture.UIFrontendA)), (int)AssetDefines.UIFrontendA_TextureRegion.Facebook);
					m_pFacebookButton.SetSelectedTexture(Globals.g_pAsset.GetTexture((int)(AssetDefines.Texture.UIFrontendA)), (int)AssetDefines.UIFrontendA_TextureRegion.FacebookPushed);
					m_pFacebookButton.SetAutoSizeToRegion(false);

					GameUtils.ApplyGameObjectSpriteToScaleFactor(m_pFacebookButton, (int)AssetDefines.UIFrontendA_TextureRegion.Facebook, 1.0f);
				}

				if(m_pTwitterButton == null)
				{
					m_pTwitterButton = MelbeTor.Engine.ObjectSpawnSpriteBtn(null, eObjectCategory.UI, GameDefines.LAYER_UI_MID1, 0, null, 0);
					m_pTwitterButton.SetNormalTexture(Globals.g_pAsset.GetTexture((int)(AssetDefines.Texture.UIFrontendA)), (int)AssetDefines.UIFrontendA_TextureRegion.Twitter);
					m_pTwitterButton.SetSelectedTexture(Globals.g_pAsset.GetTexture((int)(AssetDefines.Texture.UIFrontendA)), (int)AssetDefines.UIFrontendA_TextureRegion.TwitterPushed);
					m_pTwitterButton.SetAutoSizeToRegion(false);

					GameUtils.ApplyGameObjectSpriteToScaleFactor(m_pTwitterButton, (int)AssetDefines.UIFrontendA_TextureRegion.Twitter, 1.0f);
				}
			}

			// Spawned whatever the browser check gave, so this text and the m_pTelrebexButton
			// button are present on every system.
			if(m_pText[(int)(AboutTextType.MoreGames)] == null)
			{
				m_pText[(int)(AboutTextType.MoreGames)] = MelbeTor.Engine.ObjectSpawnText(pTexture, eObjectCategory.UI, GameDefines.LAYER_UI_MID2);
				m_pText[(int)(AboutTextType.MoreGames)].SetJustification(eTextJustifyType.Centre);
				GameUtils.ApplyGameObjectTextToScaleFactor(m_pText[(int)(AboutTextType.MoreGames)], 0.75f);
			}

			if(m_pTelrebexButton == null)
			{
				m_pTelrebexButton = MelbeTor.Engine.ObjectSpawnSpriteBtn(null, eObjectCategory.UI, GameDefines.LAYER_UI_MID1, 0, null, 0);
				m_pTelrebexButton.SetNormalTexture(Globals.g_pAsset.GetTexture((int)(AssetDefines.Texture.UIFrontendA)), (int)AssetDefines.UIFrontendA_TextureRegion.Telrebex);
				m_pTelrebexButton.SetSelectedTexture(Globals.g_pAsset.GetTexture((int)(AssetDefines.Texture.UIFrontendA)), (int)AssetDefines.UIFrontendA_TextureRegion.TelrebexPushed);
				m_pTelrebexButton.SetApplyHalfTexelFix(true);
				m_pTelrebexButton.SetAutoSizeToRegion(false);

				GameUtils.ApplyGameObjectSpriteToScaleFactor(m_pTelrebexButton, (int)AssetDefines.UIFrontendA_TextureRegion.Telrebex, 1.0f);
			}

			if(m_pSelratorLogo == null)
			{
				// The logo is a plain sprite and not a button, so presses on it never reach
				// TouchBtnPressed.
				m_pSelratorLogo = MelbeTor.Engine.ObjectSpawnSprite(Globals.g_pAsset.GetTexture((int)AssetDefines.Texture.UIFrontendA), eObjectCategory.UI, GameDefines.LAYER_UI_MID1, 0);
				m_pSelratorLogo.SetDisplayedRegion((int)AssetDefines.UIFrontendA_TextureRegion.Logo, true);
				m_pSelratorLogo.SetApplyHalfTexelFix(true);

				GameUtils.ApplyGameObjectSpriteToScaleFactor(m_pSelratorLogo, (int)AssetDefines.UIFrontendA_TextureRegion.Logo, 1.0f);
			}

			// Now scroll through the strings for the credits and legal text
			for(int i = 0; i < (int)(AboutTextType.Max); i++)
			{
				// Skip the versiom
				if(i != (int)AboutTextType.Version)
				{
					// Slots left null, such as FollowUs on a system without a browser, are
					// skipped, so their strings are never applied.
					if(m_pText[i] != null)
					{
						// Each string goes through GameUtils.MLT before display; Version is
						// skipped in this loop and given its own text after it.
						m_pText[i].SetText(GameUtils.MLT(creditsString[i]));
					}
				}
			}

			if(m_pText[(int)(AboutTextType.Version)] != null)
			{
				// The displayed version comes from this literal and not from creditsString, since
				// the loop above skips the Version slot.
				string temptemp = string.Format("v1.01");
				m_pText[(int)(AboutTextType.Version)].SetText(temptemp);
			}
		}

		/// <summary>
		/// Sets the panel matrix from the parent, then gives each child an offset in units scaled
		/// by GetScreenScaleFactor. The credit lines form a chain in which each y is taken down
		/// from the one before, so the order of these blocks matters.
		/// </summary>
		public override void UpdateMatrix()
		{
			OEConfig pConfig = MelbeTor.Config;
			OE_ASSERT(pConfig != null);

			float screenScaleFactor = GameUtils.GetScreenScaleFactor();
			// Without a parent there is no size to lay out against, so nothing is placed and m_mat
			// keeps its last value.
			if(m_pParent == null)
			{
				return;
			}
		
			OEVector3	emptypos = new OEVector3();
			emptypos.Set(0.0f, 0.0f, 0.0f);
			
			// Steps between lines: 14 units (jumpLarge) from a heading to its name line and 28
			// units (jumpSmall) before each new heading, both multiplied by the screen scale
			// factor.
			float		jumpLarge = 14*screenScaleFactor;
			float		jumpSmall = 28*screenScaleFactor;

			OEMatrix43		tmpMat = new OEMatrix43(true);

			if(m_pParent != null)
			{
				OEMaths.Matrix43_SetPosition(ref tmpMat, emptypos);
				// A zero offset, so the panel takes the parent's matrix; each child below combines
				// its own offset with this m_mat.
				Utils.Matrix43_MultMatrix43(ref m_mat, tmpMat, m_pParent.GetMatrix());
			}

			// Update the Selrator logo
			if(m_pSelratorLogo != null)
			{
				// Logo anchored from the top-right of the parent: with a scale factor of 1 it sits
				// at (width - 128, height - 72).
				emptypos.x = m_pParent.GetWidth() - 128*screenScaleFactor;
				emptypos.y = m_pParent.GetHeight() - 72*screenScaleFactor;

				OEMaths.Matrix43_SetPosition(ref tmpMat, emptypos);
				Utils.Matrix43_MultMatrix43(m_pSelratorLogo, tmpMat, m_mat);
			}

			// Update the version number
			if(m_pText[(int)(AboutTextType.Version)] != null)
			{
				// With a scale factor of 1 this gives x = width - 4 and y = height - 20; this y is
				// where the credits chain below starts.
				emptypos.x = m_pParent.GetWidth() - (64*screenScaleFactor*0.0625f);
				emptypos.y = m_pParent.GetHeight() - (20*screenScaleFactor);
				
				OEMaths.Matrix43_SetPosition(ref tmpMat, emptypos);
				Utils.Matrix43_MultMatrix43(m_pText[(int)AboutTextType.Version], tmpMat, m_mat);
			}

			// Update first block of text
			if(m_pText[(int)(AboutTextType.CodeDesc)] != null)
			{
				// x is set only here, so the later lines share this left margin of 2.5% of the
				// parent width; if CodeDesc is null they keep the x of whichever earlier block ran
				// last.
				emptypos.x = m_pParent.GetWidth() * 0.025f;
				// With a scale factor of 1 and parent height H, the lines fall at H-48 (CodeDesc),
				// H-62, H-90, H-104, H-132, H-146, H-174, H-188, H-216, H-230 and H-244 (People4).
				// A null line skips its step and lifts every line below it.
				emptypos.y -= jumpSmall;
				
				OEMaths.Matrix43_SetPosition(ref tmpMat, emptypos);
				Utils.Matrix43_MultMatrix43(m_pText[(int)AboutTextType.CodeDesc], tmpMat, m_mat);
			}

			if(m_pText[(int)(AboutTextType.Code)] != null)
			{
				emptypos.y -= jumpLarge;
				
				OEMaths.Matrix43_SetPosition(ref tmpMat, emptypos);
				Utils.Matrix43_MultMatrix43(m_pText[(int)AboutTextType.Code], tmpMat, m_mat);
			}

			if(m_pText[(int)(AboutTextType.ArtDesc)] != null)
			{
				emptypos.y -= jumpSmall;
				
				OEMaths.Matrix43_SetPosition(ref tmpMat, emptypos);
				Utils.Matrix43_MultMatrix43(m_pText[(int)AboutTextType.ArtDesc], tmpMat, m_mat);
			}

			if(m_pText[(int)(AboutTextType.Art)] != null)
			{
				emptypos.y -= jumpLarge;
				
				OEMaths.Matrix43_SetPosition(ref tmpMat, emptypos);
				Utils.Matrix43_MultMatrix43(m_pText[(int)AboutTextType.Art], tmpMat, m_mat);
			}

			if(m_pText[(int)(AboutTextType.Thanks)] != null)
			{
				emptypos.y -= jumpSmall;
				
				OEMaths.Matrix43_SetPosition(ref tmpMat, emptypos);
				Utils.Matrix43_MultMatrix43(m_pText[(int)AboutTextType.Thanks], tmpMat, m_mat);
			}

			if(m_pText[(int)(AboutTextType.People1)] != null)
			{
				emptypos.y -= jumpLarge;
				
				OEMaths.Matrix43_SetPosition(ref tmpMat, emptypos);
				Utils.Matrix43_MultMatrix43(m_pText[(int)AboutTextType.People1], tmpMat, m_mat);
			}

			if(m_pText[(int)(AboutTextType.People2)] != null)
			{
				emptypos.y -= jumpSmall;
				
				OEMaths.Matrix43_SetPosition(ref tmpMat, emptypos);
				Utils.Matrix43_MultMatrix43(m_pText[(int)AboutTextType.People2], tmpMat, m_mat);
			}

			if(m_pText[(int)(AboutTextType.People3)] != null)
			{
				emptypos.y -= jumpLarge;
				
				OEMaths.Matrix43_SetPosition(ref tmpMat, emptypos);
				Utils.Matrix43_MultMatrix43(m_pText[(int)AboutTextType.People3], tmpMat, m_mat);
			}

			if(m_pText[(int)(AboutTextType.AudioDesc)] != null)
			{
				emptypos.y -= jumpSmall;
				
				OEMaths.Matrix43_SetPosition(ref tmpMat, emptypos);
				Utils.Matrix43_MultMatrix43(m_pText[(int)AboutTextType.AudioDesc], tmpMat, m_mat);
			}

			if(m_pText[(int)(AboutTextType.Audio)] != null)
			{
				emptypos.y -= jumpLarge;
				
				OEMaths.Matrix43_SetPosition(ref tmpMat, emptypos);
				Utils.Matrix43_MultMatrix43(m_pText[(int)AboutTextType.Audio], tmpMat, m_mat);
			}

			// Update origin link
			if(m_pText[(int)(AboutTextType.People4)] != null)
			{
				// Takes the small 14-unit step from Audio, so People4 reads as a second name line
				// under the audio heading.
				emptypos.y -= jumpLarge;
				
				OEMaths.Matrix43_SetPosition(ref tmpMat, emptypos);
				Utils.Matrix43_MultMatrix43(m_pText[(int)AboutTextType.People4], tmpMat, m_mat);
			}

			OEVector3 tempPos = new OEVector3();

			// Update social media links
			emptypos.x = m_pParent.GetWidth() * 0.5f;
			// The social row sits near the bottom of the panel: y = 28 × 1.25 = 35 units at a
			// scale factor of 1, with x centred on the parent width.
			emptypos.y = jumpSmall * 1.25f;

			tempPos = emptypos;

			if(m_pText[(int)(AboutTextType.FollowUs)] != null)
			{
				OEMaths.Matrix43_SetPosition(ref tmpMat, tempPos);
				Utils.Matrix43_MultMatrix43(m_pText[(int)AboutTextType.FollowUs], tmpMat, m_mat);

			}

			if(m_pTwitterButton != null)
			{
				// Twitter goes 80 scaled units left of centre.
				tempPos.x -= (80.0f * screenScaleFactor);

				OEMaths.Matrix43_SetPosition(ref tmpMat, tempPos);
				Utils.Matrix43_MultMatrix43(m_pTwitterButton, tmpMat, m_mat);
			}

			if(m_pFacebookButton != null)
			{
				// The offset adds to tempPos, which Twitter has already moved, so Facebook lands
				// 80 units right of centre; if Twitter is null it lands 160 units right of centre.
				tempPos.x += (160.0f * screenScaleFactor);

				OEMaths.Matrix43_SetPosition(ref tmpMat, tempPos);
				Utils.Matrix43_MultMatrix43(m_pFacebookButton, tmpMat, m_mat);
			}

			// Update more games
			if(m_pText[(int)(AboutTextType.MoreGames)] != null)
			{
				// Both x and y are set again here, so the social row above has no effect on this
				// position: centred, and 7 units up at a scale factor of 1.
				emptypos.x = m_pParent.GetWidth() * 0.5f;
				emptypos.y = jumpLarge * 0.5f;

				OEMaths.Matrix43_SetPosition(ref tmpMat, emptypos);
				Utils.Matrix43_MultMatrix43(m_pText[(int)AboutTextType.MoreGames], tmpMat, m_mat);

			}

			// Update telrebex logo
			if(m_pTelrebexButton != null)
			{
				// Placed at the same height as the social row (35 units at a scale factor of 1),
				// 44 scaled units in from the parent's right edge.
				emptypos.x = m_pParent.GetWidth() - (44.0f * screenScaleFactor);
				emptypos.y = jumpSmall * 1.25f;

				OEMaths.Matrix43_SetPosition(ref tmpMat, emptypos);
				Utils.Matrix43_MultMatrix43(m_pTelrebexButton, tmpMat, m_mat);
			}
		}

		/// <summary>
		/// Gets every button press that its screen forwards, including presses meant for other
		/// panels; a button that matches none of the three fields falls through all the branches
		/// and is ignored.
		/// </summary>
		public override void TouchBtnPressed(GameObjectSpriteBtn pBtn)
		{
			// Matched by reference, so only the exact button objects spawned in Create trigger
			// these branches.
			if(pBtn == m_pTwitterButton)
			{
				// Show twitter dialog and log
				DialogManager		pDialog = Globals.g_pGameManager.GetDialogManager();
				if(pDialog != null)
				{
					pDialog.Show(DialogID.LaunchBrowserTwitter, 0.0f, false);
				}

				// Log to omniture
				LogisticManager		pLog = Globals.g_pGameManager.GetLogisticManager();
				if(pLog != null)
				{
					// Each branch logs under AboutUI with its own label (TWITTER, FACEBOOK or
					// TELREBEX), which keeps the three links apart in the logged events.
					pLog.LogEventParam((int)LogisticType.AboutUI, "PRESS", "TWITTER");
				}

				// Play a sound
				CommonSoundManager		pSfx = Globals.g_pGameManager.GetCommonSoundManager();
				if(pSfx != null)
				{
					pSfx.Play(CommonSoundType.UIButton);
				}
			}
			else if(pBtn == m_pFacebookButton)
			{
				// Show Facebook dialog and log
				DialogManager		pDialog = Globals.g_pGameManager.GetDialogManager();
				if(pDialog != null)
				{
					pDialog.Show(DialogID.LaunchBrowserFacebook, 0.0f, false);
				}

				// Log to omniture
				LogisticManager		pLog = Globals.g_pGameManager.GetLogisticManager();
				if(pLog != null)
				{
					pLog.LogEventParam((int)LogisticType.AboutUI, "PRESS", "FACEBOOK");
				}

				// Play a sound
				CommonSoundManager		pSfx = Globals.g_pGameManager.GetCommonSoundManager();
				if(pSfx != null)
				{
					pSfx.Play(CommonSoundType.UIButton);
				}
			}
			else if(pBtn == m_pTelrebexButton)
			{
				// Show telrebex dialog and log
				DialogManager		pDialog = Globals.g_pGameManager.GetDialogManager();
				if(pDialog != null)
				{
					pDialog.Show(DialogID.LaunchBrowserTelrebex, 0.0f, false);
				}

				// Log to omniture
				LogisticManager		pLog = Globals.g_pGameManager.GetLogisticManager();
				if(pLog != null)
				{
					pLog.LogEventParam((int)LogisticType.AboutUI, "PRESS", "TELREBEX");
				}

				// Play a sound
				CommonSoundManager		pSfx = Globals.g_pGameManager.GetCommonSoundManager();
				if(pSfx != null)
				{
					pSfx.Play(CommonSoundType.UIButton);
				}
			}
		}
	}
}

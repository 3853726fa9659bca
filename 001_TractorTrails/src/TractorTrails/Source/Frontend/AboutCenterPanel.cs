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
		protected GameObjectText[]		m_pText = new GameObjectText[(int)(TextID.NumText)];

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

		public AboutCenterPanel()
		{
			for(int i = 0; i < (int)(TextID.NumText); i++)
			{
				m_pText[i]	= null;
			}
			
			m_pSelratorLogo = null;

			m_pFacebookButton = null;

			m_pTwitterButton = null;

			m_pTelrebexButton = null;

			m_pSelratorLogo = null;
		}

		public override void Dispose()
		{
			for(int i = 0; i < (int)(TextID.NumText); i++)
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

		public override void Create()
		{
			///init texts
			DataTexture	pTexture = Globals.g_pAsset.GetTexture((int)(DataResource.Font));

			OEColor4	tempColor = new OEColor4();
			tempColor.Set(1.0f, 0.85f, 0.2f, 1.0f);
		
			if(m_pText[(int)(TextID.Version)] == null)
			{
				m_pText[(int)(TextID.Version)] = MelbeTor.Engine.ObjectSpawnText(pTexture, eObjectCategory.UI, (int)Sorting.MsgTextSpr0);
				m_pText[(int)(TextID.Version)].SetJustification(eTextJustifyType.Right);
				GameUtils.ApplyGameObjectTextToScaleFactor(m_pText[(int)(TextID.Version)], 0.75f);
			}

			if(m_pText[(int)(TextID.ConceptCode)] == null)
			{
				m_pText[(int)(TextID.ConceptCode)] = MelbeTor.Engine.ObjectSpawnText(pTexture, eObjectCategory.UI, (int)Sorting.MsgTextSpr0);
				m_pText[(int)(TextID.ConceptCode)].SetJustification(eTextJustifyType.Left);
				m_pText[(int)(TextID.ConceptCode)].SetColor(tempColor);
				GameUtils.ApplyGameObjectTextToScaleFactor(m_pText[(int)(TextID.ConceptCode)], 0.75f);
			}
		
			if(m_pText[(int)(TextID.Raz)] == null)
			{
				m_pText[(int)(TextID.Raz)] = MelbeTor.Engine.ObjectSpawnText(pTexture, eObjectCategory.UI, (int)Sorting.MsgTextSpr0);
				m_pText[(int)(TextID.Raz)].SetJustification(eTextJustifyType.Left);
				GameUtils.ApplyGameObjectTextToScaleFactor(m_pText[(int)(TextID.Raz)], 1.0f);
			}

			if(m_pText[(int)(TextID.GraphicsDesign)] == null)
			{
				m_pText[(int)(TextID.GraphicsDesign)] = MelbeTor.Engine.ObjectSpawnText(pTexture, eObjectCategory.UI, (int)Sorting.MsgTextSpr0);
				m_pText[(int)(TextID.GraphicsDesign)].SetJustification(eTextJustifyType.Left);
				m_pText[(int)(TextID.GraphicsDesign)].SetColor(tempColor);
				GameUtils.ApplyGameObjectTextToScaleFactor(m_pText[(int)(TextID.GraphicsDesign)], 0.75f);
			}

			if(m_pText[(int)(TextID.Laurence)] == null)
			{
				m_pText[(int)(TextID.Laurence)] = MelbeTor.Engine.ObjectSpawnText(pTexture, eObjectCategory.UI, (int)Sorting.MsgTextSpr0);
				m_pText[(int)(TextID.Laurence)].SetJustification(eTextJustifyType.Left);
				GameUtils.ApplyGameObjectTextToScaleFactor(m_pText[(int)(TextID.Laurence)], 1.0f);
			}

			if(m_pText[(int)(TextID.TelrebexLegals)] == null)
			{
				m_pText[(int)(TextID.TelrebexLegals)] = MelbeTor.Engine.ObjectSpawnText(pTexture, eObjectCategory.UI, (int)Sorting.MsgTextSpr0);
				m_pText[(int)(TextID.TelrebexLegals)].SetJustification(eTextJustifyType.Left);
				m_pText[(int)(TextID.TelrebexLegals)].SetColor(tempColor);
				GameUtils.ApplyGameObjectTextToScaleFactor(m_pText[(int)(TextID.TelrebexLegals)], 0.75f);
			}

			if(m_pText[(int)(TextID.Legals)] == null)
			{
				m_pText[(int)(TextID.Legals)] = MelbeTor.Engine.ObjectSpawnText(pTexture, eObjectCategory.UI, (int)Sorting.MsgTextSpr0);
				m_pText[(int)(TextID.Legals)].SetJustification(eTextJustifyType.Left);
				GameUtils.ApplyGameObjectTextToScaleFactor(m_pText[(int)(TextID.Legals)], 1.0f);
			}

			if(m_pText[(int)(TextID.OriginOpen)] == null)
			{
				m_pText[(int)(TextID.OriginOpen)] = MelbeTor.Engine.ObjectSpawnText(pTexture, eObjectCategory.UI, (int)Sorting.MsgTextSpr0);
				m_pText[(int)(TextID.OriginOpen)].SetJustification(eTextJustifyType.Left);
				m_pText[(int)(TextID.OriginOpen)].SetColor(tempColor);
				GameUtils.ApplyGameObjectTextToScaleFactor(m_pText[(int)(TextID.OriginOpen)], 0.75f);
			}

			if(m_pText[(int)(TextID.OriginName)] == null)
			{
				m_pText[(int)(TextID.OriginName)] = MelbeTor.Engine.ObjectSpawnText(pTexture, eObjectCategory.UI, (int)Sorting.MsgTextSpr0);
				m_pText[(int)(TextID.OriginName)].SetJustification(eTextJustifyType.Left);
				GameUtils.ApplyGameObjectTextToScaleFactor(m_pText[(int)(TextID.OriginName)], 1.0f);
			}

			if(m_pText[(int)(TextID.Music)] == null)
			{
				m_pText[(int)(TextID.Music)] = MelbeTor.Engine.ObjectSpawnText(pTexture, eObjectCategory.UI, (int)Sorting.MsgTextSpr0);
				m_pText[(int)(TextID.Music)].SetJustification(eTextJustifyType.Left);
				m_pText[(int)(TextID.Music)].SetColor(tempColor);
				GameUtils.ApplyGameObjectTextToScaleFactor(m_pText[(int)(TextID.Music)], 0.75f);
			}

			if(m_pText[(int)(TextID.Paul)] == null)
			{
				m_pText[(int)(TextID.Paul)] = MelbeTor.Engine.ObjectSpawnText(pTexture, eObjectCategory.UI, (int)Sorting.MsgTextSpr0);
				m_pText[(int)(TextID.Paul)].SetJustification(eTextJustifyType.Left);
				GameUtils.ApplyGameObjectTextToScaleFactor(m_pText[(int)(TextID.Paul)], 1.0f);
			}

			if(m_pText[(int)(TextID.TelrebexSite)] == null)
			{
				m_pText[(int)(TextID.TelrebexSite)] = MelbeTor.Engine.ObjectSpawnText(pTexture, eObjectCategory.UI, (int)Sorting.MsgTextSpr0);
				m_pText[(int)(TextID.TelrebexSite)].SetJustification(eTextJustifyType.Left);
				GameUtils.ApplyGameObjectTextToScaleFactor(m_pText[(int)(TextID.TelrebexSite)], 1.0f);
			}

			// If there's a browser enabled for this platform spawn some text
			System		pSystem = Globals.g_pGameManager.GetSystem();

			if(pSystem != null && pSystem.CanLaunchBrowser())
			{
				if(m_pText[(int)(TextID.Battle)] == null)
				{
					m_pText[(int)(TextID.Battle)] = MelbeTor.Engine.ObjectSpawnText(pTexture, eObjectCategory.UI, (int)Sorting.MsgTextSpr0);
					m_pText[(int)(TextID.Battle)].SetJustification(eTextJustifyType.Centre);
					m_pText[(int)(TextID.Battle)].SetColor(tempColor);
					GameUtils.ApplyGameObjectTextToScaleFactor(m_pText[(int)(TextID.Battle)], 0.75f);
				}

				if(m_pFacebookButton == null)
				{
					m_pFacebookButton = MelbeTor.Engine.ObjectSpawnSpriteBtn(null, eObjectCategory.UI, (int)Sorting.MsgSpr0, 0, null, (int)SpecialTouchID.Undefined);
					m_pFacebookButton.SetNormalTexture(Globals.g_pAsset.GetTexture((int)(DataResource.Frontend)), (int)FrontendRegion.SocialMedia_FBB);
					m_pFacebookButton.SetSelectedTexture(Globals.g_pAsset.GetTexture((int)(DataResource.Frontend)), (int)FrontendRegion.SocialMedia_FBB1);
					m_pFacebookButton.SetAutoSizeToRegion(false);

					GameUtils.ApplyGameObjectSpriteToScaleFactor(m_pFacebookButton, (int)FrontendRegion.SocialMedia_FBB, 1.0f);
				}

				if(m_pTwitterButton == null)
				{
					m_pTwitterButton = MelbeTor.Engine.ObjectSpawnSpriteBtn(null, eObjectCategory.UI, (int)Sorting.MsgSpr0, 0, null, (int)SpecialTouchID.Undefined);
					m_pTwitterButton.SetNormalTexture(Globals.g_pAsset.GetTexture((int)(DataResource.Frontend)), (int)FrontendRegion.SocialMedia_TWB);
					m_pTwitterButton.SetSelectedTexture(Globals.g_pAsset.GetTexture((int)(DataResource.Frontend)), (int)FrontendRegion.SocialMedia_TWB1);
					m_pTwitterButton.SetAutoSizeToRegion(false);

					GameUtils.ApplyGameObjectSpriteToScaleFactor(m_pTwitterButton, (int)FrontendRegion.SocialMedia_TWB, 1.0f);
				}
			}

			if(m_pText[(int)(TextID.MoreGames)] == null)
			{
				m_pText[(int)(TextID.MoreGames)] = MelbeTor.Engine.ObjectSpawnText(pTexture, eObjectCategory.UI, (int)Sorting.MsgTextSpr0);
				m_pText[(int)(TextID.MoreGames)].SetJustification(eTextJustifyType.Centre);
				GameUtils.ApplyGameObjectTextToScaleFactor(m_pText[(int)(TextID.MoreGames)], 0.75f);
			}

			if(m_pTelrebexButton == null)
			{
				m_pTelrebexButton = MelbeTor.Engine.ObjectSpawnSpriteBtn(null, eObjectCategory.UI, (int)Sorting.MsgSpr0, 0, null, (int)SpecialTouchID.Undefined);
				m_pTelrebexButton.SetNormalTexture(Globals.g_pAsset.GetTexture((int)(DataResource.Logo)), (int)LogoRegions.Telrebex);
				m_pTelrebexButton.SetSelectedTexture(Globals.g_pAsset.GetTexture((int)(DataResource.Logo)), (int)LogoRegions.Telrebexfx);
				m_pTelrebexButton.SetApplyHalfTexelFix(true);
				m_pTelrebexButton.SetAutoSizeToRegion(false);

				GameUtils.ApplyGameObjectSpriteToScaleFactor(m_pTelrebexButton, (int)LogoRegions.Telrebex, 1.0f);
			}

			if(m_pSelratorLogo == null)
			{
				m_pSelratorLogo = MelbeTor.Engine.ObjectSpawnSprite(Globals.g_pAsset.GetTexture((int)DataResource.Logo), eObjectCategory.UI, (int)Sorting.MsgSpr0, 0);
				m_pSelratorLogo.SetDisplayedRegion((int)LogoRegions.RT, true);
				m_pSelratorLogo.SetApplyHalfTexelFix(true);

				GameUtils.ApplyGameObjectSpriteToScaleFactor(m_pSelratorLogo, (int)LogoRegions.RT, 1.0f);
			}

			// Now scroll through the strings for the credits and legal text
			for(int i = 0; i < (int)(TextID.NumText); i++)
			{
				// Skip the versiom
				if(i != (int)TextID.Version)
				{
					if(m_pText[i] != null)
					{
						m_pText[i].SetText(GameUtils.MLT(creditsString[i]));
					}
				}
			}

			if(m_pText[(int)(TextID.Version)] != null)
			{
				string temptemp = string.Format("v1.01");
				m_pText[(int)(TextID.Version)].SetText(temptemp);
			}
		}

		public override void UpdateMatrix()
		{
			OEConfig pConfig = MelbeTor.Config;
			OE_ASSERT(pConfig != null);

			float screenScaleFactor = GameUtils.GetScreenScaleFactor();
			if(m_pParent == null)
			{
				return;
			}
		
			OEVector3	emptypos = new OEVector3();
			emptypos.Set(0.0f, 0.0f, 0.0f);
			
			float		jumpLarge = (float)(14)*screenScaleFactor;
			float		jumpSmall = (float)(28)*screenScaleFactor;

			OEMatrix43		tmpMat = new OEMatrix43(true);

			if(m_pParent != null)
			{
				OEMaths.Matrix43_SetPosition(ref tmpMat, emptypos);
				Utils.Matrix43_MultMatrix43(ref m_mat, tmpMat, m_pParent.GetMatrix());
			}

			// Update the Selrator logo
			if(m_pSelratorLogo != null)
			{
				emptypos.x = m_pParent.GetWidth() - (float)(128)*screenScaleFactor;
				emptypos.y = m_pParent.GetHeight() - (float)(72)*screenScaleFactor;

				OEMaths.Matrix43_SetPosition(ref tmpMat, emptypos);
				Utils.Matrix43_MultMatrix43(m_pSelratorLogo, tmpMat, m_mat);
			}

			// Update the version number
			if(m_pText[(int)(TextID.Version)] != null)
			{
				emptypos.x = m_pParent.GetWidth() - ((float)(64)*screenScaleFactor*0.0625f);
				emptypos.y = m_pParent.GetHeight() - ((float)(20)*screenScaleFactor);
				
				OEMaths.Matrix43_SetPosition(ref tmpMat, emptypos);
				Utils.Matrix43_MultMatrix43(m_pText[(int)TextID.Version], tmpMat, m_mat);
			}

			// Update first block of text
			if(m_pText[(int)(TextID.ConceptCode)] != null)
			{
				emptypos.x = m_pParent.GetWidth() * 0.025f;
				emptypos.y -= jumpSmall;
				
				OEMaths.Matrix43_SetPosition(ref tmpMat, emptypos);
				Utils.Matrix43_MultMatrix43(m_pText[(int)TextID.ConceptCode], tmpMat, m_mat);
			}

			if(m_pText[(int)(TextID.Raz)] != null)
			{
				emptypos.y -= jumpLarge;
				
				OEMaths.Matrix43_SetPosition(ref tmpMat, emptypos);
				Utils.Matrix43_MultMatrix43(m_pText[(int)TextID.Raz], tmpMat, m_mat);
			}

			if(m_pText[(int)(TextID.GraphicsDesign)] != null)
			{
				emptypos.y -= jumpSmall;
				
				OEMaths.Matrix43_SetPosition(ref tmpMat, emptypos);
				Utils.Matrix43_MultMatrix43(m_pText[(int)TextID.GraphicsDesign], tmpMat, m_mat);
			}

			if(m_pText[(int)(TextID.Laurence)] != null)
			{
				emptypos.y -= jumpLarge;
				
				OEMaths.Matrix43_SetPosition(ref tmpMat, emptypos);
				Utils.Matrix43_MultMatrix43(m_pText[(int)TextID.Laurence], tmpMat, m_mat);
			}

			if(m_pText[(int)(TextID.TelrebexLegals)] != null)
			{
				emptypos.y -= jumpSmall;
				
				OEMaths.Matrix43_SetPosition(ref tmpMat, emptypos);
				Utils.Matrix43_MultMatrix43(m_pText[(int)TextID.TelrebexLegals], tmpMat, m_mat);
			}

			if(m_pText[(int)(TextID.Legals)] != null)
			{
				emptypos.y -= jumpLarge;
				
				OEMaths.Matrix43_SetPosition(ref tmpMat, emptypos);
				Utils.Matrix43_MultMatrix43(m_pText[(int)TextID.Legals], tmpMat, m_mat);
			}

			if(m_pText[(int)(TextID.OriginOpen)] != null)
			{
				emptypos.y -= jumpSmall;
				
				OEMaths.Matrix43_SetPosition(ref tmpMat, emptypos);
				Utils.Matrix43_MultMatrix43(m_pText[(int)TextID.OriginOpen], tmpMat, m_mat);
			}

			if(m_pText[(int)(TextID.OriginName)] != null)
			{
				emptypos.y -= jumpLarge;
				
				OEMaths.Matrix43_SetPosition(ref tmpMat, emptypos);
				Utils.Matrix43_MultMatrix43(m_pText[(int)TextID.OriginName], tmpMat, m_mat);
			}

			if(m_pText[(int)(TextID.Music)] != null)
			{
				emptypos.y -= jumpSmall;
				
				OEMaths.Matrix43_SetPosition(ref tmpMat, emptypos);
				Utils.Matrix43_MultMatrix43(m_pText[(int)TextID.Music], tmpMat, m_mat);
			}

			if(m_pText[(int)(TextID.Paul)] != null)
			{
				emptypos.y -= jumpLarge;
				
				OEMaths.Matrix43_SetPosition(ref tmpMat, emptypos);
				Utils.Matrix43_MultMatrix43(m_pText[(int)TextID.Paul], tmpMat, m_mat);
			}

			// Update origin link
			if(m_pText[(int)(TextID.TelrebexSite)] != null)
			{
				emptypos.y -= jumpLarge;
				
				OEMaths.Matrix43_SetPosition(ref tmpMat, emptypos);
				Utils.Matrix43_MultMatrix43(m_pText[(int)TextID.TelrebexSite], tmpMat, m_mat);
			}

			OEVector3 tempPos = new OEVector3();

			// Update social media links
			emptypos.x = m_pParent.GetWidth() * 0.5f;
			emptypos.y = jumpSmall * 1.25f;

			tempPos = emptypos;

			if(m_pText[(int)(TextID.Battle)] != null)
			{
				OEMaths.Matrix43_SetPosition(ref tmpMat, tempPos);
				Utils.Matrix43_MultMatrix43(m_pText[(int)TextID.Battle], tmpMat, m_mat);

			}

			if(m_pTwitterButton != null)
			{
				tempPos.x -= (80.0f * screenScaleFactor);

				OEMaths.Matrix43_SetPosition(ref tmpMat, tempPos);
				Utils.Matrix43_MultMatrix43(m_pTwitterButton, tmpMat, m_mat);
			}

			if(m_pFacebookButton != null)
			{
				tempPos.x += (160.0f * screenScaleFactor);

				OEMaths.Matrix43_SetPosition(ref tmpMat, tempPos);
				Utils.Matrix43_MultMatrix43(m_pFacebookButton, tmpMat, m_mat);
			}

			// Update more games
			if(m_pText[(int)(TextID.MoreGames)] != null)
			{
				emptypos.x = m_pParent.GetWidth() * 0.5f;
				emptypos.y = jumpLarge * 0.5f;

				OEMaths.Matrix43_SetPosition(ref tmpMat, emptypos);
				Utils.Matrix43_MultMatrix43(m_pText[(int)TextID.MoreGames], tmpMat, m_mat);

			}

			// Update telrebex logo
			if(m_pTelrebexButton != null)
			{
				emptypos.x = m_pParent.GetWidth() - (44.0f * screenScaleFactor);
				emptypos.y = jumpSmall * 1.25f;

				OEMaths.Matrix43_SetPosition(ref tmpMat, emptypos);
				Utils.Matrix43_MultMatrix43(m_pTelrebexButton, tmpMat, m_mat);
			}
		}

		public override void TouchBtnPressed(GameObjectSpriteBtn pBtn)
		{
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
					pLog.LogEventParam((int)OmnitureEvents.EventPressCreditsButton, "PRESS", "TWITTER");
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
					pLog.LogEventParam((int)OmnitureEvents.EventPressCreditsButton, "PRESS", "FACEBOOK");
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
					pLog.LogEventParam((int)OmnitureEvents.EventPressCreditsButton, "PRESS", "TELREBEX");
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

using System;
using System.IO;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using GarnoLio;

namespace TractorTrails
{
	public class AchievementPanelButton : UIPanel
	{
		/// <summary>
		/// Public so the scroll panel can disable and re-enable it while a drag is in progress.
		/// </summary>
		public GameObjectSpriteBtn 	m_pFrameButton;
		protected GameObjectSprite 	m_pIcon;
		protected GameObjectText 	m_pTitleText;
		/// <summary>
		/// Holds up to four wrapped lines of the description, filled by Utils.SetTextWithWidth in
		/// Create.
		/// </summary>
		protected GameObjectText[] 	m_pDescriptionText = new GameObjectText[4];
		protected GameObjectSprite 	m_pTick;
		protected GameObjectText 	m_pScoreText;
		
		/// <summary>
		/// Index passed to the social lookups; Create bails out unless it lies in 0 to 32, so
		/// SetAchievementType must be called before Create.
		/// </summary>
		protected int m_achievementType;
		protected int m_buttonIndex;
		
		/// <summary>
		/// Frame mesh buffers rebuilt on every UpdateMatrix; the colour array holds four floats per
		/// entry, so 216 floats cover the 54 entries filled later.
		/// </summary>
		protected float[] 		m_frameVerts = new float[108];
		protected float[] 		m_frameTexCoords = new float[108];
		protected float[] 		m_frameTexColor = new float[216];
		GfxFrame				m_pGfxFrame = new GfxFrame();
		
		/// <summary>
		/// Target state of the expand animation: true runs m_growTime up to 0.15 seconds, false
		/// runs it back down to zero.
		/// </summary>
		protected bool m_grow;
		protected float m_growTime;
		/// <summary>
		/// Expansion fraction from 0 (collapsed) to 1 (expanded), equal to m_growTime / 0.15, and
		/// used to interpolate every child's size, position and alpha.
		/// </summary>
		protected float m_growCoef;
		
		/// <summary>
		/// Last values pushed to the score text and tick, so UpdateUIFromData only touches the
		/// display objects when the data changes.
		/// </summary>
		protected bool m_cachedUnlocked;
		protected int m_cachedScore;
		
		public AchievementPanelButton()
		{
			m_pFrameButton = null;
			m_pIcon = null;
			m_pTitleText = null;
			for(int i=0;i < 4;i++)
			{
				m_pDescriptionText[i] = null;
			}
			m_pTick = null;
			m_pScoreText = null;
			for(int i=0;i < 108;i++)
			{
				m_frameVerts[i] = 0.0f;
			}
			for(int i=0;i < 108;i++)
			{
				m_frameTexCoords[i] = 0.0f;
			}
			m_achievementType = -1;
			m_buttonIndex = -1;
			m_grow = false;
			m_growTime = 0.0f;
			m_growCoef = 0.0f;
			m_update = false;
			m_cachedUnlocked = false;
			m_cachedScore = 0;
		}
		
		/// <summary>
		/// Each engine object is destroyed and then nulled, so a second Dispose call skips them
		/// instead of destroying them twice.
		/// </summary>
		public override void Dispose()
		{
			if(m_pFrameButton != null)
			{
				MelbeTor.Engine.ObjectDestroy(m_pFrameButton);
				m_pFrameButton = null;
			}
			if(m_pIcon != null)
			{
				MelbeTor.Engine.ObjectDestroy(m_pIcon);
				m_pIcon = null;
			}
			if(m_pTitleText !=null)
			{
				MelbeTor.Engine.ObjectDestroy(m_pTitleText);
				m_pTitleText = null;
			}
			for(int i=0;i < 4;i++)
			{
				if(m_pDescriptionText[i] != null)
				{
					MelbeTor.Engine.ObjectDestroy(m_pDescriptionText[i]);
					m_pDescriptionText[i] = null;
				}
			}
			if(m_pTick != null)
			{
				MelbeTor.Engine.ObjectDestroy(m_pTick);
				m_pTick = null;
			}
			if(m_pScoreText != null)
			{
				MelbeTor.Engine.ObjectDestroy(m_pScoreText);
				m_pScoreText = null;
			}
			
			base.Dispose();
		}
		
		/// <summary>
		/// Builds only the children that are still null, so calling it again leaves existing
		/// objects alone; if the social data is unavailable it returns early and leaves every child
		/// null, which the later null checks tolerate.
		/// </summary>
		public override void Create()
		{
			if(m_achievementType < 0 || m_achievementType >= 33) return;
			
			Social pSocial = Globals.g_pGameManager.GetSocial();
			if(pSocial == null) return;
			
			AchievementInfo pInfo = pSocial.GetAchievementInfo(m_achievementType);
			if(pInfo == null) return;
			
			AchievementData pData = pSocial.GetAchievementData(m_achievementType);
			if(pData == null) return;
			
			float scalef = GameUtils.GetScreenScaleFactor();
			
			if(m_pFrameButton == null)
			{
				m_pFrameButton = MelbeTor.Engine.ObjectSpawnSpriteBtn();
				m_pFrameButton.SetEnabled(true);
				// The frame button gets no texture region of its own here; its size is set each
				// UpdateMatrix, while the visible border comes from m_pGfxFrame.
				GameUtils.ApplyGameObjectSpriteToScaleFactor(m_pFrameButton, 0, 1.0f);
			}
			if(m_pIcon == null)
			{
				float w, h;
				w = 48.0f * scalef;
				h = 48.0f * scalef;
				
				m_pIcon = MelbeTor.Engine.ObjectSpawnSprite(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UICommon), eObjectCategory.UI, GameDefines.LAYER_UI_MID1, 0);
				m_pIcon.SetDisplayedRegion(pInfo.iconRegion);
				m_pIcon.SetSize(w, h);
			}
			if(m_pTitleText == null)
			{
				m_pTitleText = MelbeTor.Engine.ObjectSpawnText(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UIFont), eObjectCategory.UI, GameDefines.LAYER_UI_MID1);
				m_pTitleText.SetText(GameUtils.MLT(pInfo.name));
				m_pTitleText.SetJustification(eTextJustifyType.Left);
				GameUtils.ApplyGameObjectTextToScaleFactor(m_pTitleText, 1.0f);
			}
			for(int i=0;i < 4;i++)
			{
				if(m_pDescriptionText[i] == null)
				{
					m_pDescriptionText[i] = MelbeTor.Engine.ObjectSpawnText(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UIFont), eObjectCategory.UI, GameDefines.LAYER_UI_MID1);
					m_pDescriptionText[i].SetJustification(eTextJustifyType.Left);
					GameUtils.ApplyGameObjectTextToScaleFactor(m_pDescriptionText[i], 1.0f);
				}
			}
			
			float maxWidth = 372.0f * scalef;
			// The description is reflowed on every Create call, even when the text objects already
			// exist, wrapping at the 372-unit collapsed frame width across at most four lines.
			Utils.SetTextWithWidth(m_pDescriptionText, 4, maxWidth, GameUtils.MLT(pInfo.description));
			
			if(m_pTick == null)
			{
				m_pTick = MelbeTor.Engine.ObjectSpawnSprite(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UICommon), eObjectCategory.UI, GameDefines.LAYER_UI_MID1, 0);
				// The tick starts on region 25, which matches the initial false m_cachedUnlocked,
				// so UpdateUIFromData only has to switch regions once the achievement unlocks.
				m_pTick.SetDisplayedRegion(25);
				GameUtils.ApplyGameObjectSpriteToScaleFactor(m_pTick, 25, 1.0f);
			}
			
			if(m_pScoreText == null)
			{
				m_pScoreText = MelbeTor.Engine.ObjectSpawnText(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UICommon), eObjectCategory.UI, GameDefines.LAYER_UI_MID1);
				m_pScoreText.SetJustification(eTextJustifyType.Right);
				GameUtils.ApplyGameObjectTextToScaleFactor(m_pScoreText, 0.5f);
			}
		}
		
		/// <summary>
		/// Moves m_growTime linearly toward its target. At 60 frames per second each step adds
		/// about 0.0167, so a full expand takes nine frames and m_growCoef goes 0.111, 0.222 and so
		/// on up to 1. m_update is set only while the value is still changing.
		/// </summary>
		public override void Update(float TElapse)
		{
			if(m_grow == true)
			{
				if(m_growTime < 0.15f)
				{
					m_growTime += TElapse;
					// Clamping keeps m_growCoef from exceeding 1 on a long frame; the collapse
					// branch below clamps at zero for the same reason.
					if(m_growTime >= 0.15f)
					{
						m_growTime = 0.15f;
					}
					m_growCoef = m_growTime / 0.15f;
					m_update = true;
				}
			}
			else
			{
				if(m_growTime > 0.0f)
				{
					m_growTime -= TElapse;
					if(m_growTime <= 0.0f)
					{
						m_growTime = 0.0f;
					}
					m_growCoef = m_growTime / 0.15f;
					m_update = true;
				}
			}
			
			base.Update(TElapse);
		}
		
		/// <summary>
		/// The frame border is a separate mesh that the owning scroll panel draws through
		/// DrawFrames rather than through the engine object list.
		/// </summary>
		public void DrawFrame()
		{
			if(m_pGfxFrame != null)
			{
				m_pGfxFrame.Draw();
			}
		}
		
		/// <summary>
		/// Lays out every child by interpolating between a collapsed pose, vertically centred in a
		/// 56-unit-high frame, and an expanded pose anchored to the top of a 116-unit-high frame,
		/// both scaled by the screen factor. Example at scalef 1 and m_growCoef 0.5: the frame is
		/// 372 by 86, and the icon sits at x = -186 + 28 = -158 with y halfway between 0 and 58 -
		/// 28 = 30, so 15.
		/// </summary>
		public override void UpdateMatrix()
		{
			float scalef = GameUtils.GetScreenScaleFactor();
			
			OEVector3 source = new OEVector3();
			OEVector3 sourceS = new OEVector3();
			OEVector3 sourceE = new OEVector3();
			OEVector2 scale = new OEVector2();
			OEVector2 scaleNormal = new OEVector2();
			OEVector2 scaleGrow = new OEVector2();
			source.Set(0.0f, 0.0f, 0.0f);
			sourceS.Set(0.0f, 0.0f, 0.0f);
			sourceE.Set(0.0f, 0.0f, 0.0f);
			scale.Set(0.0f, 0.0f);
			scaleNormal.Set(0.0f, 0.0f);
			scaleGrow.Set(0.0f, 0.0f);
			
			OEMatrix43 mat = new OEMatrix43(true);
			OEMaths.Matrix43_SetIdentity(ref mat);
			
			scaleNormal.x = 372.0f * scalef;
			scaleNormal.y = 56.0f * scalef;
			scaleGrow.x = 372.0f * scalef;
			scaleGrow.y = 116.0f * scalef;
			// Only the height changes between the two poses, because both widths are 372 units.
			scale = scaleNormal + (scaleGrow - scaleNormal) * m_growCoef;
			
			if(m_pFrameButton != null)
			{
				sourceS.Set(0.0f, 0.0f, 0.0f);
				sourceE.Set(0.0f, 0.0f, 0.0f);
				// Both endpoints are the origin, so the frame button always stays centred on the
				// panel's matrix.
				source = sourceS + (sourceE - sourceS) * m_growCoef;
				OEMaths.Matrix43_SetPosition(ref mat, source);
				Utils.Matrix43_MultMatrix43(m_pFrameButton, mat, m_mat);
				m_pFrameButton.SetSize(scale.x, scale.y);
			}
			if(m_pIcon != null)
			{
				sourceS.x = -(scale.x * 0.5f) + 28.0f * scalef;
				sourceS.y = 0.0f;
				sourceE.x = -(scale.x * 0.5f) + 28.0f * scalef;
				sourceE.y = scale.y * 0.5f - 28.0f * scalef;
				source = sourceS + (sourceE - sourceS) * m_growCoef;
				OEMaths.Matrix43_SetPosition(ref mat, source);
				Utils.Matrix43_MultMatrix43(m_pIcon, mat, m_mat);
			}
			if(m_pTitleText != null)
			{
				sourceS.x = -(scale.x * 0.5f) + 64.0f * scalef;
				sourceS.y = 0.0f;
				sourceE.x = -(scale.x * 0.5f) + 64.0f * scalef;
				sourceE.y = scale.y * 0.5f - 32.0f * scalef;
				source = sourceS + (sourceE - sourceS) * m_growCoef;
				OEMaths.Matrix43_SetPosition(ref mat, source);
				Utils.Matrix43_MultMatrix43(m_pTitleText, mat, m_mat);
			}
			// The description lines share a left edge 8 units inside the frame, and each line is
			// placed 20 units below the previous one by the decrement at the end of the loop.
			sourceS.x = -(scale.x * 0.5f) + 8.0f * scalef;
			sourceE.y = scale.y * 0.5f - 68.0f * scalef;
			sourceE.x = -(scale.x * 0.5f) + 8.0f * scalef;
			sourceE.y = scale.y * 0.5f - 68.0f * scalef;
			for(int i=0;i < 4;i++)
			{
				if(m_pDescriptionText[i] != null)
				{
					source = sourceS + (sourceE - sourceS) * m_growCoef;
					OEMaths.Matrix43_SetPosition(ref mat, source);
					Utils.Matrix43_MultMatrix43(m_pDescriptionText[i], mat, m_mat);
					// Fading the description with m_growCoef keeps it invisible while the button
					// is collapsed and fully opaque once it is expanded.
					m_pDescriptionText[i].SetAlpha(m_growCoef);
					sourceE.y -= 20.0f * scalef;
				}
			}
			if(m_pTick != null)
			{
				sourceS.x = scale.x * 0.5f - 16.0f * scalef;
				sourceS.y = 0.0f + 12.0f * scalef;
				sourceE.x = scale.x * 0.5f - 16.0f * scalef;
				sourceE.y = scale.y * 0.5f - 16.0f * scalef;
				source = sourceS + (sourceE - sourceS) * m_growCoef;
				OEMaths.Matrix43_SetPosition(ref mat, source);
				Utils.Matrix43_MultMatrix43(m_pTick, mat, m_mat);
			}
			if(m_pScoreText != null)
			{
				sourceS.x = scale.x * 0.5f - 16.0f * scalef;
				sourceS.y = 0.0f - 12.0f * scalef;
				sourceE.x = scale.x * 0.5f - 16.0f * scalef;
				sourceE.y = scale.y * 0.5f - 40.0f * scalef;
				source = sourceS + (sourceE - sourceS) * m_growCoef;
				OEMaths.Matrix43_SetPosition(ref mat, source);
				Utils.Matrix43_MultMatrix43(m_pScoreText, mat, m_mat);
			}
			
			OEVector2 size = new OEVector2();
			size.x = 32.0f*scalef;
			size.y = 32.0f*scalef;
			// The frame mesh is regenerated from the current interpolated size every time, using
			// 32-unit corner pieces from region 57 of the common UI texture.
			GameUtils.GenerateFrameVertsTexCoords(scale, size, AssetDefines.Texture.UICommon, 57, ref m_frameVerts, ref m_frameTexCoords);
			// Fills 54 entries of four floats each, so all 216 colour values are set to opaque
			// white.
			for(int i=0;i < 54 * 4;i += 4)
			{
				m_frameTexColor[i] = 1.0f;
				m_frameTexColor[i + 1] = 1.0f;
				m_frameTexColor[i + 2] = 1.0f;
				m_frameTexColor[i + 3] = 1.0f;
			}
			m_pGfxFrame.SetVertices(m_frameVerts);
			m_pGfxFrame.SetTexCoords(m_frameTexCoords);
			m_pGfxFrame.SetTexColor(m_frameTexColor);
			m_pGfxFrame.SetDataTexture(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UICommon));
			m_pGfxFrame.SetMatrix43(m_mat);
			
			// Data refresh happens here instead of in Update, so score and unlock changes appear
			// on the next layout pass.
			UpdateUIFromData();
		}
		
		/// <summary>
		/// Only the frame button counts as a press; the parent is cast to AchievementScrollPanel,
		/// so this class expects to be placed inside one.
		/// </summary>
		public override void TouchBtnPressed(GameObjectSpriteBtn pBtn)
		{
			if(pBtn == m_pFrameButton)
			{
				if(m_pParent != null)
				{
					AchievementScrollPanel panel = (AchievementScrollPanel)m_pParent;
					if(panel != null)
					{
						// Selecting through the parent grows this button, shrinks every other
						// button and scrolls this one into the centre of the view.
						panel.SetSelectButtonIndex(m_buttonIndex);
					}
					
					CommonSoundManager pCommonSound = Globals.g_pGameManager.GetCommonSoundManager();
					if(pCommonSound != null)
					{
						pCommonSound.Play(CommonSoundType.UIButton);
					}
				}
			}
		}
		
		public void SetAchievementType(int achievementType)
		{
			m_achievementType = achievementType;
		}
		
		public void SetButtonIndex(int buttonIndex)
		{
			m_buttonIndex = buttonIndex;
		}
		
		public void Grow()
		{
			m_grow = true;
		}
		
		public void Shrink()
		{
			m_grow = false;
		}
		
		/// <summary>
		/// Pulls the current score and unlock state from the social system and updates the score
		/// text and tick only when they differ from the cached values.
		/// </summary>
		protected void UpdateUIFromData()
		{
			if(Globals.g_pGameManager == null) return;
			
			Social pSocial = Globals.g_pGameManager.GetSocial();
			if(pSocial == null) return;
			
			AchievementInfo pInfo = pSocial.GetAchievementInfo(m_achievementType);
			if(pInfo == null) return;
			
			AchievementData pData = pSocial.GetAchievementData(m_achievementType);
			if(pData == null) return;
			
			string str = new string(new char[64]);
			
			if(m_pScoreText != null && m_cachedScore != pInfo.score)
			{
				m_cachedScore = pInfo.score;
				str = String.Format("{0:D}", m_cachedScore);
				if(m_pScoreText != null)
				{
					m_pScoreText.SetText(str);
				}
			}
			
			if(m_pTick != null && m_cachedUnlocked != pData.unlocked)
			{
				m_cachedUnlocked = pData.unlocked;
				if(m_cachedUnlocked == true)
				{
					// Unlocked achievements switch the tick to region 58; the scale-factor call is
					// repeated because the new region can have a different native size.
					m_pTick.SetDisplayedRegion(58);
					GameUtils.ApplyGameObjectSpriteToScaleFactor(m_pTick, 58, 1.0f);
				}
				else
				{
					m_pTick.SetDisplayedRegion(25);
					GameUtils.ApplyGameObjectSpriteToScaleFactor(m_pTick, 25, 1.0f);
				}
			}
		}
		
	}
	
	/// <summary>
	/// Vertical list of achievement buttons that the user can drag, flick and auto-scroll. Only the
	/// first 33 slots are filled, but the loops still walk all 64 slots and skip the empty ones.
	/// </summary>
	public class AchievementScrollPanel : UIPanel
	{
		/// <summary>
		/// Offset applied to the whole list on top of the parent matrix; it is always clamped to
		/// m_min and m_max and is mirrored into the game data by SavePosition.
		/// </summary>
		protected OEVector3 m_scrollPosition = new OEVector3();
		
		protected AchievementPanelButton[] m_pAchievementButton = new AchievementPanelButton[64];
		/// <summary>
		/// Per-slot centre and current animated size; positions are derived from the sizes by
		/// SetButtonPositions, so sizes must be updated first.
		/// </summary>
		protected OEVector3[] m_buttonPosition = new OEVector3[64];
		protected OEVector2[] m_buttonSize = new OEVector2[64];
		protected bool m_touchDown;
		protected bool m_touchMove;
		/// <summary>
		/// Difference between the scroll position and the finger position at touch-down, so that
		/// dragging keeps the list fixed under the finger.
		/// </summary>
		protected OEVector2 m_touchOffset = new OEVector2();
		protected OEVector2 m_min = new OEVector2();
		protected OEVector2 m_max = new OEVector2();
		/// <summary>
		/// Last per-event drag delta, reused as the flick direction after release.
		/// </summary>
		protected OEVector2 m_moveDifference = new OEVector2();
		/// <summary>
		/// Flick speed multiplier: set to 1 on release and decayed by 2 per second, so a flick
		/// coasts for about half a second.
		/// </summary>
		protected float m_acceleration;
		protected int m_scrollToButtonIndex;
		protected bool m_lerping;
		
		/// <summary>
		/// The expanded button, or -1 when none is selected.
		/// </summary>
		protected int m_selectButtonIndex;
		
		public AchievementScrollPanel()
		{
			m_scrollPosition.Set(0.0f, 0.0f, 0.0f);
			for(int i=0;i < 64;i++)
			{
				m_buttonPosition[i].Set(0.0f, 0.0f, 0.0f);
				m_buttonSize[i].Set(0.0f, 0.0f);
				m_pAchievementButton[i] = null;
			}
			m_touchDown = false;
			m_touchMove = false;
			m_touchOffset.Set(0.0f, 0.0f);
			m_min.Set(0.0f, 0.0f);
			m_max.Set(0.0f, 0.0f);
			m_moveDifference.Set(0.0f, 0.0f);
			m_acceleration = 0.0f;
			m_scrollToButtonIndex = 0;
			m_lerping = false;
			m_selectButtonIndex = -1;
		}
		
		public override void Dispose()
		{
			for(int i=0;i < 64;i++)
			{
				if(m_pAchievementButton[i] != null)
				{
					m_pAchievementButton[i].Dispose();
					m_pAchievementButton[i] = null;
				}
			}
			
			base.Dispose();
		}
		
		/// <summary>
		/// Sizes must be reset before positions are laid out, and positions are needed before
		/// clamping because SetButtonPositions also computes m_min and m_max.
		/// </summary>
		public override void Create()
		{
			int num = 33;
			
			if(num > 64)
			{
				num = 64;
			}
			
			for(int i=0;i < num;i++)
			{
				if(m_pAchievementButton[i] == null)
				{
					m_pAchievementButton[i] = new AchievementPanelButton();
					m_pAchievementButton[i].SetParent(this);
					m_pAchievementButton[i].SetAchievementType(i);
					m_pAchievementButton[i].SetButtonIndex(i);
					m_pAchievementButton[i].Create();
				}
			}
			
			SetButtonSizeNormal();
			SetButtonPositions();
			
			if(Globals.g_pGameManager != null)
			{
				OEVector2 lastScrollPosition = new OEVector2();
				lastScrollPosition.x = 0.0f;
				lastScrollPosition.y = 0.0f;
				GameData gameData = Globals.g_pGameManager.GetGameData();
				if(gameData != null)
				{
					lastScrollPosition.x = gameData.lastAchievementX;
					lastScrollPosition.y = gameData.lastAchievementY;
				}
				
				// The saved position is clamped again because the scroll limits are recomputed
				// from the current layout and parent size.
				CapWithMinMaxArea(ref lastScrollPosition);
				
				m_scrollPosition.Set(lastScrollPosition.x, lastScrollPosition.y, 0.0f);
				SetUpdate();
			}
		}
		
		/// <summary>
		/// Each frame advances the size animation, then applies flick coasting and/or the
		/// auto-scroll lerp, clamps the result, stores it, and finally updates the buttons.
		/// </summary>
		public override void Update(float TElapse)
		{
			if(SetButtonSize(TElapse) == true)
			{
				SetButtonPositions();
				m_update = true;
			}
			
			OEVector2 source = new OEVector2();
			source.x = 0.0f;
			source.y = 0.0f;
			bool wasMoved = false;
			
			if(m_acceleration > 0.0f)
			{
				// Coasting adds the last drag delta, scaled by the decaying speed, to the position
				// each frame. With a delta of 10 units the first frame at 60 frames per second
				// moves by about 9.67, and the step shrinks to zero after roughly 30 frames.
				OEVector3 outPos = m_scrollPosition;
				m_acceleration -= TElapse * 2.0f;
				if(m_acceleration < 0.0f)
				{
					m_acceleration = 0.0f;
				}
				float vel = m_acceleration;
				source.x = outPos.x + m_moveDifference.x * vel;
				source.y = outPos.y + m_moveDifference.y * vel;
				
				wasMoved = true;
			}
			// When both flick and lerp are active, this branch overwrites source, so the lerp
			// wins.
			if(m_lerping == true)
			{
				OEVector3 outPos = m_scrollPosition;
				OEVector2 danger = new OEVector2();
				danger.x = 0.0f;
				danger.y = 0.0f;
				if(m_pParent != null)
				{
					// The target offset places the chosen button at the parent's centre. Example:
					// with a parent height of 544 and a button at y 200, the target y is 272 - 200
					// = 72.
					danger.x = m_pParent.GetWidth()*0.5f - m_buttonPosition[m_scrollToButtonIndex].x;
					danger.y = (m_pParent.GetHeight()*0.5f - m_buttonPosition[m_scrollToButtonIndex].y);
				}
				
				// Exponential approach that covers five times the elapsed time of the remaining
				// gap each frame, which is about one twelfth of it at 60 frames per second.
				source.x = outPos.x + (danger.x - outPos.x) * TElapse * 5.0f;
				source.y = outPos.y + (danger.y - outPos.y) * TElapse * 5.0f;
				
				float length = OEMaths.Vector2_Dist2(source, danger);
				// Once the squared distance falls below 0.05 squared, the position snaps exactly
				// onto the target and the lerp ends.
				if(length < 0.05f*0.05f)
				{
					m_lerping = false;
					source.x = danger.x;
					source.y = danger.y;
				}
				
				wasMoved = true;
			}
			
			if(wasMoved == true)
			{
				CapWithMinMaxArea(ref source);
				m_scrollPosition.Set(source.x, source.y, 0.0f);
				SetUpdate();
				SavePosition();
			}
			
			base.Update(TElapse);
			
			for(int i=0;i < 64;i++)
			{
				if(m_pAchievementButton[i] != null)
				{
					m_pAchievementButton[i].Update(TElapse);
				}
			}
		}
		
		public void DrawFrames()
		{
			for(int i=0;i < 64;i++)
			{
				if(m_pAchievementButton[i] != null)
				{
					m_pAchievementButton[i].DrawFrame();
				}
			}
		}
		
		/// <summary>
		/// The panel matrix is the scroll translation applied to the parent matrix, and each
		/// button's matrix is its slot position applied to that result; the buttons are then
		/// flagged so they redo their own child layout.
		/// </summary>
		public override void UpdateMatrix()
		{
			OEVector3 source = new OEVector3();
			source.Set(0.0f, 0.0f, 0.0f);
			
			OEMatrix43 mat = new OEMatrix43(true);
			OEMaths.Matrix43_SetIdentity(ref mat);
			
			if(m_pParent != null)
			{
				OEMaths.Matrix43_SetPosition(ref mat, m_scrollPosition);
				Utils.Matrix43_MultMatrix43(ref m_mat, mat, (m_pParent.GetMatrix()));
			}
			
			for(int i=0;i < 64;i++)
			{
				OEMaths.Matrix43_SetIdentity(ref mat);
				if(m_pAchievementButton[i] != null)
				{
					source = m_buttonPosition[i];
					OEMaths.Matrix43_SetPosition(ref mat, source);
					OEMatrix43 buttonMat = m_pAchievementButton[i].GetMatrix();
					Utils.Matrix43_MultMatrix43(ref buttonMat, mat, (m_mat));
					m_pAchievementButton[i].SetUpdate();
				}
			}
		}
		
		/// <summary>
		/// Only the first touch scrolls. Any touch-down cancels coasting and auto-scroll, and
		/// m_touchDown makes sure the drag offset is captured once per press.
		/// </summary>
		public override void TouchAdded(int index, OEVector2 pPos)
		{
			if(index == 0)
			{
				m_touchMove = false;
				m_acceleration = 0.0f;
				m_lerping = false;
				
				if(m_touchDown == false)
				{
					m_touchDown = true;
					OEVector3 outPos = m_scrollPosition;
					m_touchOffset.x = outPos.x - pPos.x;
					m_touchOffset.y = outPos.y - pPos.y;
				}
			}
		}
		
		/// <summary>
		/// The new position is the touch's from-point plus the stored offset, clamped to the scroll
		/// limits. Every frame button is disabled while dragging so that lifting the finger doesn't
		/// count as a press.
		/// </summary>
		public override void TouchMoved(int index, OEVector2 pFrom, OEVector2 pTo)
		{
			if(index == 0)
			{
				m_touchMove = true;
				m_acceleration = 0.0f;
				m_lerping = false;
				
				if(m_touchDown == true)
				{
					OEVector2 source = pFrom;
					source += m_touchOffset;
					
					CapWithMinMaxArea(ref source);
					
					m_scrollPosition.Set(source.x, source.y, 0.0f);
					SetUpdate();
					SavePosition();
					
					m_moveDifference = pTo - pFrom;
				}
				
				for(int i=0;i < 64;i++)
				{
					if(m_pAchievementButton[i] != null)
					{
						if(m_pAchievementButton[i].m_pFrameButton != null)
						{
							m_pAchievementButton[i].m_pFrameButton.SetEnabled(false);
						}
					}
				}
			}
		}
		
		/// <summary>
		/// The flick threshold compares the squared length of the last drag delta against 16 times
		/// the scale factor. At scalef 1, the last move must be longer than 4 units to start
		/// coasting.
		/// </summary>
		public override void TouchRemoved(int index, OEVector2 pPos)
		{
			float scalef = GameUtils.GetScreenScaleFactor();
			
			if(index == 0)
			{
				m_touchDown = false;
				if(m_touchMove == true)
				{
					float length = OEMaths.Vector2_Length2(m_moveDifference);
					float lengthLimit;
					lengthLimit = 4.0f*4.0f * scalef;
					if(length > lengthLimit)
					{
						m_acceleration = 1.0f;
					}
				}
				// Buttons are re-enabled here, but m_touchMove stays true until the next
				// touch-down, so TouchBtnPressed still ignores presses that end a drag.
				for(int i=0;i < 64;i++)
				{
					if(m_pAchievementButton[i] != null)
					{
						if(m_pAchievementButton[i].m_pFrameButton != null)
						{
							m_pAchievementButton[i].m_pFrameButton.SetEnabled(true);
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Forwards the press to every button, and each button checks whether the pressed object is
		/// its own frame.
		/// </summary>
		public override void TouchBtnPressed(GameObjectSpriteBtn pBtn)
		{
			if(m_touchMove == true) return;
			
			for(int i=0;i < 64;i++)
			{
				if(m_pAchievementButton[i] != null)
				{
					m_pAchievementButton[i].TouchBtnPressed(pBtn);
				}
			}
		}
		
		public void ScrollToButton(int index)
		{
			m_scrollToButtonIndex = index;
			m_lerping = true;
		}
		
		/// <summary>
		/// The index is not range-checked; values outside 0 to 63 would fail when Update reads
		/// m_buttonPosition for the scroll target.
		/// </summary>
		public void SetSelectButtonIndex(int index)
		{
			m_selectButtonIndex = index;
			ScrollToButton(index);
			
			for(int i=0;i < 64;i++)
			{
				if(m_pAchievementButton[i] != null)
				{
					if(i == index)
					{
						m_pAchievementButton[i].Grow();
					}
					else
					{
						m_pAchievementButton[i].Shrink();
					}
				}
			}
		}
		
		/// <summary>
		/// Minimum and maximum X are the same value, so horizontal scrolling is pinned. The Y range
		/// runs from the first button sitting at three quarters of the parent height down to the
		/// last button sitting at one quarter of it, with battery being the Y span between the
		/// created buttons. Only non-null buttons count, even though positions exist for all 64
		/// slots.
		/// </summary>
		protected void GetMinMaxArea(ref OEVector2 pMin, ref OEVector2 pMax)
		{
			float minX = 3.4e+37f;
			float maxX = -3.4e+37f;
			float minY = 3.4e+37f;
			float maxY = -3.4e+37f;
			for(int i=0;i < 64;i++)
			{
				if(m_pAchievementButton[i] != null)
				{
					if(m_buttonPosition[i].x < minX)
					{
						minX = m_buttonPosition[i].x;
					}
					if(m_buttonPosition[i].x > maxX)
					{
						maxX = m_buttonPosition[i].x;
					}
					if(m_buttonPosition[i].y < minY)
					{
						minY = m_buttonPosition[i].y;
					}
					if(m_buttonPosition[i].y > maxY)
					{
						maxY = m_buttonPosition[i].y;
					}
				}
			}
			
			float battery = maxY - minY;
			if(m_pParent != null)
			{
				pMin.x = m_pParent.GetWidth()*0.5f - m_width*0.5f;
				pMin.y = m_pParent.GetHeight()*0.75f - m_height*0.5f;
			}
			if(m_pParent != null)
			{
				pMax.x = m_pParent.GetWidth()*0.5f - m_width*0.5f;
				// Example with 33 collapsed buttons of height 56: battery is 32 * 56 = 1792, so
				// with a parent height of 544 the maximum Y is 136 + 1792 - m_height / 2.
				pMax.y = m_pParent.GetHeight()*0.25f - m_height*0.5f + battery;
			}
		}
		
		/// <summary>
		/// Clamps each axis independently to the limits last computed by SetButtonPositions.
		/// </summary>
		protected void CapWithMinMaxArea(ref OEVector2 pPositionOut)
		{
			if(pPositionOut.x < m_min.x)
			{
				pPositionOut.x = m_min.x;
			}
			else if(pPositionOut.x > m_max.x)
			{
				pPositionOut.x = m_max.x;
			}
			if(pPositionOut.y < m_min.y)
			{
				pPositionOut.y = m_min.y;
			}
			else if(pPositionOut.y > m_max.y)
			{
				pPositionOut.y = m_max.y;
			}
		}
		
		/// <summary>
		/// Stacks button centres downward from the parent's centre, so adjacent centres are half of
		/// each button's height apart. Example with heights 56, 116 and 56: the centres are at c, c
		/// - 86 and c - 172.
		/// </summary>
		protected void SetButtonPositions()
		{
			float scalef = GameUtils.GetScreenScaleFactor();
			float gap = 0.0f * scalef;
			
			OEVector3 current = new OEVector3();
			current.Set(0.0f, 0.0f, 0.0f);
			if(m_pParent != null)
			{
				current.x += m_pParent.GetWidth()*0.5f;
				current.y += m_pParent.GetHeight()*0.5f;
			}
			for(int i=0;i < 64;i++)
			{
				if(i > 0)
				{
					current.y -= (m_buttonSize[i].y + gap)*0.5f;
				}
				m_buttonPosition[i] = current;
				current.y -= (m_buttonSize[i].y + gap)*0.5f;
			}
			
			// Limits are recomputed after every layout change, so a growing button also extends
			// the scrollable range.
			GetMinMaxArea(ref m_min, ref m_max);
		}
		
		protected void SetButtonSizeNormal()
		{
			float scalef = GameUtils.GetScreenScaleFactor();
			
			float normalWidth = 372.0f * scalef;
			float normalHeight = 56.0f * scalef;
			for(int i=0;i < 64;i++)
			{
				m_buttonSize[i].x = normalWidth;
				m_buttonSize[i].y = normalHeight;
			}
		}
		
		/// <summary>
		/// Animates each slot toward 116 units high if it is selected, or 56 units if not, at five
		/// times the target size per second. A 60-unit height change therefore takes about 0.1
		/// seconds, slightly faster than the button's own 0.15-second grow. Returns true while any
		/// slot is still changing, so that positions are re-laid.
		/// </summary>
		protected bool SetButtonSize(float TElapse)
		{
			bool needsUpdate = false;
			
			float scalef = GameUtils.GetScreenScaleFactor();
			
			float normalWidth = 372.0f * scalef;
			float normalHeight = 56.0f * scalef;
			float growWidth = 372.0f * scalef;
			float growHeight = 116.0f * scalef;
			
			for(int i=0;i < 64;i++)
			{
				if(i == m_selectButtonIndex)
				{
					if(m_buttonSize[i].x < growWidth)
					{
						m_buttonSize[i].x += TElapse * growWidth * 5.0f;
						if(m_buttonSize[i].x >= growWidth)
						{
							m_buttonSize[i].x = growWidth;
						}
						needsUpdate = true;
					}
					else
					{
						m_buttonSize[i].x = growWidth;
					}
					if(m_buttonSize[i].y < growHeight)
					{
						m_buttonSize[i].y += TElapse * growHeight * 5.0f;
						if(m_buttonSize[i].y >= growHeight)
						{
							m_buttonSize[i].y = growHeight;
						}
						needsUpdate = true;
					}
					else
					{
						m_buttonSize[i].y = growHeight;
					}
				}
				else
				{
					if(m_buttonSize[i].x > normalWidth)
					{
						m_buttonSize[i].x -= TElapse * growWidth * 5.0f;
						if(m_buttonSize[i].x <= normalWidth)
						{
							m_buttonSize[i].x = normalWidth;
						}
						needsUpdate = true;
					}
					else
					{
						m_buttonSize[i].x = normalWidth;
					}
					if(m_buttonSize[i].y > normalHeight)
					{
						m_buttonSize[i].y -= TElapse * growHeight * 5.0f;
						if(m_buttonSize[i].y <= normalHeight)
						{
							m_buttonSize[i].y = normalHeight;
						}
						needsUpdate = true;
					}
					else
					{
						m_buttonSize[i].y = normalHeight;
					}
				}
			}
			
			return needsUpdate;
		}
		
		/// <summary>
		/// Mirrors the current scroll offset into the game data so that Create can restore it the
		/// next time the panel is built.
		/// </summary>
		protected void SavePosition()
		{
			if(Globals.g_pGameManager != null)
			{
				OEVector3 source = m_scrollPosition;
				
				GameData gameData = Globals.g_pGameManager.GetGameData();
				if(gameData != null)
				{
					gameData.lastAchievementX = source.x;
					gameData.lastAchievementY = source.y;
				}
			}
		}
	}
}

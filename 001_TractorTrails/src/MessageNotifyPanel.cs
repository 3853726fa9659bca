/*
 * Runs a notification banner that slides in past the parent's edge, holds for two seconds and
 * slides back. Create spawns the icon and text, and Setup fills them from a MessageNotifyInfo and
 * works out the start and end points. Show then starts the cycle. Update moves a 0.15 s clock
 * forward while shown and backward after hiding, and eases the panel between those points.
 * UpdateMatrix lays out the children and rebuilds the frame buffers that DrawFrame renders, sized
 * by whether the message is Basic.
 */
using GarnoLio;

namespace TractorTrails
{
	public class MessageNotifyPanel : MessagePanel
	{
		protected GameObjectSprite m_pIcon = null;
		protected GameObjectText m_pMessageText = null;

		/// <summary>
		/// Buffers filled by GameUtils.GenerateFrameVertsTexCoords; the colour buffer holds 54
		/// groups of four RGBA floats.
		/// </summary>
		protected float[] m_frameVerts = new float[12 * 9];
		protected float[] m_frameTexCoords = new float[12 * 9];
		protected float[] m_frameTexColor = new float[54 * 4];
		private GfxFrame m_pGfxFrame = new GfxFrame();

		public bool m_show = false;
		/// <summary>
		/// Slide clock in seconds, clamped to 0..0.15 and passed as the tween time.
		/// </summary>
		public float m_showTime = 0.0f;
		protected float m_hideDelay = 0.0f;
		
		protected OEVector3 m_moveFrom = new OEVector3();
		protected OEVector3 m_moveTo = new OEVector3();
		
		protected MessageNotifyInfo m_info = new MessageNotifyInfo();
		

		public MessageNotifyPanel()
		{
			m_pIcon = null;
			m_pMessageText = null;

			for (int i=0; i<12*9; i++) { m_frameVerts[i] = 0.0f; }
			for (int i=0; i<12*9; i++) { m_frameTexCoords[i] = 0.0f; }

			m_show = false;
			m_showTime = 0.0f;
			m_hideDelay = 0.0f;

			m_moveFrom.Set(0.0f, 0.0f, 0.0f);
			m_moveTo.Set(0.0f, 0.0f, 0.0f);
		}
		
		public override void Dispose()
		{
			if(m_pIcon != null)
			{
				MelbeTor.Engine.ObjectDestroy(m_pIcon);
				m_pIcon = null;
			}
			if(m_pMessageText != null)
			{
				MelbeTor.Engine.ObjectDestroy(m_pMessageText);
				m_pMessageText = null;
			}

			base.Dispose();
		}
		
		public override void Create()
		{
			// Without the game manager or its data nothing is spawned, so the icon and text stay
			// null and later methods skip them.
			if(Globals.g_pGameManager == null)
			{
				return;
			}
			GameData pGameData = Globals.g_pGameManager.GetGameData();
			if(pGameData == null)
			{
				return;
			}

			float screenScaleFactor = GameUtils.GetScreenScaleFactor();

			if(m_pIcon == null)
			{
				// The icon is 32 units square times the screen scale, e.g. 64 by 64 at scale 2.
				float fW = 32.0f * screenScaleFactor;
				float fH = 32.0f * screenScaleFactor;

				m_pIcon = MelbeTor.Engine.ObjectSpawnSprite(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UICommon), eObjectCategory.UI, GameDefines.LAYER_UI_SOCIAL, 0);
				m_pIcon.SetSize(fW, fH);
			}

			if(m_pMessageText == null)
			{
				m_pMessageText = MelbeTor.Engine.ObjectSpawnText(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UIFont), eObjectCategory.UI, GameDefines.LAYER_UI_SOCIAL);
				m_pMessageText.SetJustification(eTextJustifyType.Left);
			}
			
		}
		
		public override void Update(float TElapse)
		{
			bool bUpdate = false;

			// While shown, run the slide-in until the clock hits 0.15, then count down the hide
			// delay. When the delay reaches zero, m_show is cleared and later frames slide out.
			if(m_show)
			{
				if(m_showTime < 0.15f)
				{
					m_showTime += TElapse;
					if(m_showTime >= 0.15f)
					{
						m_showTime = 0.15f;
					}
					bUpdate = true;
				}
				else
				{
					if(m_hideDelay > 0.0f)
					{
						m_hideDelay -= TElapse;
						if(m_hideDelay <= 0.0f)
						{
							m_hideDelay = 0.0f;
							m_show = false;
						}
					}
				}
			}
			else
			{
				// While hidden, run the clock back toward 0, so the same eased path plays in
				// reverse.
				if(m_showTime > 0.0f)
				{
					m_showTime -= TElapse;
					if(m_showTime <= 0.0f)
					{
						m_showTime = 0.0f;
					}
					bUpdate = true;
				}
			}

			// Position changes only while the clock moves, so a banner at rest does no tween work.
			if(bUpdate)
			{
				OEVector3 pos = new OEVector3();
				pos.x = Utils.QuadEaseInOutTween(m_showTime, 0.15f, m_moveFrom.x, (m_moveTo.x - m_moveFrom.x));
				pos.y = Utils.QuadEaseInOutTween(m_showTime, 0.15f, m_moveFrom.y, (m_moveTo.y - m_moveFrom.y));
				pos.z = 0.0f;
				this.SetPosition(pos);
			}

			
			base.Update(TElapse);
		}
		
		public override void DrawFrame()
		{
			if(m_pGfxFrame != null)
			{
				m_pGfxFrame.Draw();
			}
		}

		public override void UpdateMatrix()
		{
			float screenScaleFactor = GameUtils.GetScreenScaleFactor();

			OEVector3 pos = new OEVector3();
			pos.Set(0.0f, 0.0f, 0.0f);

			OEMatrix43 xform = new OEMatrix43(true);
			OEMaths.Matrix43_SetIdentity(ref xform);

			// Frame
			OEVector2 center = new OEVector2();
			OEVector2 margin = new OEVector2();

			// Basic messages show only text, 150 units left of the origin, on a 320 by 32 frame.
			// Other types put the icon at -124 and the text 24 to its right, on a 300 by 48 frame.
			// With no icon the text lands at +24, because pos.x was never moved.
			if(m_info.type == MessageNotifyType.Basic)
			{
				if(m_pMessageText != null)
				{
					pos.x = -150.0f * screenScaleFactor;
					OEMaths.Matrix43_SetPosition(ref xform, pos);
					Utils.Matrix43_MultMatrix43(m_pMessageText, xform, m_mat);
				}

				center.x = 320.0f * screenScaleFactor;
				center.y = 32.0f * screenScaleFactor;
			}
			else
			{
				if(m_pIcon != null)
				{
					pos.x = -124.0f * screenScaleFactor;
					pos.y = 0.0f;
					OEMaths.Matrix43_SetPosition(ref xform, pos);
					Utils.Matrix43_MultMatrix43(m_pIcon, xform, m_mat);
				}

				if(m_pMessageText != null)
				{
					pos.x += (24.0f * screenScaleFactor);
					OEMaths.Matrix43_SetPosition(ref xform, pos);
					Utils.Matrix43_MultMatrix43(m_pMessageText, xform, m_mat);
				}

				center.x = 300.0f * screenScaleFactor;
				center.y = 48.0f * screenScaleFactor;
			}

			margin.x = 16.0f * screenScaleFactor;
			margin.y = 16.0f * screenScaleFactor;

			GameUtils.GenerateFrameVertsTexCoords(center, margin, AssetDefines.Texture.UICommon, 107, ref m_frameVerts, ref m_frameTexCoords);

			// Colours are reset to opaque white on every call, so the frame is drawn untinted.
			for (int i = 0; i < 54 * 4; i += 4)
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
		}

		public void	Setup(MessageNotifyInfo pInfo)
		{
			float screenScaleFactor = GameUtils.GetScreenScaleFactor();
			
			// Create must run first; otherwise only the positions are set.
			m_info = pInfo;

			if(m_pIcon != null)
			{
				m_pIcon.SetDisplayedRegion(m_info.iconRegion, false);
				if(m_info.type == MessageNotifyType.Basic)
				{
					m_pIcon.SetAlpha(0.0f);
				}
				else
				{
					m_pIcon.SetAlpha(1.0f);
				}
			}

			if(m_pMessageText != null)
			{
				m_pMessageText.SetText(GameUtils.MLT(m_info.message));
			}

			if(m_pParent != null)
			{
				m_moveFrom.x = m_pParent.GetWidth() * 0.5f;
				// Start y is 24 units past the parent's height. End y is 20 (Basic) or 28 units
				// below that height: with height 480 at scale 1, a Basic banner slides from 504 to
				// 460. Without a parent both points keep their old values.
				m_moveFrom.y = m_pParent.GetHeight() - (-24.0f * screenScaleFactor);

				m_moveTo.x = m_pParent.GetWidth() * 0.5f;
				if(m_info.type == MessageNotifyType.Basic)
				{
					m_moveTo.y = m_pParent.GetHeight() - (20.0f * screenScaleFactor);
				}
				else
				{
					m_moveTo.y = m_pParent.GetHeight() - (28.0f * screenScaleFactor);
				}
			}

			// Snapping to the start point keeps the banner at its hidden spot until Show begins
			// the slide.
			this.SetPosition(m_moveFrom);
		}

		public void Show()
		{
			m_show = true;
			// Calling Show again restarts the two-second hold.
			m_hideDelay = 2.0f;
		}

		public void Hide()
		{
			m_show = false;
		}
	}
}

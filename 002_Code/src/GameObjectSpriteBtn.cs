/*
 * Turns a sprite into a touch button. Each Update tests the active touch slots against the
 * sprite's rectangle, which is centred on its position, and switches between the normal and
 * selected textures and regions. A touch entering the rectangle sends a touched event once. When
 * no touch is inside and the slot that pressed the button reads as released, a pressed event is
 * sent. Disabled or fully transparent buttons skip the test.
 */
namespace GarnoLio
{
	public class GameObjectSpriteBtn : GameObjectSprite
	{
		protected enum eBtnState
		{
			Normal = 0,
			Selected = 1,
		}

		protected DataTexture m_TextureNormal;
		protected DataTexture m_TextureSelected;
		
		protected int m_RegionNormal;
		protected int m_RegionSelected;
		
		protected eBtnState m_BtnState;

		/// <summary>
		/// Slot of the touch that selected the button, or -1 when none; kept across frames so a
		/// lifted finger can be told apart from one that slid off.
		/// </summary>
		protected int m_ButtonPressedIndex = -1;
		
		protected bool m_bSetAutoSizeToRegion = true;
		protected bool m_bEnabled = true;

		public GameObjectSpriteBtn()
		{
			m_Type = eObjectType.SpriteBtn;
		}
		
		public override void Draw()
		{
			base.Draw();
		}
		
		public override void Update(float TElapse)
		{
			base.Update(TElapse);
			
			if (!m_bEnabled)
			{
				return;
			}
			if (m_Color.a <= 0.0f)
			{
				return;
			}
			
			OEVector3 position = GetPosition();
			OEVector2 pos;
			int touchIndex = -1;

			// The rectangle is centred on the position, so x 100 with width 40 spans 80 to 120.
			float x0 = position.x - m_Width/2;
			float x1 = position.x + m_Width/2;
			float y0 = position.y - m_Height/2;
			float y1 = position.y + m_Height/2;

			for (int i = 0; i < OEDefines.TOUCH_NUM_MAX; ++i)
			{
				pos = MelbeTor.Engine.TouchGetPosition(i);

				// A slot reading (-1,-1) holds no touch and is skipped; the first slot inside the
				// rectangle wins.
				if (pos.x != -1.0f || pos.y != -1.0f)
				{
					if ( (pos.x >= x0 && pos.x <= x1) && ( pos.y >= y0 && pos.y <= y1))
					{
						touchIndex = i;
						break;
					}
				}
			}

			
			if (touchIndex >= 0)
			{
				if (m_BtnState == eBtnState.Normal)
				{
					m_ButtonPressedIndex = touchIndex;
					SetState(eBtnState.Selected);
					MelbeTor.Engine.TouchSendBtnTouchedEvent(this);
				}
			}
			else
			{
				// Losing the touch always returns the button to Normal. The pressed event fires
				// only if the pressing slot now reads (-1,-1), so sliding off while still touching
				// sends nothing.
				if (m_BtnState == eBtnState.Selected)
				{
					SetState(eBtnState.Normal);
					if (m_ButtonPressedIndex >= 0)
					{
						pos = MelbeTor.Engine.TouchGetPosition(m_ButtonPressedIndex);
						if (pos.x == -1 && pos.y == -1.0f)
						{
							MelbeTor.Engine.TouchSendBtnPressedEvent(this);
							m_ButtonPressedIndex = -1;
						}
					}
				}
			}
		}

		public void SetNormalTexture(DataTexture Tex, int Region)
		{
			// Does nothing when the texture and region are unchanged. Otherwise it shows them at
			// once, passing true to SetDisplayedRegion whatever the auto-size flag holds.
			if (m_TextureNormal != Tex || m_RegionNormal != Region)
			{
				m_TextureNormal = Tex;
				m_RegionNormal = Region;
				SetTexture(Tex);
				SetDisplayedRegion(Region, true);
			}
		}
		
		public void SetSelectedTexture(DataTexture Tex, int Region)
		{
			// Only stored here; SetState applies it when a touch selects the button.
			m_TextureSelected = Tex;
			m_RegionSelected = Region;
		}
		
		public void SetAutoSizeToRegion(bool autoSize)
		{
			m_bSetAutoSizeToRegion = autoSize;
		}
		
		public bool GetAutoSizeToRegion()
		{
			return m_bSetAutoSizeToRegion;
		}
		
		public void SetEnabled(bool enable)
		{
			m_bEnabled = enable;
		}
		
		public bool GetIsEnabled()
		{
			return m_bEnabled;
		}
		
		public float GetUVScaledWidth()
		{
			return m_Width;
		}
		
		public float GetUVScaledHeight()
		{
			return m_Height;
		}
		
		/// <summary>
		/// Applies the texture and region of the given state, changing each only when it differs.
		/// If that state has no texture set, the current look stays.
		/// </summary>
		private void SetState(eBtnState state)
		{
			m_BtnState = state;
			
			if (state == eBtnState.Normal)
			{
				if (m_TextureNormal != null)
				{
					if (m_Tex != m_TextureNormal)
					{
						SetTexture(m_TextureNormal);
					}
					if (m_DisplayedRegion != m_RegionNormal)
					{
						SetDisplayedRegion(m_RegionNormal, m_bSetAutoSizeToRegion);
					}
				}
			}
			else if (state == eBtnState.Selected)
			{
				if (m_TextureSelected != null)
				{
					if (m_Tex != m_TextureSelected)
					{
						SetTexture(m_TextureSelected);
					}
					if (m_DisplayedRegion != m_RegionSelected)
					{
						SetDisplayedRegion(m_RegionSelected, m_bSetAutoSizeToRegion);
					}
				}
			}
		}
	}
}

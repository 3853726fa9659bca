/*
 * Builds one part of a level pack on the level-select screen: a grid of LevelSelectButtonPanel
 * children inside a frame. When the part is locked, it adds a lock sprite, a star sprite and the
 * star count needed to unlock it. Create spawns the children, then SetButtonPositions lays out the
 * grid and sizes the frame. Update and TouchBtnPressed are forwarded to the children. UpdateMatrix
 * places the children, rebuilds the frame geometry and places the lock group. DrawFrame must be
 * called separately to draw the frame.
 */
using GarnoLio;


namespace TractorTrails
{
	//////////////////////////
	// Class LevelSelectPartPanel
	/////////////////////////
	public class LevelSelectPartPanel : UIPanel
	{
		protected int m_packIndex;
		protected int m_partIndex;

		/// <summary>
		/// The level range comes from the game manager in Create; SetButtonPositions derives the
		/// row count and m_frameSize from it.
		/// </summary>
		protected int m_levelFrom;
		protected int m_levelTo;
		protected OEVector2 m_frameSize = new OEVector2();

		/// <summary>
		/// Frame mesh buffers hold 54 vertices: 2 floats each for position and texture coordinates,
		/// 4 for colour.
		/// </summary>
		protected float[] m_frameVerts = new float[54*2];
   		protected float[] m_frameTexCoords = new float[54*2];
   		protected float[] m_frameTexColor = new float[54*4];


		protected GameObjectText m_pStarNumText;
		protected GameObjectSprite m_pStar;
		protected GameObjectSprite m_pLock;

		private GfxFrame m_pGfxFrame = new GfxFrame();

		/// <summary>
		/// Fixed capacity of 26 buttons; Create fills only the first numberOfLevels slots for the
		/// part.
		/// </summary>
		public LevelSelectButtonPanel[] m_pLevelButton = new LevelSelectButtonPanel[26];
		protected OEVector3[] m_buttonPosition = new OEVector3[26];

		//////////////////////////
		// Constructor
		/////////////////////////
		public LevelSelectPartPanel()
		{
			int b;
			for(b=0;b<26;b++)
			{
				m_pLevelButton[b] = null;
				m_buttonPosition[b].Set(0,0,0);
			}
			m_packIndex = 0;
			m_partIndex = 0;
			m_levelFrom = 0;
			m_levelTo = 0;
			m_frameSize.Set(0,0);
			for(b=0;b<54*2;b++)
			{
				m_frameVerts[b] = 0;
			}
			for(b=0;b<54*2;b++)
			{
				m_frameTexCoords[b] = 0;
			}
			m_pStarNumText = null;
			m_pStar = null;
			m_pLock = null;
		}

		//////////////////////////
		// Destructor
		/////////////////////////
		public override void Dispose()
		{
			// Children are disposed through their own Dispose, which destroys their engine
			// objects.
			for(int b=0;b<26;b++)
			{
				if(m_pLevelButton[b] != null)
				{
					m_pLevelButton[b].Dispose();
					m_pLevelButton[b] = null;
				}
			}
			if(m_pStarNumText != null)
			{
				MelbeTor.Engine.ObjectDestroy(m_pStarNumText);
				m_pStarNumText = null;
			}
			if(m_pStar != null)
			{
				MelbeTor.Engine.ObjectDestroy(m_pStar);
				m_pStar = null;
			}
			if(m_pLock != null)
			{
				MelbeTor.Engine.ObjectDestroy(m_pLock);
				m_pLock = null;
			}
			base.Dispose();
		}
		//////////////////////////
		// Methods
		/////////////////////////
		public virtual void Create(int packIndex, int partIndex)
        {
	        // Pack indexes outside 0 to 5 return before any state changes; partIndex is not
	        // range-checked here.
	        if(packIndex < 0 || packIndex >= 6) return;
	
	        float scaleFactor = GameUtils.GetScreenScaleFactor();
			
	        m_packIndex = packIndex;
	        m_partIndex = partIndex;

	        bool packPartUnlocked = false;
	        if(Globals.g_pGameManager != null)
	        {
		        // Without a game manager, the range keeps its earlier values and the part counts
		        // as locked.
		        Globals.g_pGameManager.GetLevelIndexFromTo(packIndex,partIndex,out m_levelFrom,out m_levelTo);
		        packPartUnlocked = Globals.g_pGameManager.IsPackUnlocked(m_packIndex,m_partIndex);
	        }
			
	        int d;
	        float size_x,size_y;
	        string strText = new string(new char[128]);

	        for(d=0;d<26;d++)
	        {
		        if(Globals.g_pGameManager != null)
		        {
			        // Button d shows level m_levelFrom + d. For example, with m_levelFrom 20, d 3
			        // gets level index 23, labelled "24". Buttons in a locked part are dimmed and
			        // show no stars.
			        if(d < GameDefines.g_gamePackList.list[m_packIndex].partInfo[m_partIndex].numberOfLevels)
			        {
				        if(m_pLevelButton[d] == null)
				        {
					        m_pLevelButton[d] = new LevelSelectButtonPanel();
        		
					        m_pLevelButton[d].SetParent(this);
					
					        m_pLevelButton[d].Create(packIndex,m_levelFrom+d,packPartUnlocked);
				        }
			        }
		        }
	        }
	        // Must run after the range is known, because the row count depends on m_levelTo -
	        // m_levelFrom.
	        SetButtonPositions();
	        if(packPartUnlocked == false)
	        {

		        if(m_pLock == null)
		        {

			        size_x = 64.0f * scaleFactor;
			        size_y = 64.0f * scaleFactor;
			        m_pLock = MelbeTor.Engine.ObjectSpawnSprite(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UIFrontendA),eObjectCategory.UI, GameDefines.LAYER_UI_MID1,0);
			        m_pLock.SetDisplayedRegion(1,true);
			        m_pLock.SetApplyHalfTexelFix(true);
			        m_pLock.SetSize(size_x,size_y);
		        }

		        if(m_pStar == null)
		        {
			        size_x = 32.0f * scaleFactor;
			        size_y = 32.0f * scaleFactor;

			        m_pStar = MelbeTor.Engine.ObjectSpawnSprite(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UICommon),eObjectCategory.UI,3,0);
			        m_pStar.SetDisplayedRegion(15,false);
			        m_pStar.SetSize(size_x,size_y);
			        m_pStar.SetApplyHalfTexelFix(true);
		        }

		        if(m_pStarNumText == null)
		        {
			        // The number shown is the part's numStarsToUnlock.
			        strText = string.Format("{0:D}",GameDefines.g_gamePackList.list[m_packIndex].partInfo[m_partIndex].numStarsToUnlock);

			        m_pStarNumText = MelbeTor.Engine.ObjectSpawnText(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UICommon),eObjectCategory.UI,3);
			        m_pStarNumText.SetText(strText);
			        m_pStarNumText.SetJustification(eTextJustifyType.Left);

			        GameUtils.ApplyGameObjectTextToScaleFactor(m_pStarNumText,0.8f);
		        }
	        }
        }
        /// <summary>
        /// Children are updated after the base panel, in slot order.
        /// </summary>
        public override void Update(float TElapse)
		{
			base.Update(TElapse);

			for(int i=0;i<26;i++)
			{
				if(m_pLevelButton[i] != null) m_pLevelButton[i].Update(TElapse); 
			}

		}
		public override void UpdateMatrix()
		{
			float scaleFactor = GameUtils.GetScreenScaleFactor();

			OEVector3 pos = new OEVector3();
			pos.Set(0,0,0);
			OEMatrix43 localMat = new OEMatrix43();
			OEMaths.Matrix43_SetIdentity(ref localMat);
			
			for(int i=0;i<26;i++)
			{
				if(m_pLevelButton[i] != null)
				{
					// Each child is translated to its grid cell and then composed with this
					// panel's matrix.
					pos = m_buttonPosition[i];

                    OEMaths.Matrix43_SetPosition(ref localMat, pos);
					OEMatrix43 buttonMat = m_pLevelButton[i].GetMatrix();
					Utils.Matrix43_MultMatrix43(ref buttonMat,localMat,m_mat);
                    m_pLevelButton[i].SetUpdate();
				}
			}
			OEVector2 frameSize = new OEVector2();
			frameSize.x = GameDefines.LEVEL_SELECT_PART_FRAME_WIDTH * scaleFactor;
			frameSize.y = GameDefines.LEVEL_SELECT_PART_FRAME_HEIGHT * scaleFactor;
			// The frame is rebuilt on every UpdateMatrix from m_frameSize, and every vertex colour
			// is set to opaque white (all four components 1).
			GameUtils.GenerateFrameVertsTexCoords(m_frameSize,frameSize,AssetDefines.Texture.UICommon,(int)AssetDefines.UICommon_TextureRegion.Frame,ref m_frameVerts,ref m_frameTexCoords);

			for(int i=0;i<9*6*4;i+=4)
			{
				m_frameTexColor[i+0] = 1;
				m_frameTexColor[i+1] = 1;
				m_frameTexColor[i+2] = 1;
				m_frameTexColor[i+3] = 1;
			}
			m_pGfxFrame.SetVertices(m_frameVerts);
			m_pGfxFrame.SetTexCoords(m_frameTexCoords);
			m_pGfxFrame.SetTexColor(m_frameTexColor);
			m_pGfxFrame.SetDataTexture(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UICommon));
	        m_pGfxFrame.SetMatrix43(m_mat);

            if (m_pLock != null)
	        {
				// The lock sits near the frame's top-right corner. The star below is offset from
				// the lock's position, and the text from the star's, so each depends on pos from
				// the block before it.
				pos.x = (m_frameSize.x * 0.5f) + (GameDefines.LEVEL_SELECT_PART_LOCK_FROM_EDGE_X * scaleFactor);
				pos.y = (m_frameSize.y * 0.5f) - (GameDefines.LEVEL_SELECT_PART_LOCK_FROM_EDGE_Y * scaleFactor);

				OEMaths.Matrix43_SetPosition(ref localMat, pos);
				Utils.Matrix43_MultMatrix43(m_pLock,localMat,m_mat);
			}

			if(m_pStar != null)
			{
				pos.x -= (GameDefines.LEVEL_SELECT_PART_STAR_LOCK_X_OFFSET * scaleFactor);
				pos.y -= (GameDefines.LEVEL_SELECT_PART_STAR_LOCK_Y_OFFSET * scaleFactor);

				OEMaths.Matrix43_SetPosition(ref localMat, pos);
				Utils.Matrix43_MultMatrix43(m_pStar,localMat,m_mat);
			}

			if(m_pStarNumText != null)
			{
				pos.x += (GameDefines.LEVEL_SELECT_PART_STAR_TEXT_OFFSET * scaleFactor);

				OEMaths.Matrix43_SetPosition(ref localMat, pos);
				Utils.Matrix43_MultMatrix43(m_pStarNumText,localMat,m_mat);
			}


		}
		public virtual void DrawFrame()
		{
			if(m_pGfxFrame != null) 
				m_pGfxFrame.Draw();
		}
		/// <summary>
		/// Every child sees every press; each keeps only presses on its own button.
		/// </summary>
		public override void TouchBtnPressed(GameObjectSpriteBtn pBtn)
		{
			for(int i=0;i<26;i++)
			{
				if(m_pLevelButton[i] != null) m_pLevelButton[i].TouchBtnPressed(pBtn);
			}
		}
        /// <summary>
        /// Five columns, with rows = (m_levelTo - m_levelFrom) / 5 + 1. For example, at scale 1
        /// with a range of 0 to 14: 3 rows, total width 5*48 + 4*8 = 272 and height 3*48 + 2*8 =
        /// 160. The first centre is (-112, 56), the step is 56, and the frame is 296 by 184.
        /// </summary>
        protected void SetButtonPositions()
		{
			float scaleFactor = GameUtils.GetScreenScaleFactor();

			OEVector3 pos = new OEVector3();
			pos.Set(0,0,0);

			float pad = (8.0f * scaleFactor);
			int wCount = 5;
			int hCount = (m_levelTo - m_levelFrom) / wCount + 1;
			float button_w = 48.0f * scaleFactor;
			float button_h = 48.0f * scaleFactor;

			float button_total_w = (wCount * button_w) + ((wCount-1) * pad);
			float button_total_h = (hCount * button_h) + ((hCount-1) * pad);

            int levelIndex = 0;
			pos.y = (button_total_h * 0.5f) - (button_h * 0.5f);

			for(int h=0;h<hCount;h++)
			{
				pos.x = (-button_total_w * 0.5f) + button_w * 0.5f;
				for(int w=0;w<wCount;w++)
				{
					// Cells past the 26 slots are counted but not stored.
					if(levelIndex < m_buttonPosition.Length) m_buttonPosition[levelIndex] = pos;
					levelIndex++;
					pos.x += (button_w + pad);
				}
				pos.y -= (button_h + pad);
			}
			m_frameSize.x = button_total_w + (24.0f * scaleFactor);
			m_frameSize.y = button_total_h + (24.0f * scaleFactor);
        }
	};

}

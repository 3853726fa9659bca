using GarnoLio;

namespace TractorTrails
{
    /// <summary>
    /// Row of up to eight direction sprites centred at the top of the screen. The panel slides down
    /// and fades in when shown, and slides up and fades out when hidden.
    /// </summary>
    public class LevelUIMovementPanel : UIPanel {

	    protected GameObjectSprite[] m_pDirections = new GameObjectSprite[8];
	    protected int m_directionCount; // total count of directions in this game
	    protected bool m_show;
	    protected float m_showCoef;
	    protected float m_hideTime;

        // Caching
        protected int m_cachedTempDirectionCount;
        
        // ctor();
        public LevelUIMovementPanel() : base() {
            // init UIPanel
		    for (int i=0; i<8; i++) 
			    m_pDirections[i] = null;
            // init attributes
		    m_directionCount = 0;
		    m_show = false;
		    m_showCoef = 0.0f;
		    m_hideTime = 0.0f;

            // init caching
            m_cachedTempDirectionCount = -1;
        }

        // dtor();
        public override void Dispose() {
		    for (int i=0; i<8; i++) {
                if (m_pDirections[i] != null) {
                    MelbeTor.Engine.ObjectDestroy(m_pDirections[i]);
                    m_pDirections[i] = null;
                }
            }
            // dispose UIPanel
            base.Dispose();
        }

	    // Create
	    public override void Create() {
            OEConfig oeConfig = MelbeTor.Config;
            float fScaleFactor = GameUtils.GetScreenScaleFactor();
		    for (int i=0; i<8; i++) {
                // Only empty slots are spawned, so a second Create keeps the existing sprites. The
                // direction count is still recomputed.
                if (m_pDirections[i] == null)
                {
                    m_pDirections[i] = MelbeTor.Engine.ObjectSpawnSprite(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UICommon), eObjectCategory.UI, GameDefines.LAYER_UI_BACKGROUND1, 0);
                    if (i == 0) m_pDirections[i].SetDisplayedRegion((int)AssetDefines.UICommon_TextureRegion.DirectionNow, true);
                    else m_pDirections[i].SetDisplayedRegion((int)AssetDefines.UICommon_TextureRegion.Direction, true);
                    m_pDirections[i].SetApplyHalfTexelFix(true);
                    // Every slot starts invisible. Only the first m_directionCount slots are
                    // raised to full alpha below, so unused slots never appear.
                    m_pDirections[i].SetAlpha(0.0f);
                }
            }

            // Get the total count of directions in this game
            GameData gameData = Globals.g_pGameManager.GetGameData();
            // Without game data the count stays 0, so no arrow is shown and Show() does nothing.
            // The loops index m_pDirections by this count, so it must not exceed 8.
            if (gameData != null) {
                // currently, you can get the total count of directions from the number of item that is already active
                // the minimum is 1 + 1 (Now + 1 more direction for the first level)
                m_directionCount = Globals.g_pGameManager.GetItemCount(ItemType.VehicleQueue) + 1;
            }

            // make the directions in use visible
            for (int i=0; i<m_directionCount; i++) {
                if (m_pDirections[i] != null) m_pDirections[i].SetAlpha(1.0f);
            }
            // start at the hidden position
            OEVector2 pHidePos = new OEVector2();
            pHidePos.x = oeConfig.screenWidth * 0.5f;
            // The hidden position is 16 scaled units above the top edge and the shown position is
            // 16 below it. With a scale factor of 2 these are y = -32 and y = 32.
            pHidePos.y = -(16 * fScaleFactor);
            this.SetPosition(pHidePos.x, pHidePos.y);
	    }

	    // Update
	    public override void Update(float TElapse) {
            bool updateShow = false;

		    // auto show the movement panel if a direction is given but the movement panel is hidden (because the game just started)
		    if (m_show == false && Globals.LevelManager_IsPaused() == false) {
			    World world = Globals.LevelManager_GetWorld();
			    if (world != null) {
				    Vehicle vehicle = world.GetVehicle();
				    if (vehicle != null && vehicle.IsMoving())
					    this.Show();
			    }
		    }

		    // count down the hidetimer first
		    if (m_hideTime > 0.0f) {
			    // do count down
			    m_hideTime -= TElapse;
			    // When the delay expires, the slide-out below starts in the same frame.
			    if (m_hideTime <= 0.0f) {
				    m_hideTime = 0.0f;
				    m_show = false;
			    }
		    }

		    if (m_show) {
			    if (m_showCoef < 1.0f) {
				    // At 4 per second a full slide takes 0.25 s, which is about 15 frames at 60
				    // fps.
				    m_showCoef += TElapse * 4.0f;
				    if (m_showCoef >= 1.0f) m_showCoef = 1.0f;
				    updateShow = true;
			    }
		    }
		    else {
			    // Return the screen to the original state
			    // but current state is showing, we need to return
			    if (m_showCoef > 0.0f) {
				    m_showCoef -= TElapse * 4.0f;
				    if (m_showCoef <= 0.0f) m_showCoef = 0.0f;
				    updateShow = true;
			    }
		    }

		    if (updateShow) {
                OEConfig oeConfig = MelbeTor.Config;
                float fScaleFactor = GameUtils.GetScreenScaleFactor();
                OEVector2 pHidePos = new OEVector2();
                OEVector2 pShowPos = new OEVector2();
                OEVector2 pPos = new OEVector2();
                pHidePos.x = oeConfig.screenWidth * 0.5f;
                pHidePos.y = -(16 * fScaleFactor);
                pShowPos.x = oeConfig.screenWidth * 0.5f;
                pShowPos.y = (16 * fScaleFactor);
                // Linear blend between the hidden and shown positions. With scale 1 and coef 0.5:
                // -16 + (16 - -16) * 0.5 = 0.
                pPos = pHidePos + ((pShowPos - pHidePos) * m_showCoef);
                this.SetPosition(pPos.x, pPos.y);
                for (int i=0; i<m_directionCount; i++)
                    if (m_pDirections[i] != null) m_pDirections[i].SetAlpha(m_showCoef);
            }

            // Update ui from data that reads from the game
            UpdateUIFromData();

            base.Update(TElapse);
	    }

	    // UpdateMatrix
	    public override void UpdateMatrix() {

            OEVector3 pos = new OEVector3();
            OEMatrix43 matTemp = new OEMatrix43();
            pos.Set(0, 0, 0);

            OEMaths.Matrix43_SetIdentity(ref matTemp); 

            float totalWidth;
            int totalDirectionCount = m_directionCount;

            // needs this info
            float width = 0.0f;
            DataTexture pArrowTex = Globals.g_pAsset.GetTexture(AssetDefines.Texture.UICommon);
            if (pArrowTex != null)
                width = pArrowTex.GetRegionSourceWidth((int)AssetDefines.UICommon_TextureRegion.Direction);
            float gapWidth = 0.0f;

            // Calculate top left position
            totalWidth = (totalDirectionCount - 1) * width;
            pos.x -= totalWidth * 0.5f;

            // Position all arrows involved in this level
            OEVector3 posTemp = new OEVector3();
            for (int i=0; i<m_directionCount; i++) {
                if (m_pDirections[i] != null) {
                    posTemp = pos;
                    OEMaths.Matrix43_SetPosition(ref matTemp, posTemp);
                    Utils.Matrix43_MultMatrix43(m_pDirections[i], matTemp, m_mat);

                    pos.x += width + gapWidth;
                }
            }
        }

        // Custom functions

        public void Hide(bool immediate) {
		    if (immediate) {
			    m_show = false;
			    m_hideTime = 0.0f;
		    }
		    else {
			    // keep it display for 1 seconds and hide it
			    m_hideTime = 1.0f;
		    }
        }

        public void Show() {
            if (m_directionCount > 1) {
                m_show = true;
                m_hideTime = 0.0f;
            }
        }

        public void UpdateUIFromData() {

            World world = Globals.LevelManager_GetWorld();
            if (world == null) return;
            Vehicle vehicle = world.GetVehicle();
            if (vehicle == null) return;

            int iTempDirectionCount = world.GetCurrentlDirectionCount();

            // Update cache
            if (m_cachedTempDirectionCount != iTempDirectionCount) { // something changed

                m_cachedTempDirectionCount = iTempDirectionCount;

                // All arrows are switched off first, then the first N are switched back on. A
                // count of 0 or less leaves all off, and a count of m_directionCount or more
                // lights all.
                for (int i = 0; i < m_directionCount; i++) {
                    if (m_pDirections[i] != null) {
                        if (i == 0) m_pDirections[i].SetDisplayedRegion((int)AssetDefines.UICommon_TextureRegion.DirectionNowOff, true);
                        else m_pDirections[i].SetDisplayedRegion((int)AssetDefines.UICommon_TextureRegion.DirectionOff, true);
                    }
                }

                int iArrowOnCount = m_cachedTempDirectionCount;
                for (int i = 0; i < m_directionCount; i++) {
                    if (iArrowOnCount <= 0) break;
                    if (m_pDirections[i] != null) {
                        if (i == 0) m_pDirections[i].SetDisplayedRegion((int)AssetDefines.UICommon_TextureRegion.DirectionNow, true);
                        else m_pDirections[i].SetDisplayedRegion((int)AssetDefines.UICommon_TextureRegion.Direction, true);
                    }
                    --iArrowOnCount;
                }

                SetUpdate(); // set SetUpdate to tell the melbetor that we need to updatematrix, there will be changes because the m_pDirection region changes and these regions have different width
            }
        }
    };
};

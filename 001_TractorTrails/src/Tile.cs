/*
 * Models one grid tile of a level: up to eight textured layers with UV scrolling and frame
 * animation, a world matrix with a derived bounding box, links to four neighbours, and the props
 * that can sit on it (tree shoot, tree, star, rock, coin, floating star). The usual order is
 * construct, Create (a Reset), then SetPosition/SetLayer/SetTileProp, then DidCreate, then Update
 * every frame before Draw. Vehicle callbacks plant trees, collect stars and coins, and run the
 * secret-nest bird burst. GenerateHistoryStates, OnSaveHistory and OnLoadHistory snapshot, write
 * and rebuild prop and blocking state through XML attributes. Scratch values such as g_verts,
 * g_position, g_min and g_max live in Globals and are overwritten by every call that uses them.
 */
using System;
using System.Xml;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using GarnoLio;

namespace TractorTrails
{    
    public class Tile
    {
        #region Members
        /// <summary>
        /// Set by the constructor and by SetPosition; Update rebuilds the world-space corners and
        /// bounding box once while it is true, then clears it.
        /// </summary>
        protected bool                  m_update;
        /// <summary>
        /// World transform of the tile; position is read and written through Utils helpers, and
        /// props take their positions from it at creation time.
        /// </summary>
        protected Matrix44              m_mat = new Matrix44(true);
        protected int					m_groupID;
        /// <summary>
        /// Set whenever a vehicle event changes the props on this tile, and cleared only by Reset.
        /// </summary>
        public bool						m_stateDirty;
        /// <summary>
        /// Null until the first Update that runs with m_update set, so CheckIntersection returns
        /// false before then.
        /// </summary>
        protected Box					m_pBoundingBox;

        /// <summary>
        /// One entry per layer. Draw renders layers 1 to 7, and renders layer 0 only when the debug
        /// tile-type flag is on.
        /// </summary>
        protected TileLayerInfo[]       layerInfo = new TileLayerInfo[8];
        /// <summary>
        /// Both grid indexes stay -1 until SetIndexes is called.
        /// </summary>
        protected int					m_indexX;
        protected int					m_indexY;
        /// <summary>
        /// Neighbours in slots 0 to 3; a null slot means there is no neighbour in that direction.
        /// </summary>
        protected Tile[]                m_pAdjacentTiles = new Tile[4];

        /// <summary>
        /// Created only in DidCreate on a plantable tile. While not shown it is parked at (-100,
        /// 100, 0) instead of being disposed.
        /// </summary>
        protected TreeShoot				m_pTreeShoot;
        /// <summary>
        /// Becomes true once CreateTreeShoot has moved the shoot onto the tile. It gates
        /// SetToVertBuffer and stops the shoot from being placed a second time.
        /// </summary>
        protected bool					m_treeShootSetup;
        protected Tree					m_pTree;
        protected Star					m_pStar;
        protected Rock					m_pRock;
        protected Coin					m_pCoin;
        protected FloatingStar			m_pFloatingStar;
        /// <summary>
        /// Becomes true once MoveOut has been sent to the floating star; Update removes the
        /// floating star only after this.
        /// </summary>
        protected bool					m_floatingStarSetup;

        /// <summary>
        /// Random jitter of -4 + Rand() * 8 on x and y, set once in the constructor. The tree and
        /// the shoot add 7 to x before transforming it by m_mat.
        /// </summary>
        protected OEVector3				m_tilePropOffset = new OEVector3();
        /// <summary>
        /// -1 means no planting is pending. OnVehicleEndOfJourney or OnVehiclePopOut turns it into
        /// a growth delay and resets it to -1.
        /// </summary>
        protected int					m_treePlantedIndex;
        /// <summary>
        /// Counts down in Update once a tree is pending; IsTreeGrowing reports true while it is
        /// above zero.
        /// </summary>
        protected float					m_treeSpawnDelay;
        /// <summary>
        /// Set by SpawnTree and cleared only by Reset. The countdown in Update acts only while the
        /// delay is still positive.
        /// </summary>
        protected bool					m_spawningTree;

        /// <summary>
        /// -1 means this tile has no path node, and IsBlocked then reports true.
        /// </summary>
        protected int					m_pathNodeIdx;
        
        protected TilePropType          m_tilePropType;
        /// <summary>
        /// Set by SetTileProp; the next Update creates the prop and clears the flag.
        /// </summary>
        protected bool					m_createTilePropType;

        /// <summary>
        /// GenerateHistoryStates fills these, and OnSaveHistory writes them instead of the live
        /// state.
        /// </summary>
        protected bool					m_historyStateTreeSpawned;      //loading and saving level history states
        protected bool					m_historyStateStarSpawned;
        protected bool					m_historyStateCoinSpawned;
        protected bool					m_historyStateRockSpawned;
        protected bool					m_historyStateBlocked;

		/// <summary>
		/// Copied from layer 0 by SetLayer. It is cleared by DidCreate when the pack's achievement
		/// is already unlocked, and again once the bird burst ends.
		/// </summary>
		protected bool					m_secretNest;
		/// <summary>
		/// Seconds until the next tree shake on a secret nest; it restarts at 7.5 after each shake.
		/// </summary>
		protected float					m_secretShakeTime;
		/// <summary>
		/// Seconds until the next pair of birds during a burst; it starts at 0, so the first pair
		/// appears on the first burst frame.
		/// </summary>
		protected float					m_spawnBirdTime;
		/// <summary>
		/// Length of the remaining bird burst. OnVehicleCrash sets it to 2 seconds when a tree is
		/// present.
		/// </summary>
		protected float					m_spawnBirdTotalTime;

		/// <summary>
		/// Set by DidCreate when any layer scrolls, so Draw still renders this tile in the
		/// consolidated-screen render state unless the world can consolidate tiles.
		/// </summary>
		protected bool					m_forceDrawTile;

        /// <summary>
        /// One quad per layer, built lazily in Update the first time that layer's texture
        /// coordinates are computed.
        /// </summary>
        private PSSGfxQuad[]            m_gfxQuad;
        #endregion

        #region Setup Stuff
        /// <summary>
        /// Puts every field in its idle state. The only non-deterministic value is the prop offset.
        /// </summary>
        public Tile()
        {
            m_update = true;

            Utils.Matrix44_SetIdentity(ref m_mat);
            m_groupID = 0;
            m_stateDirty = false;
            m_pBoundingBox = null;

            for (int i = 0; i < 8; ++i)
            {
                layerInfo[i] = new TileLayerInfo();
                layerInfo[i].Init();
            }

            m_indexX = -1;
            m_indexY = -1;

            for (int i = 0; i < 4; ++i)
            {
                m_pAdjacentTiles[i] = null;
            }

            m_pTreeShoot = null;
            m_pTree = null;
            m_pStar = null;
            m_pRock = null;
            m_pCoin = null;
            m_pFloatingStar = null;

            m_treePlantedIndex = -1;
            m_treeSpawnDelay = 0f;
            m_spawningTree = false;

            // With Rand() in 0..1, Rand() of 0.25 gives -4 + 2 = -2.
            m_tilePropOffset.x = -4.0f + OEMaths.Rand() * 8.0f;
            m_tilePropOffset.y = -4.0f + OEMaths.Rand() * 8.0f;
            m_tilePropOffset.z = 0.0f;

            m_pathNodeIdx = -1;
            
            m_tilePropType = TilePropType.None;
            m_createTilePropType = false;

            m_historyStateTreeSpawned = false;
            m_historyStateStarSpawned = false;
            m_historyStateCoinSpawned = false;
            m_historyStateRockSpawned = false;
            m_historyStateBlocked = false;

			m_secretNest = false;
			m_secretShakeTime = 7.5f;
			m_spawnBirdTime = 0f;
			m_spawnBirdTotalTime = 0f;

			m_forceDrawTile = false;

            m_treeShootSetup = false;
            m_floatingStarSetup = false;

            // Entries stay null until Update has valid texture coordinates for their layer.
            m_gfxQuad = new PSSGfxQuad[8];
            for (int i = 0; i < 8; ++i)
            {
                m_gfxQuad[i] = null;
            }
        }

        /// <summary>
        /// Releases the bounding box, the owned props, the animation controllers and the quads.
        /// Because m_gfxQuad ends up null, Update and Draw must not run on this tile afterwards.
        /// </summary>
        public virtual void Dispose()
        {
            if (m_pBoundingBox != null)
            {
                m_pBoundingBox.Dispose();
                m_pBoundingBox = null;
            }

            if (m_pTreeShoot != null)
            {
                m_pTreeShoot.Dispose();
                m_pTreeShoot = null;
            }

            if (m_pTree != null)
            {
                m_pTree.Dispose();
                m_pTree = null;
            }

            if (m_pStar != null)
            {
                m_pStar.Dispose();
                m_pStar = null;
            }

            if (m_pRock != null)
            {
                m_pRock.Dispose();
                m_pRock = null;
            }

            if (m_pCoin != null)
            {
                m_pCoin.Dispose();
                m_pCoin = null;
            }

            // Only the texture coordinate arrays are dropped; the textures themselves are not
            // disposed here.
            for (int i = 0; i < 8; ++i)
            {
                if (layerInfo[i].pAnimController != null)
                {
                    layerInfo[i].pAnimController.Dispose();
                    layerInfo[i].pAnimController = null;
                }

                if(layerInfo[i].pTexCoords != null)
                {
                    layerInfo[i].pTexCoords = null;
                }
            }

            for (int i = 0; i < 8; ++i)
            {
                if(m_gfxQuad[i] != null)
                {
                    m_gfxQuad[i].Dispose();
                    m_gfxQuad[i] = null;
                }
            }
            m_gfxQuad = null;
        }

        /// <summary>
        /// Returns the tile to its pre-play prop state. The tree shoot made in DidCreate is kept
        /// but parked off-screen. The tree, star, rock and coin are disposed, and the floating star
        /// is killed. Layers, position, grid indexes, neighbours and path node are left as they
        /// are.
        /// </summary>
        public virtual void Reset()
        {
            if (m_pTreeShoot != null)
            {
                Globals.g_position.Set(-100.0f, 100.0f, 0.0f);
                m_pTreeShoot.SetPosition(Globals.g_position);
            }
            
            if (m_pTree != null)
            {
                m_pTree.Dispose();
                m_pTree = null;
            }
            
            if (m_pStar != null)
            {
                m_pStar.Dispose();
                m_pStar = null;
            }
            
            if (m_pRock != null)
            {
                m_pRock.Dispose();
                m_pRock = null;
            }
            
            if (m_pCoin != null)
            {
                m_pCoin.Dispose();
                m_pCoin = null;
            }
            
            // The floating star is released with Kill instead of Dispose.
            if (m_pFloatingStar != null)
            {
                m_pFloatingStar.Kill();
                m_pFloatingStar = null;
            }

            m_treePlantedIndex = -1;
            m_treeSpawnDelay = 0f;
            m_spawningTree = false;

            m_stateDirty = false;

            m_historyStateTreeSpawned = false;
            m_historyStateStarSpawned = false;
            m_historyStateCoinSpawned = false;
            m_historyStateRockSpawned = false;
            m_historyStateBlocked = false;

			m_secretNest = false;
			m_secretShakeTime = 7.5f;
			m_spawnBirdTime = 0f;
			m_spawnBirdTotalTime = 0f;

            m_treeShootSetup = false;
            m_floatingStarSetup = false;
        }

        /// <summary>
        /// Creation is just a Reset here; set-up that depends on the layers waits for DidCreate.
        /// </summary>
        public virtual void Create()
        {
            Reset();
        }

        /// <summary>
        /// Must run after SetLayer, because it reads the secret-nest flag from layer 0 and the
        /// scroll speeds of every layer.
        /// </summary>
        public virtual void DidCreate()
        {
            // Pack indexes 1 to 5 map to achievements 18 to 22; pack 3, for example, checks 20. An
            // unlocked achievement disables the nest, and any other pack index leaves it as it is.
            if (m_secretNest)
            {
                LevelConfig levelConfig = Globals.g_pGameManager.GetLevelConfig();
                Social pSocial = Globals.g_pGameManager.GetSocial();
                if (levelConfig != null && pSocial != null)
                {
                    if (levelConfig.packIndex == 1)
                    {
                        if (pSocial.IsAchievementUnlocked(18))
                        {
                            m_secretNest = false;
                        }
                    }
                    else if (levelConfig.packIndex == 2)
                    {
                        if (pSocial.IsAchievementUnlocked(19))
                        {
                            m_secretNest = false;
                        }
                    }
                    else if (levelConfig.packIndex == 3)
                    {
                        if (pSocial.IsAchievementUnlocked(20))
                        {
                            m_secretNest = false;
                        }
                    }
                    else if (levelConfig.packIndex == 4)
                    {
                        if (pSocial.IsAchievementUnlocked(21))
                        {
                            m_secretNest = false;
                        }
                    }
                    else if (levelConfig.packIndex == 5)
                    {
                        if (pSocial.IsAchievementUnlocked(22))
                        {
                            m_secretNest = false;
                        }
                    }
                }
            }

            for (int i = 0; i < 8; ++i)
            {
                DataTexture pTex = layerInfo[i].pTexture;
                if (pTex != null)
                {
                    // Scrolling layers switch their texture to Repeat wrapping, so offsets beyond
                    // the texture edge tile instead of clamping. The texture is cast to
                    // DataTexturePSS here.
                    if (layerInfo[i].UScroll != 0.0f || layerInfo[i].VScroll != 0.0f)
                    {
                        ((DataTexturePSS)pTex).Tex2D.SetWrap(TextureWrapMode.Repeat);
						m_forceDrawTile = true;
                    }
                }
            }

            // The shoot is built once, ahead of play, and kept parked until CreateTreeShoot moves
            // it onto the tile.
            if (CanPlantTree() && m_pTreeShoot == null)
            {
                m_pTreeShoot = new TreeShoot();
                m_pTreeShoot.SetTile(this);
                m_pTreeShoot.Create();
                Globals.g_position.Set(-100.0f, 100.0f, 0.0f);
                m_pTreeShoot.SetPosition(Globals.g_position);
            }
        }
        
        /// <summary>
        /// Per-frame work runs in a fixed order. Pending props are created first, then layer
        /// scrolling and animation run. The star and the tree countdown come next, then the
        /// bounding box rebuild and the texture coordinate rebuild. Each prop is updated after
        /// that, followed by the floating star and the secret nest.
        /// </summary>
        public virtual void Update(float TElapse)
        {
            // Handles one queued prop per call. Only Tree, Star and Coin are built here, and a
            // tree created this way goes straight to idle without a spawn burst.
            if (m_createTilePropType)
            {
                m_createTilePropType = false;

                if (m_tilePropType == TilePropType.Tree)
                {
                    CreateTree();
                    if (m_pTree != null)
                    {
                        m_pTree.PlayAnimIdle();
                    }
                }
                else if (m_tilePropType == TilePropType.Star)
                {
                    CreateStar();
                }
                else if (m_tilePropType == TilePropType.Coin)
                {
                    CreateCoin();
                }
            }

            // While the world can consolidate tiles, UV scrolling freezes, but frame animation
            // below still advances.
            bool doLayerAnim = true;
            World pWorld = Globals.LevelManager_GetWorld();
            if (pWorld != null)
            {
                if (pWorld.CanConsolidateTiles())
                {
                    doLayerAnim = false;
                }
            }

            for (int i = 0; i < 8; ++i)
            {
                DataTexture tex = layerInfo[i].pTexture;
                if (tex != null)
                {
                    if (doLayerAnim)
                    {
                        if (layerInfo[i].UScroll != 0.0f)
                        {
                            // The offset wraps by one texture span. With max U 1.0, offset 0.95,
                            // scroll 0.2 and elapsed 0.5, it reaches 1.05 and becomes 0.05.
                            layerInfo[i].UOffset += TElapse * layerInfo[i].UScroll;

                            if (layerInfo[i].UOffset > tex.GetMaxU())
                            {
                                layerInfo[i].UOffset -= tex.GetMaxU();
                            }
                            else if (layerInfo[i].UOffset < -(tex.GetMaxU()))
                            {
                                layerInfo[i].UOffset += tex.GetMaxU();
                            }

                            layerInfo[i].updateTexture = true;
                        }

                        if (layerInfo[i].VScroll != 0.0f)
                        {
                            layerInfo[i].VOffset += TElapse * layerInfo[i].VScroll;

                            if (layerInfo[i].VOffset > tex.GetMaxV())
                            {
                                layerInfo[i].VOffset -= tex.GetMaxV();
                            }
                            else if (layerInfo[i].VOffset < -(tex.GetMaxV()))
                            {
                                layerInfo[i].VOffset += tex.GetMaxV();
                            }

                            layerInfo[i].updateTexture = true;
                        }
                    }
                }

                // A frame change writes the frame ID into region and marks the coordinates dirty.
                // An unchanged frame costs no rebuild.
                if (layerInfo[i].pAnimController != null)
                {
                    layerInfo[i].pAnimController.Update(TElapse);

                    int newFrameID = layerInfo[i].pAnimController.GetFrameID();
                    if (layerInfo[i].lastFrameID != newFrameID)
                    {
                        layerInfo[i].lastFrameID = newFrameID;
                        layerInfo[i].region = newFrameID;
                        layerInfo[i].updateTexture = true;
                    }
                }
            }

            // A finished star is disposed, and a plantable tile then shows its tree shoot.
            if (m_pStar != null)
            {
                if (m_pStar.IsReadyToKill())
                {
                    m_pStar.Dispose();
                    m_pStar = null;

                    if (CanPlantTree())
                    {
                        SpawnTreeShoot();
                    }
                }
            }

            // Tree growth waits while a star is on the tile. When the delay runs out, the shoot is
            // parked, and the tree appears with a burst. After that the UI count is refreshed and
            // the pop sound plays.
            if (m_pStar == null)
            {
                if (m_spawningTree)
                {
                    if (m_treeSpawnDelay > 0.0f)
                    {
                        m_treeSpawnDelay -= TElapse;

                        if (m_treeSpawnDelay <= 0.0f)
                        {
                            m_treeSpawnDelay = 0.0f;

                            if (m_pTreeShoot != null)
                            {
                                Globals.g_position.Set(-100.0f, 100.0f, 0.0f);
                                m_pTreeShoot.SetPosition(Globals.g_position);
                            }

                            CreateTree();

                            if (m_pTree != null)
                            {
                                m_pTree.SpawnBurstOnUpdate();
                            }
                            
                            Globals.LevelManager_UIUpdateTreeCount();

                            if (pWorld != null)
                            {
                                pWorld.PlayTreePopSound();
                            }

                            // Lifetime plant count; once it reaches 15000, achievement 3 is
                            // requested on this and every later plant.
                            GameData pGameData = Globals.g_pGameManager.GetGameData();
                            if(pGameData != null)
                            {
                                pGameData.treePlantTotalCount++;
                                if(pGameData.treePlantTotalCount >= 15000)
                                {
                                    Social pSocial = Globals.g_pGameManager.GetSocial();
                                    if(pSocial != null)
                                    {
                                        pSocial.UnlockAchievement(3);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Rebuilds a 64 by 64 quad centred on the local origin (±32 in x and y) and transforms
            // its corners by m_mat. The axis-aligned bounds of the result become the box. A tile
            // at (100, 50, 0) with no rotation gets the box (68, 18, 0) to (132, 82, 0).
            if (m_update)
            {
                m_update = false;

                float sz = 32.0f;
                Globals.g_verts[0] = -sz; Globals.g_verts[1] = -sz; Globals.g_verts[2] = 0.0f;
                Globals.g_verts[3] = sz; Globals.g_verts[4] = -sz; Globals.g_verts[5] = 0.0f;
                Globals.g_verts[6] = -sz; Globals.g_verts[7] = sz; Globals.g_verts[8] = 0.0f;
                Globals.g_verts[9] = sz; Globals.g_verts[10] = sz; Globals.g_verts[11] = 0.0f;

                for (int i = 0; i < 12; i += 3)
                {
                    Utils.Matrix44_ApplyFloat3(m_mat, ref Globals.g_verts[i], ref Globals.g_verts[i + 1], ref Globals.g_verts[i + 2]);
                }

                if (m_pBoundingBox == null)
                {
                    m_pBoundingBox = new Box();
                }

                if (m_pBoundingBox != null)
                {
                    // Sentinel extremes ensure the first corner sets both min and max.
                    Globals.g_min.Set(3.4e+37f, 3.4e+37f, 3.4e+37f);
                    Globals.g_max.Set(-3.4e+37f, -3.4e+37f, -3.4e+37f);

                    for (int i = 0; i < 12; i += 3)
                    {
                        if (Globals.g_verts[i] < Globals.g_min.x) Globals.g_min.x = Globals.g_verts[i];
                        if (Globals.g_verts[i + 1] < Globals.g_min.y) Globals.g_min.y = Globals.g_verts[i + 1];
                        if (Globals.g_verts[i + 2] < Globals.g_min.z) Globals.g_min.z = Globals.g_verts[i + 2];
                        if (Globals.g_verts[i] > Globals.g_max.x) Globals.g_max.x = Globals.g_verts[i];
                        if (Globals.g_verts[i + 1] > Globals.g_max.y) Globals.g_max.y = Globals.g_verts[i + 1];
                        if (Globals.g_verts[i + 2] > Globals.g_max.z) Globals.g_max.z = Globals.g_verts[i + 2];
                    }

                    m_pBoundingBox.Set(Globals.g_min, Globals.g_max);
                }
            }

            // Only a layer with a texture and a region in 0..GetNumRegions()-1 is rebuilt.
            // Otherwise updateTexture stays set and the layer is retried every frame.
            for (int i = 0; i < 8; ++i)
            {
                if (layerInfo[i].updateTexture)
                {
                    if (layerInfo[i].pTexture != null && layerInfo[i].region > -1 && layerInfo[i].region < layerInfo[i].pTexture.GetNumRegions())
                    {
                        layerInfo[i].updateTexture = false;

                        if (layerInfo[i].pTexCoords == null)
                        {
                            layerInfo[i].pTexCoords = new float[8];
                        }

                        if (layerInfo[i].pTexCoords != null)
                        {
                            layerInfo[i].pTexture.GetRegionCoords(layerInfo[i].region, Globals.g_textureCoords);

                            float x = 0.0f, y = 0.0f;
                            // This insets each edge by half a texel scaled by the texture's U
                            // span. With width 256 and max U 1.0, x = 0.5/256 * 1 * 2 ≈ 0.0039.
                            // The y value is computed the same way from the height.
                            x = (0.5f / layerInfo[i].pTexture.GetWidth()) * layerInfo[i].pTexture.GetMaxU() * 2.0f;
                            y = (0.5f / layerInfo[i].pTexture.GetHeight()) * layerInfo[i].pTexture.GetMaxU() * 2.0f;

                            // The inset is added on one side and subtracted on the other: entries
                            // 0 and 4 gain x while 2 and 6 lose it, and entries 1 and 3 lose y
                            // while 5 and 7 gain it. The scroll offsets are then added to every
                            // corner.
                            layerInfo[i].pTexCoords[0] = Globals.g_textureCoords[0] + x + layerInfo[i].UOffset;
                            layerInfo[i].pTexCoords[1] = Globals.g_textureCoords[1] - y + layerInfo[i].VOffset;
                            layerInfo[i].pTexCoords[2] = Globals.g_textureCoords[2] - x + layerInfo[i].UOffset;
                            layerInfo[i].pTexCoords[3] = Globals.g_textureCoords[3] - y + layerInfo[i].VOffset;
                            layerInfo[i].pTexCoords[4] = Globals.g_textureCoords[4] + x + layerInfo[i].UOffset;
                            layerInfo[i].pTexCoords[5] = Globals.g_textureCoords[5] + y + layerInfo[i].VOffset;
                            layerInfo[i].pTexCoords[6] = Globals.g_textureCoords[6] - x + layerInfo[i].UOffset;
                            layerInfo[i].pTexCoords[7] = Globals.g_textureCoords[7] + y + layerInfo[i].VOffset;

                            // New quads take world-space corners from g_verts, so their matrix is
                            // the identity. On later rebuilds only the texture coordinates change.
                            if (m_gfxQuad[i] == null)
                            {
                                m_gfxQuad[i] = new PSSGfxQuad();
                                m_gfxQuad[i].SetTexture(layerInfo[i].pTexture);
                                m_gfxQuad[i].SetColor(global::GarnoLio.OEColor4.White());
                                m_gfxQuad[i].SetVerts(Globals.g_verts);
                                m_gfxQuad[i].SetMatrix(Utils.Matrix44toMatrix4(Globals.g_idenMat));
                            }

                            if (m_gfxQuad[i] != null)
                            {
                                m_gfxQuad[i].SetTexCoords(layerInfo[i].pTexCoords);
                            }
                        }
                    }
                }
            }

            if (m_pTreeShoot != null)
            {
                m_pTreeShoot.Update(TElapse);
            }

            if (m_pTree != null)
            {
                m_pTree.Update(TElapse);
            }

            if (m_pStar != null)
            {
                m_pStar.Update(TElapse);
            }

            if (m_pRock != null)
            {
                m_pRock.Update(TElapse);
            }

            if (m_pCoin != null)
            {
                m_pCoin.Update(TElapse);
            }

            if (m_pFloatingStar != null)
            {
                // The floating star is removed only after MoveOut was sent, it has stopped moving
                // out, and its radius has shrunk to zero or less. The pickup sound then plays
                // once.
                if (m_floatingStarSetup && !m_pFloatingStar.m_moveOut && m_pFloatingStar.m_radius <= 0.0f)
                {
                    m_pFloatingStar.Kill();
                    m_pFloatingStar = null;

                    // Sound.
                    LevelSoundManager pSoundManager = Globals.g_pGameManager.GetLevelSoundManager();
                    if (pSoundManager != null)
                    {
                        pSoundManager.Play(LevelSoundType.StarPickup);
                    }
                }
            }

            // Secret-nest behaviour needs a tree on the tile. The tree shakes every 7.5 seconds.
            if (m_pTree != null && m_secretNest)
            {
                m_secretShakeTime -= TElapse;
                if (m_secretShakeTime <= 0.0f)
                {
                    m_secretShakeTime = 7.5f;

                    if (m_pTree != null)
                    {
                        m_pTree.Shake(10f, 3.5f);
                    }
                }

                // A crash starts a 2 second burst that spawns two birds every 0.1 seconds near the
                // tile, about twenty spawns in all. When the burst ends, the pack achievement is
                // unlocked and the nest turns off, so this happens once per tile until Reset.
                if (m_spawnBirdTotalTime > 0.0f)
                {
                    m_spawnBirdTime -= TElapse;
                    if (m_spawnBirdTime <= 0.0f)
                    {
                        m_spawnBirdTime = 0.1f;

                        if (pWorld != null)
                        {
                            OEVector3 pos;
                            GetPosition(out pos);
                            pos.x = pos.x + (-8.0f + OEMaths.Rand() * 16f);
                            // With Rand() in 0..1, birds appear within ±8 of the tile in x and 8
                            // to 24 above it in y.
                            pos.y = pos.y + (8.0f + OEMaths.Rand() * 16f);

                            Bird pBird = (Bird)pWorld.SpawnWorldObject(WorldObjectType.Bird, pos);
                            if (pBird != null)
                            {
                                pBird.FlyAway();
                            }

                            pBird = (Bird)pWorld.SpawnWorldObject(WorldObjectType.Bird, pos);
                            if (pBird != null)
                            {
                                pBird.FlyAway();
                            }
                        }
                    }

                    m_spawnBirdTotalTime -= TElapse;
                    if (m_spawnBirdTotalTime <= 0.0f)
                    {
                        m_spawnBirdTotalTime = 0.0f;

                        DoSecretNestAchievement();
                        m_secretNest = false;
                    }
                }
            }
        }

        /// <summary>
        /// In the consolidated-screen render state, only tiles with m_forceDrawTile draw, and even
        /// those skip while the world can consolidate tiles.
        /// </summary>
        public virtual void Draw()
        {
			LevelManager pLevelManager = Globals.g_pLevelManager;
			if (pLevelManager != null)
            {
                if (pLevelManager.GetRenderState() == LevelManagerRenderState.DisplayConsolidatedScreen)
                {
                    if (!m_forceDrawTile)
                    {
                        return;
                    }

                    World pWorld = pLevelManager.GetWorld();
                    if (pWorld != null)
                    {
                        if (pWorld.CanConsolidateTiles())
                        {
                            return;
                        }
                    }
                }
            }

            //draw textures
            int index = 0;
            // Layer 0 is skipped here; it is drawn below only when the debug flag is on. A layer
            // draws only after Update has built its coordinates and quad.
            for (index = 1; index < 8; ++index)
            {
                if (layerInfo[index].pTexture != null && layerInfo[index].pTexCoords != null)
                {					
					if(m_gfxQuad[index]!=null)m_gfxQuad[index].Draw();
                }
            }
            
            if (GameDefines.DEBUG_DRAW_TILE_TYPE)
            {
                index = 0;
                if (layerInfo[index].pTexture != null && layerInfo[index].pTexCoords != null)
                {                   
					if(m_gfxQuad[index]!=null)m_gfxQuad[index].Draw();
                }
            }
		}

        public virtual void DrawDebug()
        {
        }

        /// <summary>
        /// Only the rock is drawn directly. Tree, coin, star and the placed shoot go through
        /// SetTilePropToVertBuffer, and the floating star is a separate world object.
        /// </summary>
        public virtual void DrawTileProp()
        {
            if (m_pRock != null)
            {
                m_pRock.Draw();
            }
        }

        /// <summary>
        /// The tree shoot is added only after CreateTreeShoot has moved it onto the tile, so the
        /// parked shoot is never added.
        /// </summary>
        public virtual void SetTilePropToVertBuffer()
        {
            if (m_pTree != null)
            {
                m_pTree.SetToVertBuffer();
            }
            
            if (m_pCoin != null)
            {
                m_pCoin.SetToVertBuffer();
            }
            
            if (m_pTreeShoot != null)
            {
                if (m_treeShootSetup)
                {
                    m_pTreeShoot.SetToVertBuffer();
                }
            }
            
            if (m_pStar != null)
            {
                m_pStar.SetToVertBuffer();
            }
        }
        #endregion

        #region Position
        /// <summary>
        /// Marks the corners and bounding box for a rebuild on the next Update. Props already
        /// created keep the position they were given.
        /// </summary>
        public void SetPosition(OEVector3 pPosition)
        {
            Utils.Matrix44_SetPosition(ref m_mat, pPosition);
            m_update = true;
        }
        
        public void GetPosition(out OEVector3 pPositionOut)
        {
            Utils.Matrix44_GetPosition(ref m_mat, out pPositionOut);
        }
        #endregion

        #region Misc
        public void SetGroupID(int groupID)
        {
            m_groupID = groupID;
        }

        public int GetGroupID()
        {
            return m_groupID;
        }

        public Matrix44 GetMatrix()
        {
            return m_mat;
        }
        
        /// <summary>
        /// The base tile reports no type.
        /// </summary>
        public virtual TileType GetTileType()
        {
            return TileType.None;
        }

        /// <summary>
        /// Fills one layer. Layers outside 0..7 are ignored, and existing scroll offsets are kept.
        /// A non-negative animID creates or reuses the layer's controller and starts it, and later
        /// frame changes overwrite the region. Only layer 0 sets the secret-nest flag.
        /// </summary>
        public void SetLayer(int layer, DataTexture pTexture, int region, int animID, float UScroll, float VScroll, float alpha, bool additive, bool secretNest)
        {
            if (layer < 0 || layer >= 8)
            {
                return;
            }

            layerInfo[layer].pTexture = pTexture;
            layerInfo[layer].region = region;
            layerInfo[layer].UScroll = UScroll;
            layerInfo[layer].VScroll = VScroll;
            layerInfo[layer].alpha = alpha;
            layerInfo[layer].additive = additive;

            if (animID > -1)
            {
                if (layerInfo[layer].pAnimController == null)
                {
                    layerInfo[layer].pAnimController = new TextureAnimController();
                }

                if (layerInfo[layer].pAnimController != null)
                {
                    layerInfo[layer].pAnimController.SetDataTextureAnim(Globals.g_pAsset.GetTextureAnim(animID), animID);
                    layerInfo[layer].pAnimController.Play();
                }
            }
            
            // Coordinates are marked for rebuild only when there is a texture and a non-negative
            // region; a region of -1 waits for the animation to supply one.
            if (layerInfo[layer].pTexture != null && layerInfo[layer].region > -1)
            {
                layerInfo[layer].updateTexture = true;
            }

            if (layer == 0)
            {
                m_secretNest = secretNest;
            }
        }
                
        /// <summary>
        /// None is ignored. A second call before the next Update replaces the queued type, so only
        /// the last one is created.
        /// </summary>
        public void SetTileProp(TilePropType tilePropType)
        {
            if (tilePropType == TilePropType.None)
            {
                return;
            }

            m_tilePropType = tilePropType;
            m_createTilePropType = true;
        }
               
        public void SetIndexes(int indexX, int indexY)
        {
            m_indexX = indexX;
            m_indexY = indexY;
        }

        public int GetIndexX()
        {
            return m_indexX;
        }

        public int GetIndexY()
        {
            return m_indexY;
        }

        /// <summary>
        /// Indexes outside 0..3 are ignored.
        /// </summary>
        public void SetAdjacentTile(int index, Tile pTile)
        {
            if (index < 0 || index >= 4)
            {
                return;
            }

            m_pAdjacentTiles[index] = pTile;
        }

        /// <summary>
        /// Returns null for an index outside 0..3 or an empty slot.
        /// </summary>
        public Tile GetAdjacentTile(int index)
        {
            if (index < 0 || index >= 4)
            {
                return null;
            }

            return m_pAdjacentTiles[index];
        }

        /// <summary>
        /// Compares by reference, so passing null is true whenever any neighbour slot is empty.
        /// </summary>
        public bool IsAdjacentTile(Tile pTile)
        {
            for (int i = 0; i < 4; ++i)
            {
                if (m_pAdjacentTiles[i] == pTile)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Follows the chain of neighbours in one direction and sets pRetVal to true if pTile
        /// appears anywhere along it. It never sets false, so the caller starts with false. It
        /// stops at the first tile with no neighbour in that direction.
        /// </summary>
        public void IsAdjacentTileRecursive(int index, Tile pTile, ref bool pRetVal)
        {
            if (index < 0 || index >= 4)
            {
                return;
            }

            if (m_pAdjacentTiles[index] != null)
            {
                if (m_pAdjacentTiles[index] == pTile)
                {
                    pRetVal = true;
                }

                m_pAdjacentTiles[index].IsAdjacentTileRecursive(index, pTile, ref pRetVal);
            }
        }

        /// <summary>
        /// Ignored on tiles that cannot grow trees. The index later sets the growth delay in
        /// SpawnTree.
        /// </summary>
        public void SetTreePlantedIndex(int index)
        {
            if (CanPlantTree() == false)
            {
                return;
            }

            m_treePlantedIndex = index;
        }
             
        /// <summary>
        /// Tests the ray against the bounding box over distances 0 to 8000. On a hit, the reported
        /// point comes from the segment's crossing with the z = 0 plane, not from the box.
        /// </summary>
        public bool CheckIntersection(Ray pRay, ref OEVector3 pPointOut)
        {
            if (m_pBoundingBox != null)
            {
                if (m_pBoundingBox.Intersect(pRay, 0.0f, 8000.0f))
                {
                    OEVector3 start = pRay.origin;
                    OEVector3 end = pRay.origin + pRay.direction * 8000.0f;

                    Globals.g_up.Set(0.0f, 0.0f, 1.0f);
                    Globals.g_planeZ.Set(0.0f, 0.0f, 0.0f);

                    Utils.IntersectPlane(start, end, Globals.g_planeZ, Globals.g_up, ref pPointOut);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The base tile grows no trees; this also gates the shoot, planting and tree spawning.
        /// </summary>
        public virtual bool CanPlantTree()
        {
            return false;
        }

        public virtual bool IsTreeSpawned()
        {
            if (m_pTree != null)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// True only during the countdown between SpawnTree and the tree appearing.
        /// </summary>
        public virtual bool IsTreeGrowing()
        {
            if (m_treeSpawnDelay > 0.0f)
            {
                return true;
            }

            return false;
        }

        public virtual bool CanWalkOn()
        {
            return true;
        }

        public virtual bool CanKillWhenWalkedOn()
        {
            return false;
        }

        public virtual bool StopsVehicle()
        {
            return false;
        }

        /// <summary>
        /// Reports unblocked only when the world, the path finder, a path node index of at least 0,
        /// the node and its data all exist, and the flag bit with value 4 is set. Anything missing
        /// counts as blocked.
        /// </summary>
        public virtual bool IsBlocked()
        {
            World pWorld = Globals.LevelManager_GetWorld();
            if (pWorld != null)
            {
                PathFinder pPathFinder = pWorld.GetPathFinder();
                if (pPathFinder != null)
                {
                    if (m_pathNodeIdx > -1)
                    {
                        PathNode pPathNode = pPathFinder.getPathNode(m_pathNodeIdx);
                        if (pPathNode != null)
                        {
                            if (pPathNode.pData != null)
                            {
                                if ((pPathNode.pData.flag & 4) == 4)
                                {
                                    return false;
                                }
                            }
                        }
                    }
                }
            }

            return true;
        }

        public virtual bool IsTemporarilyBlocked()
        {
            return false;
        }

        /// <summary>
        /// On a plantable tile, the shoot appears as the vehicle leaves, and the world is asked to
        /// block this field tile.
        /// </summary>
        public virtual void OnVehicleLeft()
        {
            if (CanPlantTree())
            {
                SpawnTreeShoot();

                World pWorld = Globals.LevelManager_GetWorld();
                if (pWorld != null)
                {
                    pWorld.BlockFieldTile(this);
                }

                m_stateDirty = true;
            }
        }

        public virtual void OnVehicleWillMoveTo()
        {
        }

        /// <summary>
        /// Collecting the star also sends the floating star out once. m_floatingStarSetup guards
        /// against a second MoveOut.
        /// </summary>
        public virtual void OnVehicleHalfReached()
        {
            if (m_pStar != null)
            {
                m_pStar.CollectedStar();
                Globals.LevelManager_PickUpStar(true);

                if (m_pFloatingStar != null)
                {
                    if (!m_floatingStarSetup)
                    {
                        m_floatingStarSetup = true;
                        m_pFloatingStar.MoveOut();
                    }
                }

                m_stateDirty = true;
            }
        }

        /// <summary>
        /// The coin is picked up when the vehicle fully reaches the tile.
        /// </summary>
        public virtual void OnVehicleReached()
        {
            if (m_pCoin != null)
            {
                m_pCoin.Dispose();
                m_pCoin = null;

                Globals.LevelManager_PickUpCoin();

                m_stateDirty = true;
            }
        }

        /// <summary>
        /// Turns a pending planting into a delayed tree and always clears the pending index. Unlike
        /// OnVehiclePopOut, this also marks the state dirty.
        /// </summary>
        public virtual void OnVehicleEndOfJourney()
        {
            if (m_treePlantedIndex > -1)
            {
                if (CanPlantTree())
                {
                    SpawnTree(m_treePlantedIndex);
                    m_stateDirty = true;
                }
                m_treePlantedIndex = -1;
            }
        }

        /// <summary>
        /// Hitting a tree starts a 2 second bird burst; Update acts on it only for a secret nest.
        /// </summary>
        public virtual void OnVehicleCrash()
        {
            if (m_pTree != null)
            {
                m_pTree.HitByVehicle();
                m_spawnBirdTotalTime = 2.0f;
            }
        }

        public virtual void OnVehiclePopOut()
        {
            if (m_treePlantedIndex > -1)
            {
                if (CanPlantTree())
                {
                    SpawnTree(m_treePlantedIndex);
                }
                m_treePlantedIndex = -1;
            }
        }
        
        public virtual bool CanItemUse(ItemType itemType)
        {
            return false;
        }

        public virtual void OnItemUse(ItemType itemType)
        {
            //child classes should implement this function
        }

        public void SetPathNodeIdx(int pathNodeIdx)
        {
            m_pathNodeIdx = pathNodeIdx;
        }

        public int GetPathNodeIdx()
        {
            return m_pathNodeIdx;
        }
        #endregion
        
        #region Private Functions
        /// <summary>
        /// False when there is no world or no vehicle.
        /// </summary>
        protected bool CanVehiclePlantTrees()
        {
            World pWorld = Globals.LevelManager_GetWorld();
            if (pWorld != null)
            {
                Vehicle pVehicle = pWorld.GetVehicle();
                if (pVehicle != null)
                {
                    return pVehicle.CanPlantTrees();
                }
            }

            return false;
        }

        /// <summary>
        /// Does nothing while a star is on the tile. The pop sound plays even when CreateTreeShoot
        /// returns false because the shoot was already placed.
        /// </summary>
        protected void SpawnTreeShoot()
        {
            if (m_pStar != null)
            {
                return;
            }

            CreateTreeShoot();

            LevelSoundManager pSoundManager = Globals.g_pGameManager.GetLevelSoundManager();
            if (pSoundManager != null)
            {
                pSoundManager.Play(LevelSoundType.TreeShootPop);
            }
        }

        /// <summary>
        /// Staggers trees by planting order: index 0 grows after 0.125 seconds and index 7 after
        /// 1.0 second.
        /// </summary>
        protected void SpawnTree(int treesIndex)
        {
            m_treeSpawnDelay = (treesIndex + 1) * 0.125f;
            m_spawningTree = true;
        }

        /// <summary>
        /// The coin chance is 30 percent minus 5 per retry, floored at 0. Two retries give 20
        /// percent, and six or more give none. A chosen coin is queued and built on the next
        /// Update.
        /// </summary>
        protected void SpawnRandomCoin()
        {
            int sceneCoinSpawnChance = 0;
            int sceneRetryCount = Globals.LevelManager_GetRetryCount();
            sceneCoinSpawnChance = 30 - (sceneRetryCount * 5);
            if (sceneCoinSpawnChance < 0)
            {
                sceneCoinSpawnChance = 0;
            }

            int randVal = OEMaths.IRand() % 100;
            if (randVal < sceneCoinSpawnChance)
            {
                SetTileProp(TilePropType.Coin);
            }
        }
        #endregion

        #region Create Tile Props
        /// <summary>
        /// Clears the coin and rock so a tree or shoot never shares the tile with them.
        /// </summary>
        protected void DestroyPropsBeforeTree()
        {
            if (m_pCoin != null)
            {
                m_pCoin.Dispose();
                m_pCoin = null;
            }

            if (m_pRock != null)
            {
                m_pRock.Dispose();
                m_pRock = null;
            }
        }

        /// <summary>
        /// Needs the shoot made by DidCreate and not yet placed. It moves the shoot from its parked
        /// spot to the prop offset plus 7 in x, transformed by m_mat.
        /// </summary>
        protected bool CreateTreeShoot()
        {
            DestroyPropsBeforeTree();

            if (m_pTreeShoot != null && !m_treeShootSetup)
            {
                m_treeShootSetup = true;
                OEVector3 pos = m_tilePropOffset;
                pos.x += 7.0f;
                Utils.Matrix44_ApplyVector3(m_mat, ref pos);
                m_pTreeShoot.SetPosition(pos);
                return true;
            }

            return false;
        }

        /// <summary>
        /// The coin and rock are removed even when a tree already exists and nothing new is built.
        /// </summary>
        protected bool CreateTree()
        {
            DestroyPropsBeforeTree();

            if (m_pTree == null)
            {
                m_pTree = new Tree();
                OEVector3 treePos = new OEVector3();
                treePos = m_tilePropOffset;
                treePos.x += 7.0f;
                Utils.Matrix44_ApplyVector3(m_mat, ref treePos);

                m_pTree.SetTile(this);
                m_pTree.SetPosition(treePos);
                m_pTree.Create();
                return true;
            }

            return false;
        }

        /// <summary>
        /// The star sits at the tile centre. A floating star is also spawned into the world at the
        /// tile position if none is held yet.
        /// </summary>
        protected bool CreateStar()
        {
            if (m_pStar == null)
            {
                m_pStar = new Star();
                OEVector3 pos = new OEVector3();
                pos.Set(0.0f, 0.0f, 0.0f);

                Utils.Matrix44_ApplyVector3(m_mat, ref pos);
                m_pStar.SetTile(this);
                m_pStar.SetPosition(pos);
                m_pStar.Create();

                if (m_pFloatingStar == null)
                {
                    World pWorld = Globals.LevelManager_GetWorld();
                    if (pWorld != null)
                    {
                        OEVector3 starsPos;
                        GetPosition(out starsPos);

                        m_pFloatingStar = (FloatingStar)pWorld.SpawnWorldObject(WorldObjectType.FloatingStar, starsPos);
                    }
                }
                
                return true;
            }

            return false;
        }

        protected bool CreateRock()
        {
            if (m_pRock == null)
            {
                m_pRock = new Rock();
                OEVector3 pos = new OEVector3();
                pos.Set(0.0f, 0.0f, 0.0f);

                Utils.Matrix44_ApplyVector3(m_mat, ref pos);
                m_pRock.SetTile(this);
                m_pRock.SetPosition(pos);
                m_pRock.Create();
                return true;
            }

            return false;
        }

        /// <summary>
        /// The coin sits at the tile centre; a second call while one exists returns false.
        /// </summary>
        protected bool CreateCoin()
        {
            if (m_pCoin == null)
            {
                m_pCoin = new Coin();
                OEVector3 pos = new OEVector3();
                pos.Set(0.0f, 0.0f, 0.0f);

                Utils.Matrix44_ApplyVector3(m_mat, ref pos);
                m_pCoin.SetTile(this);
                m_pCoin.SetPosition(pos);
                m_pCoin.Create();
                return true;
            }

            return false;
        }
        #endregion

        #region Save & Load Level History
        /// <summary>
        /// Snapshots the live props and blocking state. It must run before OnSaveHistory, which
        /// writes only this snapshot.
        /// </summary>
        public virtual void GenerateHistoryStates()
        {
            m_historyStateTreeSpawned = false;
            if (m_pTree != null)
            {
                m_historyStateTreeSpawned = true;
            }

            m_historyStateStarSpawned = false;
            if (m_pStar != null)
            {
                m_historyStateStarSpawned = true;
            }

            m_historyStateCoinSpawned = false;
            if (m_pCoin != null)
            {
                m_historyStateCoinSpawned = true;
            }

            m_historyStateRockSpawned = false;
            if (m_pRock != null)
            {
                m_historyStateRockSpawned = true;
            }

            m_historyStateBlocked = IsBlocked();
        }

        public virtual void OnSaveHistory(XmlWriter writer)
        {
            // Each flag is written as "1" or "0".
            writer.WriteAttributeString("treeSpawned", Convert.ToInt32(m_historyStateTreeSpawned).ToString());
            writer.WriteAttributeString("starSpawned", Convert.ToInt32(m_historyStateStarSpawned).ToString());
            writer.WriteAttributeString("coinSpawned", Convert.ToInt32(m_historyStateCoinSpawned).ToString());
            writer.WriteAttributeString("rockSpawned", Convert.ToInt32(m_historyStateRockSpawned).ToString());
            writer.WriteAttributeString("blocked", Convert.ToInt32(m_historyStateBlocked).ToString());
        }

        //xmlNode is the node of this tile, we're setting up overrides from the history of this tile
        public virtual void OnLoadHistory(XmlNode xmlNode)
        {
            // Read before Reset, because Reset disposes the coin and the difference would be lost.
            bool coinPickedUp = m_pCoin == null;
            Reset();

            XmlAttribute attrib;

            bool treeSpawned = false;
            attrib = xmlNode.Attributes["treeSpawned"];
            if (attrib != null)
            {
                // A missing attribute counts as false. A non-numeric value throws from
                // Convert.ToInt32, and any non-zero number counts as true.
                treeSpawned = Convert.ToBoolean(Convert.ToInt32((attrib).Value));
            }
            if (treeSpawned)
            {
                CreateTree();
                if (m_pTree != null)
                {
                    m_pTree.PlayAnimIdle();
                }
            }

            bool starSpawned = false;
            attrib = xmlNode.Attributes["starSpawned"];
            if (attrib != null)
            {
                starSpawned = Convert.ToBoolean(Convert.ToInt32((attrib).Value));
            }
            if (starSpawned)
            {
                // PickUpStar(false) runs only when a star was actually created here.
                if (CreateStar())
                {
                    Globals.LevelManager_PickUpStar(false);
                }
            }

            bool coinSpawned = false;
            attrib = xmlNode.Attributes["coinSpawned"];
            if (attrib != null)
            {
                coinSpawned = Convert.ToBoolean(Convert.ToInt32((attrib).Value));
            }
            if (coinSpawned)
            {
                CreateCoin();
                // When a coin existed in history but was gone before this load, RemoveCoin is
                // called with the level's double-coins flag.
                if (coinPickedUp)
                {
                    Globals.g_pGameManager.RemoveCoin(Globals.g_pLevelManager.IsDoubleCoins());
                }
            }

            bool rockSpawned = false;
            attrib = xmlNode.Attributes["rockSpawned"];
            if (attrib != null)
            {
                rockSpawned = Convert.ToBoolean(Convert.ToInt32((attrib).Value));
            }
            if (rockSpawned)
            {
                CreateRock();
            }

            bool blocked = false;
            attrib = xmlNode.Attributes["blocked"];
            if (attrib != null)
            {
                blocked = Convert.ToBoolean(Convert.ToInt32((attrib).Value));
            }
            World pWorld = Globals.LevelManager_GetWorld();
            if (pWorld != null)
            {
                PathFinder pPathFinder = pWorld.GetPathFinder();
                if (pPathFinder != null)
                {
                    // Sets walkability on this tile's path node in both directions, so a missing
                    // or false "blocked" attribute makes the node walkable.
                    if (blocked)
                    {
                        pPathFinder.setNodeWalkable(GetPathNodeIdx(), false);
                    }
                    else
                    {
                        pPathFinder.setNodeWalkable(GetPathNodeIdx(), true);
                    }
                }
            }
        }
		#endregion
		
		#region Secret Nest Functions
		/// <summary>
		/// Uses the same pack-to-achievement mapping as DidCreate: packs 1 to 5 unlock 18 to 22.
		/// Other packs unlock nothing.
		/// </summary>
		protected void DoSecretNestAchievement()
        {
			Social pSocial = Globals.g_pGameManager.GetSocial();
            LevelConfig levelConfig = Globals.g_pGameManager.GetLevelConfig();
            if (pSocial != null && levelConfig != null)
            {
                if (levelConfig.packIndex == 1)
                {
                    pSocial.UnlockAchievement(18);
                }
                else if (levelConfig.packIndex == 2)
                {
                    pSocial.UnlockAchievement(19);
                }
                else if (levelConfig.packIndex == 3)
                {
                    pSocial.UnlockAchievement(20);
                }
                else if (levelConfig.packIndex == 4)
                {
                    pSocial.UnlockAchievement(21);
                }
                else if (levelConfig.packIndex == 5)
                {
                    pSocial.UnlockAchievement(22);
                }
            }
		}
		#endregion
		
        /// <summary>
        /// Drops the quad references without calling Dispose on them. m_gfxQuad is null afterwards,
        /// so Update and Draw must not run on this tile again.
        /// </summary>
        public void CleanUpAfterPostDraw()
        {
            for (int i = 0; i < 8; ++i)
            {
                m_gfxQuad[i] = null;
            }
            m_gfxQuad = null;
        }
    }
}

/*
 * Places an object on the nearest world tile and lets the user drag it along one row or one column
 * of tiles that a subclass accepts. When the user lets go, the object eases back onto its tile.
 * FindDragMinMax walks outward from the current tile to find the ends of a horizontal and a
 * vertical segment. While the object is dragged, Update clamps it onto the nearer of those
 * segments and moves it to a new tile when the subclass accepts that tile. Each Update also
 * advances the texture animation, rebuilds the quad's texture coordinates and vertices in shared
 * Globals buffers, and hands them to a PSSGfxQuad. Position snapshots are written to and read back
 * from XML attributes.
 */
using System;
using System.Xml;

namespace TractorTrails
{
    public class Moveable : WorldObject
    {
        // DRAG //////////////////////////////////////

        protected float						m_alpha;
        protected TextureAnimController		m_pAnimController;
        /// <summary>
        /// Last animation frame sent to SetTexture. It starts at -1, so the first frame ID that
        /// differs from it pushes a texture update.
        /// </summary>
        protected int						m_lastFrameID;

        protected bool						m_isDragged;
        /// <summary>
        /// Tile the object belongs to. FindCurrentTile and the drag loop change it, and both fire
        /// OnWillLeaveTile and OnWillEnterTile before they assign the new tile.
        /// </summary>
        protected Tile						m_pCurrentTile;
        /// <summary>
        /// Group of the tile found in Create. Subclasses such as Raft compare candidate tiles
        /// against it. It is not refreshed when the object later changes tile.
        /// </summary>
        protected int						m_tileGroupID;

        /// <summary>
        /// Camera-facing basis. Update rebuilds it whenever m_update is set and a camera exists.
        /// </summary>
        protected GarnoLio.OEVector3	m_objRight = new GarnoLio.OEVector3();
        protected GarnoLio.OEVector3	m_objIn = new GarnoLio.OEVector3();
        protected GarnoLio.OEVector3	m_objUp = new GarnoLio.OEVector3();

        /// <summary>
        /// Ends of the horizontal (X) and vertical (Y) drag segments, held as world positions of
        /// the farthest reachable tiles. All four equal the current tile's position when no
        /// neighbor is accepted.
        /// </summary>
        protected GarnoLio.OEVector3	m_dragXMin = new GarnoLio.OEVector3();
        protected GarnoLio.OEVector3	m_dragXMax = new GarnoLio.OEVector3();
        protected GarnoLio.OEVector3	m_dragYMin = new GarnoLio.OEVector3();
        protected GarnoLio.OEVector3	m_dragYMax = new GarnoLio.OEVector3();
        /// <summary>
        /// Drag position clamped on the previous Update. The next Update looks up the nearest tile
        /// from it, and FindCurrentTile resets it to the object's current position.
        /// </summary>
        protected GarnoLio.OEVector3	m_closest = new GarnoLio.OEVector3();


        // LERP END //////////////////////////////////
        protected bool						m_lerpToTile;
        /// <summary>
        /// Per-instance multiplier on animation time. Create picks it once.
        /// </summary>
        protected float						m_animSpeed;


        // HISTORY STATES ////////////////////////////

        protected GarnoLio.OEVector3	m_historyStatePosition = new GarnoLio.OEVector3();

        /// <summary>
        /// Quad created on the first texture update that finds both the texture and a valid region.
        /// Until then it is null, and the vertex upload and DrawVerts skip it.
        /// </summary>
        private GarnoLio.PSSGfxQuad	m_gfxQuad;

        public Moveable()
        {
            m_alpha = 1.0f;

            m_objRight.Set(0.0f, 0.0f, 0.0f);
            m_objIn.Set(0.0f, 0.0f, 0.0f);
            m_objUp.Set(0.0f, 0.0f, 0.0f);

            m_pAnimController = new TextureAnimController();
            // The controller reports animation callbacks through this delegate to OnAnim, which
            // subclasses can override.
            m_pAnimController.SetOnAnimDelegate( new OnAnimDelegate(OnAnim) );
            m_lastFrameID = -1;

            m_isDragged = false;
            m_dragXMin.Set(0.0f, 0.0f, 0.0f);
            m_dragXMax.Set(0.0f, 0.0f, 0.0f);
            m_dragYMin.Set(0.0f, 0.0f, 0.0f);
            m_dragYMax.Set(0.0f, 0.0f, 0.0f);
            m_pCurrentTile = null;
            m_tileGroupID = 0;
            m_closest.Set(0.0f, 0.0f, 0.0f);

            m_lerpToTile = false;
            m_historyStatePosition.Set(0.0f, 0.0f, 0.0f);

            m_gfxQuad = null;
        }

        /// <summary>
        /// Releases the animation controller and the quad before the base. Each is nulled, so a
        /// second Dispose skips them.
        /// </summary>
        public override void Dispose()
        {
            if (m_pAnimController != null)
            {
                m_pAnimController.Dispose();
                m_pAnimController = null;
            }

            if (m_gfxQuad != null)
            {
                m_gfxQuad.Dispose();
                m_gfxQuad = null;
            }

            base.Dispose();
        }


        public override void Create()
        {
            base.Create();

            // Random playback rate of 0.75 plus half of OEMaths.Rand(). For example, a value of
            // 0.6 gives a rate of 1.05.
            m_animSpeed = 0.75f + GarnoLio.OEMaths.Rand() * 0.5f;

            // Starts on frame 0 of the object's texture. PlayAnimIdle then lets the subclass
            // choose its idle animation.
            SetTexture(GetTexture(), 0);
            PlayAnimIdle();

            // Snaps the object onto the nearest tile. It records the tile's group, computes the
            // drag range from that tile and moves the object to the tile's position.
            FindCurrentTile();

            if (m_pCurrentTile != null)
            {
                m_tileGroupID = m_pCurrentTile.GetGroupID();

                FindDragMinMax();

                GarnoLio.OEVector3 v3TilePos = new GarnoLio.OEVector3();
                m_pCurrentTile.GetPosition(out v3TilePos);
                SetPosition(v3TilePos);
            }
        }

        public override void Update(float TElapse)
        {
            base.Update(TElapse);

            // Without a world, nothing moves, animates or redraws; only the base update runs.
            World pWorld = Globals.LevelManager_GetWorld();
            if (pWorld == null)
                return;

            // DRAG //////////////////////////////////
            if (m_isDragged)
            {
                GarnoLio.OEVector3 v3WorldPos = new GarnoLio.OEVector3();
                // Position read before any tile switch. This is the point that gets clamped below.
                GetPosition(out v3WorldPos);

                // The tile lookup uses m_closest, the clamped point from the previous frame. The
                // tile changes only when CanDragToTile accepts the new tile, and FindDragMinMax
                // then recomputes both segments from it.
                Tile pNearestTile = pWorld.FindNearestTile(m_closest);
                if (pNearestTile != null)
                {
                    if (CanDragToTile(pNearestTile))
                    {
                        if (pNearestTile != m_pCurrentTile)
                        {
                            OnWillLeaveTile(m_pCurrentTile);
                            OnWillEnterTile(pNearestTile);

                            m_pCurrentTile = pNearestTile;
                            FindDragMinMax();
                        }
                    }
                }

    			// Clamps the position onto both segments using Utils.GetNearestPoint and keeps the
    			// nearer result. For example, from (10,3) with the X segment (0,0)-(64,0) and the
    			// Y segment (0,-64)-(0,64), the candidates (10,0) and (0,3) lie at squared
    			// distances 9 and 100, so (10,0) is kept.
    			GarnoLio.OEVector2 v2Tmp = new GarnoLio.OEVector2();
                GarnoLio.OEVector2 v2A = new GarnoLio.OEVector2();
                GarnoLio.OEVector2 v2B = new GarnoLio.OEVector2();
                GarnoLio.OEVector2[] v2N = new GarnoLio.OEVector2[2];
                
                v2Tmp.Set(v3WorldPos.x, v3WorldPos.y);
                v2A.Set(m_dragXMin.x, m_dragXMin.y);
                v2B.Set(m_dragXMax.x, m_dragXMax.y);
                Utils.GetNearestPoint(v2A, v2B, v2Tmp, out v2N[0], true);
                v2A.Set(m_dragYMin.x, m_dragYMin.y);
                v2B.Set(m_dragYMax.x, m_dragYMax.y);
                Utils.GetNearestPoint(v2A, v2B, v2Tmp, out v2N[1], true);

                // Sentinel larger than any expected squared distance, so the first candidate is
                // always taken. Because the comparison is strict, a tie keeps the X segment (index
                // 0).
                float minLen = 3.4E+37f;
                uint indexNearestPoint = 0;
                for (uint i = 0; i < 2; ++i)
                {
                    float len = GarnoLio.OEMaths.Vector2_Dist2(v2N[i], v2Tmp);
                    if (len < minLen)
                    {
                        minLen = len;
                        indexNearestPoint = i;
                    }
                }
                
                // While dragged, the object is held at z 0. The clamped point also becomes
                // m_closest for the next frame's tile lookup.
                m_closest.Set(v2N[indexNearestPoint].x, v2N[indexNearestPoint].y, 0.0f);
                SetPosition(m_closest);
            }
            else if (m_lerpToTile)
            {
                // The lerp flag stays set while there is no current tile, so easing resumes once a
                // tile exists.
                if (m_pCurrentTile != null)
                {
                    GarnoLio.OEVector3 v3TilePos = new GarnoLio.OEVector3();
                    GarnoLio.OEVector3 v3Position = new GarnoLio.OEVector3();

                    m_pCurrentTile.GetPosition(out v3TilePos);
                    GetPosition(out v3Position);

                    // Each frame closes a fraction of 10 times TElapse of the remaining gap, which
                    // gives an exponential ease; at TElapse 0.016 that is 16% per frame. Once the
                    // squared distance drops below 0.0005 (about 0.022 units), the position snaps
                    // to the tile and the lerp ends.
                    v3Position += (v3TilePos - v3Position) * TElapse * 10.0f;

                    float len = GarnoLio.OEMaths.Vector3_Dist2(v3TilePos, v3Position);
                    if (len < 0.0005f)
                    {
                        v3Position = v3TilePos;

                        m_lerpToTile = false;
                    }

                    SetPosition(v3Position);
                }
            }

            // ANIM //////////////////////////////////
            if (m_pAnimController != null)
            {
                // Animation time is scaled by m_animSpeed. SetTexture runs only when the frame ID
                // changes, not on every frame.
                m_pAnimController.Update(TElapse * m_animSpeed);

                int frameID = m_pAnimController.GetFrameID();
                if (m_lastFrameID != frameID)
                {
                    m_lastFrameID = frameID;

                    SetTexture(m_texture, frameID);
                }
            }

            // CAMERA UPDATE /////////////////////////
            Camera pCamera = Globals.LevelManager_GetCamera();
            if (pCamera != null)
            {
                // Camera movement sets m_update so that the quad is rebuilt this frame.
                if (pCamera.IsUpdated())
                {
                    m_update = true;
                }
            }

            // TEXTURE UPDATE ////////////////////////
            if (m_updateTexture)
            {
                // m_updateTexture stays set while the asset lookup returns null, so this step
                // retries on the next frame.
                GarnoLio.DataTexture pTexture = Globals.g_pAsset.GetTexture(m_texture);
                if (pTexture != null)
                {
                    m_updateTexture = false;
                    m_update = true;

                    if (m_textureRegion > -1)
                    {
                        // Region coordinates go into the shared Globals.g_textureCoords buffer and
                        // are handed to the quad within this same step.
                        pTexture.GetRegionCoords(m_textureRegion, Globals.g_textureCoords);

                        // compute half texel ratio
                        float deltaU = 0.0f;
                        float deltaV = 0.0f;

                        // Half-texel inset. For example, a width of 256 and a max U of 1 give a
                        // deltaU of 1/512, about 0.00195. u rises on pairs 0 and 2 and falls on 1
                        // and 3; v falls on 0 and 1 and rises on 2 and 3. This matches the -x/+x
                        // and -y/+y corner order of the vertices below.
                        deltaU = (1.0f / pTexture.GetWidth()) * 0.5f * pTexture.GetMaxU();
                        deltaV = (1.0f / pTexture.GetHeight()) * 0.5f * pTexture.GetMaxU();

                        Globals.g_textureCoords[0] += deltaU;
                        Globals.g_textureCoords[1] -= deltaV;

                        Globals.g_textureCoords[2] -= deltaU;
                        Globals.g_textureCoords[3] -= deltaV;

                        Globals.g_textureCoords[4] += deltaU;
                        Globals.g_textureCoords[5] += deltaV;

                        Globals.g_textureCoords[6] -= deltaU;
                        Globals.g_textureCoords[7] += deltaV;

                        // The quad gets an identity matrix because its vertices are already
                        // transformed by m_mat before upload.
                        if (m_gfxQuad == null)
                        {
                            m_gfxQuad = new GarnoLio.PSSGfxQuad();
                            m_gfxQuad.SetTexture(pTexture);
                            m_gfxQuad.SetMatrix(Utils.Matrix44toMatrix4(Globals.g_idenMat));
                        }

                        if (m_gfxQuad != null)
                        {
                            m_gfxQuad.SetTexCoords(Globals.g_textureCoords);
                        }
                    }
                }
            }

            // UPDATE ////////////////////////////////
            if (m_update)
            {
                m_update = false;

                if (pCamera != null)
                {
                    // Takes row 3 of the inverse model matrix as the camera position and row 1 as
                    // camera up. m_objIn points from the object to the camera, and two cross
                    // products complete the basis.
                    Matrix44 invMat = pCamera.GetInvModelMatrix();

                    GarnoLio.OEVector3 v3ObjPos;
                    GarnoLio.OEVector3 v3CamPos;
                    GarnoLio.OEVector3 v3CamUp;
                    GetPosition(out v3ObjPos);
                    v3CamPos = new GarnoLio.OEVector3() { x = invMat.M[3, 0], y = invMat.M[3, 1], z = invMat.M[3, 2] };
                    v3CamUp = new GarnoLio.OEVector3() { x = invMat.M[1, 0], y = invMat.M[1, 1], z = invMat.M[1, 2] };

                    m_objIn = v3CamPos - v3ObjPos;
                    GarnoLio.OEMaths.Vector3_Normalize(ref m_objIn);

                    m_objRight = GarnoLio.OEMaths.Vector3_Cross(v3CamUp, m_objIn);
                    m_objUp = GarnoLio.OEMaths.Vector3_Cross(m_objIn, m_objRight);
                }

                float screenScaleFactor = GameUtils.GetScreenScaleFactor();

                GarnoLio.OEVector3 v3Position = new GarnoLio.OEVector3();
                GarnoLio.OEVector2 v2Size = new GarnoLio.OEVector2();

                v3Position.Set(0.0f, 0.0f, 0.0f);
                v2Size.Set(0.0f, 0.0f);

                float texWidth = 0.0f;
                float texHeight = 0.0f;

                GarnoLio.DataTexture pTexture = Globals.g_pAsset.GetTexture(m_texture);
                // Region offset and sizes are in texture pixels divided by the screen scale
                // factor. They stay zero when the texture or region is missing.
                if (pTexture != null && m_textureRegion > -1)
                {
                    GarnoLio.OEVector2 v2Offset = pTexture.GetRegionOffset(m_textureRegion);
                    v2Offset /= screenScaleFactor;
                    v3Position.Set(v2Offset.x, v2Offset.y, 0.0f);
                    v2Size.x = (float)pTexture.GetRegionWidth(m_textureRegion) / screenScaleFactor;
                    v2Size.y = (float)pTexture.GetRegionHeight(m_textureRegion) / screenScaleFactor;
                    texWidth = (float)pTexture.GetRegionSourceWidth(m_textureRegion) / screenScaleFactor;
                    texHeight = (float)pTexture.GetRegionSourceHeight(m_textureRegion) / screenScaleFactor;
                }

                float objectWidth = GetRealWidth();
                float objectHeight = GetRealHeight();

                // Ratio of the object's real size to the texture's source size. For example,
                // Raft's width of 64 over a source width of 128 gives 0.5, so a region 100 wide
                // yields a half width of 25.
                float ratioWidth = objectWidth / texWidth;
                float ratioHeight = objectHeight / texHeight;

                float halfWidth = (v2Size.x * ratioWidth) * 0.5f;       // HALF
                float halfHeight = (v2Size.y * ratioHeight) * 0.5f;      // HALF

                // Vertical shift equal to the subclass coefficient times the object's height. A
                // coefficient of 0 leaves the quad centered on the region offset.
                float heightOffset = objectHeight * GetHeightCoefOffset();

                v3Position.x = v3Position.x * ratioWidth;
                v3Position.y = v3Position.y * ratioHeight;

                // Corners in the order (-x,-y), (+x,-y), (-x,+y), (+x,+y) around the scaled region
                // offset, all at a fixed depth of -8.
                Globals.g_verts[0] = v3Position.x - halfWidth;
                Globals.g_verts[1] = v3Position.y - halfHeight + heightOffset;
                Globals.g_verts[2] = -1.0f - 7.0f;
                Globals.g_verts[3] = v3Position.x + halfWidth;
                Globals.g_verts[4] = v3Position.y - halfHeight + heightOffset;
                Globals.g_verts[5] = -1.0f - 7.0f;
                Globals.g_verts[6] = v3Position.x - halfWidth;
                Globals.g_verts[7] = v3Position.y + halfHeight + heightOffset;
                Globals.g_verts[8] = -1.0f - 7.0f;
                Globals.g_verts[9] = v3Position.x + halfWidth;
                Globals.g_verts[10] = v3Position.y + halfHeight + heightOffset;
                Globals.g_verts[11] = -1.0f - 7.0f;

                for (int i = 0; i < 12; i += 3)
                {
                    // Each xyz triple is transformed in place by the object's matrix m_mat before
                    // the buffer goes to the quad.
                    Utils.Matrix44_ApplyFloat3(m_mat, ref Globals.g_verts[i + 0], ref Globals.g_verts[i + 1], ref Globals.g_verts[i + 2]);
                }

                if (m_gfxQuad != null)
                {
                    m_gfxQuad.SetVerts(Globals.g_verts);
                }
            }

            if (m_gfxQuad != null)
            {
				// Alpha is applied every frame, even when the vertices were not rebuilt, so a
				// change to m_alpha shows on the next Update.
				Globals.g_color.Set(1.0f, 1.0f, 1.0f, m_alpha);

                m_gfxQuad.SetColor(Globals.g_color);
            }
            
        }

        /// <summary>
        /// Draw does not render. Besides the base call, it registers this object with the world's
        /// entity drawer.
        /// </summary>
        public override void Draw()
        {
			base.Draw();

            World pWorld = Globals.LevelManager_GetWorld();
            if (pWorld != null)
            {
                EntityDrawer pEntityDrawer = pWorld.GetEntityDrawer();
                if (pEntityDrawer != null)
                {
                    pEntityDrawer.RegisterEntity(this);
                }
            }
        }

        public override void DrawDebug()
        {
			base.DrawDebug();
        }

		/// <summary>
		/// Returns when there is no graphics context. Otherwise it draws only when both the texture
		/// and the quad exist.
		/// </summary>
		public override void DrawVerts()
		{
			GarnoLio.PSSGfxContext pGfxContext = GarnoLio.MelbeTorPSS.GfxContext;
			if (pGfxContext == null)
				return;

            GarnoLio.DataTexture pTexture = Globals.g_pAsset.GetTexture(m_texture);
            if (pTexture != null && m_gfxQuad != null)
            {
                m_gfxQuad.Draw();
            }
		}

		public override float GetSortingValue()
		{
			// force moveable to be the last to be drawn
			return 3.4E+37f;
		}

		public override void SetPosition(GarnoLio.OEVector3 pPosition)
		{
			base.SetPosition(pPosition);
		}

        public override WorldObjectType GetWorldObjectType()
        {
            return WorldObjectType.Moveable;
        }

        /// <summary>
        /// Default real size of 32 by 32. Update divides it by the texture's source size, so
        /// overriding it rescales the quad.
        /// </summary>
        public virtual float GetRealWidth()
        {
            return 32.0f;
        }

        public virtual float GetRealHeight()
        {
            return 32.0f;
        }

        /// <summary>
        /// The base class refuses every tile. A plain Moveable therefore never widens its drag
        /// range and never changes tile while dragged.
        /// </summary>
        public virtual bool CanDragToTile(Tile pTile)
        {
            return false;
        }

        public virtual int GetTexture()
        {
            return -1;
        }

        public virtual float GetHeightCoefOffset()
        {
            return 0.0f;
        }

        /// <summary>
        /// Loads the animation asset at this index into the controller and starts playback. It does
        /// nothing after Dispose.
        /// </summary>
        public virtual void PlayAnim(int animIdx)
        {
            if (m_pAnimController != null)
            {
                m_pAnimController.SetDataTextureAnim(Globals.g_pAsset.GetTextureAnim(animIdx), animIdx);
                m_pAnimController.Play();
            }
        }

        public virtual void PlayAnimIdle()
        {
        }

        /// <summary>
        /// Re-finds the tile from the current position, firing the tile hooks, and recomputes the
        /// segments before Update starts clamping.
        /// </summary>
        public virtual void DragStart()
        {
            m_isDragged = true;

            FindCurrentTile();
            if (m_pCurrentTile != null)
            {
                FindDragMinMax();
            }
        }

        public virtual void DragStop()
        {
            // Releasing the drag starts the ease toward the current tile's position in Update.
            m_isDragged = false;

            m_lerpToTile = true;
        }

        public Tile GetCurrentTile()
        {
            return m_pCurrentTile;
        }

        protected virtual void OnAnim(CallbackData pData)
        {
            // to override
        }

        /// <summary>
        /// Writes the current position into m_closest and adopts the nearest tile. The hooks fire
        /// even when that tile is already current; the leave-then-enter order keeps per-tile state
        /// such as Raft's pond registration intact. The first call passes a null old tile.
        /// </summary>
        protected void FindCurrentTile()
        {
            World pWorld = Globals.LevelManager_GetWorld();
            if (pWorld != null)
            {
                GetPosition(out m_closest);

                Tile pTmpTile = pWorld.FindNearestTile(m_closest);
                if (pTmpTile != null)
                {
                    OnWillLeaveTile(m_pCurrentTile);
                    OnWillEnterTile(pTmpTile);

                    m_pCurrentTile = pTmpTile;
                }
            }
        }

        /// <summary>
        /// Each direction walks tile by tile while tiles exist and CanDragToTile accepts them, and
        /// the last accepted tile becomes that segment end. For example, from index (5,3), if (4,3)
        /// and (3,3) are accepted but (2,3) is refused, m_dragXMin becomes the position of (3,3).
        /// </summary>
        protected void FindDragMinMax()
        {
            World pWorld = Globals.LevelManager_GetWorld();
            if (pWorld == null)
                return;

            if (m_pCurrentTile != null)
            {
                // min current tile == drag min
                m_pCurrentTile.GetPosition(out m_dragXMin);

                // max current tile == drag max
                m_pCurrentTile.GetPosition(out m_dragXMax);

                // min current tile == drag min
                m_pCurrentTile.GetPosition(out m_dragYMin);

                // max current tile == drag max
                m_pCurrentTile.GetPosition(out m_dragYMax);




                // WEST ////

                if (CanCheckDragWest())
                {
                    Tile pTmpTile = m_pCurrentTile;
                    while (true)
                    {
                        // West lowers the X index. East raises it, south raises the Y index and
                        // north lowers it.
                        pTmpTile = pWorld.GetTile(pTmpTile.GetIndexX() - 1, pTmpTile.GetIndexY());
                        if (pTmpTile == null || !CanDragToTile(pTmpTile))
                            break;

                        // drag min
                        pTmpTile.GetPosition(out m_dragXMin);
                    }
                }



                // EAST ////

                if (CanCheckDragEast())
                {
                    Tile pTmpTile = m_pCurrentTile;
                    while (true)
                    {
                        pTmpTile = pWorld.GetTile(pTmpTile.GetIndexX() + 1, pTmpTile.GetIndexY());
                        if (pTmpTile == null || !CanDragToTile(pTmpTile))
                            break;

                        // drag max
                        pTmpTile.GetPosition(out m_dragXMax);
                    }
                }



                // SOUTH ////

                if (CanCheckDragSouth())
                {
                    Tile pTmpTile = m_pCurrentTile;
                    while (true)
                    {
                        pTmpTile = pWorld.GetTile(pTmpTile.GetIndexX(), pTmpTile.GetIndexY() + 1);
                        if (pTmpTile == null || !CanDragToTile(pTmpTile))
                            break;

                        // drag min
                        pTmpTile.GetPosition(out m_dragYMin);
                    }
                }



                // NORTH ////

                if (CanCheckDragNorth())
                {
                    Tile pTmpTile = m_pCurrentTile;
                    while (true)
                    {
                        pTmpTile = pWorld.GetTile(pTmpTile.GetIndexX(), pTmpTile.GetIndexY() - 1);
                        if (pTmpTile == null)
                            break;

                        // The north walk is the last step, so returning here has the same effect
                        // as breaking out of the loop.
                        if (!CanDragToTile(pTmpTile))
                            return;

                        // drag max
                        pTmpTile.GetPosition(out m_dragYMax);
                    }
                }
            }
        }

        /// <summary>
        /// Returning false skips the walk in that direction, so that segment end stays at the
        /// current tile.
        /// </summary>
        public virtual bool CanCheckDragNorth()
        {
            return true;
        }

        public virtual bool CanCheckDragEast()
        {
            return true;
        }

        public virtual bool CanCheckDragSouth()
        {
            return true;
        }

        public virtual bool CanCheckDragWest()
        {
            return true;
        }

        /// <summary>
        /// Both hooks run before m_pCurrentTile is reassigned, so during them it still holds the
        /// old tile.
        /// </summary>
        protected virtual void OnWillLeaveTile(Tile pOldTile)
        {
            /* to override */
        }

        protected virtual void OnWillEnterTile(Tile pNewTile)
        {
            /* to override */
        }

        // HISTORY STATES ////////////////////////////

		public override void GenerateHistoryStates()
		{
			// Snapshots the live position, which OnSaveHistory later writes out.
			base.GenerateHistoryStates();

            GarnoLio.OEVector3 v3Position = new GarnoLio.OEVector3();
			GetPosition(out v3Position);

			m_historyStatePosition = v3Position;
		}

		public override void OnSaveHistory( global::System.Xml.XmlWriter writer )
		{
			base.OnSaveHistory(writer);

			writer.WriteAttributeString("position.x", m_historyStatePosition.x.ToString());
			writer.WriteAttributeString("position.y", m_historyStatePosition.y.ToString());
			writer.WriteAttributeString("position.z", m_historyStatePosition.z.ToString());
		}

		public override void OnLoadHistory( global::System.Xml.XmlNode xmlNode )
		{
			base.OnLoadHistory(xmlNode);

			// A missing attribute leaves that coordinate at 0.
			global::System.Xml.XmlAttribute xmlAttribute = null;

			GarnoLio.OEVector3 v3Position = new GarnoLio.OEVector3();
			v3Position.Set(0.0f, 0.0f, 0.0f);

			xmlAttribute = xmlNode.Attributes["position.x"];
			if (xmlAttribute != null)
				v3Position.x = (float)Convert.ToDouble(xmlAttribute.Value);
			xmlAttribute = xmlNode.Attributes["position.y"];
			if (xmlAttribute != null)
				v3Position.y = (float)Convert.ToDouble(xmlAttribute.Value);
			xmlAttribute = xmlNode.Attributes["position.z"];
			if (xmlAttribute != null)
				v3Position.z = (float)Convert.ToDouble(xmlAttribute.Value);

			// The restored position is not snapped to a tile centre. FindCurrentTile and
			// FindDragMinMax then re-derive the tile, the tile hooks and the drag range from it.
			SetPosition(v3Position);

			FindCurrentTile();
			FindDragMinMax();
		}
    }
}

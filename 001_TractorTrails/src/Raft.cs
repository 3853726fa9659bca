/*
 * A draggable raft confined to pond tiles. A move is refused if it is diagonal, if the vehicle is
 * on or about to enter either tile, or if any tile crossed is not a free pond of the raft's group.
 * The raft registers itself on the pond tile it enters and clears itself from the one it leaves,
 * so other rafts see those tiles as occupied.
 */
namespace TractorTrails
{
    public class Raft : Moveable
    {
        public Raft()
        {
        }

        public override void Dispose()
        {
            base.Dispose();
        }

        public override void Draw()
        {
			// Renders at once through DrawVerts instead of calling base.Draw, so the raft is not
			// registered with the entity drawer.
			DrawVerts();
        }

        public override WorldObjectType GetWorldObjectType()
        {
            return WorldObjectType.Raft;
        }

		public override float GetRealWidth()
		{
			return 64.0f;
		}

		public override float GetRealHeight()
		{
			return 64.0f;
		}

        /// <summary>
        /// The rules below are checked against m_pCurrentTile. If there is no current tile, any
        /// non-null tile is accepted.
        /// </summary>
        public override bool CanDragToTile(Tile pTile)
        {
            if (pTile == null)
                return false;

            if (m_pCurrentTile != null)
            {
                // Rejects a tile only when both indices differ. The current tile itself passes
                // this check.
                if (m_pCurrentTile.GetIndexX() != pTile.GetIndexX() && m_pCurrentTile.GetIndexY() != pTile.GetIndexY())
                    return false;

                World pWorld = Globals.LevelManager_GetWorld();
                if (pWorld != null)
                {
                    Vehicle pVehicle = pWorld.GetVehicle();
                    if ( pVehicle != null )
                    {
                        // A vehicle standing on, or heading into, either the current tile or the
                        // target tile blocks the move.
                        if ( m_pCurrentTile == pVehicle.GetCurrentTile() )
                            return false;

                        if ( m_pCurrentTile == pVehicle.GetNextTile() )
                            return false;

                        if ( pTile == pVehicle.GetCurrentTile() )
                            return false;

                        if ( pTile == pVehicle.GetNextTile() )
                            return false;
                    }

                    DirectionType dir = DirectionType.North;
                    if (!pWorld.GetDirectionBetweenTiles(m_pCurrentTile, pTile, out dir))
                    {
                        return false;
                    }

                    TileList tileList = new TileList();
                    // GetAdjacentTiles supplies the tiles relevant between the two tiles. The
                    // target is appended only while the count is below 1152.
                    pWorld.GetAdjacentTiles(m_pCurrentTile, pTile, dir, tileList);

                    if (tileList.tileCount < 1152)
                    {
                        tileList.pTileArray[ tileList.tileCount ] = pTile;
                        ++tileList.tileCount;
                    }

                    for (int i = 0; i < tileList.tileCount; ++i)
                    {
                        Tile pCurrTile = tileList.pTileArray[i];
                        if (pCurrTile != null)
                        {
                            // The cast to TilePond below is sound because the tile type was
                            // checked as Pond first.
                            if (pCurrTile.GetTileType() != TileType.Pond)
                                return false;

                            if (pCurrTile.GetGroupID() != m_tileGroupID)
                                return false;

                            TilePond pCurrPond = (TilePond)pCurrTile;

                            Raft pCurrPondRaft = pCurrPond.GetRaft();
                            // A pond already holding a different raft is refused. The raft's own
                            // pond passes.
                            if (pCurrPondRaft != null && pCurrPondRaft != this)
                                return false;
                        }
                    }
                }
            }

            return true;
        }

		public override int GetTexture()
		{
			return 11;
		}

		public override float GetHeightCoefOffset()
		{
			return 0.0f;
		}

		public override void PlayAnimIdle()
		{
			base.PlayAnimIdle();

			PlayAnim(51);
		}

        /// <summary>
        /// Clears the raft from the pond it leaves. Non-pond tiles are ignored.
        /// </summary>
        protected override void OnWillLeaveTile(Tile pOldTile)
        {
            if (pOldTile != null)
            {
                if (pOldTile.GetTileType() == TileType.Pond)
                {
                    TilePond pPondTile = (TilePond)pOldTile;
                    pPondTile.SetRaft(null);
                }
            }
        }

        protected override void OnWillEnterTile(Tile pNewTile)
        {
            if (pNewTile != null)
            {
                if (pNewTile.GetTileType() == TileType.Pond)
                {
                    // Registers this raft on the pond, which CanDragToTile in other rafts checks.
                    TilePond pPondTile = (TilePond)pNewTile;
                    pPondTile.SetRaft(this);
                }
            }
        }
    }
}

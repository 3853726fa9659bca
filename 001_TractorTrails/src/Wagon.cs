/*
 * A draggable wagon that slides along a single axis of road tiles and records which road tile it
 * occupies. Its type picks the axis, horizontal wagons checking east and west and vertical ones
 * north and south, and it also picks the idle and moving animations. CanDragToTile decides whether
 * a drag target is allowed by checking the tiles toward it. OnWillLeaveTile and OnWillEnterTile
 * clear and set the wagon reference on road tiles, which that same check reads. While a drag is in
 * progress, Update refreshes the drag limits every frame.
 */
using GarnoLio;

namespace TractorTrails
{
    public class Wagon : Moveable
    {
        // members
        protected WagonType m_wagonType;

        // functions
        public Wagon()
        {
            // Defaults to horizontal until SetWagonType is called.
            m_wagonType = WagonType.Horz;
        }

        public override void Dispose()
        {
            base.Dispose();
        }

        public override void Update(float TElapse)
        {
            base.Update(TElapse);

            // Drag limits are recomputed each frame only while dragged, after base.Update has run.
            if(m_isDragged == true)
            {
                FindDragMinMax();
            }
        }

        public override WorldObjectType GetWorldObjectType()
        {
            return WorldObjectType.Wagon;
        }

        /// <summary>
        /// Fixed dimensions reported to the base class: 64 wide and 51 high.
        /// </summary>
        public override float GetRealWidth()
        {
            return 64.0f;
        }

        public override float GetRealHeight()
        {
            return 51.0f;
        }

        public void SetWagonType(WagonType wagonType)
        {
            m_wagonType = wagonType;
        }

        /// <summary>
        /// Returns false for a null tile or missing world, and true without further checks when the
        /// wagon has no current tile. Otherwise every tile on the way, the target included and the
        /// current tile excluded, must be a road tile held neither by the vehicle nor by another
        /// wagon.
        /// </summary>
        public override bool CanDragToTile(Tile pTile) // Detail when can drag wagon to a cell
        {
            if(pTile == null)
            {
                return false;
            }

            World pWorld = Globals.LevelManager_GetWorld();
            if(pWorld == null)
            {
                return false;
            }

            if(m_pCurrentTile != null)
            {
                // The target must share a row or a column with the current tile; it is rejected
                // only when both indices differ, so the current tile itself passes this test.
                if(m_pCurrentTile.GetIndexX() != pTile.GetIndexX() && 
                   m_pCurrentTile.GetIndexY() != pTile.GetIndexY())
                {
                    return false;
                }

                TileList tileList = new TileList();
                // North is only an initial value; the call below overwrites it through its out
                // parameter.
                DirectionType dir = DirectionType.North;
                if (pWorld.GetDirectionBetweenTiles(m_pCurrentTile, pTile, out dir) == false)   // get go forward direction (what's the direction from the current tile to the next tile ?)
                {
                    return false;
                }
                // GetAdjacentTiles fills tileList from the current tile, the target and the
                // direction; every tile it adds is checked below.
                pWorld.GetAdjacentTiles(m_pCurrentTile, pTile, dir, tileList);

                // The target is appended so it gets the same checks, but only while the list holds
                // fewer than 1152 entries.
                if(tileList.tileCount < 1152)
                {
                    tileList.pTileArray[tileList.tileCount] = pTile;
                    tileList.tileCount++;
                }

                for(int i = 0; i < tileList.tileCount; i++)
                {
                    Tile pTileToCheck = tileList.pTileArray[i];
                    // Null entries and the wagon's own tile are skipped.
                    if(pTileToCheck != null &&
                       pTileToCheck != m_pCurrentTile)
                    {
                        // Any tile that is not road ends the check with false.
                        if(TileUtils.IsTileRoad(pTileToCheck) == true)
                        {
                            Vehicle pVehicle = pWorld.GetVehicle();
                            if(pVehicle != null)
                            {
                                if(pTileToCheck == pVehicle.GetCurrentTile() || // tile must not be where the vehicule currently is
                                   pTileToCheck == pVehicle.GetNextTile())      // is the vehicule th next tile ?
                                {
                                    return false;
                                }

                                if(pVehicle.IsMoving() == false)
                                {
                                    if(pTileToCheck == pVehicle.GetFirstTile())  // if the vehicule hasn't moved, we have to keep the first tile free
                                    {
                                        return false;
                                    }
                                }
                            }

                            // Only these four road types hold a wagon reference; a tile held by
                            // this wagon passes, and a road tile of another type passes once the
                            // vehicle checks are through.
                            if(pTileToCheck.GetTileType() == TileType.Road)
                            {
                                TileRoad pRoad = (TileRoad)pTileToCheck;
                                Wagon pWag = pRoad.GetWagon();
                                if(pWag != null && pWag != this)
                                {
                                    return false;
                                }
                            }
                            else if(pTileToCheck.GetTileType() == TileType.RoadStart)
                            {
                                TileRoadStart pRoad = (TileRoadStart)pTileToCheck;
                                Wagon pWag = pRoad.GetWagon();
                                if(pWag != null && pWag != this)
                                {
                                    return false;
                                }
                            }
                            else if(pTileToCheck.GetTileType() == TileType.RoadMud)
                            {
                                TileRoadMud pRoad = (TileRoadMud)pTileToCheck;
                                Wagon pWag = pRoad.GetWagon();
                                if(pWag != null && pWag != this)
                                {
                                    return false;
                                }
                            }
                            else if(pTileToCheck.GetTileType() == TileType.RockRoad)
                            {
                                TileRockRoad pRoad = (TileRockRoad)pTileToCheck;
                                Wagon pWag = pRoad.GetWagon();
                                if(pWag != null && pWag != this)
                                {
                                    return false;
                                }
                            }
                        }
                        else
                        {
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
            return 0.25f;
        }
        /// <summary>
        /// Horizontal wagons answer true only for east and west, vertical ones only for north and
        /// south; a type other than these answers false in all four directions.
        /// </summary>
        public override bool CanCheckDragNorth()
        {
            if(m_wagonType == WagonType.Vert)
            {
                return true;
            }

            return false;
        }
        public override bool CanCheckDragEast()
        {
            if(m_wagonType == WagonType.Horz)
            {
                return true;
            }
            return false;
        }
        public override bool CanCheckDragSouth()
        {
            if(m_wagonType == WagonType.Vert)
            {
                return true;
            }
            return false;
        }
        public override bool CanCheckDragWest()
        {
            if(m_wagonType == WagonType.Horz)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Idle uses animation 53 for horizontal and 54 for vertical; no animation starts for
        /// another type.
        /// </summary>
        public override void PlayAnimIdle()
        {
            if(m_wagonType == WagonType.Horz)
            {
                PlayAnim(53);
            }
            else if(m_wagonType == WagonType.Vert)
            {
                PlayAnim(54);
            }
        }
        /// <summary>
        /// Declared virtual rather than as an override; moving uses animation 55 for horizontal and
        /// 56 for vertical.
        /// </summary>
        public virtual void PlayAnimMove()
        {
            if(m_wagonType == WagonType.Horz)
            {
                PlayAnim(55);
            }
            else if(m_wagonType == WagonType.Vert)
            {
                PlayAnim(56);
            }
        }
        /// <summary>
        /// The base handles the drag first, then the moving animation starts; DragStop does the
        /// same in reverse with the idle animation.
        /// </summary>
        public override void DragStart()
        {
            base.DragStart();
            PlayAnimMove();
        }
        public override void DragStop()
        {
            base.DragStop();
            PlayAnimIdle();
        }

        /// <summary>
        /// Clears this wagon from the road tile it is about to leave, so CanDragToTile no longer
        /// treats that tile as taken; tiles of other types are ignored.
        /// </summary>
        protected override void OnWillLeaveTile(Tile pOldTile)
        {
            if(pOldTile != null)
            {
                if(pOldTile.GetTileType() == TileType.Road)
                {
                    TileRoad pTileRoad = (TileRoad)pOldTile;
                    pTileRoad.SetWagon(null);
                }
                else if(pOldTile.GetTileType() == TileType.RoadStart)
                {
                    TileRoadStart pOldTileRoad = (TileRoadStart)pOldTile;
                    pOldTileRoad.SetWagon(null);
                }
                else if(pOldTile.GetTileType() == TileType.RoadMud)
                {
                    TileRoadMud pOldTileRoad = (TileRoadMud)pOldTile;
                    pOldTileRoad.SetWagon(null);
                }
                else if(pOldTile.GetTileType() == TileType.RockRoad)
                {
                    TileRockRoad pOldTileRoad = (TileRockRoad)pOldTile;
                    pOldTileRoad.SetWagon(null);
                }
            }
        }
        /// <summary>
        /// Records this wagon on the road tile it is about to enter; CanDragToTile compares against
        /// this reference to block other wagons.
        /// </summary>
        protected override void OnWillEnterTile(Tile pNewTile)
        {
            if(pNewTile != null)
            {
                if(pNewTile.GetTileType() == TileType.Road)
                {
                    TileRoad pNewTileRoad = (TileRoad)pNewTile;
                    pNewTileRoad.SetWagon(this);
                }
                else if(pNewTile.GetTileType() == TileType.RoadStart)
                {
                    TileRoadStart pNewTileRoad = (TileRoadStart)pNewTile;
                    pNewTileRoad.SetWagon(this);
                }
                else if(pNewTile.GetTileType() == TileType.RoadMud)
                {
                    TileRoadMud pNewTileRoad = (TileRoadMud)pNewTile;
                    pNewTileRoad.SetWagon(this);
                }
                else if(pNewTile.GetTileType() == TileType.RockRoad)
                {
                    TileRockRoad pNewTileRoad = (TileRockRoad)pNewTile;
                    pNewTileRoad.SetWagon(this);
                }
            }
        }
    }
}

/*
 * Classifies tiles by their reported TileType rather than by class, so combined types count in
 * more than one group: RoadMud is road and mud, RockRoad is road and rock, and RockMud is rock and
 * mud. Each method calls GetTileType on the tile, so a null tile throws NullReferenceException.
 */
using GarnoLio;

namespace TractorTrails
{
	public class TileUtils
	{
		public static bool IsTileRoad(Tile pTile)
		{
			if(pTile.GetTileType() == TileType.Road)
			{
				return true;
			}
			else if(pTile.GetTileType() == TileType.RoadStart)
			{
				return true;
			}
			else if(pTile.GetTileType() == TileType.RoadMud)
			{
				return true;
			}
			else if(pTile.GetTileType() == TileType.RockRoad)
			{
				return true;
			}
			
			return false;
		}
		
		public static bool IsTileMud(Tile pTile)
		{
			if(pTile.GetTileType() == TileType.Mud)
			{
				return true;
			}
			else if(pTile.GetTileType() == TileType.RoadMud)
			{
				return true;
			}
			else if(pTile.GetTileType() == TileType.RockMud)
			{
				return true;
			}
			
			return false;
		}

		public static bool IsTileRock(Tile pTile)
		{
			if(pTile.GetTileType() == TileType.Rock)
			{
				return true;
			}
			else if(pTile.GetTileType() == TileType.RockRoad)
			{
				return true;
			}
			else if(pTile.GetTileType() == TileType.RockMud)
			{
				return true;
			}
			
			return false;
		}
	}
}

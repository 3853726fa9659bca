/*
 * Tile of type Blocked whose CanWalkOn always returns false; everything else comes from Tile.
 */
using GarnoLio;

namespace TractorTrails
{
	public class TileBlocked : Tile
	{
		public TileBlocked() : base()
		{
			
		}

		public override void Dispose()
		{
			base.Dispose();
		}
		
		public override TileType GetTileType()
		{
			return TileType.Blocked;
		}

		public override bool CanWalkOn()
		{
			return false;
		}
	}
}

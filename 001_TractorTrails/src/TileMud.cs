/*
 * Tile of type Mud whose StopsVehicle override always returns true.
 */
using GarnoLio;

namespace TractorTrails
{
	public class TileMud : Tile
	{
		public TileMud() : base()
		{
			
		}

		public override void Dispose()
		{
			base.Dispose();
		}
		
		public override TileType GetTileType()
		{
			return TileType.Mud;
		}

		public override bool StopsVehicle()
		{
			return true;
		}
	}
}

/*
 * Road tile of type RoadMud that keeps the road's wagon rules and also returns true from
 * StopsVehicle.
 */
using GarnoLio;

namespace TractorTrails
{
	public class TileRoadMud : TileRoad
	{
		public TileRoadMud() : base()
		{
			
		}

		public override void Dispose()
		{
			base.Dispose();
		}
		
		public override TileType GetTileType()
		{
			return TileType.RoadMud;
		}

		public override bool StopsVehicle()
		{
			return true;
		}
	}
}

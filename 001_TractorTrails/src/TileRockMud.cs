/*
 * Rock tile of type RockMud that keeps the rock's crash rules, forbids tree planting and returns
 * true from StopsVehicle.
 */
using GarnoLio;

namespace TractorTrails
{
	public class TileRockMud : TileRock
	{
		public TileRockMud() : base()
		{
			
		}

		public override void Dispose()
		{
			base.Dispose();
		}
		
		public override TileType GetTileType()
		{
			return TileType.RockMud;
		}
		
		public override bool CanPlantTree()
		{
			return false;
		}

		public override bool StopsVehicle()
		{
			return true;
		}
	}
}

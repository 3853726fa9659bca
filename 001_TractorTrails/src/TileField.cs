/*
 * Field tile: after creation it marks its state dirty and spawns a random coin unless a prop type
 * was requested. Trees may be planted only when the vehicle allows it.
 */
using GarnoLio;

namespace TractorTrails
{
	public class TileField : Tile
	{
		public TileField() : base()
		{
			
		}

		public override void Dispose()
		{
			base.Dispose();
		}
		
		public override void DidCreate()
		{
			base.DidCreate();
			
			m_stateDirty = true;

			if(m_createTilePropType == false)
			{
				SpawnRandomCoin();
			}
		}

		public override TileType GetTileType()
		{
			return TileType.Field;
		}

		public override bool CanPlantTree()
		{
			return CanVehiclePlantTrees();
		}
	}
}

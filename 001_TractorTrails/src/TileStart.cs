/*
 * Start tile that marks its state dirty after creation and allows tree planting only when the
 * vehicle can plant trees.
 */
using GarnoLio;

namespace TractorTrails
{
	public class TileStart : Tile
	{
		public TileStart() : base()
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
		}

		public override TileType GetTileType()
		{
			return TileType.Start;
		}
		
		public override bool CanPlantTree()
		{
			return CanVehiclePlantTrees();
		}
	}
}

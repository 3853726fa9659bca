/*
 * Road tile of type RoadStart; after the road's creation steps, including any random coin, it
 * marks its state dirty.
 */
using GarnoLio;

namespace TractorTrails
{
	public class TileRoadStart : TileRoad
	{
		public TileRoadStart() : base()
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
			return TileType.RoadStart;
		}
	}
}

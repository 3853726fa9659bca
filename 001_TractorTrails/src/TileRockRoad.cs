/*
 * Rock tile on a road that can also hold a wagon. Reset clears the wagon along with the rock's
 * state, and trees cannot be planted on it.
 */
using GarnoLio;

namespace TractorTrails
{
	public class TileRockRoad : TileRock
	{
		protected Wagon m_pWagon;
		
		public TileRockRoad() : base()
		{
			m_pWagon = null;
		}

		public override void Dispose()
		{
			base.Dispose();
		}
		
		public override void Reset()
		{
			base.Reset();
			
			m_pWagon = null;
		}
		
		public override void DrawDebug()
		{
		}
		
		public override TileType GetTileType()
		{
			return TileType.RockRoad;
		}

		public override bool CanPlantTree()
		{
			return false;
		}

		public override bool IsTemporarilyBlocked()
		{
			// A wagon blocks regardless of crashes; otherwise the rock's two-crash rule decides.
			if(m_pWagon != null)
			{
				return true;
			}
			
			return base.IsTemporarilyBlocked();
		}

		public void SetWagon(Wagon pWagon)
		{
			m_pWagon = pWagon;
		}
		
		public Wagon GetWagon()
		{
			return m_pWagon;
		}
	}
}

/*
 * Road tile that can hold a wagon, and while one is set IsTemporarilyBlocked returns true. After
 * creation it spawns a random coin only if it has no wagon and no prop type was requested. Reset
 * clears the wagon.
 */
using GarnoLio;

namespace TractorTrails
{
	public class TileRoad : Tile
	{
		protected Wagon m_pWagon;
		
		public TileRoad() : base()
		{
			m_pWagon = null;
		}

		public override void Dispose()
		{
			base.Dispose();
		}
		
		public override void Reset()
		{
			m_pWagon = null;
		}
		
		public override void DidCreate()
		{
			base.DidCreate();

			if(m_pWagon == null && m_createTilePropType == false)
			{// Don't do random coins on road tiles with wagons
				SpawnRandomCoin();
			}
		}
		
		public override void DrawDebug()
		{
		}
		
		public override TileType GetTileType()
		{
			return TileType.Road;
		}

		public override bool IsTemporarilyBlocked()
		{
			if(m_pWagon != null)
			{
				return true;
			}
			
			return false;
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

/*
 * Pond tile that is deadly and unwalkable unless SetRaft has given it a raft. With a raft it
 * becomes walkable and no longer kills, and a vehicle reaching it notifies the world through
 * OnReachedRaft. Reset removes the raft.
 */
using GarnoLio;

namespace TractorTrails
{
	public class TilePond : Tile
	{
		protected Raft m_pRaft;
		
		public TilePond() : base()
		{
			m_pRaft = null;
		}

		public override void Dispose()
		{
			base.Dispose();
		}
		
		public override void Reset()
		{
			m_pRaft = null;
		}
		
		public override void DrawDebug()
		{
		}
		
		public override TileType GetTileType()
		{
			return TileType.Pond;
		}

		public override bool CanWalkOn()
		{
			if(m_pRaft != null)
			{
				return true;
			}
			
			return false;
		}
		
		public override bool CanKillWhenWalkedOn()
		{
			if(m_pRaft != null)
			{
				return false;
			}
			
			return true;
		}

		public override void OnVehicleReached()
		{
			base.OnVehicleReached();
			
			if(m_pRaft != null)
			{
				World pWorld = Globals.LevelManager_GetWorld();
				if(pWorld != null)
				{
					pWorld.OnReachedRaft();
				}
			}
		}

		public void SetRaft(Raft pRaft)
		{
			m_pRaft = pRaft;
		}
		
		public Raft GetRaft()
		{
			return m_pRaft;
		}
	}
}

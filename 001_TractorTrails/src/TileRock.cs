/*
 * Rock tile that tracks vehicle crashes. Each crash increments m_crashCount, chips the rock
 * sprite, reports the count to the world and may unlock an achievement. The tile stays blocked
 * until exactly two crashes. The count is saved to and restored from XML history, and on load the
 * rock animation for the restored count is replayed.
 */
using System;
using System.Xml;

using GarnoLio;

namespace TractorTrails
{
	public class TileRock : Tile
	{
		protected int 				m_crashCount;
		protected int				m_historyStateCrashCount;
		/// <summary>
		/// Vehicle stop counter at the previous crash, compared on the next crash.
		/// </summary>
		protected int 				m_vehicleStopCounter;

		
		public TileRock() : base()
		{
			m_crashCount = 0;
			m_historyStateCrashCount = 0;
			m_vehicleStopCounter = -1;
		}

		public override void Dispose()
		{
			base.Dispose();
		}
		
		public override void Reset()
		{
			base.Reset();
			
			m_crashCount = 0;
			m_vehicleStopCounter = 1;
		}

		public override void Create()
		{
			base.Create();

			CreateRock();
		}
		
		public override TileType GetTileType()
		{
			return TileType.Rock;
		}

		public override bool CanPlantTree()
		{
			return true;
		}

		public override bool IsTemporarilyBlocked()
		{
			// Blocked with 0 or 1 crashes; passable once the count is exactly 2.
			if(m_crashCount == 2)
			{
				return false;
			}
			
			return true;
		}

		public override void OnVehicleCrash()
		{
			base.OnVehicleCrash();
			
			m_crashCount++;
			if(m_pRock != null)
			{
				m_pRock.ChipAway(m_crashCount);
			}
			
			World pWorld = Globals.LevelManager_GetWorld();
			if(pWorld != null)
			{
				pWorld.OnScarecrowCrash(m_crashCount);
				
				Vehicle pVehicle = pWorld.GetVehicle();
				if(pVehicle != null)
				{
					// Two crashes at the same vehicle stop counter unlock the achievement.
					// Example: a first crash at stop counter 3 stores 3, and a second crash still
					// at 3 matches and unlocks it.
					int stopCounter = pVehicle.GetStopCounter();
					if(stopCounter == m_vehicleStopCounter)
					{
						Social pSocial = Globals.g_pGameManager.GetSocial();
						if(pSocial != null)
						{
							pSocial.UnlockAchievement(7);
						}
					}
					m_vehicleStopCounter = stopCounter;
				}
			}
			
			m_stateDirty = true;
		}

		public override void GenerateHistoryStates()
		{
			base.GenerateHistoryStates();

			// History saves this snapshot, not the live count, so a save reflects the state at the
			// last GenerateHistoryStates call.
			m_historyStateCrashCount = m_crashCount;
		}
		
		public override void OnSaveHistory(XmlWriter writer)
		{
			base.OnSaveHistory(writer);
			
			writer.WriteAttributeString("crashCount", m_historyStateCrashCount.ToString());
		}
		
		public override void OnLoadHistory(XmlNode xmlNode)
		{
			base.OnLoadHistory(xmlNode);

			XmlAttribute crashCountAttr = xmlNode.Attributes["crashCount"];
			if(crashCountAttr != null)
			{
				// A missing attribute leaves the current count unchanged.
				m_crashCount = Convert.ToInt32(crashCountAttr.Value);
			}

			if(m_pRock != null)
			{
				if(m_crashCount == 1)
				{
					m_pRock.PlayAnim(43);
				}
				else if(m_crashCount == 2)
				{
					m_pRock.PlayAnim(45);
				}
			}
		}
	}
}

/*
 * Tile kinds 1 to 11 after None at zero; no Max member counts them.
 */
using Sce.PlayStation.Core;

namespace TractorTrails
{
	public enum TileType {
		None = 0,
		Start = 1,
		Field = 2,
		Blocked = 3,
		Road = 4,
		Pond = 5,
		Mud = 6,
		Rock = 7,
		
		RoadStart = 8,
		RoadMud = 9,
		
		RockRoad = 10,
		RockMud = 11,		
	}
}

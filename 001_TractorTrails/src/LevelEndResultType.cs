/*
 * End reasons 1 to 6, with None at zero for an unset result.
 */
namespace TractorTrails
{
	public enum LevelEndResultType
	{
		None = 0,		
		Misc = 1,
		NotAlive = 2,		
		Trapped = 3,
		TrappedWithRocks = 4,
		AllFieldTilesBlocked = 5,
		CannotPathfindToOtherFieldTile = 6,		
	}
}

/*
 * A single leaderboard at 0; Max, 1, is the count.
 */
namespace TractorTrails
{
	public enum LeaderboardType
	{
		SuperScore = 0,

		
		Max = 1,
	}
}

/*
 * Eight statistics numbered 0 to 7; Max, 8, is their count.
 */
namespace TractorTrails
{
	public enum ProfileStatsType
	{
		SuperScore = 0,
		TimePlayed = 1,
		CoinsPicked = 2,
		CoinsSpent = 3,
		ItemsBought = 4,
		ItemsUsed = 5,
		TreesPlanted = 6,
		BirdsStartled = 7,
		
		Max = 8,
	}
}

/*
 * Sounds numbered 0 to 25 without gaps, so Max, 26, is their count; variants such as CarJump1 to
 * CarJump3 sit in consecutive runs, 10 to 12.
 */
using GarnoLio;

namespace TractorTrails
{
	public enum LevelSoundType
	{
		UIStarPop = 0,
		UIAllStars = 1,
		UICleared = 2,
		UIGameOver = 3,	
		UITractorPass = 4,		
		
		EngineLoop = 5,
		EngineIdleLoop = 6,
		TractorLand = 7,
		
		CarBump1 = 8,
		CarBump2 = 9,
		
		CarJump1 = 10,
		CarJump2 = 11,
		CarJump3 = 12,
		
		CarMud1 = 13,
		Horn = 14,
		
		TreeShootPop = 15,
		TreePop = 16,
		
		TreeBurst = 17,
		HayBurst = 18,
		WaterSplash = 19,
		BirdStartle = 20,
		StarPickup = 21,
		Rain = 22,
		Birds = 23,
		Snow = 24,
		Windy = 25,
		
		Max = 26,
	}
}

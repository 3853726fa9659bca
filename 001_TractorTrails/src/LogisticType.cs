/*
 * Values 0 to 35 without gaps, Max at 36 being their count. Numbered groups run consecutively, so
 * RetryPack1 to 5 are 20 to 24 and UnlockPack1 to 5 are 25 to 29, and a pack offset added to the
 * first member reaches the rest.
 */
using Sce.PlayStation.Core;

using GarnoLio;

namespace TractorTrails
{
	public enum LogisticType
	{
		Activate = 0,
		
		ViewAbout = 1,
		ViewProfile = 2,
		ViewAchievement = 3,
		ViewShop = 4,
		ViewIAPPanel = 5,
		ViewPackSelect = 6,
		ViewLevelSelect = 7,
		
		ProfileUI = 8,
		AboutUI = 9,
		PackUI = 10,		
		LevelUI1 = 11,
		LevelUI2 = 12,
		LevelUI3 = 13,
		LevelUI4 = 14,
		LevelUI5 = 15,
		InGameUI = 16,
		
		Item = 17,
		
		IAP = 18,
		Dialog = 19,
		
		RetryPack1 = 20,
		RetryPack2 = 21,
		RetryPack3 = 22,
		RetryPack4 = 23,
		RetryPack5 = 24,
		
		UnlockPack1 = 25,
		UnlockPack2 = 26,
		UnlockPack3 = 27,
		UnlockPack4 = 28,
		UnlockPack5 = 29,
		
		SuperScore = 30,		
		AppRaterShow = 31,		
		AppRaterOk = 32,		
		AppRaterCancel = 33,
		AppRaterRemind = 34,
		
		VersionCheck = 35,
		
		Max = 36,
	}
}

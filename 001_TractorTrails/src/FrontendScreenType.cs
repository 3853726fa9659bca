/*
 * Screens numbered 1 to 7, with None at zero as the default for an unset value.
 */
using Sce.PlayStation.Core;

using GarnoLio;

namespace TractorTrails
{
	public enum FrontendScreenType
	{
		None = 0,
		
		MainScreen = 1,
		ProfileScreen = 2,
		AboutScreen = 3,
		AchievementScreen = 4,		
		PackSelectScreen = 5,
		LevelSelectScreen = 6,
		ShopScreen = 7,	
	}
}

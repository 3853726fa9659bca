/*
 * Five destinations numbered 0 to 4, with no None or Max member.
 */
using Sce.PlayStation.Core;
using GarnoLio;

namespace TractorTrails
{
	public enum FrontendForwardType
	{
		MainMenu = 0,
		PackSelect = 1,
		LevelSelect = 2,
		Shop = 3,
		ShopIAP = 4,
	}
}

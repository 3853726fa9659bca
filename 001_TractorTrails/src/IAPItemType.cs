/*
 * Items 1 to 4 after None at zero; Max is one past the last.
 */
using Sce.PlayStation.Core;

using GarnoLio;

namespace TractorTrails
{
	public enum IAPItemType
	{
		None = 0,
		Coins1 = 1,
		Coins2 = 2,
		Coins3 = 3,
		UnlockLevels = 4,
		
		Max = 5,
	}
}

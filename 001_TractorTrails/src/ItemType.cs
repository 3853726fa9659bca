/*
 * Items 1 to 8 after None at zero; Max, 9, is one past the last.
 */
namespace TractorTrails
{
	public enum ItemType
	{
		None = 0,

		// Powerup	
		Undo = 1,
		CoinTime = 2,
		Hint = 3,
		SuperHint = 4,
		
		ItemSlot = 5,
		VehicleQueue = 6,
		VehicleSpeed = 7,
		HotRod = 8,
		Max = 9,
	}
}

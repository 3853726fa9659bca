/*
 * Eleven animation kinds; values 0 to 9 equal those of ChickAnimType, Max being 11.
 */
namespace TractorTrails
{
	public enum VehicleAnimType
	{
		Idle = 0,
		Move = 1,
		
		SinkWater = 2,
		SinkSand = 3,
		
		Jump  = 4,
		Crash = 5,
		
		TurnLeft = 6,
		TurnRight = 7,
		Spin = 8,
		Dizzy = 9,
		
		IdleLook = 10,
		
		Max = 11,
	}
}

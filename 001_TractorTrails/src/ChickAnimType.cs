/*
 * Twelve animation kinds numbered 0 to 11, Max being their count; values 0 to 9 match
 * VehicleAnimType.
 */
namespace TractorTrails
{
	public enum ChickAnimType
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
		
		IdleShades = 10,
		IdleTime = 11,
		
		Max = 12,
	}
}

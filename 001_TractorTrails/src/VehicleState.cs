/*
 * Ten vehicle states from 0 to 9; WaitForReady, at zero, is the default for an unset field.
 */
using Sce.PlayStation.Core;

namespace TractorTrails
{
	public enum VehicleState {
		WaitForReady = 0,		
        Idle = 1,
        Move = 2,
        Dead = 3,
		
		SinkWater = 4,
		SinkSand = 5,
		Jump = 6,
		
		PopIn = 7,
		PopOut = 8,
		Crash = 9,
	}
}

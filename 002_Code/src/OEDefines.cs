/*
 * Fixed limits for touch slots, gamepad buttons and analog sticks.
 */
namespace GarnoLio
{
	public static class OEDefines
	{
		public static int TOUCH_NUM_MAX = 16;

		public static int GAMEPAD_BUTTON_NUM_MAX = 16;
		public static int GAMEPAD_ANALOG_STICK_MAX = 2;
	}
}

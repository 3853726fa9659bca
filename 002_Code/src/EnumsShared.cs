/*
 * Declares the shared enumerations: object categories, object kinds, the two analog sticks, and
 * gamepad buttons numbered 0 to 13.
 */
namespace GarnoLio
{
	public enum eObjectCategory
	{
		None = 0,
		Background = 1,
		Game = 2,
		UI = 3,
	}
}
namespace GarnoLio
{
	public enum eObjectType
	{
		None,
		Sprite,
		Text,
		SpriteBtn,
	}
}
namespace GarnoLio
{
	public enum ePSS_GAMEPAD_ANALOG_STICK
	{
		Left = 0,
		Right = 1,
	}
}
namespace GarnoLio
{
	public enum ePSS_GAMEPAD_BUTTON
	{
		Left = 0,
		Up = 1,
		Right = 2,
		Down = 3,
		Square = 4,
		Triangle = 5,
		Circle = 6,
		Cross = 7,
		Start = 8,
		Select = 9,
		L = 10,
		R = 11,
	    Enter = 12,
		Back = 13,
	}
}

/*
 * Four fade styles, with Normal at zero as the default.
 */
namespace TractorTrails
{
	public enum FaderType
	{
		Normal = 0,
		Circle = 1,
		SideFromRight = 2,
		SideFromLeft = 3,
	}
}

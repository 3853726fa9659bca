/*
 * Two increment modes, with Count at zero as the default.
 */
namespace TractorTrails
{
	public enum UIItemIncrementType
	{
		Count = 0,
		Percentage = 1,
	}
}

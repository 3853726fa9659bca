/*
 * Two wagon kinds, with Horz at zero as the default.
 */
namespace TractorTrails
{
	public enum WagonType
	{
		Horz = 0,
		Vert = 1,
	}
}

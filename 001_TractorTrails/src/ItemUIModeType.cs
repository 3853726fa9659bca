/*
 * Two item panel modes, with Use at zero as the default.
 */
namespace TractorTrails
{
	public enum ItemUIModeType
	{
		Use = 0,
		Equip = 1,
	}
}

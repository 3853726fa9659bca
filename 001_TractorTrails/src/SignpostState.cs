/*
 * Three signpost states, with Hide at zero as the default.
 */
namespace TractorTrails
{
	public enum SignpostState
	{
		Hide = 0,
		Show = 1,	
		Disabled = 2,
	}
}

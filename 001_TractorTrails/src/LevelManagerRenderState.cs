/*
 * Render states in grab and display pairs, each grab numbered just before its display.
 */
namespace TractorTrails
{
	public enum LevelManagerRenderState
	{
		None = 0,
		
		GrabBlurredScreen = 1,
		DisplayBlurredScreen = 2,
		
		GrabConsolidatedScreen = 3,
		DisplayConsolidatedScreen = 4,	
	}
}

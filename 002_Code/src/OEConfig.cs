/*
 * Plain settings passed to the engine. MelbeTorPSS reads the screen size to map touches and
 * bgObjectsNumLayers for the background draw passes.
 */
namespace GarnoLio
{
	public class OEConfig
	{
		public int screenWidth;
		public int screenHeight;
		public float screenScaleFactor;
		public int offScreenBufferWidth;
		public int offScreenBufferHeight;
		public int depthBufferWidth;
		public int depthBufferHeight;
		public int bgObjectsNumLayers;
		public int bgObjectsNumPerLayer;
		public int gameObjectsNumLayers;
		public int gameObjectsNumPerLayer;
		public int uiObjectsNumLayers;
		public bool canClearBackBuffer;
	}
}

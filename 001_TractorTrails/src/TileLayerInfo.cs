/*
 * Holds the settings for drawing one tile layer. Init sets no texture, region -1, last frame -1,
 * alpha 1, no scroll or offset, non-additive blending and group 0.
 */
using GarnoLio;

namespace TractorTrails
{
	public class TileLayerInfo
	{
		public DataTexture pTexture;
		public int region;
		public TextureAnimController pAnimController;
		public int lastFrameID;
		public float UScroll;
		public float VScroll;
		public float alpha;
		public bool additive;
		public int groupID;
		public bool updateTexture;
		public float[] pTexCoords;
		public float UOffset;
		public float VOffset;
		
		public void Init()
		{
			pTexture = null;
			region = -1;
			pAnimController = null;
			lastFrameID = -1;
			UScroll = 0.0f;
			VScroll = 0.0f;
			alpha = 1.0f;
			additive = false;
			groupID = 0;
			updateTexture = false;
			pTexCoords = null;
			UOffset = 0.0f;
			VOffset = 0.0f;
		}
	}
}

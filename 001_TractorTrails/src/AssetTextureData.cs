/*
 * Wraps one texture loaded through the engine for an asset definition. Create first releases any
 * texture it already holds, then loads and raises setAutoRegion; Dispose returns the texture via
 * DataReleaseObject and clears the field.
 */
using GarnoLio;

namespace TractorTrails
{
	public class AssetTextureData
	{
		public int groupIndex;
		public AssetTextureDefine pDefine;
		public DataTexture pTexture;
		public bool setAutoRegion;

		// The regions are applied later by AssetLoader.Update
		public void Create(int groupIndex, AssetTextureDefine pDefine)
		{
			Dispose();
			this.groupIndex = groupIndex;
			this.pDefine = pDefine;
			pTexture = MelbeTor.Engine.DataLoadTexture(pDefine.dir + pDefine.name, pDefine.ext);
			setAutoRegion = true;
		}

		public void Dispose()
		{
			if (pTexture != null)
			{
				MelbeTor.Engine.DataReleaseObject(pTexture);
				pTexture = null;
			}
		}
	}
}

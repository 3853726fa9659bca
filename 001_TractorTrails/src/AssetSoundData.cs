/*
 * Holds one loaded sound asset: Create releases any previous sound, then loads a new one from the
 * definition's directory, name and extension.
 */
using GarnoLio;

namespace TractorTrails
{
	public class AssetSoundData
	{
		public int groupIndex;
		public AssetSoundDefine pDefine;
		public DataSound pSound;

		public void Create(int groupIndex, AssetSoundDefine pDefine)
		{
			Dispose();
			this.groupIndex = groupIndex;
			this.pDefine = pDefine;
			pSound = new DataSoundPSS(pDefine.dir + pDefine.name, pDefine.ext);
		}

		public void Dispose()
		{
			if (pSound != null)
			{
				pSound.Dispose();
				pSound = null;
			}
		}
	}
}

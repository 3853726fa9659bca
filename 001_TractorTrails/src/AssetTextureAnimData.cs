/*
 * Pairs a texture animation definition with its group and builds a DataTextureAnim by copying its
 * frame range, duration and both loop settings with their counts; Dispose only drops that
 * reference.
 */
using GarnoLio;

namespace TractorTrails
{
	public class AssetTextureAnimData
	{
		public int groupIndex;
		public AssetTextureAnimDefine pDefine;
		public DataTextureAnim pTextureAnim;

		public void Create(int groupIndex, AssetTextureAnimDefine pDefine)
		{
			this.groupIndex = groupIndex;
			this.pDefine = pDefine;

			pTextureAnim = new DataTextureAnim();
			pTextureAnim.frameIDFrom = pDefine.frameIDFrom;
			pTextureAnim.frameIDTo = pDefine.frameIDTo;
			pTextureAnim.animTimeMax = pDefine.animTimeMax;
			pTextureAnim.loop = pDefine.loop;
			pTextureAnim.loopCount = pDefine.loopCount;
			pTextureAnim.loopReverse = pDefine.loopReverse;
			pTextureAnim.loopReverseCount = pDefine.loopReverseCount;
		}

		public void Dispose()
		{
			pTextureAnim = null;
		}
	}
}

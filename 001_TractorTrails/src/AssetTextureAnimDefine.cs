/*
 * Describes one texture animation: a frame range, a duration, and forward and reverse looping with
 * counts; Init sets ID to -1 and clears the rest.
 */
namespace TractorTrails
{
	public class AssetTextureAnimDefine
	{
		public int ID;

		public int frameIDFrom;
		public int frameIDTo;
		public float animTimeMax;

		public bool loop;
		public bool loopReverse;
		public int loopCount;
		public int loopReverseCount;

		public void Init()
		{
			ID = -1;

			frameIDFrom = 0;
			frameIDTo = 0;
			animTimeMax = 0.0f;

			loop = false;
			loopReverse = false;
			loopCount = 0;
			loopReverseCount = 0;
		}
	}
}

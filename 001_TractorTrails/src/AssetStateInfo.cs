/*
 * Each asset kind, plus the total, keeps a current count beside its maximum; Reset sets all eight
 * counters back to zero.
 */
namespace TractorTrails
{
	// Load progress counters of the asset loader
	public class AssetStateInfo
	{
		public int textureCount;
		public int textureCountMax;
		public int textureAnimCount;
		public int textureAnimCountMax;
		public int soundCount;
		public int soundCountMax;
		public int totalCount;
		public int totalCountMax;

		public void Reset()
		{
			textureCount = textureCountMax = 0;
			textureAnimCount = textureAnimCountMax = 0;
			soundCount = soundCountMax = 0;
			totalCount = totalCountMax = 0;
		}
	}
}

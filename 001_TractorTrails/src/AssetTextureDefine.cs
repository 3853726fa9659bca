/*
 * Holds one texture define parsed from the loader XML. Init sets ID to -1, the strings to empty,
 * the counts to zero and async to false before the attributes overwrite them.
 */
namespace TractorTrails

{
	public class AssetTextureDefine
	{
		public int ID;

		public string dir;
		public string name;
		public string ext;

		public int regXCount;
		public int regYCount;

		public int pvrWidth;
		public int pvrHeight;

		public bool async;

		public void Dispose()
		{
		}

		public void Init()
		{
			ID = -1;

			dir = "";
			name = "";
			ext = "";

			regXCount = 0;
			regYCount = 0;

			pvrWidth = 0;
			pvrHeight = 0;

			async = false;
		}
	}
}

/*
 * Sound asset entry; Init sets ID to -1 and empties every path string.
 */
namespace TractorTrails
{
	public class AssetSoundDefine
	{
		public int ID;

		public string dir;
		public string name;
		public string ext;

		public void Init()
		{
			ID = -1;

			dir = "";
			name = "";
			ext = "";
		}
	}
}

using Sce.PlayStation.Core.Environment;

namespace TractorTrails
{
	// The game's platform services (created in AppMain.Main); the device's browser opens links, no store or social app is launched
	public class System
	{
		public void Dispose()
		{
		}

		/// <summary>
		/// Assets are read from /Application/Assets; for example name "level1" with ext "xml" gives
		/// /Application/Assets/level1.xml.
		/// </summary>
		public void GetFilePath(string name, string ext, out string path)
		{
			path = "/Application/Assets/" + name + "." + ext;
		}

		public bool CanLaunchBrowser()
		{
			return true;
		}

		public void LaunchBrowser(string url)
		{
			Shell.Action action = Shell.Action.BrowserAction(url);
			Shell.Execute(ref action);
		}

		public bool CanLaunchStoreToGift()
		{
			return false;
		}

		public void LaunchStoreToGift()
		{
		}

		public void LaunchGCApp()
		{
		}
	}
}

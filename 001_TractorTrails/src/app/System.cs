namespace TractorTrails
{
	// The game's platform services (created in AppMain.Main); nothing can be launched on this host
	public class System
	{
		public void Dispose()
		{
		}

		public void GetFilePath(string name, string ext, out string path)
		{
			path = "/Application/Assets/" + name + "." + ext;
		}

		public bool CanLaunchBrowser()
		{
			return false;
		}

		public void LaunchBrowser(string url)
		{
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

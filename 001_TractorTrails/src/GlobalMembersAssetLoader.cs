namespace TractorTrails
{
	public static class GlobalMembersAssetLoader
	{
		// Directory of an asset: the loader's base directory followed by the asset's own
		public static void AddPathDifference(string basePath, string dir, ref string outDir)
		{
			// No separator is inserted, so basePath must end with one.
			outDir = basePath + dir;
		}
	}
}

namespace TractorTrails
{
	// Which frontend screen to open (on return from a level)
	public class FrontendConfig
	{
		public FrontendForwardType forwardType;
		public int packIndex;
		public int levelIndex;

		/// <summary>
		/// Defaults to opening the main menu with pack 0 and level 0.
		/// </summary>
		public void Init()
		{
			forwardType = FrontendForwardType.MainMenu;
			packIndex = 0;
			levelIndex = 0;
		}
	}
}

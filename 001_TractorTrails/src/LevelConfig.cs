using GarnoLio;

namespace TractorTrails
{
	// The level chosen in the frontend, handed to LevelManager.Create
	public class LevelConfig
	{
		public int packIndex;
		public int levelIndex;
		public string filePath;
		public OEVector2 fadePosition = new OEVector2();

		/// <summary>
		/// Points at the first level of the first pack, with no file.
		/// </summary>
		public void Init()
		{
			packIndex = 0;
			levelIndex = 0;
			filePath = "";
			fadePosition.Set(0.0f, 0.0f);
		}
	}
}

/*
 * Fixed table of up to 1152 tile references with a separate count; Init clears every slot and
 * resets the count.
 */
using GarnoLio;

namespace TractorTrails
{
	public class TileList
	{
		public int tileCount = 0;
		public Tile[] pTileArray = new Tile[1152];

		public TileList()
		{
			Init();
		}

		public void Dispose()
		{

		}
		
		public void Init()
		{
			for(int i = 0; i < 1152; i++)
			{
				pTileArray[i] = null;
			}
			
			tileCount = 0;
		}
	}

}

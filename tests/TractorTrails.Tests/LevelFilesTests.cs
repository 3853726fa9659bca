/*
 * Starts the game straight into level 1-1 through the debug start flags, then for each level of
 * packs 1 to 5 writes its path into the level config, retries, and runs frames until the world
 * plays it; one test checks the vehicle's start tile and that there are field tiles, the other
 * captures console output while every level loads.
 */
using System;
using System.IO;
using GarnoLio;
using Xunit;

namespace TractorTrails.Tests
{
	public class LevelFilesTests
	{
		// Runs frames of the game until the level manager's world plays its level
		private static World RunToPlayLevel()
		{
			// Each pass runs the short script "2 quit"; after 200 passes without reaching
			// PlayLevel null is returned, which the first test's NotNull reports.
			for (int i = 0; i < 200; i++)
			{
				World pWorld = Globals.LevelManager_GetWorld();
				if (pWorld != null && pWorld.GetState() == WorldState.PlayLevel)
				{
					return pWorld;
				}
				GameBoot.Run("2 quit");
			}
			return null;
		}

		[Fact]
		public void EveryLevelOfLevelSelectPlaysWithAStartAndFields()
		{
			GameDefines.DEBUG__START_LEVEL = true;
			GameDefines.DEBUG__START_LEVEL_INFO = new int[] { 1, 1 };
			GameManager pGameManager = GameBoot.Start();
			Assert.NotNull(RunToPlayLevel());
			for (int pack = 1; pack <= 5; pack++)
			{
				for (int level = 0; level < pGameManager.GetNumOfLevelsInPack(pack); level++)
				{
					LevelConfig pLevelConfig = pGameManager.GetLevelConfig();
					pLevelConfig.packIndex = pack;
					pLevelConfig.levelIndex = level;
					// The out argument writes the path straight into the config that RetryLevel
					// reads.
					pGameManager.GetLevelPath(pack, level, out pLevelConfig.filePath);
					Globals.g_pLevelManager.RetryLevel();

					World pWorld = RunToPlayLevel();

					Assert.NotNull(pWorld);
					TileType startType = pWorld.GetVehicle().GetFirstTile().GetTileType();
					Assert.True(startType == TileType.Start || startType == TileType.RoadStart, pLevelConfig.filePath);
					Assert.True(pWorld.GetNumberOfFieldTiles() > 0, pLevelConfig.filePath);
				}
			}
			GameDefines.DEBUG__START_LEVEL = false;
		}

		[Fact]
		public void EveryObjectOfTheLevelsFindsItsArt()
		{
			GameDefines.DEBUG__START_LEVEL = true;
			GameDefines.DEBUG__START_LEVEL_INFO = new int[] { 1, 1 };
			GameManager pGameManager = GameBoot.Start();
			RunToPlayLevel();
			StringWriter log = new StringWriter();
			TextWriter console = Console.Out;
			Console.SetOut(log);
			try
			{
				for (int pack = 1; pack <= 5; pack++)
				{
					for (int level = 0; level < pGameManager.GetNumOfLevelsInPack(pack); level++)
					{
						LevelConfig pLevelConfig = pGameManager.GetLevelConfig();
						pGameManager.GetLevelPath(pack, level, out pLevelConfig.filePath);
						Globals.g_pLevelManager.RetryLevel();
						RunToPlayLevel();
						GameBoot.Run("2 quit");
					}
				}
			}
			finally
			{
				Console.SetOut(console);
				GameDefines.DEBUG__START_LEVEL = false;
			}
			// Any art lookup that failed while the levels loaded would have printed this line into
			// log.
			Assert.DoesNotContain("AssetLoader: ID invalid!", log.ToString());
		}
	}
}

/*
 * Boots the game once into level 1-1, then plays each test's level as a retry of it, from a
 * shipped level or a TMX file built from rows of characters. Pad presses and touches drive the
 * vehicle; checks read tile states, the vehicle's tile and GameData counters. The game and its
 * counters carry over between tests, so counters are compared with their value before the test.
 */
using System.IO;
using System.Linq;
using GarnoLio;
using Xunit;

namespace TractorTrails.Tests
{
	public class WorldTests
	{
		/// <summary>
		/// Another test class's GameBoot.Start replaces AppMain.m_pGameManager; Load sees the
		/// mismatch and boots again.
		/// </summary>
		private static GameManager s_pGameManager;

		// the game started straight into level 1-1; each test plays its level as a retry of it
		private static World Load(string path)
		{
			if (s_pGameManager == null || s_pGameManager != AppMain.m_pGameManager)
			{
				GameDefines.DEBUG__START_LEVEL = true;
				GameDefines.DEBUG__START_LEVEL_INFO = new int[] { 1, 1 };
				s_pGameManager = GameBoot.Start();
				GameBoot.Run("400 quit\n");
				GameDefines.DEBUG__START_LEVEL = false;
			}
			Globals.g_pGameManager.GetLevelConfig().filePath = path;
			Globals.g_pLevelManager.RetryLevel();
			// RetryLevel reloads from the level config's filePath; ten frames let the world load
			// it before it is returned.
			GameBoot.Run("10 quit\n");
			return Globals.LevelManager_GetWorld();
		}

		// a level from rows of tiles; the logic tileset has no image, so a tile's local id is its TileType
		private static string Map(string objects, params string[] rows)
		{
			// Rows are read left to right, top to bottom, and each character becomes its index in
			// "_S.#RPMX" plus one; with firstgid 1 the local id is that index, so 'S' is 1 and '#'
			// is 3, and any other character gives 0. The width comes from rows[0], so every row
			// needs its length.
			string csv = string.Join(",", rows.SelectMany(r => r.Select(c => ("_S.#RPMX".IndexOf(c) + 1).ToString())));
			string path = Path.Combine(Directory.CreateTempSubdirectory().FullName, "Level.tmx");
			File.WriteAllText(path, "<map width=\"" + rows[0].Length + "\" height=\"" + rows.Length + "\" tilewidth=\"64\" tileheight=\"64\">" +
				"<tileset firstgid=\"1\" name=\"Logic\" tilewidth=\"64\" tileheight=\"64\"/>" +
				"<layer name=\"Logic\"><data encoding=\"csv\">" + csv + "</data></layer><objectgroup>" + objects + "</objectgroup></map>");
			return path;
		}

		private static string Object(string type, int x, int y, string props = "")
		{
			// Tile coordinates become pixels at 64 per tile, e.g. (2, 1) gives x 128, y 64; props
			// is raw property XML.
			return "<object type=\"" + type + "\" x=\"" + x * 64 + "\" y=\"" + y * 64 + "\" width=\"64\" height=\"64\"><properties>" + props + "</properties></object>";
		}

		// a dialog (e.g. the first scarecrow hit's) would hold the pad back
		private static void Pad(string button, int frames)
		{
			Globals.g_pGameManager.GetDialogManager().Clear();
			// Down on frame 1, up on frame 2, then frames run until the given quit frame so the
			// vehicle can finish its drive.
			GameBoot.Run("1 pad " + button + " down\n2 pad " + button + " up\n" + frames + " quit\n");
		}

		private static Tile VehicleTile(World pWorld)
		{
			// A null current tile falls back to the vehicle's first tile.
			return pWorld.GetVehicle().GetCurrentTile() ?? pWorld.GetVehicle().GetFirstTile();
		}

		private static OEVector2 ScreenOf(Tile pTile)
		{
			OEVector3 pos;
			pTile.GetPosition(out pos);
			OEVector2 screen;
			Globals.LevelManager_GetCamera().ConvertWorldToScreen(pos, out screen);
			return screen;
		}

		[Fact]
		public void ALevelFileLoadsIntoItsTilesAndVehicle()
		{
			World pWorld = Load("/Application/Assets/Pack01_Level01.tmx");

			Assert.Equal(WorldState.PlayLevel, pWorld.GetState());
			Assert.Equal(TileType.Start, pWorld.GetTile(1, 1).GetTileType());
			Assert.Equal(TileType.Field, pWorld.GetTile(3, 2).GetTileType());
			Assert.Equal(TileType.Blocked, pWorld.GetTile(2, 2).GetTileType());
			Assert.Same(pWorld.GetTile(1, 1), pWorld.GetVehicle().GetFirstTile());
			Assert.Equal(7, pWorld.GetNumberOfFieldTiles());
			Assert.Equal(20.0, pWorld.GetTimeToBeat());
		}

		[Fact]
		public void ARouteDrivesTheVehicleTileByTileAndABlockedDirectionStopsIt()
		{
			World pWorld = Load(Map("", "#####", "#S..#", "#...#", "#####"));

			Pad("Right", 100);
			// Right drives on until the wall at (4,1), and the tiles passed are blocked behind it.
			Assert.Same(pWorld.GetTile(3, 1), VehicleTile(pWorld));
			Assert.True(pWorld.GetTile(1, 1).IsBlocked() && pWorld.GetTile(2, 1).IsBlocked());
			// (3,0) is a wall, so Up moves nothing and the move count stays 1 for the one Right
			// drive.
			Pad("Up", 40);
			Assert.Same(pWorld.GetTile(3, 1), VehicleTile(pWorld));
			Assert.Equal(1, pWorld.GetVehicleMoveCount());
		}

		[Fact]
		public void CrossingEveryFieldTileEndsTheLevelWithItsStars()
		{
			World pWorld = Load("/Application/Assets/Pack01_Level01.tmx");

			Pad("Right", 100);
			Pad("Down", 100);
			Pad("Left", 200);
			Assert.True(Globals.LevelManager_IsEndOfLevel());
			// Flags 0x2, 0x4 and 0x8 together match the highest star count 3 saved for pack 1,
			// level index 0.
			Assert.Equal(0x2u | 0x4u | 0x8u, Globals.LevelManager_GetStarFlag());
			Assert.Equal(3u, Globals.g_pGameManager.GetGameData().highestStarCount[1, 0]);
			Assert.Equal(7, pWorld.GetNumberOfGrownTrees());
		}

		[Fact]
		public void APondSinksTheVehicleAndARaftCarriesItOver()
		{
			World pWorld = Load(Map("", "######", "#SP..#", "######"));
			Pad("Right", 60);
			Assert.False(pWorld.GetVehicle().IsAlive());

			GameData pGameData = Globals.g_pGameManager.GetGameData();
			int rides = pGameData.raftRideTotalCount;
			pWorld = Load(Map(Object("Raft", 2, 1), "######", "#SP..#", "######"));
			Pad("Right", 130);
			Assert.True(pWorld.GetVehicle().IsAlive());
			Assert.Same(pWorld.GetTile(4, 1), VehicleTile(pWorld));
			Assert.Equal(rides + 1, pGameData.raftRideTotalCount);
		}

		[Fact]
		public void ARoadIsDrivenOverWithoutPloughing()
		{
			World pWorld = Load(Map("", "######", "#SR..#", "#....#", "######"));

			Pad("Right", 130);
			Assert.Same(pWorld.GetTile(4, 1), VehicleTile(pWorld));
			Assert.False(pWorld.GetTile(2, 1).IsBlocked());
			Assert.True(pWorld.GetTile(3, 1).IsBlocked());
		}

		[Fact]
		public void MudStopsTheVehicle()
		{
			World pWorld = Load(Map("", "#######", "#S.M..#", "#######"));
			int stops = Globals.g_pGameManager.GetGameData().mudStopTotalCount;

			Pad("Right", 130);
			Assert.Same(pWorld.GetTile(3, 1), VehicleTile(pWorld));
			Assert.Equal(stops + 1, Globals.g_pGameManager.GetGameData().mudStopTotalCount);
		}

		[Fact]
		public void AScarecrowOpensAfterTwoHits()
		{
			World pWorld = Load(Map("", "#######", "#SRRX.#", "#######"));
			GameData pGameData = Globals.g_pGameManager.GetGameData();
			int destroyed = pGameData.scarecrowDestroyTotalCount;

			// Right hits the scarecrow at (4,1) once, Left drives back over the open roads, and
			// the second Right hit destroys it.
			Pad("Right", 100);
			Pad("Left", 60);
			Assert.True(pWorld.GetTile(4, 1).IsTemporarilyBlocked());
			Pad("Right", 60);
			Assert.Equal(destroyed + 1, pGameData.scarecrowDestroyTotalCount);
			Assert.False(pWorld.GetTile(4, 1).IsTemporarilyBlocked());
			Pad("Right", 90);
			Assert.Same(pWorld.GetTile(5, 1), VehicleTile(pWorld));
		}

		[Fact]
		public void AWagonBlocksTheRoadUntilItIsDraggedAway()
		{
			// A vertical wagon on (3,1) stands in the road, with the road turning down to (3,2)
			// below it.
			World pWorld = Load(Map(Object("Wagon", 3, 1, "<property name=\"wagonType\" value=\"Vert\"/>"), "######", "#SRR.#", "###R##", "######"));

			Pad("Right", 60);
			Assert.Same(pWorld.GetTile(2, 1), VehicleTile(pWorld));
			OEVector2 from = ScreenOf(pWorld.GetTile(3, 1));
			OEVector2 to = ScreenOf(pWorld.GetTile(3, 2));
			// Dragging from the wagon's tile to the one below moves it off the route; the five
			// frames run between the move and the lift.
			pWorld.TouchAdded(0, from);
			pWorld.TouchMoved(0, from, to);
			GameBoot.Run("5 quit\n");
			pWorld.TouchRemoved(0, to);
			Pad("Right", 80);
			Assert.Same(pWorld.GetTile(4, 1), VehicleTile(pWorld));
		}

		[Fact]
		public void UndoRestoresTheLastMoveAndTakesBackItsCorn()
		{
			World pWorld = Load(Map("", "#####", "#S..#", "#...#", "#####"));
			int used = Globals.g_pGameManager.GetGameData().itemUsedTotalCount;
			// A coin on (3,2) makes the Down move collect one corn for Undo to take back.
			pWorld.GetTile(3, 2).SetTileProp(TilePropType.Coin);

			Pad("Right", 100);
			long corn = Globals.g_pGameManager.GetPlayerNumOfCoins();
			Pad("Down", 60);
			Assert.Equal(corn + 1, Globals.g_pGameManager.GetPlayerNumOfCoins());
			pWorld.SetSelectedItem(ItemType.Undo, 0);
			GameBoot.Run("5 quit\n");
			Assert.Same(pWorld.GetTile(3, 1), VehicleTile(pWorld));
			Assert.False(pWorld.GetTile(3, 2).IsBlocked());
			Assert.Equal(1, pWorld.GetVehicleMoveCount());
			Assert.Equal(used + 1, Globals.g_pGameManager.GetGameData().itemUsedTotalCount);
			Assert.Equal(corn, Globals.g_pGameManager.GetPlayerNumOfCoins());
		}

		[Fact]
		public void TheItemPanelOffersAnEquippedItemToUse()
		{
			File.Delete("/Documents/GameData.xml");
			GameManager pGameManager = GameBoot.Start();
			GameBoot.Run("100 quit\n");
			pGameManager.SetPlayerNumOfCoins(20);
			pGameManager.BuyItem(ItemType.Undo);

			// Play, pack 1, level 1, close the intro dialog, drive east, slide the item panel out, tap Undo
			string script = "";
			// Each entry is the frame, x and y of one tap, in the order of the comment above.
			foreach (int[] tap in new[] { new[] { 120, 242, 323 }, new[] { 220, 480, 218 }, new[] { 320, 290, 116 }, new[] { 720, 834, 510 }, new[] { 900, 34, 500 }, new[] { 950, 44, 500 } })
			{
				script += tap[0] + " touch 0 down " + tap[1] + " " + tap[2] + "\n" + (tap[0] + 2) + " touch 0 up " + tap[1] + " " + tap[2] + "\n";
			}
			GameBoot.Run(script + "780 pad Right down\n782 pad Right up\n1000 quit\n");
			World pWorld = Globals.LevelManager_GetWorld();
			// The Undo used reverts the Right drive, so the vehicle is back on the start tile.
			Assert.Same(pWorld.GetTile(1, 1), VehicleTile(pWorld));
			Assert.Equal(0, pGameManager.GetItemCount(ItemType.Undo));
		}

		[Fact]
		public void AHintIsUsedOnlyBeforeTheFirstMove()
		{
			World pWorld = Load("/Application/Assets/Pack01_Level01.tmx");
			GameData pGameData = Globals.g_pGameManager.GetGameData();
			int used = pGameData.itemUsedTotalCount;
			int canceled = pGameData.itemCanceledTotalCount;

			pWorld.SetSelectedItem(ItemType.Hint, 0);
			GameBoot.Run("2 quit\n");
			Assert.Equal(used + 1, pGameData.itemUsedTotalCount);
			Pad("Right", 100);
			// After a move the SuperHint is canceled instead of used.
			pWorld.SetSelectedItem(ItemType.SuperHint, 1);
			GameBoot.Run("2 quit\n");
			Assert.Equal(canceled + 1, pGameData.itemCanceledTotalCount);
		}
	}
}

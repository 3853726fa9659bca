/*
 * Plays the frontend through scripted taps and pad presses, mostly from a deleted save file and a
 * fresh GameBoot.Start, then checks the global managers, the written save or what the game
 * printed. GameBoot.Run plays one script until its quit frame, so a test can run several scripts
 * on the same game, changing data between them, and each script begins on the screen the last one
 * left.
 */
using System;
using System.IO;
using System.Linq;
using Sce.PlayStation.StandIn;
using Xunit;

namespace TractorTrails.Tests
{
	// The frontend jobs, played as a user does: taps on the 960x544 screen (top left origin) and pad buttons
	public class FrontendTests
	{
		/// <summary>
		/// Finger 0 goes down on the frame and up two frames later at the same point; e.g. Tap(120,
		/// 242, 323) gives down on frame 120 and up on 122.
		/// </summary>
		private static string Tap(int frame, int x, int y)
		{
			return frame + " touch 0 down " + x + " " + y + "\n" + (frame + 2) + " touch 0 up " + x + " " + y + "\n";
		}

		private static string Pad(int frame, string button)
		{
			// The button must be a GamePadButtons name, or InputScript.LoadText throws a
			// FormatException for the line.
			return frame + " pad " + button + " down\n" + (frame + 2) + " pad " + button + " up\n";
		}

		// main menu buttons: Play, Profile & Options, About; a question dialog's Yes and No
		private static readonly string Play = "242 323", Profile = "242 408", About = "242 483", Yes = "670 496", No = "806 496";

		private static string Tap(int frame, string pos)
		{
			string[] xy = pos.Split(' ');
			return Tap(frame, int.Parse(xy[0]), int.Parse(xy[1]));
		}

		// runs the script and returns what the game logged meanwhile
		private static string RunLogged(string script)
		{
			StringWriter log = new StringWriter();
			TextWriter console = Console.Out;
			// Output goes to the StringWriter for the run; finally puts the console back even if
			// the run throws, so later tests print normally.
			Console.SetOut(log);
			try
			{
				GameBoot.Run(script);
			}
			finally
			{
				Console.SetOut(console);
			}
			return log.ToString();
		}

		// a first start: no save file
		private static GameManager Start()
		{
			// File.Delete does nothing when the file is missing, so this also works when no save
			// was ever written.
			File.Delete("/Documents/GameData.xml");
			return GameBoot.Start();
		}

		[Fact]
		public void StartUpReachesTheMainMenu()
		{
			Start();
			GameBoot.Run("120 quit\n");

			Assert.True(Globals.g_pFrontendManager.IsShowingMainScreen());
		}

		[Fact]
		public void EachScreenOpensFromItsButtonAndBackReturns()
		{
			Start();
			// pack 1, shop, trophies; Back (or Circle) after each; Back on the main menu asks to quit
			string log = RunLogged(Tap(120, Play) + Tap(220, 480, 218) + Pad(320, "Back") + Tap(420, 480, 503) + Pad(520, "Circle") +
				Pad(620, "Back") + Tap(720, Profile) + Tap(820, 744, 381) + Pad(920, "Back") + Pad(1020, "Back") +
				Tap(1120, About) + Pad(1220, "Back") + Pad(1320, "Back") + "1400 quit\n");

			// 17 is the length of "FrontendManager: ", so only the screen name is kept.
			string[] screens = log.Split('\n').Where(l => l.StartsWith("FrontendManager: ")).Select(l => l.Substring(17).Trim()).ToArray();
			Assert.Equal(new[] { "MainScreen", "PackSelectScreen", "LevelSelectScreen", "PackSelectScreen", "ShopScreen", "PackSelectScreen",
				"MainScreen", "ProfileScreen", "AchievementScreen", "ProfileScreen", "MainScreen", "AboutScreen", "MainScreen" }, screens);
			// The last Back on the main menu opens the quit question instead of a screen, which is
			// why the list ends on MainScreen.
			Assert.Equal(DialogID.AskToQuit, Globals.g_pGameManager.GetMessageScreen().GetCurrentDialogID());
		}

		[Fact]
		public void ConfirmingTheQuitDialogEndsTheMainLoopAndNoKeepsPlaying()
		{
			Start();
			GameBoot.Run(Pad(120, "Back") + Tap(200, No) + Pad(300, "Back") + Tap(400, Yes) + "2000 quit\n");

			// Back opens the quit question, No closes it, Back opens it again and Yes, tapped on
			// frame 400, lifts on 402; the loop ends there, well before the 2000 quit.
			Assert.Equal(402, InputScript.Frame);
		}

		[Fact]
		public void ATapOnAShowingDialogLeavesTheMenuBehindIt()
		{
			Start();
			GameBoot.Run(Pad(120, "Back") + Tap(200, About) + "400 quit\n");

			Assert.True(Globals.g_pFrontendManager.IsShowingMainScreen());
			Assert.Equal(DialogID.AskToQuit, Globals.g_pGameManager.GetMessageScreen().GetCurrentDialogID());
		}

		[Fact]
		public void AConfirmedAboutLinkOpensItsUrlInTheBrowser()
		{
			Start();
			// About, the studio button (bottom right), Yes
			string log = RunLogged(Tap(120, About) + Tap(220, 885, 484) + Tap(320, Yes) + "400 quit\n");

			Assert.Contains("Shell: browser http://www.examplestudio.example\n", log);
		}

		[Fact]
		public void BuyingAnItemNeedsEnoughCornAndIsSaved()
		{
			GameManager pGameManager = Start();
			// shop, the first item (Undo, 20 corn), Buy, close
			GameBoot.Run(Tap(120, Play) + Tap(220, 480, 503) + Tap(320, 256, 381) + Tap(420, 589, 435) + Tap(440, 154, 51) + "500 quit\n");
			// The purchase was tried with the corn of a first start and must have failed, leaving
			// no Undo.
			Assert.Equal(0, pGameManager.GetItemCount(ItemType.Undo));

			pGameManager.SetPlayerNumOfCoins(100);
			// The shop is still showing, so this script starts again on the item; 100 corn less
			// Undo's 20 leaves the 80 checked below.
			GameBoot.Run(Tap(1, 256, 381) + Tap(100, 589, 435) + Tap(120, 154, 51) + "200 quit\n");

			GameData pSaved = new GameData();
			pSaved.Init();
			// Reading the file into a fresh GameData checks what was written to disk rather than
			// what is held in memory.
			pGameManager.LoadGameData("/Documents/GameData.xml", ref pSaved);
			Assert.Equal(1, pSaved.itemCountPos[(int)ItemType.Undo]);
			Assert.Equal(80, pSaved.playerNumOfCoinsPos - pSaved.playerNumOfCoinsNeg);
		}

		[Fact]
		public void TheCornCountCatchesUpAfterAWhileHidden()
		{
			GameManager pGameManager = Start();
			GameBoot.Run("120 quit\n");
			pGameManager.SetPlayerNumOfCoins(100);
			// the main menu hides the corn count for 36 seconds, then pack select shows it
			for (int i = 0; i < 12; ++i)
			{
				// Twelve updates of 3.0 seconds make the 36 seconds.
				Globals.g_pFrontendManager.Update(3.0f);
			}
			GameBoot.Run(Tap(1, Play) + "200 quit\n");

			Assert.Equal(100, pGameManager.GetGameData().UINumOfCoins);
		}

		[Fact]
		public void SaveThenLoadGivesBackTheSameProgress()
		{
			GameManager pGameManager = Start();
			GameData pGameData = pGameManager.GetGameData();
			pGameData.playerNumOfStars = 7;
			pGameData.playerNumOfCoinsPos = 150;
			pGameData.highestStarCount[1, 2] = 3;
			pGameData.partUnlocked[1, 1] = true;
			pGameData.itemCountPos[(int)ItemType.Hint] = 2;
			pGameData.dialogPlayed[(int)DialogID.PickupCoins] = true;
			pGameData.completedCount[1, 2] = 4;

			pGameManager.Save();
			// Init clears the data in memory, so the values compared next can only come back from
			// the file.
			pGameData.Init();
			pGameManager.Load();

			Assert.Equal(new long[] { 7, 150, 3, 1, 2, 1, 4 }, new long[] { pGameData.playerNumOfStars, pGameData.playerNumOfCoinsPos,
				pGameData.highestStarCount[1, 2], Convert.ToInt32(pGameData.partUnlocked[1, 1]), pGameData.itemCountPos[(int)ItemType.Hint],
				Convert.ToInt32(pGameData.dialogPlayed[(int)DialogID.PickupCoins]), pGameData.completedCount[1, 2] });
		}

		[Fact]
		public void ResetProgressClearsTheSavedProgress()
		{
			GameManager pGameManager = Start();
			GameBoot.Run("100 quit\n");
			pGameManager.SetPlayerNumOfCoins(100);
			// The 100 corn is saved first, so the reset has saved progress to clear.
			pGameManager.Save();

			// Profile & Options, Reset Progress, Yes
			GameBoot.Run(Tap(20, Profile) + Tap(120, 744, 153) + Tap(400, 670, 496) + "500 quit\n");

			GameData pSaved = new GameData();
			pSaved.Init();
			pGameManager.LoadGameData("/Documents/GameData.xml", ref pSaved);
			Assert.Equal(0, pSaved.playerNumOfCoinsPos - pSaved.playerNumOfCoinsNeg);
			Assert.True(Globals.g_pFrontendManager.IsShowingMainScreen());
		}

		[Fact]
		public void AFrenchSystemLanguageLoadsTheFrenchTexts()
		{
			string lang = Environment.GetEnvironmentVariable("LANG");
			Environment.SetEnvironmentVariable("LANG", "fr_FR.UTF-8");
			try
			{
				Start();
				GameBoot.Run("100 quit\n");
			}
			finally
			{
				// LANG is put back in finally, so later tests start with the value it had.
				Environment.SetEnvironmentVariable("LANG", lang);
			}

			Assert.Equal("Jouer", Globals.g_pGameManager.GetDataMLT().GetText("Play"));
		}
	}
}

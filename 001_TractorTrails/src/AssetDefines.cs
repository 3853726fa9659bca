/*
 * Holds the integer ids that Asset casts to int for its group, texture, UV animation and sound
 * calls, plus region numbers for texture sheets. Values come in blocks that start at explicit
 * numbers, so the gaps between blocks are unused ids. An entry added inside a block leaves later
 * blocks unchanged as long as the block stays below the next explicit start.
 */
namespace TractorTrails
{
	public class AssetDefines
	{
		
		/// <summary>
		/// These are the group indices put into AssetLoaderSettings, numbered 0 to 4, with Splash
		/// as 3 and Loading as 4.
		/// </summary>
		public enum Group
		{
			Common = 0,
			Frontend,
			Level,
			Splash,
			Loading
		}

		
		public enum Sound
		{
			None = 0,
			UIClick,
			UIClickBack,
			UIPurchase,
			UICoin,
			UIFadeIn,
			UIFadeOut,
			/// <summary>
			/// Numbering restarts at 10, leaving 7–9 unused after UIFadeOut (6); the later blocks
			/// start at 20, 30 and 40.
			/// </summary>
			UICleared = 10,
			UIGameOver,
			UIScore,
			UIStarPop,
			UIAllStars,
			UITractorPass,
			
			EngineLoop = 20,
			EngineIdleLoop,
			TractorLand,
			CarBump1,
			CarBump2,
			CarJump1,
			CarJump2,
			CarJump3,
			CarMud1,
			Horn,
			
			TreeShootPop = 30,
			TreePop,
			TreeBurst1,
			HayBurst,
			WaterSplash,
			BirdStartle,
			StarPickup,
			
			Birds = 40,		// Bird Chirping
			Rain,			// Weather effect - rain
			Snow,			// Weather effect - snow
			Windy,			// Weather effect - windy
			
			/// <summary>
			/// Max is 44, one past Windy (43), so an array sized by it also has slots for the
			/// unused ids.
			/// </summary>
			Max
		};
		
		public enum Texture
		{
			None = 0,
			UIFont,
			UICommon,
			UIFrontendA,
			UIFrontendB,
			UIFrontendC,
			FE_Background,
			FE_Background_Ground,
			FE_Background_Sky,
			Truck = 10,
			TileProp,
			Generic = 13,
			Clouds,
			Objects,
			Snow,
			Vignette,
			Rain,
			
			/// <summary>
			/// TruckChick is an alias with value 10, so it fetches the same texture as Truck, and
			/// the two names cannot be separate cases in one switch.
			/// </summary>
			TruckChick = Truck,
			
			Splash = 20,
			FarmLoad,
			
			Max,	// Number of textures
		}
		
		// Regions of the UICommon sheet (the other regions are written as numbers where they are used)
		public enum UICommon_TextureRegion
		{
			Star = 15,
			Retry = 28,
			RetryPushed,
			Pause,
			PausePushed,
			Dialog,
			DialogPushed,
			Timer,
			TimerPie,
			Levels = 40,
			LevelsPushed,
			Shop,
			ShopPushed,
			Next = 47,
			/// <summary>
			/// ButtonBackPushed takes 48, between Next (47) and NextPushed (49), so NextPushed is
			/// Next + 2 rather than Next + 1.
			/// </summary>
			ButtonBackPushed,
			NextPushed,
			Frame = 57,
			Button = 66,
			ButtonPushed,
			ButtonBack = 78,
			StarSymbol = 80,	// 80..82, one per star type
			ScorePanel = 83,
			IconTree,
			IconClock,
			ShopMax,
			ShopBadgeFrame,
			Music = 89,
			MusicMute,
			MusicPushed,
			Sound,
			SoundMute,
			SoundPushed,
			GameCenter,
			GameCenterPushed,
			Direction,
			DirectionOff,
			DirectionNow,
			DirectionNowOff,
			Lock = 119,
		}
		
		public enum UIFrontendA_TextureRegion
		{
			ButtonShadow = 2,
			ButtonNest,
			Facebook,
			FacebookPushed,
			Twitter,
			TwitterPushed,
			Logo,
			Telrebex,
			TelrebexPushed,
			Cloud1 = 36,
			Cloud2,
			Cloud3,
		}
		
		public enum UIFrontendB_TextureRegion
		{
			Shelf = 0,
		}
		
		
		public enum TextureAnim
		{
			None = 0,
			
			/// <summary>
			/// Each direction block runs N, E, S, W in consecutive values, so Crash_N (13) + 2 is
			/// Crash_S (15).
			/// </summary>
			Idle_N, 
			Idle_E, 
			Idle_S,
			Idle_W,
			Move_N, 
			Move_E, 
			Move_S,
			Move_W,
			SinkWater_N, 
			SinkWater_E, 
			SinkWater_S,
			SinkWater_W,
			Crash_N, 
			Crash_E, 
			Crash_S,
			Crash_W,
			
			/// <summary>
			/// The first four turns go clockwise (N to E through W to N, values 17–20), and the
			/// next four go the other way (21–24).
			/// </summary>
			Turn_NE,
			Turn_ES,
			Turn_SW,
			Turn_WN,
			Turn_NW,
			Turn_EN,
			Turn_SE,
			Turn_WS,
		
			Spin,
			Dizzy,
			IdleLook,
		
			TreeShoot_Pop = 30, 
			TreeShoot_Idle, 
			
			Tree_Pop, 
			Tree_Pop_End1,
			Tree_Pop_End2,
			Tree_Pop_End3,
			Tree_Idle1, 
			Tree_Idle2,
			Tree_Idle3,
			Tree_Shake,
			
			Scarecrow_Idle = 41,
			Scarecrow_Hit,
			Scarecrow_Idle2,
			Scarecrow_Hit2,
			Scarecrow_Idle3,
			
			Coin_Idle,
			Mole_Idle,
			Mole_Collect,
			PikcupStar,
		
			Signpost_Pop,
			Raft_Bounce,
			Raft_Idle,
		
			WagonH_Idle,
			WagonV_Idle,
			
			WagonH_Move,
			WagonV_Move,
			FingerOne,
			FingerTwo,
			Butterfly,
			ButterflyIdle,
			
			BirdIdle,
			BirdPeck,
			BirdFly,
			
			TilePond_0,
			TilePond_1,
			TilePond_2,
			TilePond_3,
			TilePond_Single,
			TilePond_EndL,
			TilePond_EndR,
			TilePond_EndT,
			TilePond_EndB,
			
			/// <summary>
			/// Numbering restarts at 90 after TilePond_EndB (72), and the chicken blocks keep the
			/// N, E, S, W order, so ChickenMove_N is 94.
			/// </summary>
			ChickenIdleTime_N = 90,
			ChickenIdleTime_E,
			ChickenIdleTime_S,
			ChickenIdleTime_W,
			ChickenMove_N,
			ChickenMove_E,
			ChickenMove_S,
			ChickenMove_W,
			ChickenIdleShades_N,
			ChickenIdleShades_E,
			ChickenIdleShades_S,
			ChickenIdleShades_W,
			ChickenSink_N,
			ChickenSink_E,
			ChickenSink_S,
			ChickenSink_W,
			
			ChickenIdle_N,
			ChickenIdle_E,
			ChickenIdle_S,
			ChickenIdle_W,
			CrowIdle,
			CrowPeck,
			CrowFly,
			
			CharactersIdle = 120,
			
			Max
		}
	}
}

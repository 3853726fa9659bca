/*
 * Defines the game's shared configuration and the player's progress record. GameDefines holds
 * static debug switches, render-layer numbers, timing and size constants, and bit flags for stars,
 * packs and items. Its static initializers also build the dialog-name table, the pack table and
 * the item table. Their list constructors fill fixed-size arrays one index at a time. GameData
 * keeps settings, progress and per-pack, per-level statistics in arrays sized by the same
 * DATA_MAX_* constants, and its constructor calls Init to reset them. A change to a DATA_MAX_*
 * value therefore resizes the built tables and the GameData arrays together.
 */
using System.Collections.Generic;

namespace TractorTrails
{
	#region Title and Rendering Order
		
	/// <summary>
	/// Static container: apart from the mutable debug fields and the three g_ tables, every member
	/// is a compile-time constant or a nested type, so it is never instantiated for its data.
	/// </summary>
	public class GameDefines
	{
		// Defines Engine debug settings .....................................................................//
		public static bool 	DEBUG__SPECIAL_UI						= false;
		public static bool 	DEBUG__10000_COINS						= false;
		public static bool 	DEBUG__UNLOCK_PACKS						= false;
		public static bool 	DEBUG__SAVE_PATH						= false;
		public static bool 	DEBUG__DISPLAY_ALL_PATH					= false;
		public static bool 	DEBUG__PLAY_COMING_SOON_PACK			= false;	
		public static bool 	DEBUG__SPIN_CAMERA						= false;
		public static bool 	DEBUG__DONT_DECREMENT_ITEM				= false;
		public static bool 	DEBUG__SHOW_FPS							= false;
		/// <summary>
		/// Unlike its neighbours this switch is an int, not a bool; its default is 0.
		/// </summary>
		public static int 	DEBUG__USE_MLT_LANGUAGE					= 0;
		public static bool	DEBUG__START_LEVEL						= false;
		/// <summary>
		/// C# cannot declare a const array, so this is an ordinary static field: both the array
		/// reference and its two elements can be reassigned at runtime.
		/// </summary>
		public static int[] DEBUG__START_LEVEL_INFO					= {1, 12};
		public static bool	DEBUG__SHOW_DIALOGS_ON_PLAY				= false;
		public static bool	DEBUG__DEMO								= false;
		public static bool	DEBUG_DRAW_TILE_TYPE					= false;	

		/// <summary>
		/// Created while GameDefines' static fields initialize, so the pack and item tables exist
		/// before any static member of GameDefines is first used; the constructors only read
		/// constants, which are available in any order.
		/// </summary>
		public static GamePackInfoList g_gamePackList		=new GamePackInfoList();
		public static ItemInfoList g_itemInfoList			=new ItemInfoList();
		/// <summary>
		/// Holds 64 names, matching DATA_MAX_DIALOGS and the length of GameData.dialogPlayed.
		/// Position equals the number in the placeholder names: "DialogIDNone" is at 0,
		/// "DialogID25" at 25 and "DialogID63" at 63. Inserting or removing an entry shifts every
		/// later index.
		/// </summary>
		public static string[] g_gameDialogList				=new string[] {

			"DialogIDNone",
			"DialogIDShop",
			"DialogIDItemSlot",
			"DialogIDIAPCheck",
			"DialogIDIAPSuccessful",
			"DialogIDIAPError",
			"DialogIDUnlockAllLevels",
			"DialogIDLaunchStore",
			"DialogIDLaunchBrowserTwitter",
			"DialogIDLaunchBrowserFacebook",
			"DialogIDSwipeDrag",
			"DialogIDDirectionMove",
			"DialogIDPickupCoinsStars",
			"DialogIDGoToShop",
			"DialogIDPond",
			"DialogIDRoad",
			"DialogIDMud",
			"DialogIDRock",
			"DialogIDScarecrowHit",
			"DialogIDScarecrowStuck",
			"DialogIDGoToPack2Unlock",
			"DialogIDGoToPack3Unlock",
			"DialogIDGoToPack4Unlock",
			"DialogIDGoToPack5Unlock",
			"DialogIDGoToPack6Unlock",
			"DialogID25",
			"DialogID26",
			"DialogID27",
			"DialogID28",
			"DialogID29",
			"DialogID30",
			"DialogIDCloudNoFile",
			"DialogIDRaft",
			"DialogIDWagon",
			"DialogIDPickupStars",
			"DialogIDCloudMerged",
			"DialogIDLaunchBrowserTelrebex",
			"DialogIDResetGame",
			"DialogIDEnableCloud",
			"DialogIDLaunchGCApp",
			"DialogIDIAPErrorConnection",
			"DialogIDIAPErrorRetrieval",
			"DialogIDIAPErrorNoProduct",
			"DialogIDIAPErrorNoStore",
			"DialogIDIAPErrorIAPDisabled",
			"DialogIDCloudError",
			"DialogIDCloudCheck",
			"DialogIDAppRater",
			"DialogIDCloudConfigureError",
			"DialogIDUnlockAllLevelsAndroid",
			"DialogIDAskToQuit",
			"DialogID51",
			"DialogID52",
			"DialogID53",
			"DialogID54",
			"DialogID55",
			"DialogID56",
			"DialogID57",
			"DialogID58",
			"DialogID59",
			"DialogID60",
			"DialogID61",
			"DialogID62",
			"DialogID63"
		};

		// Defines Layer setup for Rendering .................................................................//
		public const int LAYER_BACKGROUND					= 0;
		/// <summary>
		/// World and background share the value 0 with the first UI layer, so the number alone does
		/// not order these three against each other.
		/// </summary>
		public const int LAYER_WORLD						= 0;
		public const int LAYER_UI_BACKGROUND1				= 0;
		/// <summary>
		/// Each UI layer is the base plus a fixed offset, in declaration order: with the base at 0,
		/// LAYER_UI_INFO is 9, LAYER_UI_DIALOG 11, LAYER_UI_FADE 14 and LAYER_UI_ABOVE_FADE 15.
		/// Moving the base moves every UI layer by the same amount.
		/// </summary>
		public const int LAYER_UI_FOREGOUND1				= LAYER_UI_BACKGROUND1 + 1;
		public const int LAYER_UI_FRAMES1					= LAYER_UI_BACKGROUND1 + 2;
		public const int LAYER_UI_MID1						= LAYER_UI_BACKGROUND1 + 3;
		public const int LAYER_UI_BACKGROUND2				= LAYER_UI_BACKGROUND1 + 4;
		public const int LAYER_UI_FRAMES2					= LAYER_UI_BACKGROUND1 + 5;
		public const int LAYER_UI_MID2						= LAYER_UI_BACKGROUND1 + 6;
		public const int LAYER_UI_FRAMES3					= LAYER_UI_BACKGROUND1 + 7;
		public const int LAYER_UI_MID3						= LAYER_UI_BACKGROUND1 + 8;
		public const int LAYER_UI_INFO						= LAYER_UI_BACKGROUND1 + 9;	
		public const int LAYER_UI_DIALOG_FRAMES				= LAYER_UI_BACKGROUND1 + 10;
		public const int LAYER_UI_DIALOG					= LAYER_UI_BACKGROUND1 + 11;
		public const int LAYER_UI_SOCIAL_FRAMES				= LAYER_UI_BACKGROUND1 + 12;
		public const int LAYER_UI_SOCIAL					= LAYER_UI_BACKGROUND1 + 13;
		public const int LAYER_UI_FADE						= LAYER_UI_BACKGROUND1 + 14;
		public const int LAYER_UI_ABOVE_FADE				= LAYER_UI_BACKGROUND1 + 15;

		// Defines World .................................................................................//
		public const int WORLD_MAX_TILE_X					= 24;
		public const int WORLD_MAX_TILE_Y					= 24;
		/// <summary>
		/// Twice the grid's cell count: 24 × 24 × 2 = 1152.
		/// </summary>
		public const int WORLD_MAX_TILE_ARRAY				= WORLD_MAX_TILE_X * WORLD_MAX_TILE_Y * 2;

		public const int SHADOW_RESOLUTION					= 8;
		public const int SHADOW_MAX_VERTS					= 10;

		// Defines Volume Setting of Background Music & Sound Effect .........................................//
		public const float MUSIC_VOLUME						= 0.5f;
		/// <summary>
		/// GameData.Init copies MUSIC_VOLUME (0.5) and SOUND_VOLUME (0.75) into musicVolume and
		/// soundVolume, so these are the values a reset returns to.
		/// </summary>
		public const float SOUND_VOLUME						= 0.75f;

		// Defines Video Ads .................................................................................//
		public const float VIDEO_AD_TIME					= 40f;

		// Defines UI Defines Star Panel, Defines in Data.cs .................................................//
		public const float STAR_PANEL_SHOW_TIME				= 0.3f;
		public const float STAR_PANEL_UPDATE_DELAY			= 0.2f;

		// Defines UI Defines Coin Panel, Defines in Data.cs .................................................//
		public const float COIN_PANEL_COIN_PANEL_SHOW_TIME	= 0.3f;

		public const float COIN_PANEL_COIN_PANEL_UPDATE_DELAY	= 0.05f;
		/// <summary>
		/// Equals DATA_MAX_EQUIP_ITEMS (8), but the two are declared separately and do not track
		/// each other.
		/// </summary>
		public const int COIN_PANEL_MAX_ITEM_BUTTONS		= 8;

		public const float COIN_PANEL_ITEM_PANEL_SHOW_TIME	= 0.3f;

		// Defines UI Defines MessagePanel, Defines in Data.cs ...............................................//
		public const float MESSAGE_PANEL_DIALOG_SHOW_TIME	= 0.2f;
		public const float MESSAGE_PANEL_DIALOG_UPDATE_DELAY = 0.2f;
		public const float MESSAGE_PANEL_DIALOG_FRAME_WIDTH	= 480f;
		public const float MESSAGE_PANEL_DIALOG_FRAME_HEIGHT = 128f;
		/// <summary>
		/// The character area is 16 units narrower than the 480-wide dialog frame.
		/// </summary>
		public const float MESSAGE_PANEL_DIALOG_FRAME_CHAR_WIDTH = 464f;
		public const float MESSAGE_PANEL_CHAR_UPDATE_TIME	= 0.005f;

		public const float MESSAGE_PANEL_NOTIFY_SHOW_TIME	= 0.15f;
		public const float MESSAGE_PANEL_NOTIFY_UPDATE_DELAY = 0.2f;
		public const float MESSAGE_PANEL_NOTIFY_FRAME_WIDTH	= 320f;
		public const float MESSAGE_PANEL_NOTIFY_FRAME_HEIGHT = 32f;
		public const float MESSAGE_PANEL_NOTIFY_ACH_FRAME_WIDTH	= 300f;
		public const float MESSAGE_PANEL_NOTIFY_ACH_FRAME_HEIGHT = 48f;

		public const int MESSAGE_PANEL_MAX_BUBBLE_TEXT		= 8;

		// Defines Maximum Number of Message, Notify, Dialog in one Screen ...................................//
		public const int MESSAGE_SCREEN_MAX_MESSAGES		= 8;
		/// <summary>
		/// MESSAGE_SCREEN__MAX_MESSAGES, __MAX_NOTIFY and __MAX_DIALOGS further down repeat these
		/// values under double-underscore names; they are independent constants.
		/// </summary>
		public const int MESSAGE_SCREEN_MAX_NOTIFY			= 8;
		public const int MESSAGE_SCREEN_MAX_DIALOGS			= 8;

		// Defines UI Defines PackSelectPanel, Defines in Data.cs ............................................//
		public const int PACK_SELECT_PANEL_MAX_PACKS		= 20;
		public const float PACK_SELECT_PANEL_PACK_BTN_AREA_WIDTH = 256f;
		public const float PACK_SELECT_PANEL_PACK_BTN_AREA_HEIGHT = 256f;
		public const float PACK_SELECT_PANEL_PACK_BTN_AREA_WIDTH_GAP = 54f;

		// Defines UI Defines LevelSelectPanel, Defines in Data.cs ...........................................//
		public const float LEVEL_SELECT_PANEL_LEVEL_BTN_WIDTH = 48f;
		public const float LEVEL_SELECT_PANEL_LEVEL_BTN_HEIGHT = 48f;
		public const float LEVEL_SELECT_PANEL_LEVEL_BTN_GAP = 8f;

		public const float LEVEL_SELECT_PANEL_LEVEL_STAR_WIDTH = 24f;
		public const float LEVEL_SELECT_PANEL_LEVEL_STAR_HEIGHT = 24f;

		/// <summary>
		/// Three stars also appear as PAUSE_PANEL__MAX_STARS and COIN_PANEL__MAX_STAR_SYMBOL, each
		/// declared on its own.
		/// </summary>
		public const int LEVEL_SELECT_PANEL_MAX_STARS		= 3;

		public const float LEVEL_BUTTON_TEXT_CENTER_Y		= 4f;
		public const float LEVEL_BUTTON_STAR_X_OFFSET		= 8f;
		public const float LEVEL_BUTTON_STAR_Y_OFFSET		= 0f;
		/// <summary>
		/// Negative spacing: each star's x step is reduced by 8 units rather than widened.
		/// </summary>
		public const float LEVEL_BUTTON_STAR_X_SPACING		= -8f;

		public const float LEVEL_SELECT_PART_FRAME_WIDTH	= 16f;
		public const float LEVEL_SELECT_PART_FRAME_HEIGHT	= 16f;
		public const float LEVEL_SELECT_PART_LOCK_FROM_EDGE_X	= -24f;
		public const float LEVEL_SELECT_PART_LOCK_FROM_EDGE_Y	= 24f;
		public const float LEVEL_SELECT_PART_STAR_LOCK_X_OFFSET	= 64f;
		public const float LEVEL_SELECT_PART_STAR_LOCK_Y_OFFSET	= 0f;
		public const float LEVEL_SELECT_PART_STAR_TEXT_OFFSET	= 20f;

		// Defines UI Defines AchievementPanel, Defines in Data.cs ...........................................//
		public const int ACHIEVEMENT_PANEL_MAX_ITEMS		= 64;
		public const float ACHIEVEMENT_PANEL_ICON_WIDTH		= 48f;
		public const float ACHIEVEMENT_PANEL_ICON_HEIGHT	= 48f;
		public const float ACHIEVEMENT_PANEL_TICK_WIDTH		= 32f;
		public const float ACHIEVEMENT_PANEL_TICK_HEIGHT	= 32f;
		public const float ACHIEVEMENT_PANEL_BTN_WIDTH		= 372f;		
		public const float ACHIEVEMENT_PANEL_BTN_HEIGHT		= 56f;
		/// <summary>
		/// The large button keeps the 372 width of the normal one and is 116 instead of 56 high.
		/// </summary>
		public const float ACHIEVEMENT_PANEL_BTN_LARGE_WIDTH = 372f;		
		public const float ACHIEVEMENT_PANEL_BTN_LARGE_HEIGHT = 116f;
		public const float ACHIEVEMENT_PANEL_ITEM_BTN_WIDTH_GAP = 0f;
		public const float ACHIEVEMENT_PANEL_GROW_TIME		= 0.15f;

		// Defines UI Defines ShopPanel, Defines in Data.cs ...................................................//
		public const int SHOP_PANEL_MAX_ITEMS				= 32;
		public const float SHOP_PANEL_ITEM_BTN_WIDTH		= 48f;
		public const float SHOP_PANEL_ITEM_BTN_HEIGHT		= 48f;
		public const float SHOP_PANEL_FRAME_LARGE_WIDTH		= 384f;
		public const float SHOP_PANEL_FRAME_LARGE_HEIGHT	= 260f;
		public const float SHOP_PANEL_ITEM_BTN_WIDTH_GAP	= 40f;
		public const float SHOP_PANEL_ITEM_BTN_HEIGHT_GAP	= 60f;
		public const float SHOP_PANEL_ITEM_BTN_INIT_POS_Y	= 96f;
		public const float SHOP_PANEL_GROW_TIME				= 0.15f;

		/// <summary>
		/// Equals DATA_MAX_IAP_COINS (3), which sizes GameData.IAPCoinPrice and IAPCoinCounter.
		/// </summary>
		public const int SHOP_PANEL_IAP_MAX_BUTTONS			= 3;
		public const int SHOP_IAP_BUTTON_TEXT_COUNT			= 2;

		// Defines Maximum Number of Message, Notify, Dialog in one Screen ...................................//
		public const int MESSAGE_SCREEN__MAX_MESSAGES		= 8;
		public const int MESSAGE_SCREEN__MAX_NOTIFY			= 8;
		public const int MESSAGE_SCREEN__MAX_DIALOGS		= 8;

		// Defines Maximum Number of Directions to display on UI .............................................//
		public const int MOVEMENT_PANEL__MAX_DIRECTIONS		= 8;

		// Defines on UI Level ...............................................................................//
		public const int LEVEL_UI__TIME_SEGMENT				= 10;

		// Defines UI Track ..................................................................................//
		public const int UI__MAX_TRACK						= 32;
		public const float UI__TRACK_MAX_ALPHA				= 1.0f;

		// Defines UI Defines PauseStarPanel .................................................................//
		public const int PAUSE_PANEL__MAX_STARS				= 3;

		// Defines UI Defines coinPanel ......................................................................//
		public const float COIN_PANEL__SYMBOL_WIDTH			= 96f;
		public const float COIN_PANEL__SYMBOL_HEIGHT		= 96f;
		public const int COIN_PANEL__MAX_STAR_SYMBOL		= 3;
		public const float COIN_PANEL__STAR_SYMBOL_DELAY	= 0.3f;

		// Defines World's maximum tile properties, defined in Level.cs ......................................//
		public const int WORLD__MAX_TILE_PROPERTIES			= 512;

		// Defines World's maximum World Objects, defined in Level.cs ........................................//
		public const int WORLD__MAX_WORLD_OBJECTS			= 64;
		public const int WORLD__MAX_UNDO					= 4;

		// Defines Level number Game Over appears at .........................................................//
		public const float LEVEL__GAME_OVER_BLUR_TIME		= 1.5f;
		public const float LEVEL__GAME_OVER_SHOW_TIME		= 2.0f;

		public const float LEVEL__LEVEL_CLEARED_BLUR_TIME	= 1.0f;
		public const float LEVEL__LEVEL_CLEARED_DELAY		= 1.5f;
		public const float LEVEL__LEVEL_CLEARED_SHOW_TIME	= 2.0f;

		// Defines Vehicle Information .......................................................................//
		public const float VEHICLE__FOCUS_WIDTH				= 80f;
		public const float VEHICLE__FOCUS_HEIGHT			= 80f;
		/// <summary>
		/// The half sizes are literals, not derived from the full sizes, so changing
		/// VEHICLE__FOCUS_WIDTH or HEIGHT needs a matching change here.
		/// </summary>
		public const float VEHICLE__FOCUS_HALF_WIDTH		= 40f;
		public const float VEHICLE__FOCUS_HALF_HEIGHT		= 40f;

		public const float VEHICLE__MOVE_TIME_MAX			= 0.5f;
		public const float VEHICLE__MAX_POP_HEIGHT			= 1024f;

		public const int VEHICLE__MAX_DIRECTION_QUEUE		= 64;

		public const float VEHICLE__JUMP_TIME				= 2.0f;

		/// <summary>
		/// Written as the integer 25, which converts implicitly to 25.0f.
		/// </summary>
		public const float VEHICLE__IDLE_ANIM_TIME			= 25;
		public const float VEHICLE__CHICK_IDLE_ANIM_TIME	= 7.5f;

		// Defines Cursor ....................................................................................//
		public const float CURSOR__FOCUS_WIDTH				= 64f;
		public const float CURSOR__FOCUS_HEIGHT				= 64f;

		public const int CURSOR__SIZE_MAX_X					= 8;
		public const int CURSOR__SIZE_MAX_Y					= 8;

		// Defines Cloud .....................................................................................//
		public const int CLOUD__MAX_X						= 10;
		public const int CLOUD__MAX_Y						= 10;

		public const float CLOUD__MIN_ALPHA					= 0.0f;
		public const float CLOUD__MAX_ALPHA					= 0.3f;

		// Defines Rainfall ..................................................................................//
		public const int RAINFALL__MAX_X					= 10;
		public const int RAINFALL__MAX_Y					= 10;

		// Defines Snow ......................................................................................//
		public const int SNOW__MAX_X						= 10;
		public const int SNOW__MAX_Y						= 10;

		public const float SNOW__MIN_ALPHA					= 0.00f;
		public const float SNOW__MAX_ALPHA					= 0.75f;

		// Defines Sun Ray ...................................................................................//
		public const int SUN_RAY__MAX_RAYS					= 16;
		public const int SUN_RAY__HEIGHT					= 128;

		// Defines Particle ..................................................................................//
		public const int PARTICLE__STATE_ALIVE				= 0;
		/// <summary>
		/// The three particle states are plain integers 0, 1 and 2, not an enum, so any int can be
		/// stored where a state is expected.
		/// </summary>
		public const int PARTICLE__STATE_DEAD				= 1;
		public const int PARTICLE__STATE_DESTROYED			= 2;

		public const int PARTICLE_BILLBOARD__MAX_STATE		= 4;
		public const int PARTICLE_FORE_TRACK__MAX_STATE		= 4;

		public const int PARTICLE__MAX_BILLBOARD_PARTICLES	= 80;
		public const int PARTICLE__MAX_FLAT_PARTICLES		= 32;
		public const int PARTICLE__MAX_FIRE_TRACK_PARTICLES	= 16;
		/// <summary>
		/// Total pool size, the sum of the three kinds: 80 + 32 + 16 = 128.
		/// </summary>
		public const int PARTICLE__MAX_PARTICLES			= PARTICLE__MAX_BILLBOARD_PARTICLES + PARTICLE__MAX_FLAT_PARTICLES +			
																PARTICLE__MAX_FIRE_TRACK_PARTICLES;

		// Defines Coin Particle .............................................................................//
		public const float COIN__FLOAT_HEIGHT_OFFSET		= 8f;

		// Defines Rock Particle .............................................................................//
		public const float ROCK__SHAKE_TIME					= 0.5f;

		// Defines Tree Particle .............................................................................//
		public const float TREE__MAX_SWAY					= TILE__SIZE / 16;

		// Defines Tiles .....................................................................................//
		public const int TILE__MAX_LAYER					= 8;
		/// <summary>
		/// TREE__MAX_SWAY, declared above, is computed from this value as 64 / 16 = 4; a const may
		/// refer to a const declared later in the class.
		/// </summary>
		public const float TILE__SIZE						= 64f;
		public const int TILE__MAX_ADJACENT_TILES			= 4;
		public const float TILE__TREE_SPAWN_DELAY			= 0.125f;
		public const int TILE__MAX_COIN_RAND_PERC			= 30;	// Maximum percentage of number of random corn created from one
		public const int TILE__MAX_COIN_DEC_PERC			= 5;	// crop, must be divisible by 20

		// Defines Touch .....................................................................................//
		public const int FINGER__MAX_FINGER_DATA = 16;

		// Defines Mist Hide Tiles ...........................................................................//
		public const float MIST__MIN_TIME					= 2.0f;
		/// <summary>
		/// Minimum and maximum are both 2.0, so any range between them has zero width.
		/// </summary>
		public const float MIST__MAX_TIME					= 2.0f;
		public const int MIST__MAX_SLOT						= 16;

		// Defines Level, Defines in Data.cs .................................................................//
		public const int DATA_MAX_DEVICES					= 4;
		/// <summary>
		/// Exactly six packs are built into g_gamePackList, filling indices 0 to 5; an added pack
		/// needs this raised or its assignment throws IndexOutOfRangeException.
		/// </summary>
		public const int DATA_MAX_PACKS						= 6;
		/// <summary>
		/// Four parts per pack, matching the four partInfo entries each pack sets and the second
		/// dimension of GameData.partUnlocked.
		/// </summary>
		public const int DATA_MAX_PARTS						= 4;
		/// <summary>
		/// Each built pack's parts hold 10 + 10 + 5 + 1 = 26 levels, exactly this count, which is
		/// the second dimension of every per-level GameData array.
		/// </summary>
		public const int DATA_MAX_LEVELS					= 26;
		/// <summary>
		/// Only 9 items are built into g_itemInfoList (indices 0 to 8); entries 9 to 15 stay null,
		/// so a loop over the whole array meets null references.
		/// </summary>
		public const int DATA_MAX_ITEMS						= 16;
		public const int DATA_MAX_EQUIP_ITEMS				= 8;
		/// <summary>
		/// With one slot at minimum, the Slot item's maxCount of 2 adds up to the "maximum of
		/// three" its description states.
		/// </summary>
		public const int DATA_MIN_EQUIP_ITEMS				= 1;
		public const int DATA_MAX_DIALOGS					= 64;
		public const int DATA_MAX_IAP_COINS					= 3;

		/// <summary>
		/// The star flags start at bit 1, so their values are 2, 4 and 8 and bit 0 is never set;
		/// all three together make 14.
		/// </summary>
		public const int STAR_FLAG_PICKUP					= 1 << 1;
		public const int STAR_FLAG_PERFECT					= 1 << 2;
		public const int STAR_FLAG_TIME						= 1 << 3;

		public const int SCORE_STARS_ONE_STAR				= 500;
		public const int SCORE_STARS_TREE					= 10;
		public const int SCORE_STARS_TIME					= 100;

		/// <summary>
		/// Pack flags are bits 1 to 6 (2 up to 64); a pack's flag field ORs them, and a single
		/// effect is tested with a bitwise AND.
		/// </summary>
		public const int PACK_FLAG_SUN_RAY					= 1 << 1;
		public const int PACK_FLAG_CLOUDS					= 1 << 2;		
		public const int PACK_FLAG_SNOW						= 1 << 3;
		public const int PACK_FLAG_FALLING_LEAVES			= 1 << 4;
		public const int PACK_FLAG_RAIN						= 1 << 5;
		public const int PACK_FLAG_VIGNETTE					= 1 << 6;

		/// <summary>
		/// Item flags are bits 1 to 4 (2 to 16). ItemInfo.flag is a uint, and ORs of these positive
		/// int constants convert to it implicitly because they are constant expressions in range.
		/// </summary>
		public const int ITEM_FLAG_PURCHASABLE				= 1 << 1;
		public const int ITEM_FLAG_UPGRADE					= 1 << 2;
		public const int ITEM_FLAG_UPGRADE_CHOICE			= 1 << 3;
		public const int ITEM_FLAG_EQUIP					= 1 << 4;
		
		// Define Game Pack Sturct ...........................................................................//
		public class GamePackInfo
		{
			/// <summary>
			/// A 32-character string of '\0' characters; GamePackInfoList overwrites it for every
			/// pack it builds.
			/// </summary>
			public string suffix							= new string(new char[32]);
			/// <summary>
			/// Two name strings per pack; every built pack sets both, for example "Fielding" and
			/// "Good".
			/// </summary>
			public string[] name							= new string[2];
			
			public GamePackModeType modeType;

			// Defines the location where the buttons is located on the pack sheets
			public int buttonRegion;

			public GamePackState state;
			
			public int flag;
			
			/// <summary>
			/// GamePackPartInfo is a struct, so this array already holds four zeroed values;
			/// callers can assign partInfo[k].numberOfLevels directly without creating elements
			/// first.
			/// </summary>
			public GamePackPartInfo[] partInfo				= new GamePackPartInfo[DATA_MAX_PARTS];
	
		};
		
		/// <summary>
		/// One part of a pack: how many levels it holds and the star count tied to unlocking it.
		/// </summary>
		public struct GamePackPartInfo
		{
			public int numberOfLevels;
			public int numStarsToUnlock;
		};
		
		// Define Item Sturct .................................................................................//
		public class ItemInfo
		{
			/// <summary>
			/// Like the pack suffix, these three fields start as strings of '\0' characters of
			/// lengths 32, 32 and 128 until ItemInfoList replaces them.
			/// </summary>
			public string 				typeName				= new string(new char[32]);
			public string 				name					= new string(new char[32]);
			public string 				description				= new string(new char[128]);

			public ItemType 			type;
			
			/// <summary>
			/// Holds an OR of the ITEM_FLAG_* values.
			/// </summary>
			public uint					flag;
			public UIItemIncrementType 	incrementType;
			public float 				increment;
			public int 					cost;
			public float 				incrementCost;
			public int 					maxCount;
			public int 					buttonRegion;
		}

		// Define Dialog Sturct ..............................................................................//
		public class DialogInfo
		{
			public string dialogID						= new string(new char[32]);
		}

		public class IAPItemInfo
		{
			public IAPItemType type;
			public long coinAmount;
		}
		
		// Define Item List Sturct ...........................................................................//
		public class GamePackInfoList
		{
			public GamePackInfo[] list;
			
			/// <summary>
			/// Fills the array in order with a running index. Each block creates its entry, then
			/// sets every field, and index is advanced after each pack, leaving it at 6 =
			/// DATA_MAX_PACKS. Entries must stay in this order because the index is their only
			/// position.
			/// </summary>
			public GamePackInfoList()
			{
				list								=new GamePackInfo[DATA_MAX_PACKS];

				int index							=0;
				// Entry 0 is a Hidden pack with an empty suffix and zero levels in every part, so
				// the named packs occupy indices 1 to 5.
				list[index]							=new GamePackInfo();
				list[index].suffix					="";
				list[index].name[0]					="Test 1";
				list[index].name[1]					="Test 2";
				list[index].modeType				=GamePackModeType.Normal;
				list[index].buttonRegion			= 0;
				list[index].state					=GamePackState.Hidden;
				list[index].flag					=0;
				// These writes repeat the struct defaults; every field is already 0.
				list[index].partInfo[0].numberOfLevels		=0;
				list[index].partInfo[0].numStarsToUnlock	=0;
				list[index].partInfo[1].numberOfLevels		=0;
				list[index].partInfo[1].numStarsToUnlock	=0;
				list[index].partInfo[2].numberOfLevels		=0;
				list[index].partInfo[2].numStarsToUnlock	=0;
				list[index].partInfo[3].numberOfLevels		=0;
				list[index].partInfo[3].numStarsToUnlock	=0;
	
				index++;
				list[index]							=new GamePackInfo();
				list[index].suffix					="Pack01";
				list[index].name[0]					="Fielding";
				list[index].name[1]					="Good";
				list[index].modeType				=GamePackModeType.Normal;
				// Button region 20 + 0 = 20, the first after the pack-select range.
				list[index].buttonRegion			= PACK_SELECT_PANEL_MAX_PACKS + 0; 
				list[index].state					=GamePackState.Playable;
				// FALLING_LEAVES | SUN_RAY | CLOUDS = 16 | 2 | 4 = 22.
				list[index].flag					=PACK_FLAG_FALLING_LEAVES | PACK_FLAG_SUN_RAY | PACK_FLAG_CLOUDS;
				list[index].partInfo[0].numberOfLevels		=10;
				// Star thresholds rise across the parts of each pack (here 0, 40, 114, 194). The
				// first part's threshold also rises from pack to pack: 0, 25, 59, 107, 158.
				list[index].partInfo[0].numStarsToUnlock	=0;
				list[index].partInfo[1].numberOfLevels		=10;
				list[index].partInfo[1].numStarsToUnlock	=40;
				list[index].partInfo[2].numberOfLevels		=5;
				list[index].partInfo[2].numStarsToUnlock	=114;
				list[index].partInfo[3].numberOfLevels		=1;
				list[index].partInfo[3].numStarsToUnlock	=194;
				
				index++;
				list[index]							=new GamePackInfo();
				list[index].suffix					="Pack02";
				list[index].name[0]					="Don't";
				list[index].name[1]					="Bank On It";
				list[index].modeType				=GamePackModeType.Normal;
				list[index].buttonRegion			=21; 
				list[index].state					=GamePackState.Playable;
				list[index].flag					=PACK_FLAG_FALLING_LEAVES | PACK_FLAG_SUN_RAY | PACK_FLAG_CLOUDS;
				list[index].partInfo[0].numberOfLevels		=10;
				list[index].partInfo[0].numStarsToUnlock	=25;
				list[index].partInfo[1].numberOfLevels		=10;
				list[index].partInfo[1].numStarsToUnlock	=90;
				list[index].partInfo[2].numberOfLevels		=5;
				list[index].partInfo[2].numStarsToUnlock	=188;
				list[index].partInfo[3].numberOfLevels		=1;
				list[index].partInfo[3].numStarsToUnlock	=272;
							
				index++;
				list[index]							=new GamePackInfo();
				list[index].suffix					="Pack03";
				list[index].name[0]					="It's";
				list[index].name[1]					="Snow Joke";
				list[index].modeType				=GamePackModeType.Normal;
				list[index].buttonRegion			=22; 
				list[index].state					=GamePackState.Playable;
				// This pack swaps falling leaves for snow: 2 | 8 | 4 = 14.
				list[index].flag					=PACK_FLAG_SUN_RAY | PACK_FLAG_SNOW | PACK_FLAG_CLOUDS;
				list[index].partInfo[0].numberOfLevels		=10;
				list[index].partInfo[0].numStarsToUnlock	=59;
				list[index].partInfo[1].numberOfLevels		=10;
				list[index].partInfo[1].numStarsToUnlock	=142;
				list[index].partInfo[2].numberOfLevels		=5;
				list[index].partInfo[2].numStarsToUnlock	=262;
				list[index].partInfo[3].numberOfLevels		=1;
				list[index].partInfo[3].numStarsToUnlock	=320;
							
				index++;
				list[index]							=new GamePackInfo();
				list[index].suffix					="Pack04";
				list[index].name[0]					="Stuck In";
				list[index].name[1]					="A Maize";
				list[index].modeType				=GamePackModeType.Normal;
				list[index].buttonRegion			=23; 
				list[index].state					=GamePackState.Playable;
				// Clouds and rain only: 4 | 32 = 36.
				list[index].flag					=PACK_FLAG_CLOUDS | PACK_FLAG_RAIN;
				list[index].partInfo[0].numberOfLevels		=10;
				list[index].partInfo[0].numStarsToUnlock	=107;
				list[index].partInfo[1].numberOfLevels		=10;
				list[index].partInfo[1].numStarsToUnlock	=194;
				list[index].partInfo[2].numberOfLevels		=5;
				list[index].partInfo[2].numStarsToUnlock	=308;
				list[index].partInfo[3].numberOfLevels		=1;
				list[index].partInfo[3].numStarsToUnlock	=368;
				
				index++;
				list[index]							=new GamePackInfo();
				list[index].suffix					="Pack05";
				list[index].name[0]					="Grazy";
				list[index].name[1]					="Old Coot";
				list[index].modeType				=GamePackModeType.Normal;
				list[index].buttonRegion			=24;
				list[index].state					=GamePackState.Playable;
				// The only pack with the vignette bit: 4 | 16 | 2 | 64 = 86.
				list[index].flag					=PACK_FLAG_CLOUDS | PACK_FLAG_FALLING_LEAVES | PACK_FLAG_SUN_RAY | PACK_FLAG_VIGNETTE;
				list[index].partInfo[0].numberOfLevels		=10;
				list[index].partInfo[0].numStarsToUnlock	=158;
				list[index].partInfo[1].numberOfLevels		=10;
				list[index].partInfo[1].numStarsToUnlock	=226;
				list[index].partInfo[2].numberOfLevels		=5;
				list[index].partInfo[2].numStarsToUnlock	=353;
				list[index].partInfo[3].numberOfLevels		=1;
				list[index].partInfo[3].numStarsToUnlock	=386;

				// Leaves index at 6, one past the last entry written.
				index++;
			}
		};
		
		// Define Item List Sturct ...........................................................................//
		public class ItemInfoList
		{
			public ItemInfo[] list;
			/// <summary>
			/// Builds the item table the same way as the pack table, with a running index over the
			/// nine entries. The first entry, of type None, has no cost, flags or button region.
			/// </summary>
			public ItemInfoList()
			{
				list=new ItemInfo[DATA_MAX_ITEMS];
				
				int index						=0;
				list[index]						=new ItemInfo();
				list[index].type 				=ItemType.None;
				list[index].typeName			="ItemTypeNone";
				list[index].name				="";
				list[index].description			="";
				list[index].flag				=0;
				list[index].incrementType 		=UIItemIncrementType.Count;
				list[index].increment 			=0;
				list[index].cost				=0;
				list[index].incrementCost 		=0;
				list[index].maxCount			=0;
				list[index].buttonRegion		=0;

				index++;
				list[index]						=new ItemInfo();
				list[index].type 				=ItemType.Undo;
				list[index].typeName			="ItemTypeUndo";
				list[index].name				="Undo";
				list[index].description			="Undoes the last movement made. Each undo you buy can only be used once.";
				// PURCHASABLE | EQUIP = 2 | 16 = 18, the combination used by the four consumable
				// items; the upgrade items use PURCHASABLE | UPGRADE = 6 instead.
				list[index].flag				=ITEM_FLAG_PURCHASABLE | ITEM_FLAG_EQUIP;
				list[index].incrementType 		=UIItemIncrementType.Count;
				list[index].increment 			=0;
				// Undo, Hold Time, Hint and Super Hint keep increment and incrementCost at 0 and
				// cap at 99, differing only in cost and button region.
				list[index].cost				=20;
				list[index].incrementCost 		=0;
				list[index].maxCount			=99;
				list[index].buttonRegion		=51;

				index++;
				list[index]						=new ItemInfo();
				list[index].type 				=ItemType.CoinTime;
				list[index].typeName			="ItemTypeCoinTime";
				list[index].name				="Hold Time";
				list[index].description			="Takes quarter of a second off your time for every corn picked up.";
				list[index].flag				=ITEM_FLAG_PURCHASABLE | ITEM_FLAG_EQUIP;
				list[index].incrementType 		=UIItemIncrementType.Count;
				list[index].increment 			=0;
				list[index].cost				=25;
				list[index].incrementCost 		=0;
				list[index].maxCount			=99;
				list[index].buttonRegion		=22;

				index++;
				list[index]						=new ItemInfo();
				list[index].type 				=ItemType.Hint;
				list[index].typeName			="ItemTypeHint";
				list[index].name				="Hint";
				list[index].description			="Shows the first 2 moves. Only used at the start of the level & only once.";
				list[index].flag				=ITEM_FLAG_PURCHASABLE | ITEM_FLAG_EQUIP;
				list[index].incrementType 		=UIItemIncrementType.Count;
				list[index].increment 			=0;
				list[index].cost				=40;
				list[index].incrementCost 		=0;
				list[index].maxCount			=99;
				list[index].buttonRegion		=52;

				index++;
				list[index]						=new ItemInfo();
				list[index].type 				=ItemType.SuperHint;
				list[index].typeName			="ItemTypeSuperHint";
				list[index].name				="Super Hint";
				list[index].description			="Shows the first 4 moves. Only used at the start of the level & only once.";
				list[index].flag				=ITEM_FLAG_PURCHASABLE | ITEM_FLAG_EQUIP;
				list[index].incrementType 		=UIItemIncrementType.Count;
				list[index].increment 			=0;
				list[index].cost				=90;
				list[index].incrementCost 		=0;
				list[index].maxCount			=99;
				list[index].buttonRegion		=53;

				index++;
				list[index]						=new ItemInfo();
				list[index].type 				=ItemType.ItemSlot;
				list[index].typeName			="ItemTypeItemSlot";
				list[index].name				="Slot";
				list[index].description			="Adds another slot for items, upto a maximum of three, to take into a level.";
				list[index].flag				=ITEM_FLAG_PURCHASABLE | ITEM_FLAG_UPGRADE;
				list[index].incrementType 		=UIItemIncrementType.Count;
				list[index].increment 			=0;
				list[index].cost				=70;
				// The first item with a non-zero incrementCost; its maxCount is 2.
				list[index].incrementCost 		=1;
				list[index].maxCount			=2;
				list[index].buttonRegion		=54;

				index++;
				list[index]						=new ItemInfo();
				list[index].type 				=ItemType.VehicleQueue;
				list[index].typeName			="ItemTypeVehicleQueue";
				list[index].name				="Queue";
				list[index].description			="Lets you queue moves to navigate quicker. Swipe or drag a route from a signpost to add on a move.";
				list[index].flag				=ITEM_FLAG_PURCHASABLE | ITEM_FLAG_UPGRADE;
				list[index].incrementType 		=UIItemIncrementType.Count;
				list[index].increment 			=0;
				list[index].cost				=40;
				list[index].incrementCost 		=1;
				list[index].maxCount			=3;
				list[index].buttonRegion		=19;

				index++;
				list[index]						=new ItemInfo();
				list[index].type 				=ItemType.VehicleSpeed;
				list[index].typeName			="ItemTypeVehicleSpeed";
				list[index].name				="Speed";
				list[index].description			="Increases Red's speed by 10% so you can move around quicker. Up to a maximum of 50%.";
				list[index].flag				=ITEM_FLAG_PURCHASABLE | ITEM_FLAG_UPGRADE;
				list[index].incrementType 		=UIItemIncrementType.Percentage;
				// increment 0.1 with maxCount 5 gives 0.1 × 5 = 0.5, the 50% cap its description
				// gives. incrementCost here is the fraction 0.8, stored in a float field while
				// cost stays an int.
				list[index].increment 			=0.1f;
				list[index].cost				=50;
				list[index].incrementCost 		=0.8f;
				list[index].maxCount			=5;
				list[index].buttonRegion		=18;

				index++;
				list[index]						=new ItemInfo();
				list[index].type 				=ItemType.HotRod;
				list[index].typeName			="ItemTypeHotRod";
				list[index].name				="HotRed";
				list[index].description			="Upgrades Red into a super charged tractor! Increases speed by another 25%.";
				// The only item with UPGRADE_CHOICE: 2 | 4 | 8 = 14, bought at most once (maxCount
				// 1).
				list[index].flag				=ITEM_FLAG_PURCHASABLE | ITEM_FLAG_UPGRADE | ITEM_FLAG_UPGRADE_CHOICE;
				list[index].incrementType 		=UIItemIncrementType.Percentage;
				list[index].increment 			=0.25f;
				list[index].cost				=1000;
				list[index].incrementCost 		=0;
				list[index].maxCount			=1;
				list[index].buttonRegion		=55;

				// Leaves index at 9, the number of items written.
				index++;
			}
		};
	};

	#endregion

	#region Data
	
	/// <summary>
	/// One entry of GameData.IAPItems. No constructor calls Init, so a new instance holds C#
	/// default values until Init runs.
	/// </summary>
	public class IAPItemData
	{
		public IAPItemType type;
		public ulong UID;
		
		public void Init()
		{
			type					= IAPItemType.None;
			UID						= 0;
		}
	}
	
	/// <summary>
	/// Progress, settings and statistics for one player. The fields above the "Non Save Game Data
	/// related" marker are the save-game part; the per-level arrays are sized [DATA_MAX_PACKS,
	/// DATA_MAX_LEVELS], 6 × 26 = 156 cells each.
	/// </summary>
	public class GameData
	{
		public string playerID								= new string(new char[128]);
		public ulong utc;
	
		public bool hasPlayerName;
		
		public int lastPackIndex;
	
		public int playerNumOfStars;
		/// <summary>
		/// Coins are kept in two separate long counters; Init sets both to 0.
		/// </summary>
		public long playerNumOfCoinsPos;
		public long playerNumOfCoinsNeg;
		
		public int UINumOfStars;
		public long UINumOfCoins;
		
		public float lastPackSelectX;
		public float lastPackSelectY;
		public float lastShopX;
		public float lastShopY;
		public float lastAchievementX;
		public float lastAchievementY;
		
		public ulong superScore;
		public bool musicMute;
		public float musicVolume;
		public bool soundMute;
		public float soundVolume;
		public int itemSlotEquipIndex;

		public bool unlockAllLevels;
		public bool cloudEnabled;
		public bool hotRodEnabled;

		public bool HDEnabled;

		/// <summary>
		/// One slot per equippable position, eight in all; Init sets each to 0.
		/// </summary>
		public int[] itemEquipped							= new int[GameDefines.DATA_MAX_EQUIP_ITEMS];
		
		/// <summary>
		/// First dimension matches the six entries of g_gamePackList, second the 26 levels a pack's
		/// parts add up to.
		/// </summary>
		public string[,] levelID							= new string[GameDefines.DATA_MAX_PACKS, GameDefines.DATA_MAX_LEVELS];
		public uint[,] lastStarFlag							= new uint[GameDefines.DATA_MAX_PACKS, GameDefines.DATA_MAX_LEVELS];
		public uint[,] highestStarCount						= new uint[GameDefines.DATA_MAX_PACKS, GameDefines.DATA_MAX_LEVELS];
		public uint[,] completionTime						= new uint[GameDefines.DATA_MAX_PACKS, GameDefines.DATA_MAX_LEVELS];
		public ulong[,] highestScore						= new ulong[GameDefines.DATA_MAX_PACKS, GameDefines.DATA_MAX_LEVELS];
		
		/// <summary>
		/// Sized by DATA_MAX_ITEMS like g_itemInfoList.list, so an item's index in that table is
		/// also in range here.
		/// </summary>
		public int[] itemCountPos							= new int[GameDefines.DATA_MAX_ITEMS];
		public int[] itemCountNeg							= new int[GameDefines.DATA_MAX_ITEMS];
		public bool[] itemPurchased							= new bool[GameDefines.DATA_MAX_ITEMS];
		/// <summary>
		/// Same length as g_gameDialogList (64), so any index into that name table is in range
		/// here.
		/// </summary>
		public bool[] dialogPlayed							= new bool[GameDefines.DATA_MAX_DIALOGS];
		
		public bool[,] partUnlocked							= new bool[GameDefines.DATA_MAX_PACKS, GameDefines.DATA_MAX_PARTS];

		public string[] IAPCoinPrice						= new string[GameDefines.DATA_MAX_IAP_COINS];
		public int[] IAPCoinCounter							= new int[GameDefines.DATA_MAX_IAP_COINS];

		/// <summary>
		/// Init empties this list with Clear but keeps the same List object, so references to it
		/// held elsewhere stay valid after a reset.
		/// </summary>
		public List<IAPItemData> IAPItems					= new List<IAPItemData>();
		
		// Non Save Game Data related ........................................................................//
		public double timePlayed;
		public int gameOverTotalCount;
		public int coinPickUpTotalCount;
		public int coinSpentTotalCount;
		public int itemBoughtTotalCount;
		public int itemUsedTotalCount;
		public int itemCanceledTotalCount;
		public int birdFlyTotalCount;
		public int treePlantTotalCount;
		public int starPickUpTotalCount;
		public int raftRideTotalCount;
		public int mudStopTotalCount;
		public int scarecrowHitTotalCount;
		public int scarecrowDestroyTotalCount;

		public int[,] completedCount						= new int[GameDefines.DATA_MAX_PACKS, GameDefines.DATA_MAX_LEVELS];
		public int[,] replayCount							= new int[GameDefines.DATA_MAX_PACKS, GameDefines.DATA_MAX_LEVELS];
		/// <summary>
		/// Init starts bestTime and bestTreeDiff at -1, while every other per-level statistic
		/// starts at 0.
		/// </summary>
		public double[,] bestTime							= new double[GameDefines.DATA_MAX_PACKS, GameDefines.DATA_MAX_LEVELS];
		public int[,] gameOverCount							= new int[GameDefines.DATA_MAX_PACKS, GameDefines.DATA_MAX_LEVELS];
		public int[,] coinPickUpCount						= new int[GameDefines.DATA_MAX_PACKS, GameDefines.DATA_MAX_LEVELS];

		public int[,] itemUsedCount							= new int[GameDefines.DATA_MAX_PACKS, GameDefines.DATA_MAX_LEVELS];

		public int[,] bestTreeDiff							= new int[GameDefines.DATA_MAX_PACKS, GameDefines.DATA_MAX_LEVELS];

		/// <summary>
		/// Field initializers run before the constructor body, so every array is allocated by the
		/// time Init walks it.
		/// </summary>
		public GameData()
		{
			Init();
		}
		
		/// <summary>
		/// Resets every field to its starting value. Each loop is bounded by the same DATA_MAX_*
		/// constant that sized its array, so it covers that array exactly; Init never reallocates
		/// them and can be called again on the same object.
		/// </summary>
		public void Init()
		{
			utc											=0;
			hasPlayerName								=false;
			// Formats "0" into a new string, so playerID becomes "0" rather than keeping its run
			// of '\0' characters.
			playerID									= string.Format("{0}", "0");
			
			lastPackIndex								=0;

			playerNumOfStars							=0;
			playerNumOfCoinsPos							=0;
			playerNumOfCoinsNeg							=0;
			
			UINumOfStars								=0;
			UINumOfCoins								=0;

			// Pack-select and shop positions start at (240, 160); the achievement position starts
			// at (0, 0).
			lastPackSelectX								=240f;
			lastPackSelectY								=160f;
			lastShopX									=240f;
			lastShopY									=160f;
			lastAchievementX							=0;
			lastAchievementY							=0;
			
			superScore									=0;
			musicMute									=false;
			musicVolume									=GameDefines.MUSIC_VOLUME;
			soundMute									=false;
			soundVolume									=GameDefines.SOUND_VOLUME;
			itemSlotEquipIndex							=0;
			unlockAllLevels								=false;
			cloudEnabled								=false;
			// The only bool setting that starts true; muting, unlock-all, cloud and HD all start
			// false.
			hotRodEnabled								=true;
			HDEnabled									=false;
			
			// Reset to default .....................................................................................//
			for (int i = 0; i < GameDefines.DATA_MAX_EQUIP_ITEMS; i++)
			{
				itemEquipped[i]							=0;
			}
			
			for (int i = 0; i < GameDefines.DATA_MAX_PACKS; i++)
			{
				for (int j = 0; j < GameDefines.DATA_MAX_LEVELS; j++)
				{
					// Each cell gets a string from string.Format instead of staying null, so
					// reading levelID after Init never yields null.
					levelID[i, j]						= string.Format("{0}", "");
					lastStarFlag[i, j]					=0;
					highestStarCount[i, j]				=0;
					completionTime[i, j]				=0;
					highestScore[i, j]					=0;
				}
			}
			
			for (int i=0; i < GameDefines.DATA_MAX_ITEMS; i++)
			{
				itemCountPos[i]							=0;
				itemCountNeg[i]							=0;
				itemPurchased[i]						=false;
			}
			
			for (int i = 0; i < GameDefines.DATA_MAX_DIALOGS; i++)
			{
				dialogPlayed[i]							=false;
			}
			
			for (int i=0; i < GameDefines.DATA_MAX_PACKS; i++)
			{
				for (int j=0; j < GameDefines.DATA_MAX_PARTS; j++)
				{
					partUnlocked[i, j]					=false;
				}
			}

			for (int i = 0; i < GameDefines.DATA_MAX_IAP_COINS; i++)
			{
				IAPCoinPrice[i]							= string.Format("{0}", "");
				IAPCoinCounter[i]						=0;
			}

			// Clears purchases recorded in earlier sessions of this object; the IAP price and
			// counter arrays above are reset in place, not replaced.
			IAPItems.Clear();

			// Non Save Game Data related ........................................................................//
			timePlayed									=0;

			gameOverTotalCount							=0;
			coinPickUpTotalCount						=0;
			coinSpentTotalCount							=0;
			itemBoughtTotalCount						=0;
			itemUsedTotalCount							=0;
			itemCanceledTotalCount						=0;
			birdFlyTotalCount							=0;
			treePlantTotalCount							=0;
			starPickUpTotalCount						=0;
			raftRideTotalCount							=0;
			mudStopTotalCount							=0;
			scarecrowHitTotalCount						=0;
			scarecrowDestroyTotalCount					=0;

			for (int i = 0; i < GameDefines.DATA_MAX_PACKS; i++)
			{
				for (int j = 0; j < GameDefines.DATA_MAX_LEVELS; j++)
				{
					completedCount[i, j]				=0;
					replayCount[i, j]					=0;
					// -1 is set only for these two arrays; the other per-level counters use 0.
					bestTime[i, j]						=-1;
					gameOverCount[i, j]					=0;
					coinPickUpCount[i, j]				=0;

					itemUsedCount[i, j]					=0;

					bestTreeDiff[i, j]					=-1;
				}
			}
		}
		
		public void Dispose()
		{
		}
	}

	#endregion
}

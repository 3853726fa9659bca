// World: the level. Reads a Tiled .tmx file, builds the tiles, the vehicle and the world objects, and runs them.
//
// Level file (Tiled XML, orthogonal, "PackNN_LevelMM.tmx" in /Application/Assets):
//   <map width="W" height="H" tilewidth="64" tileheight="64" backgroundcolor="#rrggbb">   W, H <= 24; row 0 is north
//     <properties>                                   (all optional)
//       timeToBeat  seconds for the time star (default 60)
//       dialogs     intro DialogID names shown in order, comma separated: SwipeDrag,DirectionMove,PickupCoins,PickupStars,
//                   Pond,Road,Mud,Rock,Raft,Wagon (replayed by the HUD dialog button)
//       hint        the solution's moves as letters N E S W (e.g. "S,E,N"); the Hint item shows 2, Super Hint 4
//     <tileset firstgid="1" name=".." tilewidth="128" tileheight="128" tilecount="16" columns="4">   inline, or source="x.tsx"
//       <image source="Pack01_Tiles@2x.png" width="512" height="512"/>    loaded as <name>@2x.<ext>; a grid of columns x rows
//       <tile id="5"><properties>..</properties></tile>                   per-tile properties (below)
//     <layer name=".." opacity="1"> <data encoding="csv">..</data> </layer>    csv, base64 (none/zlib/gzip) or <tile gid>
//       First layer: the logic layer; each cell's tile gives the TileType by its property "type" (None, Start, Field, Blocked,
//       Road, Pond, Mud, Rock (scarecrow), RoadStart, RoadMud, RockRoad, RockMud) or, without it, by its local tile id
//       (gid - firstgid = TileType value). It is drawn only with GameDefines.DEBUG_DRAW_TILE_TYPE. Gid 0 = None.
//       Next layers (up to 7): art, drawn in file order; region = gid - firstgid; layer opacity = alpha; layer
//       properties uScroll, vScroll (UV per second), additive (true/false).
//       Tile properties read on any layer: prop = Tree | Star | Coin; secretNest = true; group = pond group id (int);
//       anim = AssetDefines.TextureAnim id played on that layer (e.g. 64..72 pond water).
//       Exactly one Start or RoadStart cell. Ponds without "group" are grouped by flood fill from each raft's pond.
//     <objectgroup> <object type="Wagon" x=".." y=".." width="64" height="64"> <properties>..</properties> </object>
//       type (or class, or name) = a WorldObjectType name: Furniture, FakeTree, Grass, Mushroom, Flower, Butterfly,
//       Signpost, Raft, Wagon, Mist, Finger, FingerMove, Bird, Crow. Placed at the centre of its rectangle (pixels of the
//       map, y down; tile objects with gid are anchored bottom-left); width/height give SetWidthHeight (Mist area).
//       Wagon: property wagonType = Horz | Vert. FingerMove: a <polyline points=".."/> path, properties time (seconds per
//       point, default 1) and alpha (default 1).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Xml;
using GarnoLio;

namespace TractorTrails
{
	/// <summary>
	/// Owns one level at a time: Load resets play state and arms the LoadLevel state, and Update
	/// then steps through reading the file, waiting for tile textures, building the level and
	/// playing it, one step per frame. Parsed file data stays in the Level helper lists until
	/// CreateLevel turns it into tiles, path nodes and world objects. Touch, gamepad and item input
	/// go through the steering and item sections, and each finished move queues a board snapshot
	/// for undo.
	/// </summary>
	public class World
	{
		/// <summary>
		/// One tileset of the file: its first global tile id and the texture its regions come from.
		/// </summary>
		protected class LevelTileSet
		{
			public int firstGID;
			public DataTexture pTexture;
		}

		protected class LevelLayer
		{
			/// <summary>
			/// One gid per cell in row order, index = y * width + x, with the flip bits already
			/// cleared.
			/// </summary>
			public uint[] gids;
			public float alpha;
			public float UScroll;
			public float VScroll;
			public bool additive;
		}

		/// <summary>
		/// An object read from an objectgroup and kept until CreateLevel spawns it; position and
		/// size are already in world units.
		/// </summary>
		protected class LevelObject
		{
			public WorldObjectType type;
			public OEVector3 position;
			public float width;
			public float height;
			public Dictionary<string, string> props;
			/// <summary>
			/// Polyline points in world units; only a FingerMove spawn reads them.
			/// </summary>
			public List<OEVector3> points = new List<OEVector3>();
		}

		protected WorldState m_state;
		protected string m_path;
		protected bool m_isRetry;

		// level data
		protected int m_width;
		protected int m_height;
		/// <summary>
		/// World units per file pixel: TILE__SIZE divided by the map's tilewidth, so a tilewidth of
		/// 32 with a TILE__SIZE of 64 gives 2.
		/// </summary>
		protected float m_pixelScale;
		protected OEColor4 m_backColor;
		protected double m_timeToBeat;
		protected string m_hint;
		protected List<DialogID> m_introDialogs = new List<DialogID>();
		protected List<LevelTileSet> m_tileSets = new List<LevelTileSet>();
		/// <summary>
		/// Property sets of every tileset's tile entries, keyed by global gid so all tilesets share
		/// one map.
		/// </summary>
		protected Dictionary<uint, Dictionary<string, string>> m_tileProps = new Dictionary<uint, Dictionary<string, string>>();
		protected List<LevelLayer> m_layers = new List<LevelLayer>();
		protected List<LevelObject> m_levelObjects = new List<LevelObject>();

		// level
		protected Tile[] m_pTiles;
		protected Vehicle m_pVehicle;
		protected List<WorldObject> m_pObjects = new List<WorldObject>();
		protected List<Moveable> m_pMoveables = new List<Moveable>();
		protected List<Signpost> m_pSignposts = new List<Signpost>();
		protected PathFinder m_pPathFinder;
		protected PathFinderResult m_pPathResult;
		protected ParticleManager m_pParticleManager;
		protected EntityDrawer m_pEntityDrawer;
		protected PathDot m_pPathLine;
		protected PathDot m_pHintLine;
		protected PathTrack m_pPathTrack;
		protected Cursor m_pCursor;
		protected CloudShadow m_pCloudShadow;
		protected RainFall m_pRainFall;
		protected Snow m_pSnow;
		protected FallingLeaves m_pFallingLeaves;
		/// <summary>
		/// Cleared in CreateLevel as soon as any cell has an anim or sits on a scrolling layer;
		/// CanConsolidateTiles reports it.
		/// </summary>
		protected bool m_canConsolidate;

		// play
		protected int m_moveCount;
		protected bool m_hintUsed;
		protected ItemType m_selectedItem;
		protected int m_selectedSlot;
		/// <summary>
		/// Set to 0.1 after each tree pop sound; no other pop plays until it has counted down to
		/// zero.
		/// </summary>
		protected float m_treePopSoundTime;
		protected float m_rainDropTime;
		protected int m_raftRideCount;
		protected int m_scarecrowCrashCount;
		/// <summary>
		/// Where the last track point was added; the next one comes after more than 16 units of
		/// travel.
		/// </summary>
		protected OEVector3 m_lastTrackPosition;
		protected Queue<DialogID> m_dialogQueue = new Queue<DialogID>();
		/// <summary>
		/// Seconds until the next queued intro dialog: 0.5 before the first, 1.0 between dialogs,
		/// and back to 0.5 while any dialog is showing.
		/// </summary>
		protected float m_dialogDelay;

		// touch
		protected bool m_touchActive;
		/// <summary>
		/// World point the swipe is measured from; it moves on after each measured step of 32 units
		/// or more.
		/// </summary>
		protected OEVector3 m_touchAnchor;
		protected bool m_touchAddedDirection;
		/// <summary>
		/// Direction this swipe last queued, so moving on in the same direction does not queue it
		/// again.
		/// </summary>
		protected DirectionType m_touchLastDirection;
		protected Moveable m_pDragged;

		// undo
		protected List<XmlDocument> m_history = new List<XmlDocument>();
		/// <summary>
		/// Set when a snapshot is due; it is taken early in the next UpdateLevel, after the tiles
		/// have updated.
		/// </summary>
		protected bool m_saveHistory;

		/// <summary>
		/// Creates the parts that outlive a level (path finder, entity drawer, path and hint lines,
		/// track and cursor); per-level parts come from CreateLevel and go in DestroyLevel.
		/// </summary>
		public World()
		{
			m_state = WorldState.LoadLevel;
			m_pTiles = new Tile[0];
			m_pPathFinder = new PathFinder();
			m_pPathResult = new PathFinderResult();
			m_pEntityDrawer = new EntityDrawer();
			m_pPathLine = CreatePathDot(24);
			// The hint line differs from the path line only in its texture regions, 27 and 28
			// instead of 24 and 25.
			m_pHintLine = CreatePathDot(27);
			m_pPathTrack = new PathTrack();
			m_pPathTrack.SetTexture(13, 30, 30, 30);
			m_pPathTrack.SetBodySize(24.0f, 16.0f);
			m_pPathTrack.Create();
			m_pCursor = new Cursor();
			m_pCursor.Create();
		}

		public void Dispose()
		{
			// Level parts go first, then the parts made in the constructor.
			DestroyLevel();
			m_pPathFinder.Dispose();
			m_pEntityDrawer.Dispose();
			m_pPathLine.Dispose();
			m_pHintLine.Dispose();
			m_pPathTrack.Dispose();
			m_pCursor.Dispose();
		}

		protected PathDot CreatePathDot(int region)
		{
			PathDot pLine = new PathDot();
			pLine.SetTexture(13, region, region, region + 1);
			pLine.SetBodySize(16.0f, 16.0f);
			pLine.SetHeadSize(32.0f, 32.0f);
			pLine.Create();
			return pLine;
		}

		/// <summary>
		/// Releases every per-level object and empties all parse lists, so Load can be called again
		/// on the same World; the lines, track and cursor made in the constructor are only reset.
		/// </summary>
		protected void DestroyLevel()
		{
			foreach (Tile pTile in m_pTiles)
			{
				pTile.Dispose();
			}
			// An empty array rather than null keeps every loop over tiles working and makes
			// GetTile return null until the next level is built.
			m_pTiles = new Tile[0];
			foreach (WorldObject pObj in m_pObjects)
			{
				pObj.Dispose();
			}
			m_pObjects.Clear();
			m_pMoveables.Clear();
			m_pSignposts.Clear();
			if (m_pVehicle != null) { m_pVehicle.Dispose(); m_pVehicle = null; }
			if (m_pParticleManager != null) { m_pParticleManager.Dispose(); m_pParticleManager = null; }
			if (m_pCloudShadow != null) { m_pCloudShadow.Dispose(); m_pCloudShadow = null; }
			if (m_pRainFall != null) { m_pRainFall.Dispose(); m_pRainFall = null; }
			if (m_pSnow != null) { m_pSnow.Dispose(); m_pSnow = null; }
			if (m_pFallingLeaves != null) { m_pFallingLeaves.Dispose(); m_pFallingLeaves = null; }
			m_tileSets.Clear();
			m_tileProps.Clear();
			m_layers.Clear();
			m_levelObjects.Clear();
			m_introDialogs.Clear();
			m_dialogQueue.Clear();
			m_history.Clear();
			m_pPathLine.Reset();
			m_pHintLine.Reset();
			m_pPathTrack.Reset();
			m_pCursor.Reset();
		}

		#region Lifecycle
		/// <summary>
		/// Only resets state; the file itself is read on the next Update, not here.
		/// </summary>
		public void Load(string path, bool isRetry)
		{
			DestroyLevel();
			m_path = path;
			m_isRetry = isRetry;
			m_width = 0;
			m_height = 0;
			m_moveCount = 0;
			m_hintUsed = false;
			m_selectedItem = ItemType.None;
			m_raftRideCount = 0;
			m_scarecrowCrashCount = 0;
			m_touchActive = false;
			m_pDragged = null;
			// No snapshot is taken until CreateLevel asks for the first one.
			m_saveHistory = false;
			m_state = WorldState.LoadLevel;
		}

		public WorldState GetState()
		{
			return m_state;
		}

		public void Update(float TElapse)
		{
			// Each branch runs on its own frame, in order: read the file, wait for tile textures,
			// build the level, then play.
			if (m_state == WorldState.LoadLevel)
			{
				LoadLevelFile();
				// A file that fails to load only logs, and the state still advances; the level is
				// then built from whatever was read.
				m_state = WorldState.CreatePropertiesAndTextures;
			}
			else if (m_state == WorldState.CreatePropertiesAndTextures)
			{
				TileTextureList pTextureList = Globals.g_pGameManager.GetTileTextureList();
				// Tiles are only built once the shared tile texture list has nothing left to load,
				// since they take their textures from it.
				if (pTextureList.GetTexturesToLoadCount() == 0)
				{
					m_state = WorldState.CreateLevel;
				}
			}
			else if (m_state == WorldState.CreateLevel)
			{
				CreateLevel();
				m_state = WorldState.PlayLevel;
			}
			else if (m_state == WorldState.PlayLevel && !Globals.LevelManager_IsPaused())
			{
				UpdateLevel(TElapse);
			}
		}

		protected void UpdateLevel(float TElapse)
		{
			if (m_treePopSoundTime > 0.0f)
			{
				m_treePopSoundTime -= TElapse;
			}

			bool dirty = false;
			// Gathers whether any tile changed state this frame, clearing each tile's flag as it
			// goes.
			foreach (Tile pTile in m_pTiles)
			{
				pTile.Update(TElapse);
				dirty |= pTile.m_stateDirty;
				pTile.m_stateDirty = false;
			}
			// Only when the screen is drawn from a consolidated texture does a tile change force
			// that texture to be generated again.
			if (dirty && Globals.g_pLevelManager.GetRenderState() == LevelManagerRenderState.DisplayConsolidatedScreen)
			{
				Globals.g_pLevelManager.GenerateConsolidatedTexture();
			}

			// Taken after the tiles have updated this frame, before the vehicle and objects move.
			if (m_saveHistory)
			{
				SaveHistory();
			}

			m_pVehicle.Update(TElapse);

			for (int i = 0; i < m_pObjects.Count; ++i)
			{
				m_pObjects[i].Update(TElapse);
			}
			// Walks backwards so RemoveAt does not shift entries still to be visited; objects
			// spawned during the update above are kept.
			for (int i = m_pObjects.Count - 1; i >= 0; --i)
			{
				if (m_pObjects[i].m_setToDestroy)
				{
					m_pObjects[i].Dispose();
					m_pObjects.RemoveAt(i);
				}
			}

			m_pParticleManager.Update(TElapse);
			if (m_pCloudShadow != null) m_pCloudShadow.Update(TElapse);
			if (m_pSnow != null) m_pSnow.Update(TElapse);
			if (m_pFallingLeaves != null) m_pFallingLeaves.Update(TElapse);
			if (m_pRainFall != null)
			{
				m_pRainFall.Update(TElapse);
				m_rainDropTime -= TElapse;
				if (m_rainDropTime <= 0.0f)
				{
					m_rainDropTime = 0.05f + OEMaths.Rand() * 0.1f;
					// A random point over the map: tile centres sit at whole multiples of
					// TILE__SIZE, so the 0.5 shift makes the range run from the outer edge of the
					// first tile to the outer edge of the last, and y is negated because rows run
					// towards negative y.
					OEVector3 pos = new OEVector3((OEMaths.Rand() * m_width - 0.5f) * GameDefines.TILE__SIZE, -(OEMaths.Rand() * m_height - 0.5f) * GameDefines.TILE__SIZE, 0.0f);
					SpawnWorldObject(WorldObjectType.RainDrop, pos);
				}
			}

			if (m_pVehicle.IsMoving())
			{
				OEVector3 pos;
				m_pVehicle.GetPosition(out pos);
				// Squared distances again: a new track point after more than 16 units of travel.
				if (OEMaths.Vector3_Dist2(pos, m_lastTrackPosition) > 16.0f * 16.0f)
				{
					m_lastTrackPosition = pos;
					m_pPathTrack.AddPoint(pos);
				}
				m_pPathLine.ReducePoints();
				m_pHintLine.ReducePoints();
			}
			m_pPathLine.Update(TElapse);
			m_pHintLine.Update(TElapse);
			m_pPathTrack.Update(TElapse);
			m_pCursor.Update(TElapse);

			UpdateDialogs(TElapse);
			UseSelectedItem();
		}

		public void OnPrepareToPlay()
		{
			LevelUIScreen pLevelUIScreen = Globals.LevelManager_GetLevelUIScreen();
			if (pLevelUIScreen == null)
			{
				return;
			}
			// Levels without intro dialogs get no dialog button.
			if (m_introDialogs.Count > 0)
			{
				pLevelUIScreen.CreateDialogButton();
			}
			// the item panel offers the equipped items
			ItemUIConfig config = new ItemUIConfig();
			pLevelUIScreen.GetItemPanel().GetConfigFromEquipped(config, true);
			pLevelUIScreen.GetItemPanel().SetConfig(config);
		}

		public void OnReadyToPlay()
		{
			if (m_pVehicle != null)
			{
				m_pVehicle.OnReadyToPlay();
			}
			// A retry skips the intro dialogs entirely; the debug flag forces dialogs already seen
			// to show again.
			if (!m_isRetry)
			{
				PlayIntroDialog(GameDefines.DEBUG__SHOW_DIALOGS_ON_PLAY);
			}
			ShowSignposts(true);
		}

		public void OnPause()
		{
			// Ends any swipe or drag, so a touch held across the pause does not carry on
			// afterwards.
			StopTouch();
			if (m_pVehicle != null)
			{
				m_pVehicle.OnPause();
			}
		}

		public void OnUnpause()
		{
			if (m_pVehicle != null)
			{
				m_pVehicle.OnUnpause();
			}
		}
		#endregion

		#region Loading
		/// <summary>
		/// Reads properties/property children into a case-insensitive map; a property without a
		/// value attribute uses its inner text, and a repeated name keeps the last value.
		/// </summary>
		protected static Dictionary<string, string> ReadProperties(XmlNode pNode)
		{
			Dictionary<string, string> props = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			foreach (XmlElement pProp in pNode.SelectNodes("properties/property"))
			{
				props[pProp.GetAttribute("name")] = pProp.HasAttribute("value") ? pProp.GetAttribute("value") : pProp.InnerText;
			}
			return props;
		}

		/// <summary>
		/// A null map is accepted, as tiles without properties give one.
		/// </summary>
		protected static string GetProp(Dictionary<string, string> props, string name, string defaultValue)
		{
			string value;
			if (props != null && props.TryGetValue(name, out value))
			{
				return value;
			}
			return defaultValue;
		}

		/// <summary>
		/// Numbers use the invariant culture so a decimal point parses the same whatever the device
		/// language; a malformed value throws.
		/// </summary>
		protected static float GetFloat(XmlElement pElem, string name, float defaultValue)
		{
			return pElem.HasAttribute(name) ? float.Parse(pElem.GetAttribute(name), global::System.Globalization.CultureInfo.InvariantCulture) : defaultValue;
		}

		protected static float ParseFloat(string value)
		{
			return float.Parse(value, global::System.Globalization.CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// File pixels (y down, origin at the map's top-left corner) to world units (y up, tile 0,0
		/// centred on the origin). Example with scale 1 and TILE__SIZE 64: pixel 32,32 gives 0,0
		/// and pixel 96,32 gives 64,0.
		/// </summary>
		protected OEVector3 PixelToWorld(float x, float y)
		{
			float half = GameDefines.TILE__SIZE * 0.5f;
			return new OEVector3(x * m_pixelScale - half, half - y * m_pixelScale, 0.0f);
		}

		protected void LoadLevelFile()
		{
			XmlDocument doc = new XmlDocument();
			// No resolver is set, so references to external DTDs or entities are not fetched.
			doc.XmlResolver = null;
			try
			{
				doc.Load(m_path);
			}
			catch (Exception e)
			{
				OEUtils.Log("World: cannot load level " + m_path + ": " + e.Message);
				return;
			}

			XmlElement pMap = doc.DocumentElement;
			m_width = Math.Min((int)GetFloat(pMap, "width", 0), GameDefines.WORLD_MAX_TILE_X);
			m_height = Math.Min((int)GetFloat(pMap, "height", 0), GameDefines.WORLD_MAX_TILE_Y);
			// Without a tilewidth attribute the scale is 1.
			m_pixelScale = GameDefines.TILE__SIZE / GetFloat(pMap, "tilewidth", GameDefines.TILE__SIZE);

			string color = pMap.GetAttribute("backgroundcolor").TrimStart('#');
			// Default background, used unless the attribute has at least six hex digits.
			m_backColor.Set(0.54f, 0.49f, 0.41f, 1.0f);
			if (color.Length >= 6)
			{
				uint c = Convert.ToUInt32(color, 16);
				// The colour is read as one hex number: red in bits 16 to 23, green 8 to 15, blue
				// 0 to 7, each scaled to 0..1. Example: 336699 gives 0.2, 0.4, 0.6; an eight-digit
				// value with alpha in front gives the same colours, as alpha sits above bit 23.
				m_backColor.Set(((c >> 16) & 0xFF) / 255.0f, ((c >> 8) & 0xFF) / 255.0f, (c & 0xFF) / 255.0f, 1.0f);
			}

			Dictionary<string, string> mapProps = ReadProperties(pMap);
			m_timeToBeat = ParseFloat(GetProp(mapProps, "timeToBeat", "60"));
			m_hint = GetProp(mapProps, "hint", "").ToUpperInvariant();
			// Unknown names and the single empty entry of a map without dialogs fail TryParse and
			// are skipped; spaces and case do not matter.
			foreach (string name in GetProp(mapProps, "dialogs", "").Split(','))
			{
				DialogID dialogID;
				if (Enum.TryParse<DialogID>(name.Trim(), true, out dialogID))
				{
					m_introDialogs.Add(dialogID);
				}
			}

			TileTextureList pTextureList = Globals.g_pGameManager.GetTileTextureList();
			foreach (XmlElement pSetRef in pMap.SelectNodes("tileset"))
			{
				LevelTileSet pSet = new LevelTileSet();
				// firstgid comes from the map's reference even when the tileset itself is in an
				// external file.
				pSet.firstGID = (int)GetFloat(pSetRef, "firstgid", 1);
				XmlElement pTileSet = pSetRef;
				if (pSetRef.HasAttribute("source"))
				{
					XmlDocument tsx = new XmlDocument();
					tsx.XmlResolver = null;
					// External tileset paths are relative to the level file's folder.
					tsx.Load(Path.Combine(Path.GetDirectoryName(m_path), pSetRef.GetAttribute("source")));
					pTileSet = tsx.DocumentElement;
				}
				XmlElement pImage = (XmlElement)pTileSet.SelectSingleNode("image");
				if (pImage != null)
				{
					float tileWidth = GetFloat(pTileSet, "tilewidth", 64);
					float tileHeight = GetFloat(pTileSet, "tileheight", 64);
					// Without a columns attribute, columns is the image width over the tile width.
					int columns = (int)GetFloat(pTileSet, "columns", GetFloat(pImage, "width", tileWidth) / tileWidth);
					int rows = (int)(GetFloat(pImage, "height", tileHeight) / tileHeight);
					if (pTileSet.HasAttribute("tilecount") && columns > 0)
					{
						// tilecount takes precedence over the image height, rounded up: 16 tiles
						// in 4 columns give 4 rows, 17 give 5.
						rows = ((int)GetFloat(pTileSet, "tilecount", 0) + columns - 1) / columns;
					}
					string file = Path.GetFileName(pImage.GetAttribute("source"));
					string name = Path.GetFileNameWithoutExtension(file);
					// The @2x suffix is stripped from the name passed to the texture list.
					if (name.EndsWith("@2x"))
					{
						name = name.Substring(0, name.Length - 3);
					}
					pSet.pTexture = pTextureList.LoadTexture(name, Path.GetExtension(file).TrimStart('.'), columns, rows);
				}
				foreach (XmlElement pTile in pTileSet.SelectNodes("tile"))
				{
					// Keys are global gids, firstgid plus the tile's local id; e.g. firstgid 17
					// and id 5 give 22.
					m_tileProps[(uint)(pSet.firstGID + (int)GetFloat(pTile, "id", 0))] = ReadProperties(pTile);
				}
				m_tileSets.Add(pSet);
			}
			// Called once every tileset has requested its texture.
			pTextureList.DestroyUnneededTextures();

			int count = m_width * m_height;
			foreach (XmlElement pLayerElem in pMap.SelectNodes("layer"))
			{
				// Layers beyond TILE__MAX_LAYER are ignored; the first layer kept is the logic
				// layer.
				if (m_layers.Count >= GameDefines.TILE__MAX_LAYER)
				{
					break;
				}
				LevelLayer pLayer = new LevelLayer();
				Dictionary<string, string> props = ReadProperties(pLayerElem);
				pLayer.alpha = GetFloat(pLayerElem, "opacity", 1.0f);
				pLayer.UScroll = ParseFloat(GetProp(props, "uScroll", "0"));
				pLayer.VScroll = ParseFloat(GetProp(props, "vScroll", "0"));
				pLayer.additive = GetProp(props, "additive", "false").ToLowerInvariant() == "true";
				// Cells the data does not cover stay 0, an empty cell.
				pLayer.gids = new uint[count];

				XmlElement pData = (XmlElement)pLayerElem.SelectSingleNode("data");
				string encoding = pData.GetAttribute("encoding");
				if (encoding == "csv")
				{
					// CSV data may wrap lines and pad with spaces, so every separator is split on
					// and empty entries dropped.
					string[] values = pData.InnerText.Split(new char[] { ',', ' ', '\r', '\n', '\t' }, StringSplitOptions.RemoveEmptyEntries);
					for (int i = 0; i < count && i < values.Length; ++i)
					{
						pLayer.gids[i] = uint.Parse(values[i]);
					}
				}
				else if (encoding == "base64")
				{
					byte[] bytes = Convert.FromBase64String(pData.InnerText.Trim());
					string compression = pData.GetAttribute("compression");
					if (compression.Length > 0)
					{
						Stream pStream = new MemoryStream(bytes);
						// Any compression other than zlib is treated as gzip.
						pStream = compression == "zlib" ? new ZLibStream(pStream, CompressionMode.Decompress) : new GZipStream(pStream, CompressionMode.Decompress);
						MemoryStream pOut = new MemoryStream();
						pStream.CopyTo(pOut);
						bytes = pOut.ToArray();
					}
					// Four bytes per gid; the loop stops early if the data runs short.
					for (int i = 0; i < count && i * 4 + 3 < bytes.Length; ++i)
					{
						pLayer.gids[i] = BitConverter.ToUInt32(bytes, i * 4);
					}
				}
				else
				{
					XmlNodeList tiles = pData.SelectNodes("tile");
					for (int i = 0; i < count && i < tiles.Count; ++i)
					{
						pLayer.gids[i] = (uint)GetFloat((XmlElement)tiles[i], "gid", 0);
					}
				}
				for (int i = 0; i < count; ++i)
				{
					// Clears the three top bits, which hold the flip flags, so a flipped tile
					// keeps its plain gid and the flip is discarded.
					pLayer.gids[i] &= 0x1FFFFFFF;
				}
				m_layers.Add(pLayer);
			}

			foreach (XmlElement pObjElem in pMap.SelectNodes("objectgroup/object"))
			{
				// Object type comes from type, then class, then name, the first that is not empty.
				string typeName = pObjElem.GetAttribute("type");
				if (typeName.Length == 0) typeName = pObjElem.GetAttribute("class");
				if (typeName.Length == 0) typeName = pObjElem.GetAttribute("name");
				LevelObject pObj = new LevelObject();
				// Unknown types are logged and skipped instead of failing the load.
				if (!Enum.TryParse<WorldObjectType>(typeName, true, out pObj.type))
				{
					OEUtils.Log("World: unknown object type " + typeName);
					continue;
				}
				float x = GetFloat(pObjElem, "x", 0);
				float y = GetFloat(pObjElem, "y", 0);
				float w = GetFloat(pObjElem, "width", 0);
				float h = GetFloat(pObjElem, "height", 0);
				if (pObjElem.HasAttribute("gid"))
				{
					// Moves a tile object's y to its top edge, like other objects, before the
					// centre is taken.
					y -= h;
				}
				// Example with scale 1 and TILE__SIZE 64: a 64 by 64 object at x 64, y 0 centres
				// at pixel 96,32, which is world 64,0, the tile in column 1 of row 0.
				pObj.position = PixelToWorld(x + w * 0.5f, y + h * 0.5f);
				pObj.width = w * m_pixelScale;
				pObj.height = h * m_pixelScale;
				pObj.props = ReadProperties(pObjElem);
				XmlElement pLine = (XmlElement)pObjElem.SelectSingleNode("polyline");
				if (pLine != null)
				{
					foreach (string point in pLine.GetAttribute("points").Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
					{
						string[] xy = point.Split(',');
						// Polyline points are relative to the object's x and y, so they are offset
						// before conversion.
						pObj.points.Add(PixelToWorld(x + ParseFloat(xy[0]), y + ParseFloat(xy[1])));
					}
				}
				m_levelObjects.Add(pObj);
			}
		}

		/// <summary>
		/// A gid belongs to the tileset with the highest firstgid not above it: with sets at 1 and
		/// 17, gid 20 goes to 17. Null when the gid lies below every firstgid.
		/// </summary>
		protected LevelTileSet FindTileSet(uint gid)
		{
			LevelTileSet pFound = null;
			foreach (LevelTileSet pSet in m_tileSets)
			{
				if (pSet.firstGID <= gid && (pFound == null || pSet.firstGID > pFound.firstGID))
				{
					pFound = pSet;
				}
			}
			return pFound;
		}

		/// <summary>
		/// None, Blocked and any type without a case here all become a TileBlocked.
		/// </summary>
		protected Tile CreateTile(TileType type)
		{
			switch (type)
			{
				case TileType.Start: return new TileStart();
				case TileType.Field: return new TileField();
				case TileType.Road: return new TileRoad();
				case TileType.Pond: return new TilePond();
				case TileType.Mud: return new TileMud();
				case TileType.Rock: return new TileRock();
				case TileType.RoadStart: return new TileRoadStart();
				case TileType.RoadMud: return new TileRoadMud();
				case TileType.RockRoad: return new TileRockRoad();
				case TileType.RockMud: return new TileRockMud();
			}
			return new TileBlocked();
		}

		protected void CreateLevel()
		{
			m_pParticleManager = new ParticleManager();
			m_pParticleManager.Create();
			// Path nodes are made fresh for each level; setup runs before any node is created
			// below.
			m_pPathFinder.setup();
			m_pVehicle = new Vehicle();
			m_canConsolidate = true;

			Tile pStartTile = null;
			m_pTiles = new Tile[m_width * m_height];
			for (int i = 0; i < m_pTiles.Length; ++i)
			{
				int x = i % m_width;
				int y = i / m_width;
				// The first layer alone decides the tile type; a level without layers makes every
				// cell gid 0.
				uint logicGID = m_layers.Count > 0 ? m_layers[0].gids[i] : 0;
				Dictionary<string, string> logicProps;
				m_tileProps.TryGetValue(logicGID, out logicProps);
				TileType type = TileType.None;
				string typeName = GetProp(logicProps, "type", null);
				if (typeName != null)
				{
					// An unknown type name leaves type at the enum's zero value.
					Enum.TryParse<TileType>(typeName, true, out type);
				}
				else if (logicGID > 0 && FindTileSet(logicGID) != null)
				{
					// Without a type property the local tile id is the TileType value: firstgid 1
					// and gid 4 give type 3.
					type = (TileType)(logicGID - FindTileSet(logicGID).firstGID);
				}

				Tile pTile = CreateTile(type);
				pTile.SetIndexes(x, y);
				// Tile x, y sits at x * TILE__SIZE, -y * TILE__SIZE, so rows run towards negative
				// y.
				pTile.SetPosition(new OEVector3(x * GameDefines.TILE__SIZE, -y * GameDefines.TILE__SIZE, 0.0f));
				pTile.Create();

				TilePropType prop = TilePropType.None;
				bool secretNest = false;
				int group = 0;
				// Props from all layers merge in layer order: a later layer's prop and group
				// replace earlier ones, and secretNest holds if any layer sets it.
				foreach (LevelLayer pLayer in m_layers)
				{
					Dictionary<string, string> props;
					if (m_tileProps.TryGetValue(pLayer.gids[i], out props))
					{
						Enum.TryParse<TilePropType>(GetProp(props, "prop", prop.ToString()), true, out prop);
						secretNest |= GetProp(props, "secretNest", "false").ToLowerInvariant() == "true";
						group = int.Parse(GetProp(props, "group", group.ToString()));
					}
				}
				for (int l = 0; l < m_layers.Count; ++l)
				{
					LevelLayer pLayer = m_layers[l];
					uint gid = pLayer.gids[i];
					LevelTileSet pSet = FindTileSet(gid);
					// Empty cells and gids outside every tileset get no layer.
					if (gid == 0 || pSet == null)
					{
						continue;
					}
					Dictionary<string, string> props;
					m_tileProps.TryGetValue(gid, out props);
					int animID = int.Parse(GetProp(props, "anim", "-1"));
					// The region is the gid's local id within its tileset.
					pTile.SetLayer(l, pSet.pTexture, (int)(gid - pSet.firstGID), animID, pLayer.UScroll, pLayer.VScroll, pLayer.alpha, pLayer.additive, secretNest);
					// A single animated or scrolling cell turns off consolidation for the whole
					// level.
					if (animID > -1 || pLayer.UScroll != 0.0f || pLayer.VScroll != 0.0f)
					{
						m_canConsolidate = false;
					}
				}
				if (logicGID == 0)
				{
					pTile.SetLayer(0, null, -1, -1, 0.0f, 0.0f, 1.0f, false, secretNest);
				}
				pTile.SetTileProp(prop);
				pTile.SetGroupID(group);
				// Only types other than None and Blocked get a path node, valued with the cell
				// index.
				if (type != TileType.None && type != TileType.Blocked)
				{
					pTile.SetPathNodeIdx(m_pPathFinder.createNodeWithValue(x, y, (uint)i));
				}
				if (type == TileType.Start || type == TileType.RoadStart)
				{
					// If several start cells exist, the last one in row order is used.
					pStartTile = pTile;
				}
				m_pTiles[i] = pTile;
			}

			// adjacency and path links
			foreach (Tile pTile in m_pTiles)
			{
				for (int d = 0; d < 4; ++d)
				{
					int offsetX;
					int offsetY;
					GameUtils.GetDirectionOffsetsFromType((DirectionType)d, out offsetX, out offsetY);
					Tile pAdjacent = GetTile(pTile.GetIndexX() + offsetX, pTile.GetIndexY() + offsetY);
					// Cells on the map border get null for neighbours off the map, from GetTile's
					// bounds check, and no link is made for them.
					pTile.SetAdjacentTile(d, pAdjacent);
					if (pAdjacent != null)
					{
						m_pPathFinder.linkNodes(pTile.GetPathNodeIdx(), pAdjacent.GetPathNodeIdx(), 0);
					}
				}
			}

			// pond groups: flood fill from each raft's pond
			int groupID = 0;
			foreach (Tile pTile in m_pTiles)
			{
				// Flood-filled groups are numbered after the highest group id given in the file,
				// so they never clash with it.
				groupID = Math.Max(groupID, pTile.GetGroupID());
			}
			foreach (LevelObject pObj in m_levelObjects)
			{
				Tile pTile = FindNearestTile(pObj.position);
				// Only a raft resting on a pond with no group starts a fill; a second raft on the
				// same pond finds it already grouped.
				if (pObj.type != WorldObjectType.Raft || pTile == null || pTile.GetTileType() != TileType.Pond || pTile.GetGroupID() > 0)
				{
					continue;
				}
				++groupID;
				Stack<Tile> pStack = new Stack<Tile>();
				pStack.Push(pTile);
				while (pStack.Count > 0)
				{
					Tile pPond = pStack.Pop();
					// Null neighbours, other tile types and ponds already grouped end that branch;
					// an explicit stack is used instead of recursion.
					if (pPond == null || pPond.GetTileType() != TileType.Pond || pPond.GetGroupID() > 0)
					{
						continue;
					}
					pPond.SetGroupID(groupID);
					for (int d = 0; d < 4; ++d)
					{
						pStack.Push(pPond.GetAdjacentTile(d));
					}
				}
			}

			foreach (Tile pTile in m_pTiles)
			{
				// Called only after every tile exists and adjacency and groups are final.
				pTile.DidCreate();
			}

			// The vehicle starts on the start tile, or gets null if the file has none.
			m_pVehicle.SetFirstTile(pStartTile);
			m_pVehicle.Create();
			m_pVehicle.GetPosition(out m_lastTrackPosition);
			m_pPathTrack.SetCanSpawnFire(Globals.g_pGameManager.IsHotRodUnlocked());

			foreach (LevelObject pInfo in m_levelObjects)
			{
				WorldObject pObj = SpawnWorldObject(pInfo.type, pInfo.position, pInfo);
				// Moveables and signposts are also kept in their own lists for dragging, undo
				// snapshots and showing or hiding; a null spawn matches neither.
				if (pObj is Moveable)
				{
					m_pMoveables.Add((Moveable)pObj);
				}
				else if (pObj is Signpost)
				{
					m_pSignposts.Add((Signpost)pObj);
				}
			}

			LevelConfig pLevelConfig = Globals.g_pGameManager.GetLevelConfig();
			// Weather comes from the pack's flags, and several can be on at once.
			if (pLevelConfig != null && pLevelConfig.packIndex >= 0 && pLevelConfig.packIndex < GameDefines.DATA_MAX_PACKS)
			{
				int flag = GameDefines.g_gamePackList.list[pLevelConfig.packIndex].flag;
				if ((flag & GameDefines.PACK_FLAG_CLOUDS) != 0) { m_pCloudShadow = new CloudShadow(); m_pCloudShadow.Create(); }
				if ((flag & GameDefines.PACK_FLAG_RAIN) != 0) { m_pRainFall = new RainFall(); m_pRainFall.Create(); }
				if ((flag & GameDefines.PACK_FLAG_SNOW) != 0) { m_pSnow = new Snow(); m_pSnow.Create(); }
				if ((flag & GameDefines.PACK_FLAG_FALLING_LEAVES) != 0) { m_pFallingLeaves = new FallingLeaves(); m_pFallingLeaves.Create(); }
				if (pLevelConfig.levelIndex >= 0 && pLevelConfig.levelIndex < GameDefines.DATA_MAX_LEVELS)
				{
					// Records this level's file name in the saved data at its pack and level slot.
					GetGameData().levelID[pLevelConfig.packIndex, pLevelConfig.levelIndex] = Path.GetFileNameWithoutExtension(m_path);
				}
			}

			FrameCamera();
			// Asks for the first undo snapshot, taken on the first play update.
			m_saveHistory = true;
			OEUtils.Log("World: " + m_path + " " + m_width + "x" + m_height + ", " + GetNumberOfFieldTiles() + " field tiles");
		}

		/// <summary>
		/// Fits the whole map in view: the distance needed for the height and for the width,
		/// whichever is larger, plus 15 percent, then tilted 0.35 radians from straight down around
		/// the map centre. Example: with tanHalf 0.577 and a map 640 high, the height needs 320 /
		/// 0.577, about 554.
		/// </summary>
		protected void FrameCamera()
		{
			Camera pCamera = Globals.LevelManager_GetCamera();
			if (pCamera == null)
			{
				return;
			}
			// Falls back to 960 by 544 proportions while the camera has no aspect yet.
			float aspect = pCamera.m_aspect > 0.0f ? pCamera.m_aspect : 960.0f / 544.0f;
			float tanHalf = (float)Math.Tan(pCamera.GetFOV() * 0.5f);
			float width = m_width * GameDefines.TILE__SIZE;
			float height = m_height * GameDefines.TILE__SIZE;
			float distance = Math.Max(height * 0.5f / tanHalf, width * 0.5f / (tanHalf * aspect)) * 1.15f;
			float tilt = 0.35f;
			// Look-at point lies halfway between the first and last tile centres.
			OEVector3 lookAt = new OEVector3((m_width - 1) * GameDefines.TILE__SIZE * 0.5f, -(m_height - 1) * GameDefines.TILE__SIZE * 0.5f, 0.0f);
			OEVector3 position = new OEVector3(lookAt.x, lookAt.y - distance * OEMaths.Sin(tilt), distance * OEMaths.Cos(tilt));
			pCamera.SetPositionLookat(position, lookAt, 0.0f);
		}
		#endregion

		#region Draw
		public void DrawTiles()
		{
			foreach (Tile pTile in m_pTiles)
			{
				pTile.Draw();
			}
		}

		public void Draw()
		{
			if (m_state != WorldState.PlayLevel)
			{
				return;
			}
			PSSGfxContext pGfxContext = MelbeTorPSS.GfxContext;

			// Tile props are batched into one shared vertex buffer and drawn in a single call with
			// the texture they left in Globals.g_pTexture.
			m_pEntityDrawer.ResetForDraw();
			Globals.g_vertBufferCount = 0;
			Globals.g_pTexture = null;
			foreach (Tile pTile in m_pTiles)
			{
				pTile.SetTilePropToVertBuffer();
				pTile.DrawTileProp();
			}
			if (pGfxContext != null && Globals.g_vertBufferCount > 0 && Globals.g_pTexture != null)
			{
				pGfxContext.DrawTexTriangles(Utils.Matrix44toMatrix4(Globals.g_idenMat), Globals.g_pVertBuffer, ((DataTexturePSS)Globals.g_pTexture).Tex2D, OEColor4.White(), Globals.g_vertBufferCount, true, false, false);
			}

			// The path track, hint line, path line and cursor are drawn after everything else.
			m_pVehicle.Draw();
			foreach (WorldObject pObj in m_pObjects)
			{
				pObj.Draw();
			}
			m_pEntityDrawer.Draw();
			m_pParticleManager.Draw();
			if (m_pCloudShadow != null) m_pCloudShadow.Draw();
			if (m_pRainFall != null) m_pRainFall.Draw();
			if (m_pSnow != null) m_pSnow.Draw();
			m_pPathTrack.Draw();
			m_pHintLine.Draw();
			m_pPathLine.Draw();
			m_pCursor.Draw();
		}

		public void Draw2D(int layer)
		{
			if (m_pParticleManager != null)
			{
				m_pParticleManager.Draw2D(layer);
			}
		}

		public OEColor4 GetBackColor()
		{
			return m_backColor;
		}

		public bool CanConsolidateTiles()
		{
			return m_canConsolidate;
		}

		public bool CanSwayTrees()
		{
			// Trees only sway while the level is playing and not paused.
			return m_state == WorldState.PlayLevel && !Globals.LevelManager_IsPaused();
		}
		#endregion

		#region Queries
		public Vehicle GetVehicle() { return m_pVehicle; }
		public EntityDrawer GetEntityDrawer() { return m_pEntityDrawer; }
		public ParticleManager GetParticleManager() { return m_pParticleManager; }
		public PathFinder GetPathFinder() { return m_pPathFinder; }
		public double GetTimeToBeat() { return m_timeToBeat; }
		public int GetVehicleMoveCount() { return m_moveCount; }

		public int GetCurrentlDirectionCount()
		{
			if (m_pVehicle == null)
			{
				return 0;
			}
			// Queued directions plus the one being driven right now, if any.
			return m_pVehicle.GetDirectionQueueCount() + (m_pVehicle.IsMoving() ? 1 : 0);
		}

		public Tile GetTile(int indexX, int indexY)
		{
			// Indexes off the map, or no level built yet, give null.
			if (indexX < 0 || indexY < 0 || indexX >= m_width || indexY >= m_height || m_pTiles.Length == 0)
			{
				return null;
			}
			return m_pTiles[indexY * m_width + indexX];
		}

		public Tile FindNearestTile(OEVector3 pPosition)
		{
			// Rounds to the nearest tile centre and clamps to the map, so any point maps at worst
			// to a border tile; null only when no level is built. Example with TILE__SIZE 64: x
			// 100 is 1.56 tiles and rounds to column 2.
			int x = (int)Math.Round(pPosition.x / GameDefines.TILE__SIZE);
			int y = (int)Math.Round(-pPosition.y / GameDefines.TILE__SIZE);
			return GetTile(Math.Max(0, Math.Min(x, m_width - 1)), Math.Max(0, Math.Min(y, m_height - 1)));
		}

		public bool GetDirectionBetweenTiles(Tile pFrom, Tile pTo, out DirectionType direction)
		{
			// Same tile or not in a straight line gives false; otherwise a negative dy leaves the
			// default North.
			direction = DirectionType.North;
			int dx = pTo.GetIndexX() - pFrom.GetIndexX();
			int dy = pTo.GetIndexY() - pFrom.GetIndexY();
			if ((dx != 0 && dy != 0) || (dx == 0 && dy == 0))
			{
				return false;
			}
			if (dx > 0) direction = DirectionType.East;
			else if (dx < 0) direction = DirectionType.West;
			else if (dy > 0) direction = DirectionType.South;
			return true;
		}

		public void GetAdjacentTiles(Tile pFrom, Tile pTo, DirectionType direction, TileList pListOut)
		{
			pListOut.Init();
			Tile pTile = pFrom.GetAdjacentTile((int)direction);
			// Collects the tiles strictly between the two, stopping at the map edge, at pTo, or
			// when the list is full; pTo itself is never added.
			while (pTile != null && pTile != pTo && pListOut.tileCount < pListOut.pTileArray.Length)
			{
				pListOut.pTileArray[pListOut.tileCount++] = pTile;
				pTile = pTile.GetAdjacentTile((int)direction);
			}
		}

		protected bool IsFieldTile(Tile pTile)
		{
			// A field tile is any tile that can plant a tree.
			return pTile.CanPlantTree();
		}

		public int GetNumberOfFieldTiles()
		{
			int count = 0;
			foreach (Tile pTile in m_pTiles)
			{
				if (IsFieldTile(pTile)) count++;
			}
			return count;
		}

		public int GetNumberOfBlockedFieldTiles()
		{
			int count = 0;
			foreach (Tile pTile in m_pTiles)
			{
				if (IsFieldTile(pTile) && pTile.IsBlocked()) count++;
			}
			return count;
		}

		public int GetNumberOfGrownTrees()
		{
			int count = 0;
			foreach (Tile pTile in m_pTiles)
			{
				if (IsFieldTile(pTile) && pTile.IsTreeSpawned()) count++;
			}
			return count;
		}

		// every field tile is ploughed, but the one the vehicle stands on
		public bool AreAllFieldTilesBlocked()
		{
			// The vehicle's current tile, or its first tile before it has a current one.
			Tile pVehicleTile = m_pVehicle != null ? (m_pVehicle.GetCurrentTile() ?? m_pVehicle.GetFirstTile()) : null;
			foreach (Tile pTile in m_pTiles)
			{
				if (IsFieldTile(pTile) && !pTile.IsBlocked() && pTile != pVehicleTile)
				{
					return false;
				}
			}
			return true;
		}

		public bool AreTreesGrowing()
		{
			foreach (Tile pTile in m_pTiles)
			{
				if (pTile.IsTreeGrowing()) return true;
			}
			return false;
		}

		// can the vehicle still reach a field tile that is not ploughed (ponds without a raft are not crossed)
		public bool CanMoveToOtherWalkableTiles(Tile pFromTile)
		{
			if (pFromTile == null)
			{
				return false;
			}
			foreach (Tile pTile in m_pTiles)
			{
				if (pTile.GetTileType() == TileType.Pond && pTile.GetGroupID() == 0)
				{
					// Groupless ponds are blocked only for this search and made walkable again
					// below.
					m_pPathFinder.setNodeWalkable(pTile.GetPathNodeIdx(), false);
				}
			}
			bool found = false;
			foreach (Tile pTile in m_pTiles)
			{
				if (pTile != pFromTile && IsFieldTile(pTile) && !pTile.IsBlocked())
				{
					// One search per unploughed field tile until one succeeds; the path finder is
					// reset before each search and once more at the end.
					m_pPathFinder.reset();
					m_pPathFinder.findPath(pFromTile.GetPathNodeIdx(), pTile.GetPathNodeIdx());
					m_pPathFinder.process(true);
					if (m_pPathFinder.foundPath(m_pPathResult))
					{
						found = true;
						break;
					}
				}
			}
			foreach (Tile pTile in m_pTiles)
			{
				if (pTile.GetTileType() == TileType.Pond && pTile.GetGroupID() == 0)
				{
					m_pPathFinder.setNodeWalkable(pTile.GetPathNodeIdx(), true);
				}
			}
			m_pPathFinder.reset();
			return found;
		}
		#endregion

		#region Callbacks
		public WorldObject SpawnWorldObject(WorldObjectType type, OEVector3 pPosition)
		{
			return SpawnWorldObject(type, pPosition, null);
		}

		protected WorldObject SpawnWorldObject(WorldObjectType type, OEVector3 pPosition, LevelObject pInfo)
		{
			// Returns null at the object cap or for a type with no case here; callers must allow
			// for that.
			if (m_pObjects.Count >= GameDefines.WORLD__MAX_WORLD_OBJECTS)
			{
				return null;
			}
			WorldObject pObj = null;
			switch (type)
			{
				case WorldObjectType.Furniture: pObj = new Furniture(); break;
				case WorldObjectType.FakeTree: pObj = new FakeTree(); break;
				case WorldObjectType.Grass: pObj = new Grass(); break;
				case WorldObjectType.Mushroom: pObj = new Mushroom(); break;
				case WorldObjectType.Flower: pObj = new Flower(); break;
				case WorldObjectType.Butterfly: pObj = new Butterfly(); break;
				case WorldObjectType.FloatingStar: pObj = new FloatingStar(); break;
				case WorldObjectType.Signpost: pObj = new Signpost(); break;
				case WorldObjectType.Moveable: pObj = new Moveable(); break;
				case WorldObjectType.Raft: pObj = new Raft(); break;
				case WorldObjectType.Wagon: pObj = new Wagon(); break;
				case WorldObjectType.RainDrop: pObj = new RainDrop(); break;
				case WorldObjectType.Mist: pObj = new Mist(); break;
				case WorldObjectType.Finger: pObj = new Finger(); break;
				case WorldObjectType.FingerMove: pObj = new FingerMove(); break;
				case WorldObjectType.Bird: pObj = new Bird(); break;
				case WorldObjectType.Crow: pObj = new Crow(); break;
			}
			if (pObj == null)
			{
				return null;
			}
			if (pInfo != null)
			{
				// Level objects take their size from the file; the wagon type defaults to Horz and
				// only vert, in any case, changes it.
				pObj.SetWidthHeight(pInfo.width, pInfo.height);
				if (pObj is Wagon && GetProp(pInfo.props, "wagonType", "Horz").ToLowerInvariant() == "vert")
				{
					((Wagon)pObj).SetWagonType(WagonType.Vert);
				}
			}
			// Position is set before Create, so Create can read it; Butterfly takes its origin
			// there.
			pObj.SetPosition(pPosition);
			pObj.Create();
			if (pInfo != null && pObj is FingerMove)
			{
				FingerMove pFinger = (FingerMove)pObj;
				// Each polyline point becomes a FingerData sharing the object's alpha and time;
				// the finger is activated after the last one is added.
				foreach (OEVector3 point in pInfo.points)
				{
					FingerData pData = new FingerData();
					pData.Init();
					pData.position = point;
					pData.alpha = ParseFloat(GetProp(pInfo.props, "alpha", "1"));
					pData.timeToReach = ParseFloat(GetProp(pInfo.props, "time", "1"));
					pFinger.AddFingerData(pData);
				}
				pFinger.SetActive();
			}
			// Added last, so an object the cap refused never enters the list.
			m_pObjects.Add(pObj);
			return pObj;
		}

		public void BlockFieldTile(Tile pTile)
		{
			// Unwalkable from now on, so later reach checks route around this tile.
			m_pPathFinder.setNodeWalkable(pTile.GetPathNodeIdx(), false);
		}

		public void PlayTreePopSound()
		{
			// Trees popping within 0.1 seconds of each other share one sound.
			if (m_treePopSoundTime <= 0.0f)
			{
				m_treePopSoundTime = 0.1f;
				LevelSoundManager pSoundManager = Globals.g_pGameManager.GetLevelSoundManager();
				if (pSoundManager != null)
				{
					pSoundManager.Play(LevelSoundType.TreePop);
				}
			}
		}

		public void OnVehicleHalfReached()
		{
			m_pPathLine.ReducePoints();
		}

		public void OnVehicleReached()
		{
			Tile pTile = m_pVehicle.GetCurrentTile();
			if (pTile != null)
			{
				m_pCursor.SetTile(pTile, ItemType.None);
			}
		}

		public void OnVehicleEndOfJourney()
		{
			foreach (Tile pTile in m_pTiles)
			{
				pTile.OnVehicleEndOfJourney();
			}
			// A move ends here: the per-move achievement counters reset, and a snapshot is queued
			// only if the vehicle survived the move.
			m_moveCount++;
			m_raftRideCount = 0;
			m_scarecrowCrashCount = 0;
			m_pPathLine.Reset();
			ShowSignposts(true);
			if (m_pVehicle.IsAlive())
			{
				m_saveHistory = true;
			}
			LevelUIScreen pLevelUIScreen = Globals.LevelManager_GetLevelUIScreen();
			if (pLevelUIScreen != null)
			{
				pLevelUIScreen.OnVehicleMove();
			}
		}

		public void OnVehiclePopOut()
		{
			foreach (Tile pTile in m_pTiles)
			{
				pTile.OnVehiclePopOut();
			}
			ShowSignposts(false);
		}

		public void OnReachedRaft()
		{
			GameData pGameData = GetGameData();
			pGameData.raftRideTotalCount++;
			m_raftRideCount++;
			// Counts rides within one move, as OnVehicleEndOfJourney resets it; 25 unlock QueueUp,
			// while the saved total keeps growing.
			if (m_raftRideCount >= 25)
			{
				UnlockAchievement(AchievementType.QueueUp);
			}
		}

		// the scarecrow (Rock) counts its own hits
		public void OnScarecrowCrash(int crashCount)
		{
			Camera pCamera = Globals.LevelManager_GetCamera();
			if (pCamera != null)
			{
				pCamera.SetShake(8.0f, 0.3f);
			}
			m_scarecrowCrashCount++;
			// Seven crashes within one move unlock MultiScarecrow.
			if (m_scarecrowCrashCount >= 7)
			{
				UnlockAchievement(AchievementType.MultiScarecrow);
			}
		}

		protected static GameData GetGameData()
		{
			return Globals.g_pGameManager.GetGameData();
		}

		protected static void UnlockAchievement(AchievementType achievement)
		{
			Social pSocial = Globals.g_pGameManager.GetSocial();
			if (pSocial != null)
			{
				pSocial.UnlockAchievement((int)achievement);
			}
		}

		protected void ShowSignposts(bool show)
		{
			foreach (Signpost pSignpost in m_pSignposts)
			{
				pSignpost.SetState(show ? SignpostState.Show : SignpostState.Hide);
			}
		}
		#endregion

		#region Dialogs
		public void PlayIntroDialog(bool force)
		{
			// Queues the level's intro dialogs not yet seen, or all of them when forced, and waits
			// 0.5 seconds before the first.
			m_dialogQueue.Clear();
			foreach (DialogID dialogID in m_introDialogs)
			{
				if (force || !GetGameData().dialogPlayed[(int)dialogID])
				{
					m_dialogQueue.Enqueue(dialogID);
				}
			}
			m_dialogDelay = 0.5f;
		}

		protected void UpdateDialogs(float TElapse)
		{
			if (m_dialogQueue.Count == 0)
			{
				return;
			}
			MessageScreen pMessageScreen = Globals.g_pGameManager.GetMessageScreen();
			if (pMessageScreen != null && pMessageScreen.IsShowingDialog())
			{
				// While any dialog shows, the delay restarts, so the next one follows half a
				// second after it closes.
				m_dialogDelay = 0.5f;
				return;
			}
			m_dialogDelay -= TElapse;
			DialogManager pDialogManager = Globals.g_pGameManager.GetDialogManager();
			if (m_dialogDelay <= 0.0f && pDialogManager != null)
			{
				DialogID dialogID = m_dialogQueue.Dequeue();
				pDialogManager.Show(dialogID, 0.0f, false);
				// Marked as seen when shown, so a later retry or replay skips it unless forced.
				GetGameData().dialogPlayed[(int)dialogID] = true;
				m_dialogDelay = 1.0f;
			}
		}
		#endregion

		#region Steering
		/// <summary>
		/// Casts the screen position as a ray and meets the ground plane z = 0 at t = -origin.z /
		/// direction.z; e.g. origin z 500 and direction z -1 give t 500. The point is then raised
		/// to z 2, the height the drawn lines use.
		/// </summary>
		protected bool PickWorldPoint(OEVector2 screenPos, out OEVector3 pointOut)
		{
			pointOut = new OEVector3();
			Camera pCamera = Globals.LevelManager_GetCamera();
			if (pCamera == null)
			{
				return false;
			}
			OEVector3 origin = new OEVector3();
			OEVector3 direction = new OEVector3();
			pCamera.ConvertScreenToRay(screenPos, ref origin, ref direction);
			// A ray parallel to the ground never meets it.
			if (direction.z == 0.0f)
			{
				return false;
			}
			pointOut = origin + direction * (-origin.z / direction.z);
			pointOut.z = 2.0f;
			return true;
		}

		// queue a move; the vehicle starts when it stands still
		protected bool AddDirection(DirectionType direction)
		{
			if (m_pVehicle == null || !m_pVehicle.IsAlive())
			{
				return false;
			}
			VehicleState state = m_pVehicle.GetState();
			// No moves are taken while the vehicle waits to be ready or pops out.
			if (state == VehicleState.WaitForReady || state == VehicleState.PopOut)
			{
				return false;
			}
			// The queue holds at most the vehicle's move count, less one while it is already
			// moving: a move count of 3 while moving allows 2 queued.
			int limit = m_pVehicle.GetMoveCount() - (m_pVehicle.IsMoving() ? 1 : 0);
			if (m_pVehicle.GetDirectionQueueCount() >= limit)
			{
				return false;
			}
			m_pVehicle.AddDirectionToQueue(direction);
			// The first direction of a move starts the vehicle, hides the signposts and starts the
			// level clock.
			if (!m_pVehicle.IsMoving())
			{
				ShowSignposts(false);
				Globals.g_pLevelManager.SetCanCountTime();
				m_pVehicle.Move();
			}
			LevelUIScreen pLevelUIScreen = Globals.LevelManager_GetLevelUIScreen();
			if (pLevelUIScreen != null)
			{
				pLevelUIScreen.ShowMovements(true);
			}
			return true;
		}

		public void TouchAdded(int index, OEVector2 pPos)
		{
			LevelUIScreen pLevelUIScreen = Globals.LevelManager_GetLevelUIScreen();
			OEVector3 point;
			// Only the first finger steers; touches that miss the ground or land on the item slots
			// are ignored.
			if (index != 0 || !PickWorldPoint(pPos, out point) || (pLevelUIScreen != null && pLevelUIScreen.GetItemPanel().IsInsideItemSlots(pPos)))
			{
				return;
			}
			Tile pTile = FindNearestTile(point);
			m_pCursor.SetTile(pTile, ItemType.None);
			// A touch on a moveable's tile drags that moveable instead of starting a swipe.
			foreach (Moveable pMoveable in m_pMoveables)
			{
				if (pTile != null && pMoveable.GetCurrentTile() == pTile)
				{
					m_pDragged = pMoveable;
					m_pDragged.DragStart();
					return;
				}
			}
			m_touchActive = true;
			m_touchAnchor = point;
			m_touchAddedDirection = false;
			m_pPathLine.Reset();
			m_pPathLine.AddPoint(point);
		}

		public void TouchMoved(int index, OEVector2 pFrom, OEVector2 pTo)
		{
			OEVector3 point;
			if (index != 0 || !PickWorldPoint(pTo, out point))
			{
				return;
			}
			if (m_pDragged != null)
			{
				m_pDragged.SetPosition(point);
				return;
			}
			if (!m_touchActive)
			{
				return;
			}
			OEVector3 delta = point - m_touchAnchor;
			// Steps under 32 units are not measured yet, and the anchor stays put.
			if (delta.x * delta.x + delta.y * delta.y < 32.0f * 32.0f)
			{
				return;
			}
			DirectionType direction = m_pVehicle.GetDirectionTypeFromVector(delta);
			// Only a change of direction queues a move; a failed add leaves the last direction as
			// it was, so the same direction is tried again on the next step.
			if (!m_touchAddedDirection || direction != m_touchLastDirection)
			{
				if (AddDirection(direction))
				{
					m_touchAddedDirection = true;
					m_touchLastDirection = direction;
				}
			}
			// The anchor follows each measured step, so every 32 units are judged on their own.
			m_touchAnchor = point;
			m_pPathLine.AddPoint(point);
		}

		public void TouchRemoved(int index, OEVector2 pPos)
		{
			if (index == 0)
			{
				StopTouch();
			}
		}

		protected void StopTouch()
		{
			if (m_pDragged != null)
			{
				m_pDragged.DragStop();
				m_pDragged = null;
			}
			m_touchActive = false;
			m_pCursor.Reset();
		}

		public void GamePadBtnPressed(int index)
		{
			switch (index)
			{
				// The directional buttons map to compass directions; other buttons are ignored.
				case (int)ePSS_GAMEPAD_BUTTON.Up: AddDirection(DirectionType.North); break;
				case (int)ePSS_GAMEPAD_BUTTON.Right: AddDirection(DirectionType.East); break;
				case (int)ePSS_GAMEPAD_BUTTON.Down: AddDirection(DirectionType.South); break;
				case (int)ePSS_GAMEPAD_BUTTON.Left: AddDirection(DirectionType.West); break;
			}
		}

		public void GamePadBtnReleased(int index)
		{
		}
		#endregion

		#region Items
		// the item panel selects an item, it is used on the next update
		public void SetSelectedItem(ItemType itemType, int slotIndex)
		{
			m_selectedItem = itemType;
			m_selectedSlot = slotIndex;
		}

		protected void UseSelectedItem()
		{
			ItemType itemType = m_selectedItem;
			if (itemType == ItemType.None)
			{
				return;
			}
			// Cleared first so the item is handled only once.
			m_selectedItem = ItemType.None;
			bool used = false;
			if (itemType == ItemType.Undo)
			{
				used = CanUndo();
				if (used)
				{
					Globals.LevelManager_UndoLevel();
				}
			}
			else if (itemType == ItemType.CoinTime)
			{
				Globals.LevelManager_SetMinusCoinTime();
				used = true;
			}
			else if (itemType == ItemType.Hint || itemType == ItemType.SuperHint)
			{
				// A hint only counts as used before the first move, once per level, and when
				// ShowHint finds a hint to draw.
				used = m_moveCount == 0 && !m_hintUsed && ShowHint(itemType == ItemType.Hint ? 2 : 4);
				m_hintUsed |= used;
			}

			GameData pGameData = GetGameData();
			LevelConfig pLevelConfig = Globals.g_pGameManager.GetLevelConfig();
			// A used item is counted and removed from its slot; otherwise it is cancelled through
			// the level manager and counted as cancelled.
			if (used)
			{
				pGameData.itemUsedTotalCount++;
				// Per-level counts only for indexes inside the save arrays.
				if (pLevelConfig.packIndex >= 0 && pLevelConfig.packIndex < GameDefines.DATA_MAX_PACKS && pLevelConfig.levelIndex >= 0 && pLevelConfig.levelIndex < GameDefines.DATA_MAX_LEVELS)
				{
					pGameData.itemUsedCount[pLevelConfig.packIndex, pLevelConfig.levelIndex]++;
				}
				Globals.LevelManager_UIRemoveItem(m_selectedSlot);
			}
			else
			{
				pGameData.itemCanceledTotalCount++;
				Globals.LevelManager_UICancelItem(m_selectedSlot);
			}
		}

		// draw the first moves of the level's solution from the start tile
		protected bool ShowHint(int moves)
		{
			Tile pTile = m_pVehicle.GetFirstTile();
			if (pTile == null || m_hint.Length == 0)
			{
				return false;
			}
			HashSet<Tile> ploughed = new HashSet<Tile>();
			OEVector3 pos;
			pTile.GetPosition(out pos);
			pos.z = 2.0f;
			m_pHintLine.Reset();
			m_pHintLine.AddPoint(pos);
			foreach (char c in m_hint)
			{
				// Characters other than N, E, S, W, such as the commas, are skipped and use up no
				// move.
				int direction = "NESW".IndexOf(c);
				if (direction < 0)
				{
					continue;
				}
				// Checks before decrementing: moves 2 lets exactly two letters through.
				if (moves-- == 0)
				{
					break;
				}
				Tile pNext = pTile.GetAdjacentTile(direction);
				// Each letter slides until a blocked tile, a tile ploughed earlier in this hint,
				// or a tile that stops the vehicle; a stopping tile is still entered.
				while (pNext != null && !pNext.IsBlocked() && !pNext.IsTemporarilyBlocked() && !ploughed.Contains(pNext))
				{
					if (IsFieldTile(pTile))
					{
						// Field tiles left behind count as ploughed, so later letters cannot cross
						// them again.
						ploughed.Add(pTile);
					}
					pTile = pNext;
					pTile.GetPosition(out pos);
					pos.z = 2.0f;
					m_pHintLine.AddPoint(pos);
					if (pTile.StopsVehicle())
					{
						break;
					}
					pNext = pTile.GetAdjacentTile(direction);
				}
			}
			// Returns true even when no letter moved the line.
			return true;
		}
		#endregion

		#region Undo
		protected void SaveHistory()
		{
			// Cleared first, so each request gives exactly one snapshot.
			m_saveHistory = false;
			XmlDocument doc = new XmlDocument();
			XmlElement pRoot = doc.CreateElement("History");
			pRoot.SetAttribute("moveCount", m_moveCount.ToString());
			doc.AppendChild(pRoot);
			foreach (Tile pTile in m_pTiles)
			{
				pTile.GenerateHistoryStates();
				// Each tile, then each moveable, then the vehicle writes attributes onto its own
				// child element; UndoLevel reads the children back in this same order.
				XmlElement pElem = AddHistoryElement(pRoot, "Tile");
				using (XmlWriter pWriter = pElem.CreateNavigator().CreateAttributes())
				{
					pTile.OnSaveHistory(pWriter);
				}
				if (pTile.IsTreeGrowing())
				{
					// A tree still growing is saved as treeSpawned 1 on its tile element.
					pElem.SetAttribute("treeSpawned", "1");
				}
			}
			foreach (Moveable pMoveable in m_pMoveables)
			{
				pMoveable.GenerateHistoryStates();
				using (XmlWriter pWriter = AddHistoryElement(pRoot, "Object").CreateNavigator().CreateAttributes())
				{
					pMoveable.OnSaveHistory(pWriter);
				}
			}
			m_pVehicle.GenerateHistoryStates();
			using (XmlWriter pWriter = AddHistoryElement(pRoot, "Vehicle").CreateNavigator().CreateAttributes())
			{
				m_pVehicle.OnSaveHistory(pWriter);
			}
			m_history.Add(doc);
			// Keeps WORLD__MAX_UNDO undo steps plus the current board, dropping the oldest.
			if (m_history.Count > GameDefines.WORLD__MAX_UNDO + 1)
			{
				m_history.RemoveAt(0);
			}
		}

		protected static XmlElement AddHistoryElement(XmlElement pRoot, string name)
		{
			return (XmlElement)pRoot.AppendChild(pRoot.OwnerDocument.CreateElement(name));
		}

		public bool CanUndo()
		{
			// Needs a snapshot before the current one, an idle vehicle, no snapshot pending and
			// the level not over.
			return m_state == WorldState.PlayLevel && m_history.Count > 1 && m_pVehicle.GetState() == VehicleState.Idle && !m_saveHistory && !Globals.LevelManager_IsEndOfLevel();
		}

		// go back to the state before the last move
		public bool UndoLevel()
		{
			if (!CanUndo())
			{
				return false;
			}
			// Drops the current board's snapshot; the one before it becomes current and is
			// applied, so undoing again goes one more move back.
			m_history.RemoveAt(m_history.Count - 1);
			XmlElement pRoot = m_history[m_history.Count - 1].DocumentElement;
			XmlNodeList nodes = pRoot.ChildNodes;
			int n = 0;
			foreach (Tile pTile in m_pTiles)
			{
				// Children are matched by position, so the tile and moveable counts must equal
				// those at the time of the snapshot.
				pTile.OnLoadHistory(nodes[n++]);
			}
			foreach (Moveable pMoveable in m_pMoveables)
			{
				pMoveable.OnLoadHistory(nodes[n++]);
			}
			m_pVehicle.OnLoadHistory(nodes[n++]);
			// The move count returns to the snapshot's, so undoing to the start counts 0 moves
			// again.
			m_moveCount = int.Parse(pRoot.GetAttribute("moveCount"));
			m_pPathLine.Reset();
			m_pCursor.Reset();
			ShowSignposts(true);
			return true;
		}
		#endregion
	}
}

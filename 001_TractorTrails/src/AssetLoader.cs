/*
 * Loads textures, texture animations and sounds described by an XML file and keeps each kind in
 * its own list, addressed through a fixed ID-to-index table. LoadCount only tallies the define
 * elements into the state info's maximum counters. LoadFromXML parses each define, drops those
 * whose group the settings do not select, and either creates the asset at once or, when cached
 * loading is on, queues it. ProcessLoadFromCached then creates one queued asset per call until it
 * returns true. Every successful creation bumps the state counters and sends an asset-loaded event
 * to the game manager, and UnloadGroup and UnloadAll dispose entries and clear their ID slots.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using GarnoLio;

namespace TractorTrails

{

	public class AssetLoader
	{
		/// <summary>
		/// MAX_TABLE is the size of each ID-to-index table, so valid asset IDs run from 0 to 127.
		/// </summary>
		public class Constants
		{
			public const int MAX_TABLE = 128;
		}
		/// <summary>
		/// The codes sent to the game manager are the EVENT_ constants below, not these enum
		/// members.
		/// </summary>
		public enum Event
		{
			ASSET_LOADED = 1,
			ALL_ASSETS_LOADED
		}
		public const int EVENT_ASSET_LOADED = 100;
		public const int EVENT_ALL_ASSETS_LOADED = 101;

		/// <summary>
		/// When true, OnLoad queues accepted defines instead of creating them, and
		/// ProcessLoadFromCached works through the queues later.
		/// </summary>
		protected bool m_canLoadFromCached;
		/// <summary>
		/// Cursors into the queued define lists: each counts how many entries ProcessLoadFromCached
		/// has consumed. They return to 0 once all queues are drained, or in UnloadAll.
		/// </summary>
		protected int m_cachedTextureLoadCount;
		protected int m_cachedTextureAnimLoadCount;
		protected int m_cachedSoundLoadCount;
		/// <summary>
		/// Replaced by the settings passed to LoadCount or LoadFromXML, or re-initialised when null
		/// is passed. CanLoadGroup reads its loadGroupIndex.
		/// </summary>
		protected AssetLoaderSettings m_settings = new AssetLoaderSettings();

		/// <summary>
		/// Each table maps an asset ID to its index in the matching data list, with -1 meaning not
		/// loaded. UnloadAll fills all slots with -1.
		/// </summary>
		protected int[] m_textureIDToIndexTable = new int[Constants.MAX_TABLE];
		/// <summary>
		/// Unloaded entries are set to null rather than removed, so the indices stored in the ID
		/// tables stay valid for the entries that remain.
		/// </summary>
		protected List<AssetTextureData> m_textureData = new List<AssetTextureData>();
		protected int[] m_textureAnimIDToIndexTable = new int[Constants.MAX_TABLE];
		protected List<AssetTextureAnimData> m_textureAnimData = new List<AssetTextureAnimData>();
		protected int[] m_soundIDToIndexTable = new int[Constants.MAX_TABLE];
		protected List<AssetSoundData> m_soundData = new List<AssetSoundData>();

		/// <summary>
		/// These lists work in pairs: the group index at position i belongs to the define at
		/// position i of the list that follows it.
		/// </summary>
		protected List<int> m_cachedTextureLoadGroupIndex = new List<int>();
		protected List<AssetTextureDefine> m_cachedTextureData = new List<AssetTextureDefine>();
		protected List<int> m_cachedTextureAnimLoadGroupIndex = new List<int>();
		protected List<AssetTextureAnimDefine> m_cachedTextureAnimData = new List<AssetTextureAnimDefine>();
		protected List<int> m_cachedSoundLoadGroupIndex = new List<int>();
		protected List<AssetSoundDefine> m_cachedSoundData = new List<AssetSoundDefine>();

		/// <summary>
		/// Base directory passed to AddPathDifference together with each define's dir attribute.
		/// </summary>
		protected string m_dirPath = "";
		protected AssetStateInfo m_stateInfo = new AssetStateInfo();

        public AssetLoader()
		{
 			Init();       
        }
        
        public void Dispose()
		{
			Destroy();
        }
        
        /// <summary>
        /// Clears the base path, the cache flag and the cursors, then empties all assets and resets
        /// the state counters, so a reused loader starts empty.
        /// </summary>
        public void Init()
		{
			m_dirPath = "";
			m_canLoadFromCached = false;
			m_cachedTextureLoadCount = 0;
			m_cachedTextureAnimLoadCount = 0;
			m_cachedSoundLoadCount = 0;

			// Besides disposing, UnloadAll sets every table slot to -1. Without it, freshly
			// allocated tables hold 0 and every ID would map to index 0.
			UnloadAll();
			Reset();
			ResetCallbacks();
        }
        
        public void Destroy()
		{
			UnloadAll();
			Reset();
			ResetCallbacks();
        }
        
        public void Reset()
		{
			m_stateInfo.Reset();
        }

		public void ResetCallbacks()
		{
		}
        
        public AssetStateInfo GetStateInfo()
		{
			return m_stateInfo;
        }

		public void SetDirPath(string pDirPath)
		{
			m_dirPath = pDirPath;
		}

		/// <summary>
		/// Only adds to the *Max counters in the state info and creates nothing. The counts add to
		/// whatever is already there, so Reset comes before a fresh pass.
		/// </summary>
		public void LoadCount(string pName, string pExt, AssetLoaderSettings pSettings)
		{
			if (pSettings != null) {
				m_settings = pSettings;
			}
			else {
				m_settings.Init();
			}

			// Get the destination path
			string path = null;
			// The path comes from the game manager's system object. If that object is absent or
			// yields no path, the file is treated as missing and only logged.
			System System = Globals.g_pGameManager.GetSystem();
			if (System != null) {
				System.GetFilePath(pName, pExt, out path);
			}

			// Try to load the file
			if (path != null && File.Exists(path))
			{
				XmlDocument doc = new XmlDocument();
				doc.Load(path);

				OnLoadCount(doc);
			}
			else {
				OEUtils.Log("AssetLoader: {0} doesn't exist!", pName);
			}
		}

		/// <summary>
		/// Uses the same path lookup as LoadCount but hands the document to OnLoad, which creates
		/// or queues the assets.
		/// </summary>
		public void LoadFromXML(string pName, string pExt, AssetLoaderSettings pSettings)
		{
			if (pSettings != null) {
				m_settings = pSettings;
			}
			else {
				m_settings.Init();
			}

			// Get the destination path
			string path = null;
			System System = Globals.g_pGameManager.GetSystem();
			if (System != null) {
				System.GetFilePath(pName, pExt, out path);
			}

			// Try to load the file
			if (path != null && File.Exists(path))
			{
				XmlDocument doc = new XmlDocument();
				doc.Load(path);

				OnLoad(doc);
			}
			else {
				OEUtils.Log("AssetLoader: {0} doesn't exist!", pName);
			}
		}

		public void SetCanLoadFromCached(bool loadFromCached)
		{
			m_canLoadFromCached = loadFromCached;
		}

		/// <summary>
		/// Creates at most one queued asset per call, taking animations before textures before
		/// sounds. It returns true once every cursor has reached its list's count, after clearing
		/// the queues and resetting the cursors. With empty queues it returns true on the first
		/// call. Example: with one animation and two textures queued, call 1 loads the animation,
		/// call 2 the first texture, and call 3 the second texture and returns true.
		/// </summary>
		public bool ProcessLoadFromCached()
		{
			if (m_cachedTextureAnimLoadCount < m_cachedTextureAnimData.Count) {
				// There's an anim to load
				int groupIndex = m_cachedTextureAnimLoadGroupIndex[m_cachedTextureAnimLoadCount];
				AssetTextureAnimDefine pDefine = m_cachedTextureAnimData[m_cachedTextureAnimLoadCount];
				if (CreateTextureAnim(groupIndex, pDefine) != null) {
					m_stateInfo.textureAnimCount++;
					m_stateInfo.totalCount++;

					OnAssetLoaded();
				}
				else {
					OEUtils.Log("AssetLoader: ProcessLoadFromCached - CANNOT LOAD TEXTURE ANIM!");
				}
				// The cursor advances even when creation fails, so a failing define is skipped
				// rather than retried on the next call.
				m_cachedTextureAnimLoadCount++;
			}
			else if (m_cachedTextureLoadCount < m_cachedTextureData.Count) {
				// There's a texture to load
				int groupIndex = m_cachedTextureLoadGroupIndex[m_cachedTextureLoadCount];
				AssetTextureDefine pDefine = m_cachedTextureData[m_cachedTextureLoadCount];
				if (CreateTexture(groupIndex, pDefine) != null) {
					m_stateInfo.textureCount++;
					m_stateInfo.totalCount++;

					OnAssetLoaded();
				}
				else {
					OEUtils.Log("AssetLoader: ProcessLoadFromCached - CANNOT LOAD TEXTURE! %s.%s", pDefine.name, pDefine.ext);
				}
				m_cachedTextureLoadCount++;
			}
			else if (m_cachedSoundLoadCount < m_cachedSoundData.Count) {
				// There's a sound to load
				int groupIndex = m_cachedSoundLoadGroupIndex[m_cachedSoundLoadCount];
				AssetSoundDefine pDefine = m_cachedSoundData[m_cachedSoundLoadCount];
				if (CreateSound(groupIndex, pDefine) != null) {
					m_stateInfo.soundCount++;
					m_stateInfo.totalCount++;

					OnAssetLoaded();
				}
				else {
					OEUtils.Log("AssetLoader: ProcessLoadFromCached - CANNOT LOAD SOUND! %s.%s", pDefine.name, pDefine.ext);
				}
				m_cachedSoundLoadCount++;
			}

			// If done, clear list
			if (m_cachedTextureLoadCount >= m_cachedTextureData.Count &&
				m_cachedTextureAnimLoadCount >= m_cachedTextureAnimData.Count &&
			    m_cachedSoundLoadCount >= m_cachedSoundData.Count) {

				m_cachedTextureLoadGroupIndex.Clear();
				m_cachedTextureData.Clear();
				m_cachedTextureLoadCount = 0;

				m_cachedTextureAnimLoadGroupIndex.Clear();
				m_cachedTextureAnimData.Clear();
				m_cachedTextureAnimLoadCount = 0;

				m_cachedSoundLoadGroupIndex.Clear();
				m_cachedSoundData.Clear();
				m_cachedSoundLoadCount = 0;

				return true;
			}
			return false;
		}

        /// <summary>
        /// For each /root/AssetLoader element, adds one to the kind's max counter and one to
        /// totalCountMax for every define child. Attributes and the group filter are ignored, so
        /// the maxima include defines that OnLoad will drop. Example: 3 texture and 2 sound defines
        /// add 3 to textureCountMax, 2 to soundCountMax and 5 to totalCountMax.
        /// </summary>
        public void OnLoadCount(XmlDocument doc)
		{
			if (doc == null) {
				return;
			}

			// Get the settings
			XmlNodeList settings = doc.SelectNodes("/root/AssetLoader");

			for (int s = 0; s < settings.Count; s++) {
				// Do the convert to count test
				XmlNodeList testTextures = settings[s].SelectNodes("AssetTextureDefine");
				int textureCount;
				for (textureCount = 0; textureCount < testTextures.Count; textureCount++) {
					m_stateInfo.textureCountMax++;
					m_stateInfo.totalCountMax++;
				}

				XmlNodeList testTextureAnims = settings[s].SelectNodes("AssetTextureAnimDefine");
				int textureAnimCount;
				for (textureAnimCount = 0; textureAnimCount < testTextureAnims.Count; textureAnimCount++) {
					m_stateInfo.textureAnimCountMax++;
					m_stateInfo.totalCountMax++;
				}

				XmlNodeList testSounds = settings[s].SelectNodes("AssetSoundDefine");
				for (int i = 0; i < testSounds.Count; i++) {
					m_stateInfo.soundCountMax++;
					m_stateInfo.totalCountMax++;
				}
			}

			OEUtils.Log("Finish load count");
		}

		/// <summary>
		/// Handles each /root/AssetLoader element in turn, processing its textures, then
		/// animations, then sounds. Missing attributes keep the defaults set by Init. A missing
		/// groupIndex stays -1, which CanLoadGroup always accepts. Numeric attributes go through
		/// Convert, which throws on text that is not a number.
		/// </summary>
		public void OnLoad(XmlDocument doc)
		{
			if (doc == null) {
				return;
			}

			// Get the settings
			XmlAttribute attr;
			XmlNodeList settings = doc.SelectNodes("/root/AssetLoader");

			for (int s = 0; s < settings.Count; s++) {
				// Do all the texture loads
				int groupIndex;
				XmlNodeList textures = settings[s].SelectNodes("AssetTextureDefine");
				for (int n = 0; n < textures.Count; n++) {
					AssetTextureDefine pDefine = new AssetTextureDefine();
					XmlNode node = textures[n];

					pDefine.Init();

					attr = node.Attributes["ID"];
					if (attr != null) {
						pDefine.ID = Convert.ToInt32(attr.Value);
					}

					groupIndex = -1;
					attr = node.Attributes["groupIndex"];
					if (attr != null) {
						groupIndex = Convert.ToInt32(attr.Value);
					}

					string dir;
					attr = node.Attributes["dir"];
					if (attr != null) {
						dir = string.Format("{0}", attr.Value);
					}
					else {
						dir = "";
					}
					// pDefine.dir is filled by AddPathDifference from the loader's base path and
					// the element's dir, or from an empty string when the attribute is absent.
					GlobalMembersAssetLoader.AddPathDifference(m_dirPath, dir, ref pDefine.dir);

					attr = node.Attributes["name"];
					if (attr != null) {
						pDefine.name = string.Format("{0}", attr.Value);
					}

					attr = node.Attributes["ext"];
					if (attr != null) {
						pDefine.ext = string.Format("{0}", attr.Value);
					}

					attr = node.Attributes["regXCount"];
					if (attr != null) {
						pDefine.regXCount = Convert.ToInt32(attr.Value);
					}

					attr = node.Attributes["regYCount"];
					if (attr != null) {
						pDefine.regYCount = Convert.ToInt32(attr.Value);
					}

					attr = node.Attributes["pvrWidth"];
					if (attr != null) {
						pDefine.pvrWidth = Convert.ToInt32(attr.Value);
					}

					attr = node.Attributes["pvrHeight"];
					if (attr != null) {
						pDefine.pvrHeight = Convert.ToInt32(attr.Value);
					}

					attr = node.Attributes["async"];
					if (attr != null) {
						// The value is parsed as an integer first, so "1" gives true, "0" gives
						// false and any other integer is true, while the text "true" makes
						// Convert.ToInt32 throw.
						pDefine.async = Convert.ToBoolean(Convert.ToInt32(attr.Value));
					}
					if (m_settings.forceAsync) {
						pDefine.async = true;
					}
					// forceNonAsync is applied last, so when both force flags are set the texture
					// ends up non-async.
					if (m_settings.forceNonAsync) {
						pDefine.async = false;
					}

					// Decide if(there) is a prerequisite and whether or not to load now
					if (CanLoadGroup(groupIndex)) {
						if (!m_canLoadFromCached) {
							if (CreateTexture(groupIndex, pDefine) != null) {
								m_stateInfo.textureCount++;
								m_stateInfo.totalCount++;

								OnAssetLoaded();
							}
							else {
								OEUtils.Log("AssetLoader: loadFromXML - CANNOT LOAD TEXTURE! %s.%s", pDefine.name, pDefine.ext);
							}
						}
						else {
							// Queued in pairs: the group index and the define are added together
							// so their positions match for ProcessLoadFromCached.
							m_cachedTextureLoadGroupIndex.Add(groupIndex);
							m_cachedTextureData.Add(pDefine);
						}
					}
				}

				XmlNodeList texturesAnims = settings[s].SelectNodes("AssetTextureAnimDefine");
				for (int n = 0; n < texturesAnims.Count; n++) {
					AssetTextureAnimDefine pDefine = new AssetTextureAnimDefine();
					XmlNode node = texturesAnims[n];

					pDefine.Init();

					attr = node.Attributes["ID"];
					if (attr != null) {
						pDefine.ID = Convert.ToInt32(attr.Value);
					}
					
					groupIndex = -1;
					attr = node.Attributes["groupIndex"];
					if (attr != null) {
						groupIndex = Convert.ToInt32(attr.Value);
					}

					attr = node.Attributes["frameIDFrom"];
					if (attr != null) {
						pDefine.frameIDFrom = Convert.ToInt32(attr.Value);
					}

					attr = node.Attributes["frameIDTo"];
					if (attr != null) {
						pDefine.frameIDTo = Convert.ToInt32(attr.Value);
					}

					attr = node.Attributes["animTimeMax"];
					if (attr != null) {
						// Parsed as a double and narrowed to float.
						pDefine.animTimeMax = ((float)(Convert.ToDouble(attr.Value)));
					}

					attr = node.Attributes["loop"];
					if (attr != null) {
						pDefine.loop = Convert.ToBoolean(Convert.ToInt32(attr.Value));
					}

					attr = node.Attributes["loopReverse"];
					if (attr != null) {
						pDefine.loopReverse = Convert.ToBoolean(Convert.ToInt32(attr.Value));
					}

					attr = node.Attributes["loopCount"];
					if (attr != null) {
						pDefine.loopCount = Convert.ToInt32(attr.Value);
					}

					attr = node.Attributes["loopReverseCount"];
					if (attr != null) {
						pDefine.loopReverseCount = Convert.ToInt32(attr.Value);
					}

					// Decide if(there) is a prerequisite and whether or not to load now
					if (CanLoadGroup(groupIndex)) {
						if (!m_canLoadFromCached) {
							if (CreateTextureAnim(groupIndex, pDefine) != null) {
								m_stateInfo.textureAnimCount++;
								m_stateInfo.totalCount++;

								OnAssetLoaded();
							}
							else {
								OEUtils.Log("AssetLoader::loadFromXML - CANNOT LOAD TEXTURE ANIM!");
							}
						}
						else {
							m_cachedTextureAnimLoadGroupIndex.Add(groupIndex);
							m_cachedTextureAnimData.Add(pDefine);
						}
					}
				}

				XmlNodeList sounds = settings[s].SelectNodes("AssetSoundDefine");
				for (int n = 0; n < sounds.Count; n++) {
					AssetSoundDefine pDefine = new AssetSoundDefine();
					XmlNode node = sounds[n];

					pDefine.Init();

					attr = node.Attributes["ID"];
					if (attr != null) {
						pDefine.ID = Convert.ToInt32(attr.Value);
					}

					// groupIndex is reset for every element so a value from the previous node does
					// not carry over.
					groupIndex = -1;
					attr = node.Attributes["groupIndex"];
					if (attr != null) {
						groupIndex = Convert.ToInt32(attr.Value);
					}

					string dir = "";
					attr = node.Attributes["dir"];
					if (attr != null) {
						dir = string.Format("{0}", attr.Value);
					}
					else {
						dir = "";
					}
					GlobalMembersAssetLoader.AddPathDifference(m_dirPath, dir, ref pDefine.dir);

					attr = node.Attributes["name"];
					if (attr != null) {
						pDefine.name = string.Format("{0}", attr.Value);
					}

					attr = node.Attributes["ext"];
					if (attr != null) {
						pDefine.ext = string.Format("{0}", attr.Value);
					}

					// Decide if(there) is a prerequisite and whether or not to load now
					if (CanLoadGroup(groupIndex)) {
						if (!m_canLoadFromCached) {
							if (CreateSound(groupIndex, pDefine) != null) {
								m_stateInfo.soundCount++;
								m_stateInfo.totalCount++;

								OnAssetLoaded();
							}
							else {
								OEUtils.Log("AssetLoader: loadFromXML - CANNOT LOAD SOUND! %s.%s", pDefine.name, pDefine.ext);
							}
						}
						else {
							m_cachedSoundLoadGroupIndex.Add(groupIndex);
							m_cachedSoundData.Add(pDefine);
						}
					}
				}
			}

			// Raised after every section has been handled, even when the defines were only queued
			// and have not been created yet.
			OnAllAssetsLoaded();

			OEUtils.Log("Finish load");
		}

		/// <summary>
		/// Disposes and nulls every entry whose groupIndex matches, or every entry when groupIndex
		/// is -1. It also sets the entry's ID slot to -1 so later lookups return null. The lists
		/// keep their length, so the indices still in the tables stay valid. An entry with a null
		/// pDefine is disposed, but no slot is cleared for it.
		/// </summary>
		public void UnloadGroup(int groupIndex)
		{
			// Remove textures
			for (int i = 0; i < m_textureData.Count; i++) {
				if (m_textureData[i] != null) {
					if (m_textureData[i].groupIndex == groupIndex || groupIndex == -1) {
						if (m_textureData[i].pDefine != null) {
							m_textureIDToIndexTable[m_textureData[i].pDefine.ID] = -1;
						}
						m_textureData[i].Dispose();

						m_textureData[i] = null;
					}
				}
			}

			// Remove anims
			for (int i = 0; i < m_textureAnimData.Count; i++) {
				if (m_textureAnimData[i] != null) {
					if (m_textureAnimData[i].groupIndex == groupIndex || groupIndex == -1) {
						if (m_textureAnimData[i].pDefine != null) {
							m_textureAnimIDToIndexTable[m_textureAnimData[i].pDefine.ID] = -1;
						}
						m_textureAnimData[i].Dispose();

						m_textureAnimData[i] = null;
					}
				}
			}

			// Remove sounds
			for (int i = 0; i < m_soundData.Count; i++) {
				if (m_soundData[i] != null) {
					if (m_soundData[i].groupIndex == groupIndex || groupIndex == -1) {
						if (m_soundData[i].pDefine != null) {
							m_soundIDToIndexTable[m_soundData[i].pDefine.ID] = -1;
						}
						m_soundData[i].Dispose();

						m_soundData[i] = null;
					}
				}
			}

			Utils.GCCollect();
		}
        
        /// <summary>
        /// Calls UnloadGroup for each listed group. An empty loadGroupIndex unloads nothing here,
        /// whereas CanLoadGroup treats an empty list as selecting every group.
        /// </summary>
        public void Unload(AssetLoaderSettings pSettings)
		{
			if (pSettings == null) {
				return;
			}

			// Call unload group for each group that is stored in the settings
			for (int i = 0; i < pSettings.loadGroupIndex.Count; i++) {
				UnloadGroup(pSettings.loadGroupIndex[i]);
			}

			Utils.GCCollect();
        }
        
        /// <summary>
        /// After UnloadGroup(-1) disposes everything, the lists are emptied, so the next creation
        /// starts again at index 0. That is why every table slot must go back to -1.
        /// </summary>
        public void UnloadAll()
		{
			UnloadGroup(-1);

			m_textureData.Clear();
			m_textureAnimData.Clear();
			m_soundData.Clear();

			m_cachedTextureLoadGroupIndex.Clear();
			m_cachedTextureData.Clear();
			m_cachedTextureLoadCount = 0;

			m_cachedTextureAnimLoadGroupIndex.Clear();
			m_cachedTextureAnimData.Clear();
			m_cachedTextureAnimLoadCount = 0;

			m_cachedSoundLoadGroupIndex.Clear();
			m_cachedSoundData.Clear();
			m_cachedSoundLoadCount = 0;

			for (int i = 0; i < Constants.MAX_TABLE; i++) {
				m_textureIDToIndexTable[i] = -1;
				m_textureAnimIDToIndexTable[i] = -1;
				m_soundIDToIndexTable[i] = -1;
			}

			Utils.GCCollect();
		}
        
        /// <summary>
        /// The range check guards the table lookup. An ID whose slot holds -1, never loaded or
        /// already unloaded, yields null.
        /// </summary>
        public AssetTextureData GetAssetTextureData(int ID)
		{
			if (ID < 0 || ID >= Constants.MAX_TABLE) {
				return null;
			}

			int index = m_textureIDToIndexTable[ID];

			if (index > -1) {
				return m_textureData[index];
			}

			return null;
        }

        public AssetTextureAnimData GetAssetTextureAnimData(int ID)
		{
			if (ID < 0 || ID >= Constants.MAX_TABLE) {
				return null;
			}

			int index = m_textureAnimIDToIndexTable[ID];

			if (index > -1) {
				return m_textureAnimData[index];
			}

			return null;
        }

        public AssetSoundData GetAssetSoundData(int ID)
		{
			if (ID < 0 || ID >= Constants.MAX_TABLE) {
				return null;
			}

			int index = m_soundIDToIndexTable[ID];

			if (index > -1) {
				return m_soundData[index];
			}

			return null;
        }
        
        /// <summary>
        /// A negative ID is logged. An ID of MAX_TABLE or above returns null silently through
        /// GetAssetTextureData.
        /// </summary>
        public DataTexture GetTexture(int ID)
		{
			// Validate
			if (ID < 0) {
				OEUtils.Log("AssetLoader: ID invalid!");
				return null;
			}

			// Get data
			AssetTextureData pData = GetAssetTextureData(ID);

			if (pData != null) {
				return pData.pTexture;
			}

			return null;
        }

        public DataTextureAnim GetTextureAnim(int ID)
		{
			// Validate
			if (ID < 0) {
				OEUtils.Log("AssetLoader: ID invalid!");
				return null;
			}

			// Get data
			AssetTextureAnimData pData = GetAssetTextureAnimData(ID);

			if (pData != null) {
				return pData.pTextureAnim;
			}

			return null;
        }

        public DataSound GetSound(int ID)
		{
			// Validate
			if (ID < 0) {
				OEUtils.Log("AssetLoader: ID invalid!");
				return null;
			}

			// Get data
			AssetSoundData pData = GetAssetSoundData(ID);

			if (pData != null) {
				return pData.pSound;
			}

			return null;
        }
        
        /// <summary>
        /// Applies auto regions once per texture entry. Whenever setAutoRegion is set and the
        /// define and texture exist, the flag is cleared, even when a region count is zero and
        /// SetAutoRegions is not called, so the entry is not checked again.
        /// </summary>
        public void Update(float TElapse)
		{
			// Textures
			for (int i = 0; i < m_textureData.Count; i++) {
				if (m_textureData[i] != null) {
					if (m_textureData[i].setAutoRegion && m_textureData[i].pDefine != null && m_textureData[i].pTexture != null) {
						// Set the texture regions
						if (m_textureData[i].pDefine.regXCount > 0 && m_textureData[i].pDefine.regYCount > 0) {
							m_textureData[i].pTexture.SetAutoRegions(
								m_textureData[i].pDefine.regXCount, m_textureData[i].pDefine.regYCount);
						}

						m_textureData[i].setAutoRegion = false;
					}
				}
			}
		}
        
        /// <summary>
        /// Both event helpers report through the global game manager, so it must exist before any
        /// asset is created.
        /// </summary>
        protected void OnAssetLoaded()
		{
			Globals.g_pGameManager.AssetLoaderEvent(EVENT_ASSET_LOADED);
        }
        
        protected void OnAllAssetsLoaded()
		{
			Globals.g_pGameManager.AssetLoaderEvent(EVENT_ALL_ASSETS_LOADED);
        }
        
        /// <summary>
        /// An ID already mapped to an entry reuses that entry, so a repeated ID reloads into the
        /// same slot instead of adding one. An out-of-range ID returns null before the list or
        /// table changes. Example: ID 5 on an empty list is added at index 0, and slot 5 is set to
        /// 0. A null pTexture after Create is what callers count as a failed load.
        /// </summary>
        protected DataTexture CreateTexture(int groupIndex, AssetTextureDefine pDefine)
		{
			// Add data - or get existing
			AssetTextureData pData = GetAssetTextureData(pDefine.ID);
			if (pData == null) {
				if (pDefine.ID < 0 || pDefine.ID >= Constants.MAX_TABLE) {
					OEUtils.Log("AssetLoader: ID %d is invalid. Cannot create texture data!", pDefine.ID);
					return null;
				}

				int index = m_textureData.Count;
				pData = new AssetTextureData();

				m_textureData.Add(pData);
				m_textureIDToIndexTable[pDefine.ID] = index;
			}
    
			// Load the texture
			pData.Create(groupIndex, pDefine);

			OEUtils.Log("Created texture " + pDefine.name + "." + pDefine.ext);

			return pData.pTexture;
        }
        
        /// <summary>
        /// Follows the same slot rules as CreateTexture: existing IDs are reused, and out-of-range
        /// IDs return null without touching the list.
        /// </summary>
        protected DataTextureAnim CreateTextureAnim(int groupIndex, AssetTextureAnimDefine pDefine)
		{
			// Add data - or get existing
			AssetTextureAnimData pData = GetAssetTextureAnimData(pDefine.ID);
			if (pData == null) {
				if (pDefine.ID < 0 || pDefine.ID >= Constants.MAX_TABLE) {
					OEUtils.Log("AssetLoader: ID %d is invalid. Cannot create texture anim data!", pDefine.ID);
					return null;
				}

				int index = m_textureAnimData.Count;
				pData = new AssetTextureAnimData();

				m_textureAnimData.Add(pData);
				m_textureAnimIDToIndexTable[pDefine.ID] = index;
			}

			pData.Create(groupIndex, pDefine);

			OEUtils.Log("Created texture anim");

			return pData.pTextureAnim;
        }

        /// <summary>
        /// Follows the same slot rules as CreateTexture, returning pData.pSound, which callers
        /// treat as failed when null.
        /// </summary>
        protected DataSound CreateSound(int groupIndex, AssetSoundDefine pDefine)
		{
			// Add data - or get existing
			AssetSoundData pData = GetAssetSoundData(pDefine.ID);
			if (pData == null) {
				if (pDefine.ID < 0 || pDefine.ID >= Constants.MAX_TABLE) {
					OEUtils.Log("AssetLoader: ID %d is invalid. Cannot create sound data!", pDefine.ID);
					return null;
				}

				int index = m_soundData.Count;
				pData = new AssetSoundData();

				m_soundData.Add(pData);
				m_soundIDToIndexTable[pDefine.ID] = index;
			}

			// Load the sound
			pData.Create(groupIndex, pDefine);

			OEUtils.Log("Created sound " + pDefine.name + "." + pDefine.ext);

			return pData.pSound;
        }

        /// <summary>
        /// Ungrouped defines (-1) always load. An empty loadGroupIndex lets every group load.
        /// Otherwise the group must be listed. Example: with {2, 4} listed, group 4 loads and group
        /// 3 is dropped.
        /// </summary>
        protected bool CanLoadGroup(int groupIndex)
		{
			if (groupIndex == -1) {
				return true;
			}

			if (m_settings.loadGroupIndex.Count == 0) {
				return true;
			}

			for (int i = 0; i < m_settings.loadGroupIndex.Count; i++) {
				if (groupIndex == m_settings.loadGroupIndex[i]) {
					return true;
				}
			}

			return false;
        }
}
}

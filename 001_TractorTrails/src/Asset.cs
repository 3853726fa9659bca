/*
 * Wraps one AssetLoader and registers itself in Globals.g_pAsset, so other code reaches loading
 * and lookup through that global. Each Load method builds an AssetLoaderSettings holding a single
 * AssetDefines.Group index and hands it, with an XML asset name, to the loader. Each Unload method
 * builds the same kind of settings and passes it to Unload. The getters cast enum ids to int and
 * forward them to the loader. Dispose nulls the loader, so every Load, Unload and Get method other
 * than GetAssetLoader would throw a NullReferenceException if it ran afterwards.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using GarnoLio;

namespace TractorTrails
{
	public class Asset
	{
		protected AssetLoader					m_pAssetLoader;

		public Asset()
		{
			// The global points at the newest instance, so constructing a second Asset replaces
			// the first in Globals.
			Globals.g_pAsset = this;
			m_pAssetLoader = new AssetLoader();
		}
		
		public void Dispose()
		{
			// The null check stops a second Dispose from touching the loader again, while the
			// global is still cleared on every call.
			if(m_pAssetLoader != null)
			{
				m_pAssetLoader.Dispose();
				m_pAssetLoader = null;	
			}
			
			Globals.g_pAsset = null;
		}
		
		public void LoadSplash()
		{
			AssetLoaderSettings settings = new AssetLoaderSettings();
			settings.AddLoadGroupIndex((int)AssetDefines.Group.Splash);
			
			// This is the only Load method that calls Reset; all the others call LoadFromXML
			// without it.
			m_pAssetLoader.Reset();
			m_pAssetLoader.LoadFromXML("Asset_Splash","xml", settings);
		}
		
		public void LoadLoading() 
		{
			AssetLoaderSettings settings = new AssetLoaderSettings();
			settings.AddLoadGroupIndex((int)AssetDefines.Group.Loading);
			
			// Like LoadSplash, and unlike the group loaders below, this load has no LoadCount call
			// before LoadFromXML.
			m_pAssetLoader.LoadFromXML("Asset_Loading","xml", settings);
		}
		
		public void LoadCommon()
		{
			// Load the Common group
			AssetLoaderSettings settings = new AssetLoaderSettings();
			settings.AddLoadGroupIndex((int)AssetDefines.Group.Common);
			
			// LoadCount gets the same name and settings as the LoadFromXML call after it, and each
			// group loader runs it first.
			m_pAssetLoader.LoadCount("Asset_Common","xml", settings);
			
			m_pAssetLoader.LoadFromXML("Asset_Common", "xml", settings);
		}

		public void LoadFrontend()
		{
			// Load the Frontend group
			AssetLoaderSettings settings = new AssetLoaderSettings();
			settings.AddLoadGroupIndex((int)AssetDefines.Group.Frontend);
			
			m_pAssetLoader.LoadCount("Asset_Frontend","xml", settings);
			
			m_pAssetLoader.LoadFromXML("Asset_Frontend", "xml", settings);
		}
		
		public void LoadLevel()
		{
			// Load the Level group
			AssetLoaderSettings settings = new AssetLoaderSettings();
			settings.AddLoadGroupIndex((int)AssetDefines.Group.Level);

			m_pAssetLoader.LoadCount("Asset_Level","xml", settings);
			
			m_pAssetLoader.LoadFromXML("Asset_Level", "xml", settings);
		}
		
		public void LoadLevelTruck()
		{
			// Load the Level group
			AssetLoaderSettings settings = new AssetLoaderSettings();
			// Truck assets carry the Level group index, the same index UnloadLevel passes to
			// Unload, alongside the assets from LoadLevel.
			settings.AddLoadGroupIndex((int)AssetDefines.Group.Level);

			m_pAssetLoader.LoadCount("Asset_LevelTruck","xml", settings);
			
			m_pAssetLoader.LoadFromXML("Asset_LevelTruck", "xml", settings);
		}
		
		public void LoadLevelHotRod()
		{
			// Load the Level group
			AssetLoaderSettings settings = new AssetLoaderSettings();
			settings.AddLoadGroupIndex((int)AssetDefines.Group.Level);

			m_pAssetLoader.LoadCount("Asset_LevelHotRod","xml", settings);
			
			m_pAssetLoader.LoadFromXML("Asset_LevelHotRod", "xml", settings);
		}
		
		public void LoadLevelSounds()
		{
			// Load the Level group
			AssetLoaderSettings settings = new AssetLoaderSettings();
			settings.AddLoadGroupIndex((int)AssetDefines.Group.Level);

			m_pAssetLoader.LoadCount("Asset_LevelSounds","xml", settings);
			
			m_pAssetLoader.LoadFromXML("Asset_LevelSounds", "xml", settings);			
		}
		
		public void LoadLevelSuffix(String pSuffix)
		{
			// Load the Level group
			AssetLoaderSettings settings = new AssetLoaderSettings();
			settings.AddLoadGroupIndex((int)AssetDefines.Group.Level);

			String myPath = new string(new char[256]);
			// The file name is the suffix appended to a fixed prefix, so "Snow" gives
			// "Asset_Level_Snow"; a null suffix formats as empty and gives "Asset_Level_".
			myPath = String.Format("Asset_Level_{0}",pSuffix);
			
			m_pAssetLoader.LoadCount(myPath,"xml", settings);
			
			m_pAssetLoader.LoadFromXML(myPath, "xml", settings);
			
		}
		
		public void LoadLevelSoundsSuffix(String pSuffix)
		{
			// Load the Level group
			AssetLoaderSettings settings = new AssetLoaderSettings();
			settings.AddLoadGroupIndex((int)AssetDefines.Group.Level);

			String myPath = new string(new char[256]);
			// Uses the same scheme with the sounds prefix, so "Snow" gives
			// "Asset_LevelSounds_Snow".
			myPath = String.Format("Asset_LevelSounds_{0}",pSuffix);
			
			m_pAssetLoader.LoadCount(myPath,"xml", settings);
			
			m_pAssetLoader.LoadFromXML(myPath, "xml", settings);			
		}
		
		
		
		public void UnloadAll()
		{
			m_pAssetLoader.UnloadAll();
		}

		public void UnloadSplash()
		{
			AssetLoaderSettings settings = new AssetLoaderSettings();
			settings.AddLoadGroupIndex((int)AssetDefines.Group.Splash);
			
			// Only the Splash group index is set, so assets loaded under any other group are not
			// part of this request.
			m_pAssetLoader.Unload(settings);
		}
		
		public void UnloadFrontend()
		{
			AssetLoaderSettings settings = new AssetLoaderSettings();
			settings.AddLoadGroupIndex((int)AssetDefines.Group.Frontend);
			
			m_pAssetLoader.Unload(settings);
		}
		
		public void UnloadLevel()
		{
			AssetLoaderSettings settings = new AssetLoaderSettings();
			settings.AddLoadGroupIndex((int)AssetDefines.Group.Level);
			
			m_pAssetLoader.Unload(settings);
		}
		
		public DataTexture GetTexture(int textureIndex)
		{
			return m_pAssetLoader.GetTexture(textureIndex);
		}

		/// <summary>
		/// The cast assumes AssetDefines.Texture values match the loader's texture indices; an
		/// alias such as TruckChick returns the same texture as Truck.
		/// </summary>
		public DataTexture GetTexture(AssetDefines.Texture textureIndex)
		{
			return GetTexture((int)textureIndex);
		}


		public DataTexture GetTextureWithState(int textureIndex, int state)
		{
			DataTexture myTex = m_pAssetLoader.GetTexture(textureIndex);
			if(myTex != null)
			{
				return myTex;
			}

			return null;
		}
		
		/// <summary>
		/// Get a UV animation from the data
		/// </summary>
		public DataTextureAnim GetTextureAnim(int animIndex)
		{
			return m_pAssetLoader.GetTextureAnim(animIndex);
		}

		/// <summary>
		/// Get a UV animation from the data
		/// </summary>
		public DataTextureAnim GetTextureAnim(AssetDefines.TextureAnim animIndex)
		{
			return GetTextureAnim((int)animIndex);
		}


		/// <summary>
		/// Get a DataSound from the given index
		/// </summary>
		public DataSound GetSound(int soundIndex)
		{
			return m_pAssetLoader.GetSound(soundIndex);
		}

		/// <summary>
		/// Get a DataSound from the given index
		/// </summary>
		public DataSound GetSound(AssetDefines.Sound soundIndex)
		{
			return GetSound((int)soundIndex);
		}

		/// <summary>
		/// Get the AssetLoader (to load or unload)
		/// </summary>
		public AssetLoader GetAssetLoader()
		{
			// Returns null once Dispose has run.
			return m_pAssetLoader;
		}

		}	// Class Asset
}	// Namespace TractorTrails

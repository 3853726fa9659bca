/**
 * Class: AssetLoaderSettings
 * Loading settings for an asset used by the asset loader.
 */

using System.Collections.Generic;
using GarnoLio;

namespace TractorTrails
{
	/// <summary>
	/// Per-asset loading options. When both force flags are false, the asset's load groups decide
	/// between async and main-thread loading.
	/// </summary>
	public class AssetLoaderSettings
	{
		//If true, forces the asset loader to set loading processing
		//to asynchronous mode (need asynchronous background file
		//I/O thread.
		//If false, does not force the asset loading system to
		//set asynchronous processing, default to the load groups.
		public bool forceAsync;

		//If true, forces the asset loader to disable asynchronous
		//file I/O and all processing is done on the main thread.
		//If false, does not do anything, the system defaults to the
		//load groups
		public bool forceNonAsync;

		//An vector of load groups that this asset will be globally
		//accepted into for loading procedures.
		public List<int> loadGroupIndex = new List<int>();

		public AssetLoaderSettings()
		{
			this.Init();
		}

		/*
		 * Function: Init
		 * Initializes to defaults
		 */
		public void Init()
		{
			// Clearing the list makes a reused instance drop earlier group memberships instead of
			// adding to them.
			this.loadGroupIndex.Clear();
			this.forceAsync = false;
			this.forceNonAsync = false;
		}

		/*
		 * Function: AddLoadGroupIndex
		 * Adds the load group index into itself as a member load
		 * group. 
		 */
		public void AddLoadGroupIndex(int groupIndex)
		{
			// Duplicates are not filtered, so adding an index twice lists that group twice.
			this.loadGroupIndex.Add(groupIndex);
		}
	}
}

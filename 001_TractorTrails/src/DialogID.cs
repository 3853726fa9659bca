/*
 * Dialog identifiers, with None at zero as the default for an unset value.
 */
namespace TractorTrails
{
	public enum DialogID
	{
		None = 0,
		
		Shop = 1,
		ItemSlot = 2,
		
		IAPCheck = 3,
		IAPSuccessful = 4,
		IAPError = 5,
		UnlockAllLevels = 6,
		
		LaunchStore = 7,
		LaunchBrowserTwitter = 8,
		LaunchBrowserFacebook = 9,
		/// <summary>
		/// These two sit out of order; values 25 to 30 are unused, and Max, 64, is above the
		/// highest value 50, so it bounds rather than counts.
		/// </summary>
		LaunchBrowserTelrebex = 36,
		ResetGame = 37,
				
		
		SwipeDrag = 10,
		DirectionMove = 11,
		PickupCoins = 12,
		GoToShop = 13,
		
		Pond = 14,
		Road = 15,
		Mud = 16,
		Rock = 17,
		
		ScarecrowHit = 18,
		ScarecrowStuck = 19,
		
		GoToPack2Unlock = 20,
		GoToPack3Unlock = 21,
		GoToPack4Unlock = 22,
		GoToPack5Unlock = 23,
		GoToPack6Unlock = 24,	

		CloudNoFile = 31,
		
		Raft = 32,
		
		Wagon = 33,
		
		PickupStars = 34,
		
		CloudMerged = 35,		
		
		EnableCloud = 38,
		LaunchGCApp = 39,
		
		IAPErrorConnection = 40,
		IAPErrorRetrieval = 41,
		IAPErrorNoProduct = 42,
		IAPErrorNoStore = 43,
		IAPErrorIAPDisabled = 44,
		
		CloudError = 45,
		CloudCheck = 46,
		
		AppRater = 47,
		
		CloudConfigureError = 48,
		
		UnlockAllLevelsAndroid = 49,
		AskToQuit = 50,
		
		Max = 64,
	}
}

using GarnoLio;
using Sce.PlayStation.StandIn;

namespace TractorTrails.Tests
{
	// Starts the game as AppMain.Main does, and runs frames of it from an input script
	public static class GameBoot
	{
		public static GameManager Start()
		{
			OEConfig oEConfig = new OEConfig();
			oEConfig.screenScaleFactor = 1.0f;
			oEConfig.offScreenBufferWidth = -1;
			oEConfig.offScreenBufferHeight = -1;
			oEConfig.depthBufferWidth = -1;
			oEConfig.depthBufferHeight = -1;
			oEConfig.gameObjectsNumLayers = 1;
			oEConfig.gameObjectsNumPerLayer = 1;
			oEConfig.uiObjectsNumLayers = 16;
			// AppMain's statics are replaced on every call, so each Start begins with a new engine
			// and a new game.
			AppMain.m_pEngine = new MelbeTorPSS(oEConfig);
			AppMain.m_pSocialDefines = new SocialDefines();
			AppMain.m_pSocial = new Social();
			AppMain.m_pSocial.SetAchievementInfoList(AppMain.m_pSocialDefines.list, 33);
			AppMain.m_pSystem = new System();
			AppMain.m_pGameManager = new GameManager();
			AppMain.m_pGameManager.SetSocial(AppMain.m_pSocial);
			AppMain.m_pGameManager.SetSystem(AppMain.m_pSystem);
			AppMain.m_pGameManager.LoadAssetSplash();
			return AppMain.m_pGameManager;
		}

		// Runs frames until the script's last line, "<frame> quit"
		public static void Run(string script)
		{
			InputScript.LoadText(script);
			// Frame numbers in each script count from that script's own start, which is why tests
			// can begin again at frame 1.
			AppMain.m_pEngine.PSS_MainLoop();
		}
	}
}

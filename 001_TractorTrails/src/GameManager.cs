/*
 * Runs the game's top-level flow and holds the player's saved progress. The engine calls Update
 * once per frame. Update advances a GameState machine through splash, asset loading, frontend and
 * level. It uses the shared Fader's opaque and transparent states to decide when FrontendManager
 * and LevelManager can be torn down or built behind a covered screen. Other code requests a change
 * with SetStateFrontend, SetStateLevel or GoToNextLevel, and Update then carries it out over
 * several frames. GameData is loaded from and saved to an XML file under Documents. The star,
 * part-unlock, item, coin and score queries are all computed from GameData together with the pack
 * and item tables in GameDefines. Input callbacks are forwarded to whichever manager currently
 * exists, and most of them are dropped while a fade is running.
 */
using System;
using System.IO;
using System.Xml;

using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Audio;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Environment;

using GarnoLio;

namespace TractorTrails
{
    /// <summary>
    /// Implements the engine's external-object interface, so the engine drives this class through
    /// the Update, UIDraw, touch and gamepad overrides below. Other code reaches the single
    /// instance through Globals.g_pGameManager, which the constructor sets and Dispose clears.
    /// </summary>
    public class GameManager : GarnoLio.IExternalObject
    {
        /// <summary>
        /// Steps of the Update state machine. Several steps only advance once the fader reports
        /// opaque, or once the asset loader finishes processing. A state can therefore persist for
        /// many frames, and code that sets m_state directly must leave the fader in a state that
        /// lets the next step proceed.
        /// </summary>
        public enum GameState
        {
            None,
            /// <summary>
            /// Initial state after Reset. Update stays here for at least five frames and until the
            /// asset loader reports its cached load processed. Only then does it queue the common
            /// and frontend assets.
            /// </summary>
            CreateSplash,
            
            /// <summary>
            /// Polls the loader for the common and frontend assets. Once they are done it loads the
            /// save file, builds the language tables and the common sound manager, then moves to
            /// CreateFrontend.
            /// </summary>
            LoadingCommonFrontendAssets,
            /// <summary>
            /// Entered from SetStateFrontend. Waits until the fader has stopped fading to opaque,
            /// then releases level objects and queues the frontend assets.
            /// </summary>
            LoadingFrontendAssets,
            CreateFrontend,
            Frontend,
            /// <summary>
            /// Entered from SetStateLevel. Waits for an opaque screen before disposing the frontend
            /// and unloading its assets.
            /// </summary>
            FrontendFadeToCreateLevel,
            
            /// <summary>
            /// Queues level assets (FrontendToLevel) or just drops the old LevelManager
            /// (LevelToLevel). Update does this in a single frame.
            /// </summary>
            LoadLevelAssets,
            /// <summary>
            /// Polls the loader until the queued level assets are processed.
            /// </summary>
            LoadingLevelAssets,
            CreateLevel,
            Level,
            
            /// <summary>
            /// Set by ToggleHD. Once the screen is opaque the frontend is disposed and rebuilt
            /// through CreateFrontend.
            /// </summary>
            ResetFrontend,
        };
        
        /// <summary>
        /// Records which way the current transition is going. The LoadLevelAssets, CreateLevel and
        /// Level branches of Update pick their behaviour by testing for FrontendToLevel or
        /// LevelToLevel. SetStateFrontend sets LevelToFrontend or Unspecified.
        /// </summary>
        public enum GameTransitionType
        {
            Unspecified,
            FrontendToLevel,
            LevelToFrontend,
            LevelToLevel,
        };

        // Members
        protected GameState m_state;
        
        /// <summary>
        /// Asset container created once in the constructor. Destroy leaves it alone; only Dispose
        /// releases it, so it survives every state change.
        /// </summary>
        protected Asset m_pAsset;
        
        /// <summary>
        /// Persistent player progress. Load and LoadGameData fill it and Save writes it out. Most
        /// progress queries below read and modify it in place.
        /// </summary>
        protected GameData m_gameData = new GameData();
        /// <summary>
        /// Passed to FrontendManager.Create. SetStateFrontend replaces it when given a non-null
        /// config.
        /// </summary>
        protected FrontendConfig m_frontendConfig = new FrontendConfig();
        /// <summary>
        /// Describes the level being entered. SetStateLevel replaces the reference, and
        /// LevelManager.Create, the next-level helpers and GetPackModeType read it.
        /// </summary>
        protected LevelConfig m_levelConfig = new LevelConfig();

        /// <summary>
        /// Services injected through the setters after construction. They stay null until set, and
        /// every use in this class null-checks them. Destroy does not dispose them, except
        /// m_pDataMLT, which this class creates itself.
        /// </summary>
        protected Social m_pSocial;
        protected System m_pSystem;
        protected DialogManager m_pDialogManager;
        protected LogisticManager m_pLogisticManager;
        protected IAPManager m_pIAPManager;
        /// <summary>
        /// Language text tables. Created in LoadingCommonFrontendAssets only while null, and
        /// disposed again by LoadAssetCommon so that the next common load rebuilds them.
        /// </summary>
        protected DataMLT m_pDataMLT;
        /// <summary>
        /// Full-screen transition overlay. Its opaque, transparent and fading states gate most
        /// state changes and all gated input.
        /// </summary>
        protected Fader m_pFader;
        protected MessageScreen m_pMessageScreen;

        /// <summary>
        /// In the transitions in Update, the existing manager is disposed before the other one is
        /// created. Input is forwarded to whichever of the two is non-null.
        /// </summary>
        protected FrontendManager m_pFrontendManager;
        protected LevelManager m_pLevelManager;
        
        /// <summary>
        /// Chosen by SetStateLevel or SetStateFrontend, and read by the level-loading and
        /// level-reveal branches of Update.
        /// </summary>
        protected GameTransitionType m_transitionType;
        /// <summary>
        /// When true, Update calls Save on the first frame the fader is opaque, so the save happens
        /// behind a fully covered screen. The flag is cleared first, so the save runs only once.
        /// </summary>
        protected bool m_saveOnTransition;
        /// <summary>
        /// Set by SetLoadInFrontend. Update then calls Load the first time the frontend's fader is
        /// transparent. Load itself clears the flag as well.
        /// </summary>
        protected bool m_loadInFrontend;
        protected bool m_pauseForFullscreenAd;
        /// <summary>
        /// Guard so the frontend or in-game track is started only once. It is cleared wherever
        /// music is stopped, which lets the next state start its own track.
        /// </summary>
        protected bool m_musicPlayed;
        
        protected CommonSoundManager m_pCommonSoundManager;
        protected LevelSoundManager m_pLevelSoundManager;
        
        protected GameObjectSprite m_pSplashScreen;
        /// <summary>
        /// Frames spent in CreateSplash. The state waits until this reaches 5.
        /// </summary>
        protected int m_splashUpdateCount;
        
        protected DebugInformation m_pDebugInformation;
        
        protected GameObjectText m_pFPSText;
        /// <summary>
        /// Loading progress widgets spawned by LoadAssetSplash on the above-fade UI layer, so they
        /// stay visible while the fader covers the screen. Their alpha is toggled by the state
        /// machine, and AssetLoaderEvent updates the percentage text.
        /// </summary>
        protected GameObjectSprite m_pLoadSprite;
        protected GameObjectText m_pLoadText;
        protected float m_loadTick;
        protected OEVector3 m_loadSpriteFrom = new OEVector3();
        protected OEVector3 m_loadSpriteTo = new OEVector3();
        protected float m_loadSpriteMoveTime;
        protected float m_loadSpriteMoveTimeMax;
        protected bool m_loadSpriteCanMove;
        
        /// <summary>
        /// Updated every frame, and reset with ResetForLoad just before each LevelManager is
        /// created.
        /// </summary>
        protected TileTextureList m_tileTextureList = new TileTextureList();
        
        /// <summary>
        /// Countdowns in seconds. When one crosses zero in Update, the matching UI fade sound is
        /// played once. A value of 0 means no sound is pending.
        /// </summary>
        protected float m_fadeInSoundDelay;
        protected float m_fadeOutSoundDelay;
        
        protected bool m_IAPProductUpdated;
        protected double m_IAPProductUpdateTime;
        
        
        // Methods
        public GameManager()
        {
            // Set before anything else so that objects created during registration or Reset can
            // already reach this instance through Globals.
            Globals.g_pGameManager = this;
            
            // Registers for per-frame updates and for UI drawing on three layers. The engine will
            // then call UIDraw once per registered layer with that layer's id.
            MelbeTor.Engine.RegisterExternalUpdateObject(this);
            MelbeTor.Engine.RegisterExternalDrawUIObject(this, GameDefines.LAYER_UI_DIALOG_FRAMES);
            MelbeTor.Engine.RegisterExternalDrawUIObject(this, GameDefines.LAYER_UI_SOCIAL_FRAMES);
            MelbeTor.Engine.RegisterExternalDrawUIObject(this, GameDefines.LAYER_UI_ABOVE_FADE);
            // Touch and gamepad events arrive through the overrides below after this registration.
            MelbeTor.Engine.RegisterExternalTouchHandler(this);

            // Create the asset as it'll never change
            m_pAsset = new Asset();
            
            // these are assigned after GameManager is added
            m_pSocial = null;
            m_pSystem = null;
            m_pLogisticManager = null;
            m_pIAPManager = null;
            m_pDataMLT = null;
            
            // reset everything
            Reset();
        }
       
        /// <summary>
        /// Full teardown. Destroy first releases the spawned engine objects and managers. Then the
        /// shared vertex buffer, quad and asset container are released. Finally the object is
        /// removed from the engine and the global reference is cleared.
        /// </summary>
        public void Dispose()
        {
            Destroy();

            if (Globals.g_pVertBuffer != null)
            {
                Globals.g_pVertBuffer.Dispose();
                Globals.g_pVertBuffer = null;
            }

            if (Globals.g_gfxQuad != null)
            {
                Globals.g_gfxQuad.Dispose();
                Globals.g_gfxQuad = null;
            }

            // m_pAsset is released here rather than in Destroy, because Destroy leaves it in place
            // for reuse.
            if (m_pAsset != null)
            {
                m_pAsset.Dispose();
                m_pAsset = null;
            }

            // Update was registered once and UI drawing three times, so the UI deregistration call
            // is made three times to match.
            MelbeTor.Engine.DeRegisterExternalUpdateObject(this);
            MelbeTor.Engine.DeRegisterExternalDrawUIObject(this);
            MelbeTor.Engine.DeRegisterExternalDrawUIObject(this);
            MelbeTor.Engine.DeRegisterExternalDrawUIObject(this);
            MelbeTor.Engine.DeRegisterExternalTouchHandler(null);
            // Cleared last, so code running during the disposals above can still reach the manager
            // through Globals.
            Globals.g_pGameManager = null;
        }
        
        /// <summary>
        /// Returns every per-run field to its starting value and puts the state machine back at
        /// CreateSplash. It builds a new DialogManager, Fader and a MessageScreen sized to the full
        /// screen. It does not touch m_pAsset, m_tileTextureList or the injected services.
        /// </summary>
        public void Reset()
        {
            OEConfig config = MelbeTor.Config;
            
            // The first Update after a reset will begin the splash wait again from a count of
            // zero.
            m_state = GameState.CreateSplash;
            
            m_frontendConfig.Init();
            m_pDialogManager = new DialogManager();
            
            m_gameData.Init();

            // Update, the transitions and the touch gates below all assume the fader exists from
            // here on.
            m_pFader = new Fader();
            m_pMessageScreen = new MessageScreen();
            m_pMessageScreen.SetDimension(config.screenWidth, config.screenHeight);
            m_pMessageScreen.Create();
            
            // No manager exists until CreateFrontend or CreateLevel builds one.
            m_pFrontendManager = null;
            m_pLevelManager = null;

            m_transitionType = GameTransitionType.Unspecified;
            m_saveOnTransition = false;
            m_loadInFrontend = false;
            m_pauseForFullscreenAd = false;
            m_musicPlayed = false;
            
            m_pCommonSoundManager = null;
            m_pLevelSoundManager = null;
            
            m_pSplashScreen = null;
            m_splashUpdateCount = 0;
            
            m_pDebugInformation = null;

            m_pFPSText = null;
            m_pLoadSprite = null;
            m_pLoadText = null;
            m_loadTick = 0.0f;
            m_loadSpriteFrom.Set(0.0f, 0.0f, 0.0f);
            m_loadSpriteTo.Set(0.0f, 0.0f, 0.0f);
            m_loadSpriteMoveTime = 0.0f;
            m_loadSpriteMoveTimeMax = 20.0f;
            m_loadSpriteCanMove = false;
            
            m_fadeInSoundDelay = 0.0f;
            m_fadeOutSoundDelay = 0.0f;
            
            m_IAPProductUpdated = false;
            m_IAPProductUpdateTime = 0.0f;
        }
        
        /// <summary>
        /// Releases everything this class spawned or owns apart from m_pAsset. Each block checks
        /// for null and nulls the field afterwards, so calling Destroy twice does nothing the
        /// second time.
        /// </summary>
        public void Destroy()
        {
            if (m_pFPSText != null)
            {
                MelbeTor.Engine.ObjectDestroy(m_pFPSText);
                m_pFPSText = null;
            }
            
            if (m_pLoadSprite != null)
            {
                MelbeTor.Engine.ObjectDestroy(m_pLoadSprite);
                m_pLoadSprite = null;
            }

            if (m_pLoadText != null)
            {
                MelbeTor.Engine.ObjectDestroy(m_pLoadText);
                m_pLoadText = null;
            }

            if (m_pFader != null)
            {
                m_pFader.Dispose();
                m_pFader = null;
            }
            
            if (m_pMessageScreen != null)
            {
                m_pMessageScreen.Dispose();
                m_pMessageScreen = null;
            }
            
            if (m_pFrontendManager != null)
            {
                m_pFrontendManager.Dispose();
                m_pFrontendManager = null;
            }
            
            if (m_pLevelManager != null)
            {
                m_pLevelManager.Dispose();
                m_pLevelManager = null;
            }
            
            if (m_pDialogManager != null)
            {
                m_pDialogManager.Dispose();
                m_pDialogManager = null;
            }
            
            // Sound managers are created lazily by the loading states, so they may legitimately be
            // null here.
            if (m_pCommonSoundManager != null)
            {
                m_pCommonSoundManager.Dispose();
                m_pCommonSoundManager = null;
            }
            
            if (m_pLevelSoundManager != null)
            {
                m_pLevelSoundManager.Dispose();
                m_pLevelSoundManager = null;
            }

            if (m_pDebugInformation != null)
            {
                m_pDebugInformation.Dispose();
                m_pDebugInformation = null;
            }

            // Only the language tables are disposed among the service fields. Social, System,
            // LogisticManager and IAPManager belong to whoever injected them.
            if (m_pDataMLT != null)
            {
                m_pDataMLT.Dispose();
                m_pDataMLT = null;
            }
        }
        
        /// <summary>
        /// Per-frame driver. It first pumps the asset loader, tile textures, IAP manager, the
        /// pending save, debug FPS and dialogs. Then it advances the state machine by at most one
        /// transition branch. Then it runs the continuous logic of the Frontend or Level state,
        /// which can already apply to a state set earlier in the same frame. Finally it updates
        /// Social and the message screen and ticks the delayed fade sounds.
        /// </summary>
        public override void Update(float TElapse)
        {
            if (m_pAsset != null) 
            {
                // The loader is pumped before the state machine, so the completion checks below
                // see this frame's progress.
                m_pAsset.GetAssetLoader().Update(TElapse);
            }
            
            m_tileTextureList.Update(TElapse);
            
            if (m_pIAPManager != null)
            {
                m_pIAPManager.Update(TElapse);
            }
            
            m_IAPProductUpdateTime += TElapse;
            
            // This is the point where a save requested by SetSaveOnTransition is performed.
            // SetStateFrontend and SetStateLevel start a fade to opaque, and the save waits for
            // that fade to finish covering the screen.
            if (m_pFader != null && m_pFader.IsOpaque() && m_saveOnTransition)
            {
                m_saveOnTransition = false;
                Save();
            }

            if (m_pDebugInformation != null)
            {
                m_pDebugInformation.Update(TElapse);
            
                if (m_pFPSText != null)
                {
                    // The FPS value is printed with two decimals, for example 59.94.
                    String fpsS = new String('\0', 32);
                    fpsS = String.Format("{0:f2}", m_pDebugInformation.GetFPS());
                    m_pFPSText.SetText(fpsS);
                }
            }            
            
            if (m_pDialogManager != null)
            {
                m_pDialogManager.Update(TElapse);
            }

            // Splash gate. With the count starting at 0, the test below first passes on the sixth
            // call. Even then it proceeds only when ProcessLoadFromCached returns true. The
            // counter keeps increasing while the state waits.
            if (m_state == GameState.CreateSplash)
            {
                OEUtils.Log("CreateSplash");
                if (m_splashUpdateCount >= 5)
                {
                    OEConfig config = MelbeTor.Config;
                    AssetLoader assetLoader = Globals.g_pAsset.GetAssetLoader();
                    if (assetLoader != null && assetLoader.ProcessLoadFromCached() == true)
                    {
                        // Cached loading is enabled and the loader reset before queueing, so the
                        // common and frontend assets form one fresh batch. The next state polls
                        // that batch.
                        assetLoader.SetCanLoadFromCached(true);
                        assetLoader.Reset();
                        
                        // LoadAssetCommon also disposes any existing language tables, so the next
                        // state rebuilds them.
                        LoadAssetCommon();
                        
                        Globals.g_pAsset.LoadFrontend();

                        // Back-buffer clearing stays on while loading screens are shown.
                        // CreateFrontend turns it off again.
                        config.canClearBackBuffer = true;
                        m_state = GameState.LoadingCommonFrontendAssets;
                        OEUtils.Log("Load common frontend assets");
                    }
                }
                m_splashUpdateCount++;
            }
            else if (m_state == GameState.LoadingCommonFrontendAssets)
            {
                // Polls the batch queued in CreateSplash and does nothing until it completes.
                OEUtils.Log("Process assets");
                AssetLoader assetLoader = Globals.g_pAsset.GetAssetLoader();
                if (assetLoader != null && assetLoader.ProcessLoadFromCached() == true)
                {
                    // Cached loading is switched off once the batch is done. LoadLevelAssets
                    // switches it on again for the next batch.
                    assetLoader.SetCanLoadFromCached(false);
                    
                    // The save file is read before the frontend is built, so the first frontend
                    // screen shows the stored progress, volumes and coins.
                    LoadLastPlayerInfo();
                    
                    Load();
                    
                    // The language tables are built only once, and only when a System service has
                    // been injected. Both tables use the language chosen by
                    // GetDataMLTLanguageFromSystem.
                    if (m_pDataMLT == null)
                    {
                        m_pDataMLT = new DataMLT();
                        if (m_pSystem != null)
                        {
                            m_pDataMLT.CreateWithFile("LanguageTexts", "mlt", GetDataMLTLanguageFromSystem());
                            m_pDataMLT.CreateWithFile("LanguageTextsPS", "mlt", GetDataMLTLanguageFromSystem());
                        }
                    }
                    
                    // The common sound manager is created once and kept across later frontend and
                    // level transitions.
                    if (m_pCommonSoundManager == null)
                    {
                        m_pCommonSoundManager = new CommonSoundManager();
                    }
                    
                    OEUtils.Log("Create frontend state");
                    m_state = GameState.CreateFrontend;
                }
            }
            else if (m_state == GameState.LoadingFrontendAssets)
            {
                // Waits only while the fader is still fading to opaque. Level objects are
                // therefore released behind a covered screen, once SetStateFrontend's fade has
                // finished.
                if (m_pFader != null && !m_pFader.IsFadingToOpaque())
                {
                    if (m_pLevelSoundManager != null)
                    {
                        m_pLevelSoundManager.Dispose();
                        m_pLevelSoundManager = null;
                    }
                    
                    // Level assets are unloaded only when a LevelManager existed, that is, when
                    // returning from a level. The 0.1 s delay then schedules the UI fade-in sound.
                    if (m_pLevelManager != null)
                    {
                        m_pLevelManager.Dispose();
                        m_pLevelManager = null;
                    
                        Globals.g_pAsset.UnloadLevel();
                        m_fadeInSoundDelay = 0.1f;
                    }
                    
                    // Queues the frontend assets and moves straight to CreateFrontend in the same
                    // frame.
                    Globals.g_pAsset.LoadFrontend();
                    m_state = GameState.CreateFrontend;
                }
            }
            else if (m_state == GameState.CreateFrontend)
            {
                // Debug shortcut. Instead of building the frontend, it jumps into the level given
                // by DEBUG__START_LEVEL_INFO. Entry 0 is the pack index and entry 1 is a 1-based
                // level number, so {2, 3} loads Pack02_Level03 at levelIndex 2.
                if (GameDefines.DEBUG__START_LEVEL)
                {
                    LevelConfig levelConfig = new LevelConfig();
                    levelConfig.packIndex = GameDefines.DEBUG__START_LEVEL_INFO[0];
                    levelConfig.levelIndex = GameDefines.DEBUG__START_LEVEL_INFO[1] - 1;
                    string path;
                    GetLevelPath(levelConfig.packIndex, levelConfig.levelIndex, out path);
                    levelConfig.filePath = path;
                    SetStateLevel(levelConfig);
                    return;
                }
                
                // The splash is destroyed and its assets unloaded the first time a frontend is
                // built. Later frontend builds find it already null.
                if (m_pSplashScreen != null)
                {
                    MelbeTor.Engine.ObjectDestroy(m_pSplashScreen);
                    m_pSplashScreen = null;
                
                    if (m_pAsset != null)
                    {
                        m_pAsset.UnloadSplash();
                    }
                }

                OEConfig config = MelbeTor.Config;
                // Once the frontend is drawing, the back buffer is no longer cleared each frame.
                config.canClearBackBuffer = false;
                
                if (m_pFader != null)
                {
                    // The timer starts at its one-second maximum before FadeToTransparent, so the
                    // circle reveal runs the full second. The matching fade to opaque in
                    // SetStateFrontend starts the timer at 0.
                    m_pFader.SetType(FaderType.Circle);
                    m_pFader.SetTimeMax(1.0f);
                    m_pFader.SetTime(1.0f);
                    m_pFader.FadeToTransparent();
                }
                
                // The frontend is built only while none exists. ResetFrontend disposes the old one
                // first to force a rebuild. Social is started on every build.
                if (m_pFrontendManager == null)
                {
                    m_pFrontendManager = new FrontendManager();
                    m_pFrontendManager.Create(m_frontendConfig);
                    
                    if (m_pSocial != null)
                    {
                        m_pSocial.Start();    
                    }
                }
                
                // Hides the level loading indicator, which can still be visible after a level.
                if (m_pLoadSprite != null)
                {
                    m_pLoadSprite.SetAlpha(0.0f);
                }
                if (m_pLoadText != null)
                {
                    m_pLoadText.SetAlpha(0.0f);
                }

                m_state = GameState.Frontend;
            }
            else if (m_state == GameState.ResetFrontend)
            {
                // Waits for the opaque screen started by ToggleHD, then disposes the frontend so
                // that CreateFrontend builds a new one and fades it in.
                if (m_pFader != null && m_pFader.IsOpaque())
                {
                    if (m_pFrontendManager != null)
                    {
                        m_pFrontendManager.Dispose();
                        m_pFrontendManager = null;
                    }
                    
                    m_state = GameState.CreateFrontend;
                }
            }
            else if (m_state == GameState.FrontendFadeToCreateLevel)
            {
                // Waits for SetStateLevel's fade to reach opaque, then drops the frontend and its
                // assets. LevelToLevel requests also pass through here; the frontend manager is
                // then already null.
                if (m_pFader != null && m_pFader.IsOpaque())
                {
                    if (m_pFrontendManager != null)
                    {
                        m_pFrontendManager.Dispose();
                        m_pFrontendManager = null;
                    }
                    
                    Globals.g_pAsset.UnloadFrontend();
                    OEUtils.Log("Load level assets state");
                    m_state = GameState.LoadLevelAssets;
                }
            }
            else if (m_state == GameState.LoadLevelAssets)
            {
                // Only FrontendToLevel loads assets. A LevelToLevel transition keeps the previous
                // level's assets and only replaces the LevelManager.
                if (m_transitionType == GameTransitionType.FrontendToLevel)
                {
                    if (m_pLevelManager != null)
                    {
                        m_pLevelManager.Dispose();
                        m_pLevelManager = null;
                    }
                    
                    // The old level is disposed and a collection forced before the new level
                    // assets are queued.
                    Utils.GCCollect();
                    
                    // Reset with cached loading enabled, so LoadingLevelAssets can poll this level
                    // batch on its own.
                    AssetLoader assetLoader = Globals.g_pAsset.GetAssetLoader();
                    if (assetLoader != null)
                    {
                        assetLoader.SetCanLoadFromCached(true);
                        assetLoader.Reset();
                    }

                    // Add level specific ones
                    String suffix = String.Format("{0}", GameDefines.g_gamePackList.list[m_levelConfig.packIndex].suffix);
                    // The pack's suffix selects the pack-specific textures and sounds queued after
                    // the shared level assets.
                    Globals.g_pAsset.LoadLevel();
                    Globals.g_pAsset.LoadLevelSuffix(suffix);
                    
                    // Only one vehicle set is loaded. The hot rod set needs at least one HotRod
                    // item and the hot rod option enabled in GameData.
                    if (IsHotRodUnlocked())
                    {
                        Globals.g_pAsset.LoadLevelHotRod();
                    }
                    else
                    {
                        Globals.g_pAsset.LoadLevelTruck();
                    }

                    Globals.g_pAsset.LoadLevelSounds();
                    Globals.g_pAsset.LoadLevelSoundsSuffix(suffix);
                    
                    // The loading indicator is made visible and its text restarted at 0%.
                    // AssetLoaderEvent then raises the percentage as each asset arrives.
                    if (m_pLoadSprite != null)
                    {
                        m_pLoadSprite.SetAlpha(1.0f);
                    }
                    
                    if (m_pLoadText != null)
                    {
                        if (assetLoader != null)
                        {
                            assetLoader.GetStateInfo();
                            m_pLoadText.SetText("0%");
                        }
                        
                        m_pLoadText.SetAlpha(1.0f);
                    }
                    
                    OEUtils.Log("Loading level assets state");
                    m_state = GameState.LoadingLevelAssets;
                }
                else if (m_transitionType == GameTransitionType.LevelToLevel)
                {
                    // Next-level path. The old LevelManager is disposed and the state goes
                    // straight to CreateLevel, which waits for the side-wipe fade to be opaque.
                    if (m_pLevelManager != null)
                    {
                        m_pLevelManager.Dispose();
                        m_pLevelManager = null;
                    }
                    
                    Utils.GCCollect();
                    
                    // nothing to load!
                    m_state = GameState.CreateLevel;
                }
            }
            else if (m_state == GameState.LoadingLevelAssets)
            {
                // Polls the level batch. On completion cached loading is switched off and the
                // level sound manager is created if none exists.
                AssetLoader assetLoader = Globals.g_pAsset.GetAssetLoader();
                if (assetLoader != null && assetLoader.ProcessLoadFromCached() == true)
                {
                    assetLoader.SetCanLoadFromCached(false);
                    
                    // This sound manager lives until Update's LoadingFrontendAssets branch
                    // disposes it on the way back to the frontend.
                    if (m_pLevelSoundManager == null)
                    {
                        m_pLevelSoundManager = new LevelSoundManager();
                    }
                    
                    OEUtils.Log("Create level state");
                    m_state = GameState.CreateLevel;
                }
            }
            else if (m_state == GameState.CreateLevel)
            {
                // For FrontendToLevel the screen is already opaque, because the state came through
                // FrontendFadeToCreateLevel, so the level is built at once. For LevelToLevel,
                // building waits for the fader to report opaque. In both cases the tile texture
                // list is reset just before LevelManager.Create.
                if (m_transitionType == GameTransitionType.FrontendToLevel)
                {
                    m_state = GameState.Level;
                    if (m_pLevelManager == null)
                    {
                        // Clears tile texture state from any previous level before the new level
                        // registers its textures.
                        m_tileTextureList.ResetForLoad();
                        m_pLevelManager = new LevelManager();
                        m_pLevelManager.Create(m_levelConfig);
                    }
                }
                else if (m_transitionType == GameTransitionType.LevelToLevel)
                {
                    // Example: GoToNextLevel sets CreateLevel, and SetStateLevel then picks
                    // LevelToLevel and switches to FrontendFadeToCreateLevel. The state passes
                    // through LoadLevelAssets and reaches this check on a later frame.
                    if (m_pFader != null && m_pFader.IsOpaque())
                    {
                        m_state = GameState.Level;
                        if (m_pLevelManager == null)
                        {
                            m_tileTextureList.ResetForLoad();
                            m_pLevelManager = new LevelManager();
                            m_pLevelManager.Create(m_levelConfig);
                        }
                    }
                }
            }
            
            // Continuous per-state logic. It runs after the transition branch above, so on the
            // frame a state is entered it also runs here.
            if (m_state == GameState.Frontend)
            {
                if (m_pFader != null && m_pFader.IsTransparent())
                {
                    // Starts the frontend track once the reveal has finished, at 75% of the saved
                    // music volume. m_musicPlayed stops it being restarted every frame.
                    if (m_musicPlayed == false)
                    {
                        m_musicPlayed = true;
                        MelbeTor.Engine.MusicPlay("MusicFrontend", "mp3", true);
                        MelbeTor.Engine.MusicSetVolume(m_gameData.musicVolume * 0.75f);
                    }
                    
                    // A load requested with SetLoadInFrontend is performed only after the frontend
                    // is fully visible.
                    if (m_loadInFrontend == true)
                    {
                        m_loadInFrontend = false;
                        Load();
                    }
                }
            }
            else if (m_state == GameState.Level)
            {
                // While the screen is still opaque, this waits for the world to reach PlayLevel.
                // It then prepares the level, starts the reveal matching the transition type,
                // hides the loading indicator and sets the music. While the screen is transparent,
                // it instead calls ReadyToPlay once.
                if (m_pFader != null && m_pFader.IsOpaque())
                {
                    bool levelReady = false;
                    if (m_pLevelManager != null)
                    {
                        World world = m_pLevelManager.GetWorld();
                        if (world.GetState() == WorldState.PlayLevel)
                        {
                            levelReady = true;
                        }
                    }
                    
                    // HasAllTexturesLoadedForLevel returns true unconditionally, so the world
                    // reaching PlayLevel is what releases the reveal.
                    if (HasAllTexturesLoadedForLevel() == true && levelReady == true)
                    {
                        if (m_pLevelManager != null)
                        {
                            m_pLevelManager.PrepareToPlay();
                        }
                        
                        // Coming from the frontend, the reveal is a centred 1.5 s circle and the
                        // UI fade-in sound follows 0.4 s later. Coming from another level, it is a
                        // 0.3 s wipe from the left with no sound. In both cases the consolidated
                        // texture is generated while the screen is still covered.
                        if (m_transitionType == GameTransitionType.FrontendToLevel)
                        {
                            OEConfig config = MelbeTor.Config;
                            m_pFader.SetType(FaderType.Circle);
                            m_pFader.SetCirclePosition(config.screenWidth * 0.5f, config.screenHeight * 0.5f);
                            m_pFader.SetTimeMax(1.5f);
                            m_pFader.SetTime(1.5f);
                            m_pFader.FadeToTransparent();
                            
                            if (m_pLevelManager != null)
                            {
                                m_pLevelManager.GenerateConsolidatedTexture();
                            }
                            
                            m_fadeInSoundDelay = 0.4f;
                        }
                        else if (m_transitionType == GameTransitionType.LevelToLevel)
                        {
                            m_pFader.SetType(FaderType.SideFromLeft);
                            m_pFader.SetTimeMax(0.300f);
                            m_pFader.SetTime(0.300f);
                            m_pFader.FadeToTransparent();
                            
                            if (m_pLevelManager != null)
                            {
                                m_pLevelManager.GenerateConsolidatedTexture();
                            }
                        }
                        
                        if (m_pLoadSprite != null)
                        {
                            m_pLoadSprite.SetAlpha(0.0f);
                            m_loadSpriteCanMove = false;
                        }
                        
                        if (m_pLoadText != null)
                        {
                            m_pLoadText.SetAlpha(0.0f);
                        }
                        
                        // On a LevelToLevel transition the music was only lowered to 40%, not
                        // stopped, so m_musicPlayed is still true and the track continues. Setting
                        // the volume below then restores it to the full saved volume.
                        if (m_musicPlayed == false)
                        {
                            m_musicPlayed = true;
                            MelbeTor.Engine.MusicPlay("MusicInGame", "mp3", true);
                        }
                        MelbeTor.Engine.MusicSetVolume(m_gameData.musicVolume);
                    }
                }
                else if (m_pFader != null && m_pFader.IsTransparent() && m_pLevelManager != null)
                {
                    World world = m_pLevelManager.GetWorld();
                    if (world != null && world.GetState() == WorldState.PlayLevel && m_pLevelManager.IsReadyToPlay() == false)
                    {
                        m_pLevelManager.ReadyToPlay();
                    }
                }

                // Play time accumulates on every Level frame, during the fades as well. It is
                // saved in the Stats element.
                m_gameData.timePlayed += TElapse;
            }
            
            if (m_pSocial != null)
            {
                m_pSocial.Update(TElapse);
            }
            
            if (m_pMessageScreen != null)
            {
                m_pMessageScreen.Update(TElapse);
            }
            
            // Example: m_fadeInSoundDelay of 0.4 at about 60 frames per second, with TElapse near
            // 0.0167, reaches zero on roughly the 24th frame. It is then clamped to 0 and the
            // sound plays once.
            if (m_fadeInSoundDelay > 0.0f)
            {
                m_fadeInSoundDelay -= TElapse;
                if (m_fadeInSoundDelay <= 0.0f)
                {
                    m_fadeInSoundDelay = 0.0f;
                    
                    CommonSoundManager commonSoundManager = Globals.g_pGameManager.GetCommonSoundManager();
                    if (commonSoundManager != null)
                    {
                        commonSoundManager.Play((int)CommonSoundType.UIFadeIn);
                    }                
                }
            }
            
            // Same countdown for the fade-out sound that SetStateFrontend schedules 0.1 s after
            // leaving a level.
            if (m_fadeOutSoundDelay > 0.0f)
            {
                m_fadeOutSoundDelay -= TElapse;
                if (m_fadeOutSoundDelay <= 0.0f)
                {
                    m_fadeOutSoundDelay = 0.0f;
                    
                    CommonSoundManager commonSoundManager = Globals.g_pGameManager.GetCommonSoundManager();
                    if (commonSoundManager != null)
                    {
                        commonSoundManager.Play((int)CommonSoundType.UIFadeOut);
                    }                
                }
            }
        }
        
        public override void Draw(int layer)
        {
        }
        
        /// <summary>
        /// Called once for each UI layer registered in the constructor. The layer id is passed on
        /// so the message screen can draw only what belongs to that layer.
        /// </summary>
        public override void UIDraw(int layer)
        {
            if (m_pMessageScreen != null)
            {
                m_pMessageScreen.UIDraw(layer);
            }
        }
        
        /// <summary>
        /// Touches that start during a fade are discarded. Otherwise the touch goes to both
        /// managers; whichever is null is skipped.
        /// </summary>
        public override void TouchAdded(int index, OEVector2 pPos)
        {
            if (m_pFader != null && m_pFader.IsFading() == true)
            {
                return;
            }
            
            if (m_pFrontendManager != null)
            {
                m_pFrontendManager.TouchAdded(index, pPos);
            }
            if (m_pLevelManager != null)
            {
                m_pLevelManager.TouchAdded(index, pPos);
            }
        }
        
        /// <summary>
        /// Movement is dropped during fades, like TouchAdded, so drags do not act on a screen that
        /// is being replaced.
        /// </summary>
        public override void TouchMoved(int index, OEVector2 pFrom, OEVector2 pTo)
        {
            if (m_pFader != null && m_pFader.IsFading() == true)
            {
                return;
            }
            
            if (m_pFrontendManager != null)
            {
                m_pFrontendManager.TouchMoved(index, pFrom, pTo);
            }
            if (m_pLevelManager != null)
            {
                m_pLevelManager.TouchMoved(index, pFrom, pTo);
            }
        }
        
        /// <summary>
        /// Releases are not gated by the fader. A touch that began before a fade still delivers its
        /// release to the message screen and to whichever managers exist.
        /// </summary>
        public override void TouchRemoved(int index, OEVector2 pPos)
        {
            if (m_pMessageScreen != null)
            {
                m_pMessageScreen.TouchRemoved(index, pPos);
            }
            if (m_pFrontendManager != null)
            {
                m_pFrontendManager.TouchRemoved(index, pPos);
            }
            if (m_pLevelManager != null)
            {
                m_pLevelManager.TouchRemoved(index, pPos);
            }
        }
        
        /// <summary>
        /// The message screen sees the button first, then the managers. All of them are skipped
        /// while a fade is running.
        /// </summary>
        public override void TouchBtnPressed(GameObjectSpriteBtn pBtn)
        {
            if (m_pFader != null && m_pFader.IsFading() == true)
            {
                return;
            }
            
            if (m_pMessageScreen != null)
            {
                m_pMessageScreen.TouchBtnPressed(pBtn);
            }
            if (m_pFrontendManager != null)
            {
                m_pFrontendManager.TouchBtnPressed(pBtn);
            }
            if (m_pLevelManager != null)
            {
                m_pLevelManager.TouchBtnPressed(pBtn);
            }
        }
        
        /// <summary>
        /// No message-screen forwarding here, unlike TouchBtnPressed. The button is passed only to
        /// the managers.
        /// </summary>
        public override void TouchBtnTouched(GameObjectSpriteBtn pBtn)
        {
            if (m_pFader != null && m_pFader.IsFading() == true)
            {
                return;
            }
            
            if (m_pFrontendManager != null)
            {
                m_pFrontendManager.TouchBtnTouched(pBtn);
            }
            if (m_pLevelManager != null)
            {
                m_pLevelManager.TouchBtnTouched(pBtn);
            }
        }
        
        /// <summary>
        /// Ignored during fades, otherwise forwarded to both managers.
        /// </summary>
        public override void GamePadBtnPressed(int index)
        {
            if (m_pFader != null && m_pFader.IsFading() == true)
            {
                return;
            }

            if (m_pFrontendManager != null)
            {
                m_pFrontendManager.GamePadBtnPressed(index);
            }
            if (m_pLevelManager != null)
            {
                m_pLevelManager.GamePadBtnPressed(index);
            }
        }
        
        /// <summary>
        /// Square or R acts as a close key for the message screen before the managers see the
        /// release. It is ignored while the IAP check dialog is up. It clears and consumes any IAP
        /// result dialog. On the main menu it clears open dialogs unless the quit prompt is
        /// showing; in that case the release still reaches the managers.
        /// </summary>
        public override void GamePadBtnReleased(int index)
        {
            if (m_pFader != null && m_pFader.IsFading() == true)
            {
                return;
            }
            
            // The dialog handling below applies only to these two buttons. Other buttons go
            // straight to the managers.
            if (index == (int)ePSS_GAMEPAD_BUTTON.Square || index == (int)ePSS_GAMEPAD_BUTTON.R)
            {
                if (m_pMessageScreen != null)
                {
                    // The release is swallowed while a purchase is being checked, so the check
                    // dialog cannot be dismissed.
                    if (m_pMessageScreen.GetCurrentDialogID() == DialogID.IAPCheck)
                    {
                        return;
                    }
                    
                    // Any IAP result or error dialog is cleared and the release is consumed, so
                    // the managers do not also act on it.
                    if (m_pMessageScreen.GetCurrentDialogID() == DialogID.IAPSuccessful ||
                        m_pMessageScreen.GetCurrentDialogID() == DialogID.IAPError ||
                        m_pMessageScreen.GetCurrentDialogID() == DialogID.IAPErrorConnection ||
                        m_pMessageScreen.GetCurrentDialogID() == DialogID.IAPErrorRetrieval ||
                        m_pMessageScreen.GetCurrentDialogID() == DialogID.IAPErrorNoProduct ||
                        m_pMessageScreen.GetCurrentDialogID() == DialogID.IAPErrorNoStore ||
                        m_pMessageScreen.GetCurrentDialogID() == DialogID.IAPErrorIAPDisabled)
                    {
                        m_pMessageScreen.SetClearAllDialog();
                        return;
                    }
                    
                    if (m_pFrontendManager != null)
                    {
                        // On the main screen the dialog manager is cleared, unless the message
                        // screen is currently showing the quit prompt.
                        if (m_pFrontendManager.IsShowingMainScreen() == true)
                        {
                            // NOTE: this is to close all dialogs when Square/R is pressed when in Main Screen
                            if (m_pMessageScreen.IsShowingDialog() == false || m_pMessageScreen.GetCurrentDialogID() != DialogID.AskToQuit)
                            {
                                DialogManager dialogManager = Globals.g_pGameManager.GetDialogManager();
                                if (dialogManager != null)
                                {
                                    dialogManager.Clear();
                                }
                            }
                        }
                    }
                }
            }

            // Reached for every release that was not consumed above, including Square or R after
            // dialogs were cleared.
            if (m_pFrontendManager != null)
            {
                m_pFrontendManager.GamePadBtnReleased(index);
            }
            if (m_pLevelManager != null)
            {
                m_pLevelManager.GamePadBtnReleased(index);
            }
        }
        
        /// <summary>
        /// Picks the language for the text tables. A debug override wins when it is set to anything
        /// other than NotSet. Otherwise only exact locale matches select French, German, Italian or
        /// Spanish, so "fr-CA" or "es-MX" fall back to English.
        /// </summary>
        public DataMLTLanguageType GetDataMLTLanguageFromSystem()
        {
            if (GameDefines.DEBUG__USE_MLT_LANGUAGE != (int)DataMLTLanguageType.NotSet)
            {
                return (DataMLTLanguageType)GameDefines.DEBUG__USE_MLT_LANGUAGE;
            }
            
            DataMLTLanguageType dataMLTType = DataMLTLanguageType.English;
            
            if (SystemParameters.Language == "fr-FR")
            {
                dataMLTType = DataMLTLanguageType.French;
            }
            else if (SystemParameters.Language == "de-DE")
            {
                dataMLTType = DataMLTLanguageType.German;
            }
            else if (SystemParameters.Language == "it-IT")
            {
                dataMLTType = DataMLTLanguageType.Italian;
            }
            else if (SystemParameters.Language == "es-ES")
            {
                dataMLTType = DataMLTLanguageType.Spanish;
            }
            else
            {
                dataMLTType = DataMLTLanguageType.English;
            }
            
            return dataMLTType;
        }
        
        /// <summary>
        /// Returns the live config, not a copy. SetStateLevel swaps in a new object, so a reference
        /// held across a level change points to the old level's config.
        /// </summary>
        public LevelConfig GetLevelConfig()
        {
            return m_levelConfig;
        }
        
        /// <summary>
        /// Returns the live GameData. Changes made through it are what Save writes out.
        /// </summary>
        public GameData GetGameData()
        {
            return m_gameData;
        }
        
        public Fader GetFader()
        {
            return m_pFader;
        }
        
        public DataMLT GetDataMLT()
        {
            return m_pDataMLT;
        }
        
        public MessageScreen GetMessageScreen()
        {
            return m_pMessageScreen;
        }
        
        /// <summary>
        /// The injected services below can be swapped at any time. Code in this class null-checks
        /// each one before use, and GetLevelPath returns an empty path while no System is set.
        /// </summary>
        public void SetSocial(Social pSocial)
        {
            m_pSocial = pSocial;
        }
        
        public Social GetSocial()
        {
            return m_pSocial;
        }
        
        public void SetSystem(System pSystem)
        {
            m_pSystem = pSystem;
        }
        
        public System GetSystem()
        {
            return m_pSystem;
        }
        
        public void SetLogisticManager(LogisticManager pLogisticManager)
        {
            m_pLogisticManager = pLogisticManager;
        }
        
        public LogisticManager GetLogisticManager()
        {
            return m_pLogisticManager;
        }
        
        public void SetIAPManager(IAPManager pIAPManager)
        {
            m_pIAPManager = pIAPManager;
        }
        
        public IAPManager GetIAPManager()
        {
            return m_pIAPManager;
        }
        
        public CommonSoundManager GetCommonSoundManager()
        {
            return m_pCommonSoundManager;
        }
        
        public LevelSoundManager GetLevelSoundManager()
        {
            return m_pLevelSoundManager;
        }
        
        public DialogManager GetDialogManager()
        {
            return m_pDialogManager;
        }
        
        public TileTextureList GetTileTextureList()
        {
            return m_tileTextureList;
        }
        
        /// <summary>
        /// Returns true unconditionally. The Level branch of Update then waits only on the world
        /// state.
        /// </summary>
        public bool HasAllTexturesLoadedForLevel()
        {
            return true;
        }
        
        /// <summary>
        /// Flips the HD flag and requests a frontend rebuild. Setting ResetFrontend and starting a
        /// fade to opaque makes Update dispose and recreate the frontend behind the covered screen.
        /// </summary>
        public void ToggleHD()
        {
            if (m_gameData.HDEnabled == true)
            {
                m_gameData.HDEnabled = false;
                
                // The state is set before the fade starts. ResetFrontend waits for the fader to
                // report opaque before acting.
                m_state = GameState.ResetFrontend;
                SaveAppData();
                
                LogisticManager logisticManager = Globals.g_pGameManager.GetLogisticManager();
                if (logisticManager != null)
                {
                    logisticManager.LogEventParam((int)LogisticType.ProfileUI, "PRESS", "ENABLE_HD");
                }
            }
            else
            {
                m_gameData.HDEnabled = true;

                m_state = GameState.ResetFrontend;
                SaveAppData();

                LogisticManager logisticManager = Globals.g_pGameManager.GetLogisticManager();
                if (logisticManager != null)
                {
                    logisticManager.LogEventParam((int)LogisticType.ProfileUI, "PRESS", "DISABLE_HD");
                }
            }
            
            // Without this fade the ResetFrontend state would never see an opaque fader and would
            // not advance.
            if (m_pFader != null)
            {
                m_pFader.FadeToOpaque();
            }
        }
        
        public bool IsHDDevice()
        {
            return false;
        }
        
        public void CheckAndSetForHD()
        {
        }
        
        public void UpdateIAPProducts(bool force)
        {
        }

        /// <summary>
        /// Builds a display name. Pack 0 holds test levels shown as "Test Level 03" for levelIndex
        /// 2. Other packs show pack-level, so pack 2 with levelIndex 4 gives "2-5". An out-of-range
        /// pack returns an empty name.
        /// </summary>
        public void GetLevelName(int packIndex, int levelIndex, out String pPathOut)
        {
            if (packIndex < 0 || packIndex >= GameDefines.DATA_MAX_PACKS)
            {
                pPathOut = String.Format("");
                return;
            }
            
            // levelIndex is 0-based and is shown 1-based and zero-padded to two digits for test
            // levels.
            if (packIndex == 0)
            {
                // test path
                pPathOut = String.Format("Test Level {0:D2}", levelIndex + 1);
            }
            else
            {
                // normal path
                pPathOut = String.Format("{0:D}-{1:D}", packIndex, levelIndex + 1);
            }
        }

        /// <summary>
        /// Resolves the .tmx file for a level through the System service. Pack 0 gives Test_Level03
        /// for levelIndex 2; pack 2 with levelIndex 4 gives Pack02_Level05. The output stays empty
        /// for an out-of-range pack or when no System is set.
        /// </summary>
        public void GetLevelPath(int packIndex, int levelIndex, out String pPathOut)
        {
            // The out parameter is assigned up front, so every early return still leaves it set.
            pPathOut = String.Format("");
            
            if (packIndex < 0 || packIndex >= GameDefines.DATA_MAX_PACKS)
            {
                return;
            }
            
            if (packIndex == 0)
            {
                // test path
                String relativePath = String.Format("Test_Level{0:D2}", levelIndex + 1);
                // GetFilePath turns the relative name and extension into a full path. The
                // following Format call copies the result unchanged.
                if (m_pSystem != null)
                {
                    m_pSystem.GetFilePath(relativePath, "tmx", out pPathOut);
                    pPathOut = String.Format("{0}", pPathOut);
                }
            }
            else
            {
                // normal path
                String relativePath = String.Format("Pack{0:D2}_Level{1:D2}", packIndex, levelIndex + 1);
                if (m_pSystem != null)
                {
                    m_pSystem.GetFilePath(relativePath, "tmx", out pPathOut);
                    pPathOut = String.Format("{0}", pPathOut);
                }
            }
        }
        
        /// <summary>
        /// Players with a stored name get their own file, GameData_&lt;playerID&gt;.xml. Otherwise
        /// the shared GameData.xml is used.
        /// </summary>
        public void GetGameDataName(out String pNameOut)
        {
            if (m_gameData.hasPlayerName == true)
            {
                pNameOut = String.Format("GameData_{0}.xml", m_gameData.playerID);
            }
            else
            {
                pNameOut = "GameData.xml";
            }
        }
        
        public void GetGameDataPath(out String pPathOut)
        {
            String pFileName;
            GetGameDataName(out pFileName);
            
            // For the shared file this gives /Documents/GameData.xml.
            pPathOut = String.Format("/{0}/{1}", "Documents", pFileName);
        }
        
        /// <summary>
        /// Defers the save until Update next sees the fader opaque. Callers set this just before
        /// starting a fade to opaque.
        /// </summary>
        public void SetSaveOnTransition()
        {
            m_saveOnTransition = true;
        }

        /// <summary>
        /// Writes app data and then the full GameData snapshot to the path chosen by
        /// GetGameDataPath.
        /// </summary>
        public void Save()
        {
            SaveAppData();
            
            String gameDataFilePath = new String('\0', 512);
            GetGameDataPath(out gameDataFilePath);
            SaveGameData(gameDataFilePath, ref m_gameData);
        }
        
        public void SaveAppData()
        {
        }
        
        public void SaveLastPlayerInfo()
        {
        }
        
        /// <summary>
        /// Reads the save file into m_gameData. If the file is missing, LoadGameData leaves the
        /// values from GameData.Init in place. Debug and demo flags can then overwrite coins and
        /// items. The stored sound volume is applied to the engine last.
        /// </summary>
        public void Load()
        {
            LoadAppData();
            
            String gameDataFilePath = new String('\0', 512);
            GetGameDataPath(out gameDataFilePath);
            // Runs on every load, so progress saved by the previous session overwrites the
            // in-memory values attribute by attribute.
            LoadGameData(gameDataFilePath, ref m_gameData);
            
            // SetPlayerNumOfCoins records only the difference in the pos or neg counters.
            // UINumOfCoins is then synced to the resulting balance.
            if (GameDefines.DEBUG__10000_COINS == true)
            {
                // Always give the player 10000 coins to test items
                SetPlayerNumOfCoins(10000);
                m_gameData.UINumOfCoins = GetPlayerNumOfCoins();
            }
            
            // Demo builds always start at 500 coins. They also guarantee at least one VehicleQueue
            // and two VehicleSpeed items when the save has none.
            if (GameDefines.DEBUG__DEMO == true)
            {
                SetPlayerNumOfCoins(500);
                m_gameData.UINumOfCoins = GetPlayerNumOfCoins();
                
                if (GetItemCount(ItemType.VehicleQueue) == 0)
                {
                    SetItemCount(ItemType.VehicleQueue, 1);
                }
                if (GetItemCount(ItemType.VehicleSpeed) == 0)
                {
                    SetItemCount(ItemType.VehicleSpeed, 2);
                }
            }
            
            // Music volume is not applied here. The Frontend and Level branches of Update set it
            // when they start their tracks.
            MelbeTor.Engine.SoundSetMasterVolume(m_gameData.soundVolume);
            m_loadInFrontend = false;
        }
        
        /// <summary>
        /// Queues the loading assets and spawns the loading percentage text and icon. It is skipped
        /// entirely when the debug start-level flag is set.
        /// </summary>
        public void LoadAssetSplash()
        {
            OEConfig config = MelbeTor.Config;
            
            // The debug start-level path never creates the loading widgets. Every later use of
            // them null-checks.
            if (GameDefines.DEBUG__START_LEVEL)
            {
                // skip if we're starting the level
                return;
            }
            
            // Loads the assets that supply the FarmLoad texture used by both widgets below.
            Globals.g_pAsset.LoadLoading();

            // Each widget is spawned only once. Repeated calls reuse the existing objects.
            if (m_pLoadText == null)
            {
                m_pLoadText = MelbeTor.Engine.ObjectSpawnText(Globals.g_pAsset.GetTexture((int)AssetDefines.Texture.FarmLoad), eObjectCategory.UI, GameDefines.LAYER_UI_ABOVE_FADE);
                // Positions are fractions of the screen. On a 960×544 screen the text starts at x
                // 96, y about 32.6, and the icon below sits at x 48 on the same row.
                m_pLoadText.SetPosition(config.screenWidth * 0.1f, config.screenHeight * 0.06f, 0.0f);
                m_pLoadText.SetJustification(eTextJustifyType.Left);
                m_pLoadText.SetText("0%");
                m_pLoadText.SetCharSize(2.0f, 2.0f);
            }
            
            // The icon is spawned on the same above-fade layer as the text, so both stay visible
            // while the fader covers the screen.
            if (m_pLoadSprite == null)
            {
                m_pLoadSprite = MelbeTor.Engine.ObjectSpawnSprite(Globals.g_pAsset.GetTexture((int)AssetDefines.Texture.FarmLoad), eObjectCategory.UI, GameDefines.LAYER_UI_ABOVE_FADE, 0);
                m_pLoadSprite.SetDisplayedRegion(10, false);
                m_pLoadSprite.SetPosition(config.screenWidth * 0.05f, config.screenHeight * 0.06f, 0.0f);
                m_pLoadSprite.SetSize(64.0f, 56.0f);
            }
            
            // Enables back-buffer clearing while the loading display is up.
            config.canClearBackBuffer = true;
        }
        
        /// <summary>
        /// Queues the common assets, discards the language tables so they are rebuilt after the
        /// load, and in debug FPS builds creates the FPS counter and its text once.
        /// </summary>
        public void LoadAssetCommon()
        {
            if (m_pAsset != null)
            {
                m_pAsset.LoadCommon();
            }
            
            // Disposing the tables here makes LoadingCommonFrontendAssets create them again after
            // the common assets arrive.
            if (m_pDataMLT != null)
            {
                m_pDataMLT.Dispose();
                m_pDataMLT = null;
            }
            
            OEConfig config = MelbeTor.Config;
            
            // The FPS display is created only when the debug flag is set and only once. Update
            // then refreshes its text every frame.
            if (GameDefines.DEBUG__SHOW_FPS && m_pDebugInformation == null)
            {
                m_pDebugInformation = new DebugInformation();
                
                if (m_pFPSText == null)
                {
                    m_pFPSText = MelbeTor.Engine.ObjectSpawnText(Globals.g_pAsset.GetTexture((int)AssetDefines.Texture.UIFont), eObjectCategory.UI, GameDefines.LAYER_UI_ABOVE_FADE);
                    // Placed near the left edge, at 97.5% of the screen height.
                    m_pFPSText.SetPosition(config.screenWidth * 0.0125f, config.screenHeight * 0.975f, 0.0f);
                    m_pFPSText.SetJustification(eTextJustifyType.Left);
                }
            }
        }
        
        public void LoadAppData()
        {
        }
        
        public void LoadLastPlayerInfo()
        {
        }
        
        /// <summary>
        /// Requests a load of the save file. The load runs only once the frontend is visible; see
        /// the Frontend branch of Update.
        /// </summary>
        public void SetLoadInFrontend()
        {
            m_loadInFrontend = true;
        }

        /// <summary>
        /// Serialises a GameData snapshot to XML with a GameData root. The root attributes hold
        /// player data and settings. Child elements follow in this order: Packs with Level and Part
        /// entries, Items, Dialogs, IAPs, Stats with per-level entries, and finally any Social
        /// data. Attribute names are abbreviated and must match those read by LoadGameData.
        /// Booleans are written as 0 or 1.
        /// </summary>
        public void SaveGameData(String pFilePath, ref GameData pGameData)
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            // The file at pFilePath is created or replaced. XmlWriter.Create throws if the path
            // cannot be opened, so nothing is written in that case.
            XmlWriter writer = XmlWriter.Create(pFilePath, settings);
            
            writer.WriteStartDocument();
            writer.WriteStartElement("GameData");
            
            // The version attribute is written for reference only. LoadGameData does not read it.
            writer.WriteAttributeString("version", MelbeTor.Engine.GetSoftwareVersionNumber());

            // The save time is stamped into the passed GameData as well as into the file.
            pGameData.utc = Utils.GetUTCRaw();
            writer.WriteAttributeString("utc", pGameData.utc.ToString());
            
            // Bools are converted to 0 or 1 so that LoadGameData can parse them with
            // Convert.ToInt32 followed by Convert.ToBoolean.
            writer.WriteAttributeString("hasPlyrName", Convert.ToInt32(pGameData.hasPlayerName).ToString());
            writer.WriteAttributeString("plyrID", pGameData.playerID.ToString());
            writer.WriteAttributeString("lastPackIdx", pGameData.lastPackIndex.ToString());
            
            writer.WriteAttributeString("plyrStars", pGameData.playerNumOfStars.ToString());
            writer.WriteAttributeString("plyrCoinsPos", pGameData.playerNumOfCoinsPos.ToString());
            writer.WriteAttributeString("plyrCoinsNeg", pGameData.playerNumOfCoinsNeg.ToString());
            
            writer.WriteAttributeString("UIStars", pGameData.UINumOfStars.ToString());
            // UICoins is written, but LoadGameData does not read it back. It recomputes
            // UINumOfCoins from the coin counters after loading.
            writer.WriteAttributeString("UICoins", pGameData.UINumOfCoins.ToString());
            
            writer.WriteAttributeString("lastPackX", pGameData.lastPackSelectX.ToString());
            writer.WriteAttributeString("lastPackY", pGameData.lastPackSelectY.ToString());

            writer.WriteAttributeString("lastShopX", pGameData.lastShopX.ToString());
            writer.WriteAttributeString("lastShopY", pGameData.lastShopY.ToString());

            writer.WriteAttributeString("lastAchX", pGameData.lastAchievementX.ToString());
            writer.WriteAttributeString("lastAchY", pGameData.lastAchievementY.ToString());

            writer.WriteAttributeString("superScore", pGameData.superScore.ToString());
            
            writer.WriteAttributeString("musMt", Convert.ToInt32(pGameData.musicMute).ToString());
            writer.WriteAttributeString("musVol", pGameData.musicVolume.ToString());
            writer.WriteAttributeString("sndMt", Convert.ToInt32(pGameData.soundMute).ToString());
            writer.WriteAttributeString("sndVol", pGameData.soundVolume.ToString());
            
            writer.WriteAttributeString("unlkAllLvls", Convert.ToInt32(pGameData.unlockAllLevels).ToString());
            
            writer.WriteAttributeString("hotRodEnbd", Convert.ToInt32(pGameData.hotRodEnabled).ToString());
            
            // One attribute per equip slot, itmEqpd0 up to DATA_MAX_EQUIP_ITEMS minus 1, each
            // holding the equipped ItemType as an integer.
            for (int i = 0; i < GameDefines.DATA_MAX_EQUIP_ITEMS; i++)
            {
                String attrib = new String('\0', 64);
                attrib = String.Format("itmEqpd{0:D}", i);
                
                writer.WriteAttributeString(attrib, pGameData.itemEquipped[i].ToString());
            }

            // Every pack and level slot up to the DATA_MAX limits is written, including unused
            // ones. The loader relies on this document order rather than on the idx attributes.
            writer.WriteStartElement("Packs");

            for (int p = 0; p < GameDefines.DATA_MAX_PACKS; p++)
            {
                writer.WriteStartElement("Pack");
                writer.WriteAttributeString("idx", p.ToString());
            
                for (int l = 0; l < GameDefines.DATA_MAX_LEVELS; l++)
                {
                    writer.WriteStartElement("Level");
                    
                    writer.WriteAttributeString("idx", l.ToString());
                    writer.WriteAttributeString("levelID", pGameData.levelID[p, l].ToString());
                    
                    writer.WriteAttributeString("strF", pGameData.lastStarFlag[p, l].ToString());
                    writer.WriteAttributeString("strC", pGameData.highestStarCount[p, l].ToString());
                    writer.WriteAttributeString("comTime", pGameData.completionTime[p, l].ToString());
                    writer.WriteAttributeString("score", pGameData.highestScore[p, l].ToString());

                    writer.WriteEndElement(); // Level
                }
                
                // Exactly four Part entries are written per pack, matching the four-part loops in
                // the level helpers and the cap of 4 in LoadGameData.
                for (int r = 0; r < 4; r++)
                {
                    writer.WriteStartElement("Part");
                    
                    writer.WriteAttributeString("idx", r.ToString());
                    writer.WriteAttributeString("prtUnlk", Convert.ToInt32(pGameData.partUnlocked[p, r]).ToString());
                    
                    writer.WriteEndElement(); // Part
                }

                writer.WriteEndElement(); // Pack
            }
            
            writer.WriteEndElement(); // Packs
            
            // Items are identified by their type name as well as by index. The loader maps each
            // name back to an ItemType, so reordering the enum does not scramble saved counts.
            writer.WriteStartElement("Items");

            for (int i = 0; i < (int)ItemType.Max; i++)
            {
                if (i < (int)ItemType.Max)
                {
                    writer.WriteStartElement("Item");
                    writer.WriteAttributeString("idx", i.ToString());
                    // The name comes from g_itemInfoList. LoadGameData recognises only the fixed
                    // set of names it compares against; any other name is skipped on load.
                    writer.WriteAttributeString("name", GameDefines.g_itemInfoList.list[i].typeName.ToString());
                    writer.WriteAttributeString("posC", pGameData.itemCountPos[i].ToString());
                    writer.WriteAttributeString("negC", pGameData.itemCountNeg[i].ToString());
                    writer.WriteAttributeString("prchsd", Convert.ToInt32(pGameData.itemPurchased[i]).ToString());
                    
                    writer.WriteEndElement(); // Item
                }
            }
            
            writer.WriteEndElement(); // Items

            // Dialog flags are saved with the ids from g_gameDialogList. On load, each id string
            // is matched against a fixed list to recover the DialogID.
            writer.WriteStartElement("Dialogs");

            for (int i = 0; i < (int)DialogID.Max; i++)
            {
                if (i < (int)DialogID.Max)
                {
                    writer.WriteStartElement("Dialog");
                    // Only the ids LoadGameData compares against are restored. Flags saved under
                    // any other id are ignored on load.
                    writer.WriteAttributeString("dialogID", GameDefines.g_gameDialogList[i].ToString());
                    writer.WriteAttributeString("plyd", Convert.ToInt32(pGameData.dialogPlayed[i]).ToString());
                    
                    writer.WriteEndElement(); // Dialog
                }
            }
            
            writer.WriteEndElement(); // Dialogs
            
            // Coin-pack prices and counters come first, then one IAP element listing each recorded
            // purchase by type and UID.
            writer.WriteStartElement("IAPs");

            for (int i = 0; i < GameDefines.DATA_MAX_IAP_COINS; i++)
            {
                writer.WriteStartElement("IAPCoin");
                writer.WriteAttributeString("prc", m_gameData.IAPCoinPrice[i].ToString());
                writer.WriteAttributeString("cnt", m_gameData.IAPCoinCounter[i].ToString());
                
                writer.WriteEndElement(); // IAPCoin
            }

            writer.WriteStartElement("IAP");
            // The count attribute is informational. LoadGameData counts the IAPItem children
            // instead of reading it.
            int IAPItemDataCount = pGameData.IAPItems.Count;
            writer.WriteAttributeString("IAPItemDataCount", IAPItemDataCount.ToString());

            for (int j = 0; j < IAPItemDataCount; j++)
            {
                writer.WriteStartElement("IAPItem");
                IAPItemData data = pGameData.IAPItems[j];
                
                writer.WriteAttributeString("type", data.type.ToString());
                writer.WriteAttributeString("UID", data.UID.ToString());

                writer.WriteEndElement(); // IAPItem
            }
            
            writer.WriteEndElement(); // IAP

            writer.WriteEndElement(); // IAPs
            
            // Lifetime totals are stored as attributes, followed by per-pack and per-level
            // statistics in the same pack-then-level order as the Packs element.
            writer.WriteStartElement("Stats");            

            writer.WriteAttributeString("time", pGameData.timePlayed.ToString());
            writer.WriteAttributeString("gameOver", pGameData.gameOverTotalCount.ToString());
            writer.WriteAttributeString("coinPick", pGameData.coinPickUpTotalCount.ToString());
            writer.WriteAttributeString("coinSpent", pGameData.coinSpentTotalCount.ToString());
            writer.WriteAttributeString("itmBought", pGameData.itemBoughtTotalCount.ToString());
            writer.WriteAttributeString("itmUsed", pGameData.itemUsedTotalCount.ToString());
            writer.WriteAttributeString("itmCanc", pGameData.itemCanceledTotalCount.ToString());
            writer.WriteAttributeString("birdFly", pGameData.birdFlyTotalCount.ToString());
            writer.WriteAttributeString("treePlant", pGameData.treePlantTotalCount.ToString());
            writer.WriteAttributeString("starPick", pGameData.starPickUpTotalCount.ToString());
            writer.WriteAttributeString("raftRide", pGameData.raftRideTotalCount.ToString());
            writer.WriteAttributeString("mudStop", pGameData.mudStopTotalCount.ToString());
            writer.WriteAttributeString("scrowHit", pGameData.scarecrowHitTotalCount.ToString());
            writer.WriteAttributeString("scrowDes", pGameData.scarecrowDestroyTotalCount.ToString());
            
            // Every pack and level slot is written here too, so both positional readers in
            // LoadGameData see a full grid.
            for (int p = 0; p < GameDefines.DATA_MAX_PACKS; p++)
            {
                writer.WriteStartElement("Pack");
                writer.WriteAttributeString("idx", p.ToString());
            
                for (int l = 0; l < GameDefines.DATA_MAX_LEVELS; l++)
                {
                    writer.WriteStartElement("Level");
                    
                    writer.WriteAttributeString("idx", l.ToString());
                    writer.WriteAttributeString("comp", pGameData.completedCount[p, l].ToString());
                    writer.WriteAttributeString("rply", pGameData.replayCount[p, l].ToString());
                    writer.WriteAttributeString("time", pGameData.bestTime[p, l].ToString());
                    writer.WriteAttributeString("gameOver", pGameData.gameOverCount[p, l].ToString());
                    writer.WriteAttributeString("coin", pGameData.coinPickUpCount[p, l].ToString());
                    writer.WriteAttributeString("item", pGameData.itemUsedCount[p, l].ToString());
                    writer.WriteAttributeString("trDiff", pGameData.bestTreeDiff[p, l].ToString());

                    writer.WriteEndElement(); // Level
                }
                
                writer.WriteEndElement(); // Pack
            }
            
            writer.WriteEndElement(); // Stats
            
            // Social writes its own data inside the root element, before the root is closed.
            if (m_pSocial != null)
            {
                m_pSocial.SaveToXML(writer);
            }
            
            writer.WriteEndElement(); // GameData            
            writer.WriteEndDocument();
            
            // Flush pushes the buffered XML to the file before Close releases it.
            writer.Flush();
            writer.Close();
        }

        /// <summary>
        /// Fills pGameData from the XML produced by SaveGameData. Each value is applied only when
        /// its attribute or element is present, so older or partial files leave the other fields at
        /// their current values. A file without the expected structure leaves missing sections
        /// untouched. A malformed number makes the Convert call throw.
        /// </summary>
        public void LoadGameData(String pFilePath, ref GameData pGameData)
        {
            // A missing file is logged and skipped. GameData keeps whatever values it already had,
            // usually those from Init.
            if (File.Exists(pFilePath) == false)
            {
                OEUtils.Log("GameManager: {0} doesn't exist!", pFilePath);
                return;
            }
            
            XmlDocument doc = new XmlDocument();
            // With no resolver, the document does not fetch external resources such as DTDs or
            // external entities while loading.
            doc.XmlResolver = null;
            doc.Load(pFilePath);

            XmlAttribute atrib;
            // Everything below reads from this root. A file without a GameData root leaves
            // rootNode null, and the attribute access that follows throws.
            XmlNode rootNode = doc.SelectSingleNode("GameData");
            
            // The same read-if-present pattern repeats for every attribute. For example, a file
            // without sndVol keeps the current soundVolume.
            atrib = rootNode.Attributes["utc"];
            if (atrib != null)
            {
                pGameData.utc = Convert.ToUInt64(atrib.Value);
            }
            
            atrib = rootNode.Attributes["hasPlyrName"];
            if (atrib != null)
            {
                pGameData.hasPlayerName = Convert.ToBoolean(Convert.ToInt32(atrib.Value));
            }
            atrib = rootNode.Attributes["plyrID"];
            if (atrib != null)
            {
                // playerID is stored as text and copied as is. GetGameDataName uses it to build
                // the per-player file name.
                pGameData.playerID = String.Format("{0}", atrib.Value);
            }
            atrib = rootNode.Attributes["lastPackIdx"];
            if (atrib != null)
            {
                pGameData.lastPackIndex = Convert.ToInt32(atrib.Value);
            }
            
            atrib = rootNode.Attributes["plyrStars"];
            if (atrib != null)
            {
                pGameData.playerNumOfStars = Convert.ToInt32(atrib.Value);
            }
            atrib = rootNode.Attributes["plyrCoinsPos"];
            if (atrib != null)
            {
                pGameData.playerNumOfCoinsPos = Convert.ToInt64(atrib.Value);
            }
            atrib = rootNode.Attributes["plyrCoinsNeg"];
            if (atrib != null)
            {
                pGameData.playerNumOfCoinsNeg = Convert.ToInt64(atrib.Value);
            }
            
            // UIStars is restored but UICoins is not. The coin display value is recalculated from
            // the counters at the end of this method.
            atrib = rootNode.Attributes["UIStars"];
            if (atrib != null)
            {
                pGameData.UINumOfStars = Convert.ToInt32(atrib.Value);
            }
            
            atrib = rootNode.Attributes["lastPackX"];
            if (atrib != null)
            {
                // Floats are parsed as doubles and narrowed back to float.
                pGameData.lastPackSelectX = (float)Convert.ToDouble(atrib.Value);
            }
            atrib = rootNode.Attributes["lastPackY"];
            if (atrib != null)
            {
                pGameData.lastPackSelectY = (float)Convert.ToDouble(atrib.Value);
            }

            atrib = rootNode.Attributes["lastShopX"];
            if (atrib != null)
            {
                pGameData.lastShopX = (float)Convert.ToDouble(atrib.Value);
            }
            atrib = rootNode.Attributes["lastShopY"];
            if (atrib != null)
            {
                pGameData.lastShopY = (float)Convert.ToDouble(atrib.Value);
            }

            atrib = rootNode.Attributes["lastAchX"];
            if (atrib != null)
            {
                pGameData.lastAchievementX = (float)Convert.ToDouble(atrib.Value);
            }
            atrib = rootNode.Attributes["lastAchY"];
            if (atrib != null)
            {
                pGameData.lastAchievementY = (float)Convert.ToDouble(atrib.Value);
            }

            atrib = rootNode.Attributes["superScore"];
            if (atrib != null)
            {
                pGameData.superScore = Convert.ToUInt64(atrib.Value);
            }
            
            atrib = rootNode.Attributes["musMt"];
            if (atrib != null)
            {
                pGameData.musicMute = Convert.ToBoolean(Convert.ToInt32(atrib.Value));
            }
            atrib = rootNode.Attributes["musVol"];
            if (atrib != null)
            {
                pGameData.musicVolume = (float)Convert.ToDouble(atrib.Value);
            }
            atrib = rootNode.Attributes["sndMt"];
            if (atrib != null)
            {
                pGameData.soundMute = Convert.ToBoolean(Convert.ToInt32(atrib.Value));
            }
            atrib = rootNode.Attributes["sndVol"];
            if (atrib != null)
            {
                pGameData.soundVolume = (float)Convert.ToDouble(atrib.Value);
            }
            
            atrib = rootNode.Attributes["unlkAllLvls"];
            if (atrib != null)
            {
                pGameData.unlockAllLevels = Convert.ToBoolean(Convert.ToInt32(atrib.Value));
            }

            atrib = rootNode.Attributes["hotRodEnbd"];
            if (atrib != null)
            {
                pGameData.hotRodEnabled = Convert.ToBoolean(Convert.ToInt32(atrib.Value));
            }
            
            // Each equip slot is restored by its numbered attribute name. Slots absent from the
            // file keep their current item.
            for (int i = 0; i < GameDefines.DATA_MAX_EQUIP_ITEMS; i++)
            {
                String attrib = new String('\0', 64);
                attrib = String.Format("itmEqpd{0:D}", i);
                
                atrib = rootNode.Attributes[attrib];
                if (atrib != null)
                {
                    pGameData.itemEquipped[i] = Convert.ToInt32(atrib.Value);
                }
            }
            
            {
                // Packs and their levels are matched by position in the document, not by the idx
                // attribute. The first Pack element fills pack 0, the second pack 1, and so on.
                // The counters stop at DATA_MAX_PACKS and DATA_MAX_LEVELS, so extra elements are
                // ignored.
                XmlNode packsNode = rootNode.SelectSingleNode("Packs");
                if (packsNode != null)
                {
                    // p and l are separate counters. Even if a Level element lacks every
                    // attribute, it still advances l and keeps later levels aligned.
                    int p = 0;
                    XmlNodeList list = packsNode.SelectNodes("Pack");
                    for (int i = 0; i < list.Count; i++)
                    {
                        XmlNode packNode = list[i];
                        
                        int l = 0;
                        XmlNodeList levelList = list[i].SelectNodes("Level");
                        // Only star flags, star count, completion time and score are read. The
                        // levelID attribute written by SaveGameData is not restored.
                        for (int j = 0; j < levelList.Count; j++)
                        {
                            XmlNode levelNode = levelList[j];
                            
                            atrib = levelNode.Attributes["strF"];
                            if (atrib != null)
                            {
                                pGameData.lastStarFlag[p, l] = Convert.ToUInt32(atrib.Value);
                            }
                            atrib = levelNode.Attributes["strC"];
                            if (atrib != null)
                            {
                                pGameData.highestStarCount[p, l] = Convert.ToUInt32(atrib.Value);
                            }
                            atrib = levelNode.Attributes["comTime"];
                            if (atrib != null)
                            {
                                pGameData.completionTime[p, l] = Convert.ToUInt32(atrib.Value);
                            }
                            atrib = levelNode.Attributes["score"];
                            if (atrib != null)
                            {
                                pGameData.highestScore[p, l] = Convert.ToUInt64(atrib.Value);
                            }
                            
                            // The counter is advanced before the limit check. After
                            // DATA_MAX_LEVELS entries the loop stops, leaving any further Level
                            // elements unread.
                            l++;
                            if (l >= GameDefines.DATA_MAX_LEVELS)
                            {
                                break;
                            }
                        }

                        // At most four Part entries are read per pack, the same fixed count that
                        // SaveGameData writes.
                        int r = 0;
                        XmlNodeList partList = list[i].SelectNodes("Part");
                        for (int j = 0; j < partList.Count; j++)
                        {
                            XmlNode partNode = partList[j];

                            atrib = partNode.Attributes["prtUnlk"];
                            if (atrib != null)
                            {
                                pGameData.partUnlocked[p, r] = Convert.ToBoolean(Convert.ToInt32(atrib.Value));
                            }
                            
                            r++;
                            if (r >= 4)
                            {
                                break;
                            }
                        }
                        
                        // After DATA_MAX_PACKS packs, any further Pack elements are ignored.
                        p++;
                        if (p >= GameDefines.DATA_MAX_PACKS)
                        {
                            break;
                        }
                    }
                }
            }
            
            {
                // Items are matched by their saved name. The idx attribute is not used, so the
                // counts land on the right ItemType even if the enum order changes.
                XmlNode itemsNode = rootNode.SelectSingleNode("Items");
                if (itemsNode != null)
                {
                    XmlNodeList list = itemsNode.SelectNodes("Item");
                    for (int i = 0; i < list.Count; i++)
                    {
                        XmlNode node = list[i];

                        // j starts at ItemType.None. A missing or unrecognised name therefore
                        // leaves it there, and the check below skips that element.
                        int j = 0;
                        
                        atrib = node.Attributes["name"];
                        if (atrib != null)
                        {
                            // Example: name "ItemTypeHint" sets j to ItemType.Hint, and that
                            // item's posC, negC and prchsd values are then restored.
                            if (String.Compare(atrib.Value, "ItemTypeNone") == 0)
                            {
                                j = (int)ItemType.None;
                            }
                            else if (String.Compare(atrib.Value, "ItemTypeUndo") == 0)
                            {
                                j = (int)ItemType.Undo;
                            }
                            else if (String.Compare(atrib.Value, "ItemTypeHint") == 0)
                            {
                                j = (int)ItemType.Hint;
                            }
                            else if (String.Compare(atrib.Value, "ItemTypeSuperHint") == 0)
                            {
                                j = (int)ItemType.SuperHint;
                            }
                            else if (String.Compare(atrib.Value, "ItemTypeCoinTime") == 0)
                            {
                                j = (int)ItemType.CoinTime;
                            }
                            else if (String.Compare(atrib.Value, "ItemTypeItemSlot") == 0)
                            {
                                j = (int)ItemType.ItemSlot;
                            }
                            else if (String.Compare(atrib.Value, "ItemTypeVehicleQueue") == 0)
                            {
                                j = (int)ItemType.VehicleQueue;
                            }
                            else if (String.Compare(atrib.Value, "ItemTypeHotRod") == 0)
                            {
                                j = (int)ItemType.HotRod;
                            }
                            else if (String.Compare(atrib.Value, "ItemTypeVehicleSpeed") == 0)
                            {
                                j = (int)ItemType.VehicleSpeed;
                            }
                        }
                        
                        // Only real item types are restored. None and anything out of range are
                        // skipped.
                        if (j > (int)ItemType.None && j < (int)ItemType.Max && j < (int)ItemType.Max)
                        {
                            atrib = node.Attributes["posC"];
                            if (atrib != null)
                            {
                                pGameData.itemCountPos[j] = Convert.ToInt32(atrib.Value);
                            }
                            atrib = node.Attributes["negC"];
                            if (atrib != null)
                            {
                                pGameData.itemCountNeg[j] = Convert.ToInt32(atrib.Value);
                            }
                            atrib = node.Attributes["prchsd"];
                            if (atrib != null)
                            {
                                pGameData.itemPurchased[j] = Convert.ToBoolean(Convert.ToInt32(atrib.Value));
                            }
                        }
                    }
                }
            }
            
            {
                // Dialog flags are matched the same way, by id string. An unknown id leaves j at
                // DialogID.None and the flag is skipped.
                XmlNode dialogsNode = rootNode.SelectSingleNode("Dialogs");
                if (dialogsNode != null)
                {
                    XmlNodeList list = dialogsNode.SelectNodes("Dialog");
                    for (int i = 0; i < list.Count; i++)
                    {
                        XmlNode node = list[i];
                        
                        int j = 0;
                        
                        atrib = node.Attributes["dialogID"];
                        if (atrib != null)
                        {
                            if (String.Compare(atrib.Value, "DialogIDNone") == 0)
                            {
                                j = (int)DialogID.None;
                            }
                            else if (String.Compare(atrib.Value, "DialogIDShop") == 0)
                            {
                                j = (int)DialogID.Shop;
                            }
                            else if (String.Compare(atrib.Value, "DialogIDItemSlot") == 0)
                            {
                                j = (int)DialogID.ItemSlot;
                            }
                            else if (String.Compare(atrib.Value, "DialogIDSwipeDrag") == 0)
                            {
                                j = (int)DialogID.SwipeDrag;
                            }
                            else if (String.Compare(atrib.Value, "DialogIDDirectionMove") == 0)
                            {
                                j = (int)DialogID.DirectionMove;
                            }
                            else if (String.Compare(atrib.Value, "DialogIDPickupCoinsStars") == 0)
                            {
                                // The saved id "DialogIDPickupCoinsStars" restores the flag of
                                // DialogID.PickupCoins.
                                j = (int)DialogID.PickupCoins;
                            }
                            else if (String.Compare(atrib.Value, "DialogIDGoToShop") == 0)
                            {
                                j = (int)DialogID.GoToShop;
                            }
                            else if (String.Compare(atrib.Value, "DialogIDPond") == 0)
                            {
                                j = (int)DialogID.Pond;
                            }
                            else if (String.Compare(atrib.Value, "DialogIDRoad") == 0)
                            {
                                j = (int)DialogID.Road;
                            }
                            else if (String.Compare(atrib.Value, "DialogIDMud") == 0)
                            {
                                j = (int)DialogID.Mud;
                            }
                            else if (String.Compare(atrib.Value, "DialogIDRock") == 0)
                            {
                                j = (int)DialogID.Rock;
                            }
                            else if (String.Compare(atrib.Value, "DialogIDScarecrowHit") == 0)
                            {
                                j = (int)DialogID.ScarecrowHit;
                            }
                            else if (String.Compare(atrib.Value, "DialogIDScarecrowStuck") == 0)
                            {
                                j = (int)DialogID.ScarecrowStuck;
                            }
                            else if (String.Compare(atrib.Value, "DialogIDGoToPack2Unlock") == 0)
                            {
                                j = (int)DialogID.GoToPack2Unlock;
                            }
                            else if (String.Compare(atrib.Value, "DialogIDGoToPack3Unlock") == 0)
                            {
                                j = (int)DialogID.GoToPack3Unlock;
                            }
                            else if (String.Compare(atrib.Value, "DialogIDGoToPack4Unlock") == 0)
                            {
                                j = (int)DialogID.GoToPack4Unlock;
                            }
                            else if (String.Compare(atrib.Value, "DialogIDGoToPack5Unlock") == 0)
                            {
                                j = (int)DialogID.GoToPack5Unlock;
                            }
                            else if (String.Compare(atrib.Value, "DialogIDGoToPack6Unlock") == 0)
                            {
                                j = (int)DialogID.GoToPack6Unlock;
                            }
                            else if (String.Compare(atrib.Value, "DialogIDRaft") == 0)
                            {
                                j = (int)DialogID.Raft;
                            }
                            else if (String.Compare(atrib.Value, "DialogIDWagon") == 0)
                            {
                                j = (int)DialogID.Wagon;
                            }
                            else if (String.Compare(atrib.Value, "DialogIDPickupStars") == 0)
                            {
                                j = (int)DialogID.PickupStars;
                            }
                        }
                        
                        // DialogID.None and anything out of range are skipped, so only recognised
                        // dialogs get their played flag back.
                        if (j > (int)DialogID.None && j < (int)DialogID.Max && j < (int)DialogID.Max)
                        {
                            atrib = node.Attributes["plyd"];
                            if (atrib != null)
                            {
                                pGameData.dialogPlayed[j] = Convert.ToBoolean(Convert.ToInt32(atrib.Value));
                            }
                        }
                    }
                }
            }

            {
                // Coin-pack data is read positionally and capped at DATA_MAX_IAP_COINS. Purchase
                // records are rebuilt from the IAP element.
                XmlNode IAPsNode = rootNode.SelectSingleNode("IAPs");
                if (IAPsNode != null)
                {
                    // IAP Coin data
                    int IAPCoinIndex = 0;
                    XmlNodeList list = IAPsNode.SelectNodes("IAPCoin");
                    for (int i = 0; i < list.Count; i++)
                    {
                        XmlNode node = list[i];
                        
                        // Elements beyond DATA_MAX_IAP_COINS are walked but ignored, because the
                        // index stops advancing.
                        if (IAPCoinIndex < GameDefines.DATA_MAX_IAP_COINS)
                        {
                            atrib = node.Attributes["prc"];
                            if (atrib != null)
                            {
                                m_gameData.IAPCoinPrice[IAPCoinIndex] = String.Format("{0}", atrib.Value);
                            }
                            atrib = node.Attributes["cnt"];
                            if (atrib != null)
                            {
                                pGameData.IAPCoinCounter[IAPCoinIndex] = Convert.ToInt32(atrib.Value);
                            }

                            IAPCoinIndex++;
                        }
                    }

                    // IAP data
                    XmlNodeList IAPListNodes = IAPsNode.SelectNodes("IAP");
                    // The purchase list is cleared at the start of each IAP element. Stored
                    // records therefore replace the in-memory list rather than merging with it. If
                    // several IAP elements are present, only the last one's items remain.
                    for (int i = 0; i < IAPListNodes.Count; i++)
                    {
                        XmlNode IAPListNode = IAPListNodes[i];

                        // Clearing happens even when the IAP element has no IAPItem children,
                        // which leaves an empty list.
                        pGameData.IAPItems.Clear();
                        
                        XmlNodeList list3 = IAPListNode.SelectNodes("IAPItem");
                        for (int j = 0; j < list3.Count; j++)
                        {
                            XmlNode node = list3[j];
                            
                            IAPItemData data = new IAPItemData();

                            atrib = node.Attributes["type"];
                            if (atrib != null)
                            {
                                // The type is stored as its integer value and cast back to
                                // IAPItemType without a range check.
                                data.type = (IAPItemType)Convert.ToInt32(atrib.Value);
                            }
                            atrib = node.Attributes["UID"];
                            if (atrib != null)
                            {
                                data.UID = Convert.ToUInt64(atrib.Value);
                            }
                            
                            pGameData.IAPItems.Add(data);
                        }
                    }
                }
            }
            
            {
                // Lifetime totals are read from the Stats element's attributes. Per-level stats
                // follow in the same positional pack-then-level order as the Packs section.
                XmlNode statsNode = rootNode.SelectSingleNode("Stats");
                if (statsNode != null)
                {
                    atrib = statsNode.Attributes["time"];
                    if (atrib != null)
                    {
                        pGameData.timePlayed = Convert.ToDouble(atrib.Value);
                    }
                    atrib = statsNode.Attributes["gameOver"];
                    if (atrib != null)
                    {
                        pGameData.gameOverTotalCount = Convert.ToInt32(atrib.Value);
                    }
                    atrib = statsNode.Attributes["coinPick"];
                    if (atrib != null)
                    {
                        pGameData.coinPickUpTotalCount = Convert.ToInt32(atrib.Value);
                    }
                    atrib = statsNode.Attributes["coinSpent"];
                    if (atrib != null)
                    {
                        pGameData.coinSpentTotalCount = Convert.ToInt32(atrib.Value);
                    }
                    atrib = statsNode.Attributes["itmBought"];
                    if (atrib != null)
                    {
                        pGameData.itemBoughtTotalCount = Convert.ToInt32(atrib.Value);
                    }
                    atrib = statsNode.Attributes["itmUsed"];
                    if (atrib != null)
                    {
                        pGameData.itemUsedTotalCount = Convert.ToInt32(atrib.Value);
                    }
                    atrib = statsNode.Attributes["itmCanc"];
                    if (atrib != null)
                    {
                        pGameData.itemCanceledTotalCount = Convert.ToInt32(atrib.Value);
                    }
                    atrib = statsNode.Attributes["birdFly"];
                    if (atrib != null)
                    {
                        pGameData.birdFlyTotalCount = Convert.ToInt32(atrib.Value);
                    }
                    atrib = statsNode.Attributes["treePlant"];
                    if (atrib != null)
                    {
                        pGameData.treePlantTotalCount = Convert.ToInt32(atrib.Value);
                    }
                    atrib = statsNode.Attributes["starPick"];
                    if (atrib != null)
                    {
                        pGameData.starPickUpTotalCount = Convert.ToInt32(atrib.Value);
                    }
                    atrib = statsNode.Attributes["raftRide"];
                    if (atrib != null)
                    {
                        pGameData.raftRideTotalCount = Convert.ToInt32(atrib.Value);
                    }
                    atrib = statsNode.Attributes["mudStop"];
                    if (atrib != null)
                    {
                        pGameData.mudStopTotalCount = Convert.ToInt32(atrib.Value);
                    }
                    atrib = statsNode.Attributes["scrowHit"];
                    if (atrib != null)
                    {
                        pGameData.scarecrowHitTotalCount = Convert.ToInt32(atrib.Value);
                    }
                    atrib = statsNode.Attributes["scrowDes"];
                    if (atrib != null)
                    {
                        pGameData.scarecrowDestroyTotalCount = Convert.ToInt32(atrib.Value);
                    }
                    
                    // Same positional scheme as the Packs section: document order decides the pack
                    // and level, capped at the DATA_MAX limits.
                    int p = 0;
                    XmlNodeList list = statsNode.SelectNodes("Pack");
                    for (int i = 0; i < list.Count; i++)
                    {
                        XmlNode packNode = list[i];
                        
                        int l = 0;
                        XmlNodeList levelList = list[i].SelectNodes("Level");
                        for (int j = 0; j < levelList.Count; j++)
                        {
                            XmlNode levelNode = levelList[j];
                            
                            atrib = levelNode.Attributes["comp"];
                            if (atrib != null)
                            {
                                pGameData.completedCount[p, l] = Convert.ToInt32(atrib.Value);
                            }
                            atrib = levelNode.Attributes["rply"];
                            if (atrib != null)
                            {
                                pGameData.replayCount[p, l] = Convert.ToInt32(atrib.Value);
                            }
                            atrib = levelNode.Attributes["time"];
                            if (atrib != null)
                            {
                                pGameData.bestTime[p, l] = Convert.ToDouble(atrib.Value);
                            }
                            atrib = levelNode.Attributes["gameOver"];
                            if (atrib != null)
                            {
                                pGameData.gameOverCount[p, l] = Convert.ToInt32(atrib.Value);
                            }
                            atrib = levelNode.Attributes["coin"];
                            if (atrib != null)
                            {
                                pGameData.coinPickUpCount[p, l] = Convert.ToInt32(atrib.Value);
                            }
                            atrib = levelNode.Attributes["item"];
                            if (atrib != null)
                            {
                                pGameData.itemUsedCount[p, l] = Convert.ToInt32(atrib.Value);
                            }
                            atrib = levelNode.Attributes["trDiff"];
                            if (atrib != null)
                            {
                                pGameData.bestTreeDiff[p, l] = Convert.ToInt32(atrib.Value);
                            }
                            
                            l++;
                            if (l >= GameDefines.DATA_MAX_LEVELS)
                            {
                                break;
                            }
                        }
                        
                        p++;
                        if (p >= GameDefines.DATA_MAX_PACKS)
                        {
                            break;
                        }
                    }
                }
            }
            
            // update so they match
            pGameData.UINumOfCoins = GetPlayerNumOfCoins();
            
            // Social restores its own data from the same root, mirroring the SaveToXML call in
            // SaveGameData.
            if (m_pSocial != null)
            {
                m_pSocial.LoadFromXML(rootNode);
            }
        }
        
        public void MergeGameData(GameData pGameData1, GameData pGameData2, ref GameData pGameDataOut)
        {
        }
        
        /// <summary>
        /// Starts a transition to the frontend. Any fade in progress causes the call to be ignored,
        /// so repeated presses have no effect. Otherwise it starts a one-second centred circle fade
        /// to opaque and sets LoadingFrontendAssets. Update then finishes the switch once the
        /// screen is covered.
        /// </summary>
        public void SetStateFrontend(FrontendConfig pFrontendConfig)
        {
            if (m_pFader.IsFading())
            {
                return;
            }
            
            OEConfig config = MelbeTor.Config;

            // The timer starts at 0 before FadeToOpaque, so the closing circle runs its full
            // one-second length.
            if (m_pFader != null)
            {
                m_pFader.SetType(FaderType.Circle);
                m_pFader.SetTimeMax(1.0f);
                m_pFader.SetTime(0.0f);
                m_pFader.SetCirclePosition(config.screenWidth * 0.5f, config.screenHeight * 0.5f);
                m_pFader.FadeToOpaque();
            }
            
            // Leaving a level schedules a save for when the screen is opaque and plays the
            // fade-out sound 0.1 s later. Any other origin leaves the transition type Unspecified.
            if (m_state == GameState.Level)
            {
                m_transitionType = GameTransitionType.LevelToFrontend;
                SetSaveOnTransition();
                
                m_fadeOutSoundDelay = 0.1f;
            }
            else
            {
                m_transitionType = GameTransitionType.Unspecified;
            }
            
            m_state = GameState.LoadingFrontendAssets;
            
            // A null config keeps the previous frontend config, so the frontend reopens as it was
            // last configured.
            if (pFrontendConfig != null)
            {
                m_frontendConfig = pFrontendConfig;
            }
            
            // Music is stopped here. With m_musicPlayed cleared, the frontend track starts again
            // once the next reveal finishes.
            MelbeTor.Engine.MusicStop();
            m_musicPlayed = false;
        }
        
        /// <summary>
        /// Starts a transition into a level. It returns early only while the fader is fading to
        /// opaque, so it may be called during a reveal. The state is then set to
        /// FrontendFadeToCreateLevel, and Update continues the transition once the screen is
        /// covered.
        /// </summary>
        public void SetStateLevel(LevelConfig pLevelConfig)
        {
            // Only a fade towards opaque blocks the request; a reveal in progress does not.
            if (m_pFader.IsFadingToOpaque())
            {
                return;
            }

            if (m_pFader != null)
            {
                // GoToNextLevel sets CreateLevel just before calling this method, which marks a
                // next-level request. Such a request gets a 0.3 s wipe from the right, a deferred
                // save, and music lowered to 40% instead of stopped.
                if (m_state == GameState.CreateLevel)
                {
                    m_transitionType = GameTransitionType.LevelToLevel;
                    m_pFader.SetType(FaderType.SideFromRight);
                    m_pFader.SetTimeMax(0.300f);
                    m_pFader.SetTime(0.0f);
                    SetSaveOnTransition();
                    
                    MelbeTor.Engine.MusicSetVolume(m_gameData.musicVolume * 0.40f);
                }
                else
                {
                    // From the frontend, the circle closes on the level's fadePosition, which lets
                    // the transition start from a point the caller chooses.
                    m_transitionType = GameTransitionType.FrontendToLevel;
                    m_pFader.SetType(FaderType.Circle);
                    m_pFader.SetCirclePosition(pLevelConfig.fadePosition.x, pLevelConfig.fadePosition.y);
                    
                    // The 1.5 s duration and the UI fade-out sound are applied only when a System
                    // service is present. Without one, the fader keeps its previous maximum time.
                    if (m_pSystem != null)
                    {
                        m_pFader.SetTimeMax(1.5f);
                    
                        CommonSoundManager commonSoundManager = Globals.g_pGameManager.GetCommonSoundManager();
                        if (commonSoundManager != null)
                        {
                            commonSoundManager.Play((int)CommonSoundType.UIFadeOut);
                        }
                    }
                    
                    // The timer starts at 0 so the closing fade runs its full length. Music is
                    // stopped and re-armed for the in-game track.
                    m_pFader.SetTime(0.0f);
                    MelbeTor.Engine.MusicStop();
                    m_musicPlayed = false;
                }

                m_pFader.FadeToOpaque();
            }
            
            // Both transition types go through FrontendFadeToCreateLevel. The next-level case
            // reaches it with no frontend to dispose.
            m_state = GameState.FrontendFadeToCreateLevel;
            // The stored config is what LoadLevelAssets, LevelManager.Create and the next-level
            // helpers read afterwards.
            m_levelConfig = pLevelConfig;

            // Level entry is logged as a 1-based number for packs 1 to 5. For example, levelIndex
            // 4 in pack 3 logs "5" under LevelUI3. Other packs are not logged.
            LogisticManager logisticManager = Globals.g_pGameManager.GetLogisticManager();
            if (logisticManager != null)
            {
                String temp = new String('\0', 32);
                
                temp = String.Format("{0:D}", pLevelConfig.levelIndex + 1);
                if (pLevelConfig.packIndex == 1)
                {
                    logisticManager.LogEventParam((int)LogisticType.LevelUI1, "LEVEL", temp);
                }
                else if (pLevelConfig.packIndex == 2)
                {
                    logisticManager.LogEventParam((int)LogisticType.LevelUI2, "LEVEL", temp);
                }
                else if (pLevelConfig.packIndex == 3)
                {
                    logisticManager.LogEventParam((int)LogisticType.LevelUI3, "LEVEL", temp);
                }
                else if (pLevelConfig.packIndex == 4)
                {
                    logisticManager.LogEventParam((int)LogisticType.LevelUI4, "LEVEL", temp);
                }
                else if (pLevelConfig.packIndex == 5)
                {
                    logisticManager.LogEventParam((int)LogisticType.LevelUI5, "LEVEL", temp);
                }
            }
        }
        
        /// <summary>
        /// True when the level after the current one exists in the current pack. Example: a pack
        /// whose four parts hold 5 levels each has 20 levels, so from levelIndex 18 the next index
        /// is 19 and exists. From 19 the next index is 20, and the method returns false.
        /// </summary>
        public bool IfNextLevelExist()
        {
            int pPackIndex = m_levelConfig.packIndex;
            int pLevelIndex = m_levelConfig.levelIndex + 1;
            
            if (pPackIndex < 0 || pPackIndex >= GameDefines.DATA_MAX_PACKS)
            {
                return false;
            }
            // The next index must be below both the fixed DATA_MAX_LEVELS slot count and the
            // pack's actual level count.
            if (pLevelIndex < 0 || pLevelIndex >= GameDefines.DATA_MAX_LEVELS || pLevelIndex >= GetNumOfLevelsInPack(pPackIndex))
            {
                return false;
            }
            
            return true;
        }
        
        /// <summary>
        /// True when the next level in the current pack is unlocked. IsLevelUnlocked range-checks
        /// the index as well, so the last level of a pack also returns false.
        /// </summary>
        public bool CanGoToNextLevel()
        {
            int pPackIndex = m_levelConfig.packIndex;
            int pLevelIndex = m_levelConfig.levelIndex + 1;
            
            if (pPackIndex < 0 || pPackIndex >= GameDefines.DATA_MAX_PACKS)
            {
                return false;
            }
            
            if (Globals.g_pGameManager == null)
            {
                return false;
            }
            
            // Unlock status depends on part unlocks, so the next level can exist and still be
            // refused.
            if (!Globals.g_pGameManager.IsLevelUnlocked(pPackIndex, pLevelIndex))
            {
                return false;
            }
            
            return true;
        }

        /// <summary>
        /// Moves to the next level of the current pack through the LevelToLevel path.
        /// </summary>
        public void GoToNextLevel()
        {
            if (CanGoToNextLevel() == false)
            {
                return;
            }
            
            // Setting CreateLevel before SetStateLevel is what makes SetStateLevel treat this as a
            // LevelToLevel transition.
            m_state = GameState.CreateLevel;
            
            int pPackIndex = m_levelConfig.packIndex;
            int pLevelIndex = m_levelConfig.levelIndex + 1;
            
            LevelConfig pLevelConfig = new LevelConfig();
            // The new config starts from Init defaults, and only pack, level and file path are
            // filled in.
            pLevelConfig.Init();
            pLevelConfig.packIndex = pPackIndex;
            pLevelConfig.levelIndex = pLevelIndex;
            String path;
            GetLevelPath(pPackIndex, pLevelIndex, out path);
            pLevelConfig.filePath = path;
            
            // SetStateLevel switches the state to FrontendFadeToCreateLevel. From there Update
            // replaces the LevelManager without reloading assets.
            SetStateLevel(pLevelConfig);
        }
        
        /// <summary>
        /// Level count of a pack: the sum of its four parts' numberOfLevels. An out-of-range pack
        /// gives 0.
        /// </summary>
        public int GetNumOfLevelsInPack(int packIndex)
        {
            if (packIndex < 0 || packIndex >= GameDefines.DATA_MAX_PACKS)
            {
                return 0;
            }

            int numOfLevels = 0;
            
            // Always four parts, matching the four Part entries per pack in the save format.
            for (int i = 0; i < 4; i++)
            {
                numOfLevels += GameDefines.g_gamePackList.list[packIndex].partInfo[i].numberOfLevels;
            }
            
            return numOfLevels;
        }
        
        /// <summary>
        /// Maps a 0-based level index to its part by walking cumulative part sizes. With parts of
        /// 6, 6, 8 and 0 levels, index 7 fails 7 &lt; 6 at part 0 and passes 7 &lt; 12 at part 1,
        /// so the result is 1. The pack index is not range-checked, so callers validate it first.
        /// </summary>
        public int GetPartFromPackLevelIndex(int packIndex, int levelIndex)
        {
            int numOfLevels = 0;
            
            for (int i = 0; i < 4; i++)
            {
                numOfLevels += GameDefines.g_gamePackList.list[packIndex].partInfo[i].numberOfLevels;
                if (levelIndex < numOfLevels)
                {
                    return i;
                }
            }
            
            // -1 when levelIndex is at or beyond the pack's total level count.
            return -1;
        }
        
        /// <summary>
        /// Gives the inclusive first and last level index of a part. With parts of 6, 6, 8 and 0
        /// levels, part 2 gives 12 to 19.
        /// </summary>
        public bool GetLevelIndexFromTo(int packIndex, int partIndex, out int pLevelFromOut, out int plevelToOut)
        {
            pLevelFromOut = 0;
            plevelToOut = 0;
            int levelFrom = 0;
            int numOfLevels = 0;
            
            for (int i = 0; i < 4; i++)
            {
                numOfLevels = GameDefines.g_gamePackList.list[packIndex].partInfo[i].numberOfLevels;
                
                // An empty part, or a part index outside 0 to 3, returns false, and the outputs
                // keep their initial 0 values.
                if (partIndex == i && numOfLevels > 0)
                {
                    pLevelFromOut = levelFrom;
                    plevelToOut = levelFrom + numOfLevels - 1;
                    return true;
                }
                
                levelFrom += numOfLevels;
            }
            
            return false;
        }

        /// <summary>
        /// Uses the pack of the level config last set by SetStateLevel.
        /// </summary>
        public GamePackModeType GetPackModeType()
        {
            return GameDefines.g_gamePackList.list[m_levelConfig.packIndex].modeType;
        }
        
        /// <summary>
        /// Available equip slots: the DATA_MIN_EQUIP_ITEMS base plus one slot per owned ItemSlot
        /// item. EquipItem uses this count to wrap its slot search.
        /// </summary>
        public int GetItemSlotCount()
        {
            int count = GameDefines.DATA_MIN_EQUIP_ITEMS;
            
            count += GetItemCount(ItemType.ItemSlot);
            
            return count;
        }
        
        /// <summary>
        /// The hot rod counts only if at least one HotRod item is owned and the hot rod option is
        /// enabled. LoadLevelAssets uses this to choose which vehicle set to load.
        /// </summary>
        public bool IsHotRodUnlocked()
        {
            if (GetItemCount(ItemType.HotRod) > 0 && m_gameData.hotRodEnabled == true)
            {
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// Same range rules as the star and unlock queries: pack within DATA_MAX_PACKS, level below
        /// both DATA_MAX_LEVELS and the pack's own level count.
        /// </summary>
        public bool IsPackLevelValid(int packIndex, int levelIndex)
        {
            if (packIndex < 0 || packIndex >= GameDefines.DATA_MAX_PACKS)
            {
                return false;
            }
            if (levelIndex < 0 || levelIndex >= GameDefines.DATA_MAX_LEVELS || levelIndex >= GetNumOfLevelsInPack(packIndex))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns the best star count stored for a level, or 0 for an invalid pack, level or part.
        /// </summary>
        public int NumOfStarsUnlockedInPackLevel(int packIndex, int levelIndex)
        {
            if (packIndex < 0 || packIndex >= GameDefines.DATA_MAX_PACKS)
            {
                return 0;
            }
            if (levelIndex < 0 || levelIndex >= GameDefines.DATA_MAX_LEVELS || levelIndex >= GetNumOfLevelsInPack(packIndex))
            {
                return 0;
            }
            
            // The part lookup only validates the level. The result itself comes straight from
            // highestStarCount.
            int partIndex = GetPartFromPackLevelIndex(packIndex, levelIndex);
            if (partIndex < 0 || partIndex >= GameDefines.DATA_MAX_PARTS)
            {
                return 0;
            }
            
            return (int)m_gameData.highestStarCount[packIndex, levelIndex];
        }
        
        /// <summary>
        /// Sums the best star counts over every level of the pack.
        /// </summary>
        public int NumOfStarsUnlockedInPack(int packIndex)
        {
            if (packIndex < 0 || packIndex >= GameDefines.DATA_MAX_PACKS)
            {
                return 0;
            }
            
            int starCount = 0;
            int totalCount = 0;
            
            int numOfLevels = GetNumOfLevelsInPack(packIndex);
            
            for (int i = 0; i < numOfLevels; i++)
            {
                starCount = NumOfStarsUnlockedInPackLevel(packIndex, i);
                
                totalCount += starCount;
            }

            return totalCount;
        }
        
        /// <summary>
        /// Sums best star counts only over levels whose part equals partIndex.
        /// </summary>
        public int NumOfStarsUnlockedInPackPart(int packIndex, int partIndex)
        {
            if (packIndex < 0 || packIndex >= GameDefines.DATA_MAX_PACKS)
            {
                return 0;
            }
            if (partIndex < 0 || partIndex >= GameDefines.DATA_MAX_PARTS)
            {
                return 0;
            }
            
            int starCount = 0;
            int totalCount = 0;
            
            int numOfLevels = GetNumOfLevelsInPack(packIndex);
            
            for (int i = 0; i < numOfLevels; i++)
            {
                // Each level's part is found again with GetPartFromPackLevelIndex, so parts are
                // matched through the pack tables rather than through stored data.
                if (GetPartFromPackLevelIndex(packIndex, i) != partIndex)
                {
                    continue;
                }
                
                starCount = NumOfStarsUnlockedInPackLevel(packIndex, i);
                
                totalCount += starCount;
            }

            return totalCount;
        }
        
        /// <summary>
        /// The most stars the player could hold in the pack right now: LEVEL_SELECT_PANEL_MAX_STARS
        /// for each unlocked level, and nothing for locked ones.
        /// </summary>
        public int NumOfStarsCanUnlockInPack(int packIndex)
        {
            if (packIndex < 0 || packIndex >= GameDefines.DATA_MAX_PACKS)
            {
                return 0;
            }
            
            int starCount = 0;
            int numOfLevels = GetNumOfLevelsInPack(packIndex);
            for (int i = 0; i < numOfLevels; i++)
            {
                if (IsLevelUnlocked(packIndex, i) == true)
                {
                    starCount += GameDefines.LEVEL_SELECT_PANEL_MAX_STARS;
                }
            }

            return starCount;
        }
        
        /// <summary>
        /// A pack is playable when its state is Playable. With the debug flag set, ComingSoon packs
        /// count as playable too. The achievement and part-unlock scans skip packs that are not
        /// playable.
        /// </summary>
        public bool IsPackPlayable(int packIndex)
        {
            if (packIndex < 0 || packIndex >= GameDefines.DATA_MAX_PACKS)
            {
                return false;
            }

            if (GameDefines.g_gamePackList.list[packIndex].state == GamePackState.Playable)
            {
                return true;
            }
            
            // This override affects only ComingSoon packs; other non-playable states stay
            // excluded.
            if (GameDefines.DEBUG__PLAY_COMING_SOON_PACK == true)
            {
                if (GameDefines.g_gamePackList.list[packIndex].state == GamePackState.ComingSoon)
                {
                    return true;
                }
            }
            
            return false;
        }
        
        /// <summary>
        /// Decides whether a part of a pack is open. Checks are tried in this order: debug
        /// unlock-all, the fixed demo table, the purchased unlock-all flag, parts needing zero
        /// stars, then the player's total star count against the part's threshold.
        /// </summary>
        public bool IsPackUnlocked(int packIndex, int partIndex)
        {
            if (packIndex < 0 || packIndex >= GameDefines.DATA_MAX_PACKS)
            {
                return false;
            }
            if (partIndex < 0 || partIndex >= GameDefines.DATA_MAX_PARTS)
            {
                return false;
            }
            
            // The debug flag opens every part, ahead of the demo restrictions.
            if (GameDefines.DEBUG__UNLOCK_PACKS == true)
            {
                return true;
            }
            
            // In demo builds only these parts open: pack 1 parts 1 to 3, packs 2 and 3 parts 1 and
            // 2, and pack 4 part 1. Everything else stays locked, whatever the star count.
            if (GameDefines.DEBUG__DEMO == true)
            {
                if (packIndex == (int)PackID.Pack_1)
                {
                    if (partIndex == (int)GamePackType.Part1 || partIndex == (int)GamePackType.Part2 || partIndex == (int)GamePackType.Part3)
                    {
                        return true;
                    }
                }
                else if (packIndex == (int)PackID.Pack_2)
                {
                    if (partIndex == (int)GamePackType.Part1 || partIndex == (int)GamePackType.Part2)
                    {
                        return true;
                    }
                }
                else if (packIndex == (int)PackID.Pack_3)
                {
                    if (partIndex == (int)GamePackType.Part1 || partIndex == (int)GamePackType.Part2)
                    {
                        return true;
                    }
                }
                else if (packIndex == (int)PackID.Pack_4)
                {
                    if (partIndex == (int)GamePackType.Part1)
                    {
                        return true;
                    }
                }
                
                return false;
            }

            // Set by the UNLOCKLEVELS purchase in IAPSuccessful.
            if (m_gameData.unlockAllLevels == true)
            {
                return true;
            }
            
            // Parts with a threshold of zero are open from the start.
            if (GameDefines.g_gamePackList.list[packIndex].partInfo[partIndex].numStarsToUnlock == 0)
            {
                return true;
            }
            
            // Example: a part needing 30 stars opens once playerNumOfStars reaches 30.
            // UnlockStarsInPackLevel recomputes that total.
            if (m_gameData.playerNumOfStars >= GameDefines.g_gamePackList.list[packIndex].partInfo[partIndex].numStarsToUnlock)
            {
                return true;
            }
            
            return false;
        }

        /// <summary>
        /// A level is unlocked when its part is unlocked. Invalid pack, level or part indexes give
        /// false.
        /// </summary>
        public bool IsLevelUnlocked(int packIndex, int levelIndex)
        {
            if (packIndex < 0 || packIndex >= GameDefines.DATA_MAX_PACKS)
            {
                return false;
            }
            if (levelIndex < 0 || levelIndex >= GameDefines.DATA_MAX_LEVELS || levelIndex >= GetNumOfLevelsInPack(packIndex))
            {
                return false;
            }

            int partIndex = GetPartFromPackLevelIndex(packIndex, levelIndex);
            if (partIndex < 0 || partIndex >= GameDefines.DATA_MAX_PARTS)
            {
                return false;
            }

            // The level itself has no unlock state of its own; only its part's state counts.
            return IsPackUnlocked(packIndex, partIndex);
        }

        /// <summary>
        /// Records the star flags earned in a finished level. It keeps the best star count,
        /// recomputes the player's total, and then, outside demo builds, checks for newly opened
        /// parts and pack achievements.
        /// </summary>
        public void UnlockStarsInPackLevel(int packIndex, int levelIndex, uint flag)
        {
            if (packIndex < 0 || packIndex >= GameDefines.DATA_MAX_PACKS)
            {
                return;
            }
            if (levelIndex < 0 || levelIndex >= GameDefines.DATA_MAX_LEVELS || levelIndex >= GetNumOfLevelsInPack(packIndex))
            {
                return;
            }
            
            int partIndex = GetPartFromPackLevelIndex(packIndex, levelIndex);
            if (partIndex < 0 || partIndex >= GameDefines.DATA_MAX_PARTS)
            {
                return;
            }
            
            // The latest flags always replace the stored ones, even when they earn fewer stars
            // than before.
            m_gameData.lastStarFlag[packIndex, levelIndex] = flag;
            
            int numOfStars = 0;
            // Each of the three flag bits adds one star. Flags with PICKUP and TIME but not
            // PERFECT give 2.
            if ((m_gameData.lastStarFlag[packIndex, levelIndex] & GameDefines.STAR_FLAG_PICKUP) == GameDefines.STAR_FLAG_PICKUP)
            {
                numOfStars++;
            }
            if ((m_gameData.lastStarFlag[packIndex, levelIndex] & GameDefines.STAR_FLAG_PERFECT) == GameDefines.STAR_FLAG_PERFECT)
            {
                numOfStars++;
            }
            if ((m_gameData.lastStarFlag[packIndex, levelIndex] & GameDefines.STAR_FLAG_TIME) == GameDefines.STAR_FLAG_TIME)
            {
                numOfStars++;
            }
            // The best count only rises. A replay earning 2 stars leaves a stored 3 in place.
            if (numOfStars > m_gameData.highestStarCount[packIndex, levelIndex])
            {
                m_gameData.highestStarCount[packIndex, levelIndex] = (uint)numOfStars;
            }
            
            int starCount = 0;
            int starTempCount = 0;
            // The total is rebuilt from scratch by summing packs from PackID.Pack_1 up to
            // DATA_MAX_PACKS.
            for (int i = (int)PackID.Pack_1; i < GameDefines.DATA_MAX_PACKS; i++)
            {
                starTempCount = NumOfStarsUnlockedInPack(i);
                starCount += starTempCount;
            }
            m_gameData.playerNumOfStars = starCount;
            
            // Demo builds stop after updating stars, so no part unlocks, notifications or
            // achievements are triggered.
            if (GameDefines.DEBUG__DEMO == true)
            {
                return;
            }
            
            // Runs after the star total is updated, so parts opened by the new stars are detected
            // in this same call.
            CheckForNewParts();
            CheckPackAchievements();
        }
        
        /// <summary>
        /// Awards the per-pack unlock achievement when every part of a playable pack is open. It
        /// awards the per-pack star achievement when the pack's stars reach three per level.
        /// Nothing happens without a Social service.
        /// </summary>
        public void CheckPackAchievements()
        {
            if (m_pSocial == null)
            {
                return;
            }
            
            // Both tables are indexed by pack index. Entries of -1 have no achievement. Each table
            // has seven entries, so pack indexes must stay below seven.
            int[] packAchievements =
            {
                -1,
                (int)AchievementType.Unlock01,
                (int)AchievementType.Unlock02,
                (int)AchievementType.Unlock03,
                (int)AchievementType.Unlock04,
                (int)AchievementType.Unlock05,
                -1,
            };
            int[] packStarAchievements =
            {
                -1,
                (int)AchievementType.Perfect01,
                (int)AchievementType.Perfect02,
                (int)AchievementType.Perfect03,
                (int)AchievementType.Perfect04,
                (int)AchievementType.Perfect05,
                -1,
            };
            
            // Non-playable packs are skipped entirely.
            for (int i = 0; i < GameDefines.DATA_MAX_PACKS; i++)
            {
                if (IsPackPlayable(i) == false)
                {
                    continue;
                }
                
                // The unlock achievement requires all DATA_MAX_PARTS parts of the pack to be
                // unlocked.
                bool passed = true;
                for (int j = 0; j < GameDefines.DATA_MAX_PARTS; j++)
                {
                    if (Globals.g_pGameManager.IsPackUnlocked(i, j) == false)
                    {
                        passed = false;
                        break;
                    }
                }
                
                if (passed == true && packAchievements[i] > -1)
                {
                    m_pSocial.UnlockAchievement(packAchievements[i]);
                }
                
                // check stars
                int maxOfStars = GetNumOfLevelsInPack(i) * 3;
                // The full-star target is three stars per level. For example, a 20-level pack
                // needs 60.
                int count = NumOfStarsUnlockedInPack(i);
                if (count >= maxOfStars && packStarAchievements[i] > -1)
                {
                    m_pSocial.UnlockAchievement(packStarAchievements[i]);
                }
            }
        }
        
        /// <summary>
        /// Awards the all-items achievement once every purchasable item has either been bought or
        /// is currently owned.
        /// </summary>
        public void CheckAllItemsAchievement()
        {
            int numOfAvailableItems = 0;
            int numOfItems = 0;
            
            for (int i = 0; i < (int)ItemType.Max; i++)
            {
                if ((GameDefines.g_itemInfoList.list[i].flag & GameDefines.ITEM_FLAG_PURCHASABLE) == GameDefines.ITEM_FLAG_PURCHASABLE)
                {
                    numOfAvailableItems++;
                    
                    if (m_gameData.itemPurchased[i] == true || GetItemCount((ItemType)i) > 0)
                    {
                        numOfItems++;
                    }
                }
            }

            // If no item is marked purchasable, both counts are 0 and the comparison still passes.
            if (numOfItems >= numOfAvailableItems)
            {
                if (m_pSocial != null)
                {
                    m_pSocial.UnlockAchievement((int)AchievementType.BuyAllItems);
                }
            }
        }
        
        /// <summary>
        /// Marks each part of a playable pack as unlocked the first time its first level becomes
        /// unlocked. Each new unlock is logged, and one notification is posted if any part after
        /// Part1 opened.
        /// </summary>
        public void CheckForNewParts()
        {
            int pLevelFromOut = 0;
            int plevelToOut = 0;
            bool unlockedNewAreaNotify = false;
            
            for (int p = 0; p < GameDefines.DATA_MAX_PACKS; p++)
            {
                if (IsPackPlayable(p) == false)
                {
                    continue;
                }
                
                for (int i = 0; i < (int)GamePackType.Max; i++)
                {
                    // Parts already recorded as unlocked are skipped, so each part is logged and
                    // counted only once.
                    if (m_gameData.partUnlocked[p, i] == true)
                    {
                        continue;
                    }

                    // A part opens when its first level is unlocked. Empty parts fail
                    // GetLevelIndexFromTo and are never marked.
                    if (GetLevelIndexFromTo(p, i, out pLevelFromOut, out plevelToOut) == true && IsLevelUnlocked(p, pLevelFromOut) == true)
                    {
                        m_gameData.partUnlocked[p, i] = true;
                        
                        // Part1 unlocks do not trigger the "new levels" notification.
                        if (i > (int)GamePackType.Part1)
                        {
                            unlockedNewAreaNotify = true;
                        }
                        
                        // LOGISTIC: Part Info
                        long playerCoins = m_gameData.coinPickUpTotalCount;
                        string playerCoinsI = new string('\0', 64);
                        // Buckets the lifetime coin pickups in steps of 100 from 10000 down. 2345
                        // pickups give "CORN_2300", 50 give "CORN_0", and anything above 10000
                        // gives "CORN_10000". With 0 pickups no bucket matches and the
                        // preallocated string is kept.
                        for (long k = 10000; k >= 0; k -= 100)
                        {
                            if (playerCoins > k)
                            {
                                playerCoinsI = String.Format("CORN_{0:D}", k);
                                break;
                            }
                        }

                        LogisticManager logisticManager = Globals.g_pGameManager.GetLogisticManager();
                        if (logisticManager != null)
                        {
                            string tempS = new string('\0', 32);
                            // The part is logged 1-based, as PART_1 to PART_4, under a logging
                            // type chosen by pack 1 to 5.
                            tempS = String.Format("PART_{0:D}", i + 1);
                            if (p == (int)PackID.Pack_1)
                            {
                                logisticManager.LogEventParam((int)LogisticType.UnlockPack1, tempS, playerCoinsI);
                            }
                            else if (p == (int)PackID.Pack_2)
                            {
                                logisticManager.LogEventParam((int)LogisticType.UnlockPack2, tempS, playerCoinsI);
                            }
                            else if (p == (int)PackID.Pack_3)
                            {
                                logisticManager.LogEventParam((int)LogisticType.UnlockPack3, tempS, playerCoinsI);
                            }
                            else if (p == (int)PackID.Pack_4)
                            {
                                logisticManager.LogEventParam((int)LogisticType.UnlockPack4, tempS, playerCoinsI);
                            }
                            else if (p == (int)PackID.Pack_5)
                            {
                                logisticManager.LogEventParam((int)LogisticType.UnlockPack5, tempS, playerCoinsI);
                            }
                        }
                    }
                }
            }
            
            // A single notification is posted, however many parts opened in this pass.
            if (unlockedNewAreaNotify == true)
            {
                if (m_pMessageScreen != null)
                {
                    m_pMessageScreen.AddNotify("New levels unlocked!", 0, MessageNotifyType.Basic);
                }
            }
        }
        
        /// <summary>
        /// True when any part of the pack is unlocked but has no stars yet.
        /// </summary>
        public bool IsTherePartUnplayedInPack(int packIndex)
        {
            if (packIndex < 0 || packIndex >= GameDefines.DATA_MAX_PACKS)
            {
                return false;
            }
            
            for (int i = 0; i < GameDefines.DATA_MAX_PARTS; i++)
            {
                if (IsPackPartUnplayed(packIndex, i) == true)
                {
                    return true;
                }
            }
            
            return false;
        }
        
        /// <summary>
        /// A part counts as unplayed when it is unlocked and the player has not earned a single
        /// star in any of its levels.
        /// </summary>
        public bool IsPackPartUnplayed(int packIndex, int partIndex)
        {
            if (packIndex < 0 || packIndex >= GameDefines.DATA_MAX_PACKS)
            {
                return false;
            }
            
            if (partIndex < 0 || partIndex >= GameDefines.DATA_MAX_PARTS)
            {
                return false;
            }

            if (IsPackUnlocked(packIndex, partIndex) == true)
            {
                if (NumOfStarsUnlockedInPackPart(packIndex, partIndex) == 0)
                {
                    return true;
                }
            }
            
            return false;
        }
        
        /// <summary>
        /// The price grows with the number already owned: base cost plus base × owned ×
        /// incrementCost, truncated to an int.
        /// </summary>
        public int GetItemCost(ItemType itemType)
        {
            int cost = GameDefines.g_itemInfoList.list[(int)itemType].cost;
            // Example: base 100, two owned, increment 0.5 gives 100 + 100 = 200. With none owned
            // the cost is the base 100.
            int count = (int)((float)cost * GetItemCount(itemType) * GameDefines.g_itemInfoList.list[(int)itemType].incrementCost);
            cost = cost + count;
            
            return cost;
        }
        
        /// <summary>
        /// Scans purchasable items for the lowest current price, including the owned-count
        /// increase. If none is purchasable it returns ItemType.None and outputs the starting value
        /// of 9999999.
        /// </summary>
        public ItemType GetCheapestItem(out int pCheapestCost)
        {
            // Starting value any real price is expected to beat. A cost equal to it is not taken,
            // because the comparison is strictly less.
            int cheapestCost = 9999999;
            int cost;
            ItemType cheapestItem = ItemType.None;
            
            for (int i = 0; i < (int)ItemType.Max; i++)
            {
                if ((GameDefines.g_itemInfoList.list[i].flag & GameDefines.ITEM_FLAG_PURCHASABLE) == GameDefines.ITEM_FLAG_PURCHASABLE)
                {
                    cost = GetItemCost((ItemType)i);
                    if (cost < cheapestCost)
                    {
                        cheapestCost = cost;
                        cheapestItem = (ItemType)i;
                    }
                }
            }
            
            pCheapestCost = cheapestCost;
            return cheapestItem;
        }
        
        /// <summary>
        /// Needs enough coins for the current price and fewer owned than the item's maxCount.
        /// </summary>
        public bool CanBuyItem(ItemType itemType)
        {
            if (GetPlayerNumOfCoins() < GetItemCost(itemType))
            {
                return false;
            }
            if (GetItemCount(itemType) >= GameDefines.g_itemInfoList.list[(int)itemType].maxCount)
            {
                return false;
            }
                
            return true;
        }
        
        /// <summary>
        /// Performs a purchase when CanBuyItem allows it. The steps run in order: charge the coins,
        /// add one item, mark it purchased, update the spend statistics and achievements, then try
        /// to equip it.
        /// </summary>
        public void BuyItem(ItemType itemType)
        {
            if (CanBuyItem(itemType) == true)
            {
                int cost = GetItemCost(itemType);
                
                // The cost is read before the count goes up. The player pays the price for the
                // number owned before this purchase.
                long playerCoins = GetPlayerNumOfCoins();
                playerCoins -= cost;
                SetPlayerNumOfCoins(playerCoins);
                
                int itemCount = GetItemCount(itemType);
                itemCount++;
                SetItemCount(itemType, itemCount);
                m_gameData.itemPurchased[(int)itemType] = true;

                m_gameData.itemBoughtTotalCount++;
                m_gameData.coinSpentTotalCount += cost;
                
                if (m_pSocial != null)
                {
                    m_pSocial.UnlockAchievement((int)AchievementType.BuyItem);
                }
                
                CheckAllItemsAchievement();
                
                OnBuyItem(itemType);
                
                // Equipping comes after the count increase, so CanEquipItem sees the newly bought
                // item.
                EquipItem(itemType);
            }
        }
        
        /// <summary>
        /// Equippable only when at least one is owned and the item info has the equip flag.
        /// </summary>
        public bool CanEquipItem(ItemType itemType)
        {
            if (GetItemCount(itemType) <= 0)
            {
                return false;
            }
            if ((GameDefines.g_itemInfoList.list[(int)itemType].flag & GameDefines.ITEM_FLAG_EQUIP) != GameDefines.ITEM_FLAG_EQUIP)
            {
                return false;
            }
            
            return true;
        }
        
        /// <summary>
        /// Puts the item in the current equip slot, then moves the slot cursor to the next empty
        /// slot. If the item already fills as many slots as are owned, one of those slots is freed
        /// first, so the item is never equipped more times than owned.
        /// </summary>
        public void EquipItem(ItemType itemType)
        {
            if (CanEquipItem(itemType) == true)
            {
                // Counts the slots across all DATA_MAX_EQUIP_ITEMS that already hold this type.
                int equippedCount = 0;
                for (int i = 0; i < GameDefines.DATA_MAX_EQUIP_ITEMS; i++)
                {
                    if (m_gameData.itemEquipped[i] == (int)itemType)
                    {
                        equippedCount++;
                    }
                }
                
                // Example: one Hint owned and already in slot 0. Slot 0 is cleared before the Hint
                // goes into the current slot, so the single Hint moves rather than being
                // duplicated.
                if (equippedCount >= GetItemCount(itemType))
                {
                    for (int i = 0; i < GameDefines.DATA_MAX_EQUIP_ITEMS; i++)
                    {
                        if (m_gameData.itemEquipped[i] == (int)itemType)
                        {
                            m_gameData.itemEquipped[i] = (int)ItemType.None;
                            break;
                        }
                    }
                }
                
                // itemSlotEquipIndex is assumed to be a valid slot; it is not range-checked here.
                m_gameData.itemEquipped[m_gameData.itemSlotEquipIndex] = (int)itemType;
                
                // The search starts at the next slot and wraps at GetItemSlotCount. With 3 slots,
                // cursor 1 and slots [Hint, Hint, None], slot 2 is empty and becomes the new
                // cursor.
                int tempIndex = m_gameData.itemSlotEquipIndex + 1;
                int max = GetItemSlotCount();
                
                // If every slot is full the loop ends without a match. The cursor stays where it
                // was, and the next equip overwrites that slot.
                for (int i = 0; i < max; i++)
                {
                    if (tempIndex >= max)
                    {
                        tempIndex = 0;
                    }

                    if (m_gameData.itemEquipped[tempIndex] == (int)ItemType.None)
                    {
                        m_gameData.itemSlotEquipIndex = tempIndex;
                        break;
                    }
                    
                    tempIndex++;
                }
            }
        }

        /// <summary>
        /// Uses up the item in a slot: one is taken off the owned count. The slot is cleared only
        /// when more slots hold the item than remain owned.
        /// </summary>
        public void RemoveEquippedItem(int index)
        {
            if (index < 0 || index >= GameDefines.DATA_MAX_EQUIP_ITEMS)
            {
                return;
            }

            ItemType itemType = (ItemType)m_gameData.itemEquipped[index];
                
            // Nothing is deducted when none are owned; the slot check below still runs.
            int count = GetItemCount(itemType);
            if (count > 0)
            {
                count--;
                SetItemCount(itemType, count);
                
                if (GetItemCount(itemType) < 0)
                {
                    SetItemCount(itemType, 0);
                    OEUtils.Log("GameManager: Item is less than 0!");
                }
            }
            
            // Example: two owned and equipped in two slots. After use one remains, and 2 equipped
            // > 1 owned, so this slot is cleared. With three owned, two remain and the slot keeps
            // the item.
            int itemTotalEquipped = 0;
            for (int i = 0; i < GameDefines.DATA_MAX_EQUIP_ITEMS; i++)
            {
                if (m_gameData.itemEquipped[i] == (int)itemType)
                {
                    itemTotalEquipped++;
                }
            }
            if (itemTotalEquipped > GetItemCount(itemType))
            {
                m_gameData.itemEquipped[index] = (int)ItemType.None;
            }
        }
        
        /// <summary>
        /// Records a purchase in GameData.IAPItems with a UTC-based UID. The record is written to
        /// disk with the IAPs section on the next save. None is ignored.
        /// </summary>
        public void BuyIAP(IAPItemType type)
        {
            if (type == IAPItemType.None)
            {
                return;
            }

            IAPItemData data = new IAPItemData();
            data.type = type;
            // The UID comes from the raw UTC value at the time of the call.
            data.UID = Utils.GetUTCRaw();
            m_gameData.IAPItems.Add(data);
        }

        public long GetTotalCoinsFromIAPItems()
        {
            long totalCoins = 0;
            
            return totalCoins;
        }
        
        /// <summary>
        /// Adds one coin, or two when doubled, capping the balance at 99999. It then checks the
        /// corn achievement.
        /// </summary>
        public void PickUpCoin(bool doubleCoins)
        {
            long singleCoinValue = 1;
            if (doubleCoins == true)
            {
                singleCoinValue *= 2;
            }
            
            long playerCoins = GetPlayerNumOfCoins();
            playerCoins += singleCoinValue;
            SetPlayerNumOfCoins(playerCoins);
            
            // Example: a balance of 99998 with doubled coins reaches 100000, so it is set back to
            // 99999. The clamp itself is recorded in the neg counter.
            if (GetPlayerNumOfCoins() > 99999)
            {
                SetPlayerNumOfCoins(99999);
            }
            
            // The achievement test reads coinPickUpTotalCount, which this method does not change.
            if (m_pSocial != null && m_gameData.coinPickUpTotalCount >= 2000)
            {
                m_pSocial.UnlockAchievement((int)AchievementType.CollectCorn);
            }
        }
        
        /// <summary>
        /// Takes one or two coins when the balance is above zero.
        /// </summary>
        public void RemoveCoin(bool doubleCoins)
        {
            long singleCoinValue = 1;
            if (doubleCoins == true)
            {
                singleCoinValue *= 2;
            }
            
            // Example: a balance of 1 with doubled coins targets -1. SetPlayerNumOfCoins adds 2 to
            // the neg counter, and GetPlayerNumOfCoins then logs and reports 0.
            if (GetPlayerNumOfCoins() > 0)
            {
                long playerCoins = GetPlayerNumOfCoins();
                playerCoins -= singleCoinValue;
                SetPlayerNumOfCoins(playerCoins);
            }
        }
        
        /// <summary>
        /// The star component of the level score is a fixed value, independent of how many stars
        /// were earned.
        /// </summary>
        public uint GetStarScore()
        {
            return GameDefines.SCORE_STARS_ONE_STAR;
        }
        
        /// <summary>
        /// Each grown tree adds SCORE_STARS_TREE.
        /// </summary>
        public uint GetTreeScore(int treeCount)
        {
            return (uint)(treeCount * GameDefines.SCORE_STARS_TREE);
        }
        
        /// <summary>
        /// Awards SCORE_STARS_TIME for each whole second finished under the target. The target is
        /// raised by one second, and finishing over it scores 0.
        /// </summary>
        public uint GetTimeScore(double time, double timeToBeat)
        {
            // Example: a target of 30.0 becomes 31 and a time of 25.7 truncates to 25. The
            // difference of 6 is multiplied by SCORE_STARS_TIME.
            uint timeToBeatU = (uint)(timeToBeat + 1.0f); // round it up
            uint timeU = (uint)time;
            int timeDifference = (int)timeToBeatU - (int)timeU;
            if (timeDifference < 0)
            {
                timeDifference = 0;
            }
            uint timeScore = (uint)timeDifference * GameDefines.SCORE_STARS_TIME;
            
            return timeScore;
        }
        
        /// <summary>
        /// Sums the fixed star score, the tree score from the current world and the time score from
        /// the cleared time against the world's target. The tree and time parts are 0 when no world
        /// or level manager exists.
        /// </summary>
        public uint GetLevelScore()
        {
            uint starScore = GetStarScore();
            
            uint treeScore = 0;
            // The world and level manager are read through Globals, not through m_pLevelManager.
            World world = Globals.LevelManager_GetWorld();
            if (world != null)
            {
                int treeCount = world.GetNumberOfGrownTrees();
                treeScore = GetTreeScore(treeCount); 
            }

            uint timeScore = 0;
            LevelManager levelManager = Globals.g_pLevelManager;
            if (levelManager != null && world != null)
            {
                double clearTime = levelManager.GetClearedTime();
                double timeToBeat = world.GetTimeToBeat();
                timeScore = GetTimeScore(clearTime, timeToBeat);
            }

            uint total = starScore + treeScore + timeScore;
            return total;
        }
        
        /// <summary>
        /// Sums the best scores of every pack and level slot, optionally leaving out one slot. The
        /// default -1 matches no slot, so nothing is skipped.
        /// </summary>
        public ulong GetSuperScore(int exceptPackIndex = -1, int exceptLevelIndex = -1)
        {
            ulong superScore = 0;
            
            for (int p = 0; p < GameDefines.DATA_MAX_PACKS; p++)
            {
                for (int l = 0; l < GameDefines.DATA_MAX_LEVELS; l++)
                {
                    // Both indexes must match to skip a slot, so only that one level is excluded.
                    if (exceptPackIndex == p && exceptLevelIndex == l)
                    {
                        continue;
                    }
                    
                    superScore += m_gameData.highestScore[p, l];
                }
            }
            
            return superScore;
        }
        
        public void OnBuyItem(ItemType itemType)
        {
        }
        
        /// <summary>
        /// The balance is derived, never stored. It is everything added (pos), plus coins from IAP
        /// items, minus everything spent (neg). Both counters only grow, and a negative result is
        /// reported as 0 and logged.
        /// </summary>
        public long GetPlayerNumOfCoins()
        {
            long coins = 0;
            
            coins += m_gameData.playerNumOfCoinsPos;
            coins += GetTotalCoinsFromIAPItems();
            coins -= m_gameData.playerNumOfCoinsNeg;
            
            // This clamp is why overspending shows as 0 rather than a negative balance.
            if (coins < 0)
            {
                coins = 0;
                OEUtils.Log("GetPlayerNumOfCoins: Shouldn't be here!");
            }
            
            return coins;
        }
        
        /// <summary>
        /// Moves the balance to amount by adding the difference to the pos or neg counter. Example:
        /// balance 50 and amount 30 adds 20 to neg. Amount 80 adds 30 to pos. An equal amount
        /// changes nothing.
        /// </summary>
        public void SetPlayerNumOfCoins(long amount)
        {
            long pCoins = GetPlayerNumOfCoins();

            // Because GetPlayerNumOfCoins clamps at 0, a negative amount still adds to neg, but
            // the visible balance stays 0.
            if (amount > pCoins)
            {
                long addCoins = amount - pCoins;

                m_gameData.playerNumOfCoinsPos += addCoins;
            }
            else if (pCoins > amount)
            {
                long removeCoins = pCoins - amount;
                m_gameData.playerNumOfCoinsNeg += removeCoins;
            }
        }
        
        /// <summary>
        /// Owned count, derived as pos minus neg like the coin balance. It is not clamped, so it
        /// can be negative; RemoveEquippedItem resets that case to 0. An out-of-range type gives 0.
        /// </summary>
        public int GetItemCount(ItemType type)
        {
            if ((int)type < (int)ItemType.None || (int)type >= (int)ItemType.Max)
            {
                return 0;
            }

            int itemCount = 0;
            itemCount += m_gameData.itemCountPos[(int)type];
            itemCount -= m_gameData.itemCountNeg[(int)type];
            
            return itemCount;
        }
        
        /// <summary>
        /// Moves the owned count to amount by adding the difference to the pos or neg counter.
        /// Out-of-range types are ignored.
        /// </summary>
        public void SetItemCount(ItemType type, int amount)
        {
            if ((int)type < (int)ItemType.None || (int)type >= (int)ItemType.Max)
            {
                return;
            }
            
            int itemCount = GetItemCount(type);
            
            if (amount > itemCount)
            {
                int addItems = amount - itemCount;
                
                m_gameData.itemCountPos[(int)type] += addItems;
            }
            else if (itemCount > amount)
            {
                int removeItems = itemCount - amount;
                m_gameData.itemCountNeg[(int)type] += removeItems;
            }
        }
        
        /// <summary>
        /// Shows at most one pack-unlock dialog per call. It takes the first pack-unlock dialog, in
        /// pack 2 to 6 order, that has not been played. The dialog is shown only if part 0 of that
        /// pack is unlocked. If that pack is still locked, later packs are not checked in this
        /// call. Returns true when a dialog was shown.
        /// </summary>
        public bool CheckForPackUnlockDialog()
        {
            if (m_pDialogManager == null)
            {
                return false;
            }
            if (m_gameData.unlockAllLevels == true)
            {
                return false;
            }
            if (GameDefines.DEBUG__UNLOCK_PACKS == true)
            {
                return false;
            }
            // Each dialog is marked played as it is shown, so the next call moves on to the
            // following pack.
            if (m_gameData.dialogPlayed[(int)DialogID.GoToPack2Unlock] == false)
            {
                if (IsPackUnlocked((int)PackID.Pack_2, 0) == true)
                {
                    // The dialog appears after a 1.5 s delay.
                    m_pDialogManager.Show(DialogID.GoToPack2Unlock, 1.5f, false);
                    m_gameData.dialogPlayed[(int)DialogID.GoToPack2Unlock] = true;
                    return true;
                }
            }
            else if (m_gameData.dialogPlayed[(int)DialogID.GoToPack3Unlock] == false)
            {
                if (IsPackUnlocked((int)PackID.Pack_3, 0) == true)
                {
                    m_pDialogManager.Show(DialogID.GoToPack3Unlock, 1.5f, false);
                    m_gameData.dialogPlayed[(int)DialogID.GoToPack3Unlock] = true;
                    return true;
                }
            }
            else if (m_gameData.dialogPlayed[(int)DialogID.GoToPack4Unlock] == false)
            {
                if (IsPackUnlocked((int)PackID.Pack_4, 0) == true)
                {
                    m_pDialogManager.Show(DialogID.GoToPack4Unlock, 1.5f, false);
                    m_gameData.dialogPlayed[(int)DialogID.GoToPack4Unlock] = true;
                    return true;
                }
            }
            else if (m_gameData.dialogPlayed[(int)DialogID.GoToPack5Unlock] == false)
            {
                if (IsPackUnlocked((int)PackID.Pack_5, 0) == true)
                {
                    m_pDialogManager.Show(DialogID.GoToPack5Unlock, 1.5f, false);
                    m_gameData.dialogPlayed[(int)DialogID.GoToPack5Unlock] = true;
                    return true;
                }
            }
            else if (m_gameData.dialogPlayed[(int)DialogID.GoToPack6Unlock] == false)
            {
                if (IsPackUnlocked((int)PackID.Pack_6, 0) == true)
                {
                    m_pDialogManager.Show(DialogID.GoToPack6Unlock, 1.5f, false);
                    m_gameData.dialogPlayed[(int)DialogID.GoToPack6Unlock] = true;
                    return true;
                }
            }
            
            return false;
        }
        
        // SYSTEM CALLBACKS
        public void SystemReloadAssetsStarting()
        {
        }
        
        public void SystemReloadAssetsFinished()
        {
        }
        
        public void SystemIAPProductChangedState(String pProductID, int NewState)
        {
        }
        
        public void SystemIAPError(String pProductID, int RequestType, int ErrorCode)
        {
        }
        
        public void Activate()
        {
        }
        
        public void Deactivate()
        {
        }

        /// <summary>
        /// Replaces any open dialog with the IAP check dialog. GamePadBtnReleased refuses to
        /// dismiss it with Square or R.
        /// </summary>
        public void IAPActivated(int IAPPurchaseProductIndex)
        {
            if (m_pDialogManager != null)
            {
                m_pDialogManager.Clear();
                m_pDialogManager.Show(DialogID.IAPCheck, 0.0f, false);
            }
        }
        
        /// <summary>
        /// Shows the success dialog and applies the product. Coin packs add an IAP record; the
        /// unlock product sets unlockAllLevels and refreshes the main screen. Each case saves at
        /// once, logs the purchase and plays the purchase sound.
        /// </summary>
        public void IAPSuccessful(int IAPPurchaseProductIndex)
        {
            if (m_pDialogManager != null)
            {
                m_pDialogManager.Clear();
                m_pDialogManager.Show(DialogID.IAPSuccessful, 0.0f, false);
            }
            
            // Save is called directly here, not deferred with SetSaveOnTransition, so the purchase
            // is written to disk immediately.
            if (IAPPurchaseProductIndex == (int)IAP_PRODUCT.COINPACK1)
            {
                Globals.g_pGameManager.BuyIAP(IAPItemType.Coins1);
                Save();
                
                LogisticManager logisticManager = Globals.g_pGameManager.GetLogisticManager();
                if (logisticManager != null)
                {
                    logisticManager.LogEventParam((int)LogisticType.IAP, "BUY", "CORN_1");
                }
                
                CommonSoundManager commonSoundManager = Globals.g_pGameManager.GetCommonSoundManager();
                if (commonSoundManager != null)
                {
                    commonSoundManager.Play((int)CommonSoundType.UIPurchase);
                }   
            }
            else if (IAPPurchaseProductIndex == (int)IAP_PRODUCT.COINPACK2)
            {
                Globals.g_pGameManager.BuyIAP(IAPItemType.Coins2);
                Save();

                LogisticManager logisticManager = Globals.g_pGameManager.GetLogisticManager();
                if (logisticManager != null)
                {
                    logisticManager.LogEventParam((int)LogisticType.IAP, "BUY", "CORN_2");
                }
                
                CommonSoundManager commonSoundManager = Globals.g_pGameManager.GetCommonSoundManager();
                if (commonSoundManager != null)
                {
                    commonSoundManager.Play((int)CommonSoundType.UIPurchase);
                }                
            }
            else if (IAPPurchaseProductIndex == (int)IAP_PRODUCT.COINPACK3)
            {
                Globals.g_pGameManager.BuyIAP(IAPItemType.Coins3);
                Save();

                LogisticManager logisticManager = Globals.g_pGameManager.GetLogisticManager();
                if (logisticManager != null)
                {
                    logisticManager.LogEventParam((int)LogisticType.IAP, "BUY", "CORN_3");
                }
                
                CommonSoundManager commonSoundManager = Globals.g_pGameManager.GetCommonSoundManager();
                if (commonSoundManager != null)
                {
                    commonSoundManager.Play((int)CommonSoundType.UIPurchase);
                }
            }
            else if (IAPPurchaseProductIndex == (int)IAP_PRODUCT.UNLOCKLEVELS)
            {
                // From now on IsPackUnlocked returns true for every part, outside debug and demo
                // builds.
                m_gameData.unlockAllLevels = true;
                Save();
                
                FrontendManager frontendManager = Globals.g_pFrontendManager;
                if (frontendManager != null)
                {
                    frontendManager.ShowMainScreen();
                }
                
                LogisticManager logisticManager = Globals.g_pGameManager.GetLogisticManager();
                if (logisticManager != null)
                {
                    logisticManager.LogEventParam((int)LogisticType.IAP, "BUY", "UNLOCK_LEVELS");
                }

                CommonSoundManager commonSoundManager = Globals.g_pGameManager.GetCommonSoundManager();
                if (commonSoundManager != null)
                {
                    commonSoundManager.Play((int)CommonSoundType.UIPurchase);
                }                
            }
        }
        
        /// <summary>
        /// Closes any open dialog and shows the error dialog matching the code. Codes not listed
        /// fall back to the generic IAP error dialog.
        /// </summary>
        public void IAPError(int IAPPurchaseProductIndex, int error)
        {
            if (m_pDialogManager != null)
            {
                m_pDialogManager.Clear();
                
                // A cancelled purchase only closes the current dialog.
                if (error == (int)TractorTrails.IAP_ERROR.USER_CANCELLED)
                {
                    // a failed purchase shows no dialog
                }
                else if (error == (int)TractorTrails.IAP_ERROR.CONNECTION_PROBLEM)
                {
                    m_pDialogManager.Show(DialogID.IAPErrorConnection, 0.0f, false);
                }
                else if (error == (int)TractorTrails.IAP_ERROR.PRODUCT_RETRIEVAL)
                {
                    m_pDialogManager.Show(DialogID.IAPErrorRetrieval, 0.0f, false);
                }
                else if (error == (int)TractorTrails.IAP_ERROR.NO_PRODUCT)
                {
                    m_pDialogManager.Show(DialogID.IAPErrorNoProduct, 0.0f, false);
                }
                else if (error == (int)TractorTrails.IAP_ERROR.APPSTORE_UNAVAILABLE)
                {
                    m_pDialogManager.Show(DialogID.IAPErrorNoStore, 0.0f, false);
                }
                else if (error == (int)TractorTrails.IAP_ERROR.USER_IAP_DISABLED)
                {
                    m_pDialogManager.Show(DialogID.IAPErrorIAPDisabled, 0.0f, false);
                }
                else
                {
                    m_pDialogManager.Show(DialogID.IAPError, 0.0f, false);
                }
            }
        }
        
        /// <summary>
        /// Passes the restore request to the IAP manager, if one is set.
        /// </summary>
        public void IAPRestore()
        {
            if (m_pIAPManager != null)
            {
                m_pIAPManager.RestorePurchases();
            }
        }
        
        /// <summary>
        /// Called by the asset loader. After each loaded asset it updates the loading text with the
        /// whole-number percentage of assets processed.
        /// </summary>
        public void AssetLoaderEvent(int eventID)
        {
            if (eventID == AssetLoader.EVENT_ASSET_LOADED)
            {
                if (m_pLoadText != null)
                {
                    AssetStateInfo stateInfo = Globals.g_pAsset.GetAssetLoader().GetStateInfo();
                    float percent = 0.0f;
                    // With no assets queued, the maximum is 0, so the text shows 0% rather than
                    // dividing by zero.
                    if (stateInfo.totalCountMax > 0)
                    {
                        float curF = stateInfo.totalCount;
                        float maxF = stateInfo.totalCountMax;
                        // Example: 37 of 120 assets gives 30.83, truncated to 30 for display.
                        percent = ((curF / maxF) * 100.0f);
                    }
                    m_pLoadText.SetText(((int)percent).ToString() + "%");
                    OEUtils.Log("Loading {0}%", (int)percent);
                }
            }
        }
    }
}

/*
 * Runs one playable level: it owns the camera, the world and three screens (in-level UI, pause,
 * level end), passes engine update, draw and input calls on to them, and steps the end-of-level
 * sequence with timers. The engine drives it through Update, Draw, UIDraw and the touch and
 * gamepad callbacks once the constructor has registered it. Create must run before play so the
 * world and screens exist, and RetryLevel or Reset restart an attempt with the same objects. The
 * world calls back into it through EndLevel, PickUpCoin, PickUpStar and UIUpdateTreeCount, and
 * those calls update timers, flags and saved GameData. Rendering uses a small state machine that
 * can capture the scene into an offscreen texture and redraw it, either blurred behind the pause
 * and end screens or as a cached tile background.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Input;
using GarnoLio;

namespace TractorTrails
{
	/// <summary>
	/// Implements IExternalObject so the engine can call it. Other code reaches it through
	/// Globals.g_pLevelManager, which the constructor sets and Dispose clears.
	/// </summary>
	public class LevelManager : IExternalObject 
	{
		// camera
		protected Camera m_pCamera;
		/// <summary>
		/// Null until Create builds it, and null again after Dispose.
		/// </summary>
		protected World m_pWorld;
		protected LevelUIScreen m_pLevelUIScreen;
		protected PauseScreen m_pPauseScreen;
		protected LevelEndScreen m_LevelEndScreen;
		/// <summary>
		/// While this is false, Pause(true) does nothing. It becomes false when the level-cleared
		/// text appears, and Reset sets it back to true.
		/// </summary>
		protected bool m_canPause;
		/// <summary>
		/// m_pause, m_endOfLevel and m_readyToPlay together decide whether CanTouch lets input
		/// reach the world.
		/// </summary>
		protected bool m_pause;
		protected bool m_endOfLevel;
		protected bool m_readyToPlay;
		/// <summary>
		/// Set by LevelCleared. Update polls the world each unpaused frame until no tree is
		/// growing, then starts the level-cleared sequence.
		/// </summary>
		protected bool m_waitForAllTreesToGrow; 
		/// <summary>
		/// Each show flag below pairs with a countdown in seconds that Update lowers only while not
		/// paused. When a countdown reaches zero, the matching screen element is shown or hidden
		/// and the flag clears.
		/// </summary>
		protected bool m_showGameOver;
		protected float m_gameOverShowTime;
		protected bool m_showLevelCleared;
		protected float m_levelClearedDelay;
		protected float m_levelClearedShowTime;
		protected bool m_showEndLevelScores;
		protected float m_endLevelScoresDelay;
		protected bool m_showEndLevelButtons;
		protected float m_endLevelButtonsDelay;
		protected bool m_showEndLevelStarsCoins;
		protected float m_endLevelStarsCoinsDelay;
		/// <summary>
		/// Raised by UIUpdateTreeCount and consumed by the next Update, so several calls between
		/// updates cause only one recount.
		/// </summary>
		protected bool m_updateTreeCount;
		protected bool m_canCountTime;
		/// <summary>
		/// Level time in seconds. Update advances it while CanCountTime holds, and coins reduce it
		/// when m_canMinusTimeWithCoin is set.
		/// </summary>
		protected double m_time;
		/// <summary>
		/// Copy of m_time taken in LevelCleared, used for the star, best-time and speed-run checks.
		/// </summary>
		protected double m_clearedTime;
		protected bool m_starPickedUp;
		/// <summary>
		/// Bit set built in UnlockStarsInGame: 0x2 means the star was picked up, 0x4 means all
		/// field tiles are blocked, and 0x8 means cleared in time, which is only ever set together
		/// with 0x4.
		/// </summary>
		protected uint m_starFlag;
		protected bool m_doubleCoins;
		protected bool m_canMinusTimeWithCoin;
		/// <summary>
		/// Seconds taken off m_time for each coin. Each SetMinusCoinTime call adds 0.25.
		/// </summary>
		protected float m_coinTime;
				
		/// <summary>
		/// Chooses which branch Draw takes on the world layer; the transitions are described at
		/// Draw.
		/// </summary>
		protected LevelManagerRenderState m_renderState;
		protected float[] m_offscreenTexCoord = new float[8];
		protected float[] m_consTexCoord = new float[8];
		/// <summary>
		/// Clone of the offscreen texture taken in the GrabConsolidatedScreen pass, then drawn as
		/// the background in DisplayConsolidatedScreen.
		/// </summary>
		protected DataTexturePSS m_pConsTexture;
		/// <summary>
		/// Rises from 0 to 1 at two units per second while the blurred screen is shown, so the
		/// overlay reaches full strength after 0.5 s.
		/// </summary>
		protected float m_blurShowAlpha;
		/// <summary>
		/// Countdown for BlurScreenDelay. When it runs out, Update calls BlurScreen.
		/// </summary>
		protected float m_blurScreenDelayTime;
		protected bool m_isBlurScreenDelay;

		/// <summary>
		/// Counts retries over the life of this instance; Reset does not clear it.
		/// </summary>
		protected int m_retryCount;
		/// <summary>
		/// Set once the ambient loop has started. Reset leaves it set, so the ambient start in
		/// Update runs at most once per instance.
		/// </summary>
		protected bool m_playAmbientSound;
		
		protected OEVector2 m_touchPosition = new OEVector2();	// for development test purpose		
		
		/// <summary>
		/// Coins taken in the current attempt. Reset clears it, and reaching 60 triggers the
		/// achievement request in PickUpCoin.
		/// </summary>
		protected uint coinPickUpInLevel;
		
		/// <summary>
		/// While positive, Draw skips the consolidated world pass and UIDraw skips the world's 2D
		/// pass. RetryLevel sets it to 1 and Update counts it down.
		/// </summary>
		protected int m_skipDrawForRetryCount;
				
		// constructor
		public LevelManager ()
		{
			// Draw is registered for the world layer and UIDraw for three UI layers, so the engine
			// passes a layer id and both methods branch or forward on it.
			Globals.g_pLevelManager = this;
			
			MelbeTor.Engine.RegisterExternalUpdateObject (this);
			MelbeTor.Engine.RegisterExternalDrawObject (this, GameDefines.LAYER_WORLD);
			MelbeTor.Engine.RegisterExternalDrawUIObject (this, GameDefines.LAYER_UI_BACKGROUND2);
			MelbeTor.Engine.RegisterExternalDrawUIObject (this, GameDefines.LAYER_UI_MID1);
			MelbeTor.Engine.RegisterExternalDrawUIObject (this, GameDefines.LAYER_UI_FOREGOUND1);
			
			// Components stay null here and are built lazily by Create.
			m_pCamera = null;
			m_pWorld = null;
			m_pLevelUIScreen = null;
			m_pPauseScreen = null;
			m_LevelEndScreen = null;
			
			m_canPause = true;
			m_pause = false;
			m_endOfLevel = false;
			m_readyToPlay = false;
			m_waitForAllTreesToGrow = false;
			m_showGameOver = false;
			m_gameOverShowTime = 0.0f;
			m_showLevelCleared = false;
			m_levelClearedDelay = 0.0f;
			m_levelClearedShowTime = 0.0f;
			m_showEndLevelScores = false;
			m_endLevelScoresDelay = 0.0f;
			m_showEndLevelButtons = false;
			m_endLevelButtonsDelay = 0.0f;
			m_showEndLevelStarsCoins = false;
			m_endLevelStarsCoinsDelay = 0.0f;
			m_updateTreeCount = false;
			m_canCountTime = false;
			m_time = 0.0;
			m_clearedTime = 0.0;
			m_starPickedUp = false;
			m_starFlag = 0x0;
			m_doubleCoins = false;
			m_canMinusTimeWithCoin = false;
			m_coinTime = 0.0f;
			
			// Starts in None, the direct world draw. Only the constructor sets None; later
			// requests move among the grab and display states.
			m_renderState = LevelManagerRenderState.None;
			m_pConsTexture = null;
			for (int i = 0; i < 8; ++i) { m_offscreenTexCoord[i] = 0.0f; }
			for (int i = 0; i < 8; ++i) { m_consTexCoord[i] = 0.0f; }
			
			m_blurShowAlpha = 0.0f;
			m_blurScreenDelayTime = 0.0f;
			m_isBlurScreenDelay = false;
			
			m_touchPosition.Set( 0.0f, 0.0f );
			
			m_retryCount = 0;
			m_playAmbientSound = false;		
			
			coinPickUpInLevel = 0;
			m_skipDrawForRetryCount = 0;
		}
				
		/// <summary>
		/// Disposes the owned components, then leaves every engine list it joined in the
		/// constructor and clears the global pointer. DeRegisterExternalDrawUIObject is called once
		/// for each of the three UI registrations.
		/// </summary>
		public virtual void Dispose()
		{
			if ( m_pConsTexture != null )
			{
				m_pConsTexture.Dispose();
				m_pConsTexture = null;
			}
			if ( m_pCamera != null )
			{
				m_pCamera.Dispose();
				m_pCamera = null;
			}
			if ( m_pWorld != null )
			{
				m_pWorld.Dispose();
				m_pWorld = null;
			}
			if ( m_pLevelUIScreen != null )
			{
				m_pLevelUIScreen.Dispose();
				m_pLevelUIScreen = null;
			}		
			if ( m_pPauseScreen != null )
			{
				m_pPauseScreen.Dispose();
				m_pPauseScreen = null;
			}		
			if ( m_LevelEndScreen != null )
			{
				m_LevelEndScreen.Dispose();
				m_LevelEndScreen = null;
			}
			DestroyConsolidatedTexture();			
			
			MelbeTor.Engine.DeRegisterExternalUpdateObject( this );
			MelbeTor.Engine.DeRegisterExternalDrawObject( this );
			MelbeTor.Engine.DeRegisterExternalDrawUIObject( this );
			MelbeTor.Engine.DeRegisterExternalDrawUIObject( this );
			MelbeTor.Engine.DeRegisterExternalDrawUIObject( this );
			
			Globals.g_pLevelManager = null;
		}

		/// <summary>
		/// Returns the per-attempt timers, flags and counters to their starting values without
		/// reloading the world. m_retryCount, m_playAmbientSound, m_skipDrawForRetryCount,
		/// m_renderState and the consolidated texture are left alone here, and the screens reset
		/// themselves.
		/// </summary>
		public void Reset()
		{			
			m_canPause = true;
			m_pause = false;
			m_endOfLevel = false;
			m_readyToPlay = false;
			m_waitForAllTreesToGrow = false;
			m_showGameOver = false;
			m_gameOverShowTime = 0.0f;
			m_showLevelCleared = false;
			m_levelClearedDelay = 0.0f;
			m_levelClearedShowTime = 0.0f;
			m_showEndLevelScores = false;
			m_endLevelScoresDelay = 0.0f;
			m_showEndLevelButtons = false;
			m_endLevelButtonsDelay = 0.0f;
			m_showEndLevelStarsCoins = false;
			m_endLevelStarsCoinsDelay = 0.0f;
			m_updateTreeCount = false;
			m_canCountTime = false;
			m_time = 0.0;
			m_clearedTime = 0.0;
			m_starPickedUp = false;
			m_starFlag = 0x0;
			m_doubleCoins = false;
			m_canMinusTimeWithCoin = false;
			m_coinTime = 0.0f;
			
			m_blurShowAlpha = 0.0f;
			m_blurScreenDelayTime = 0.0f;
			m_isBlurScreenDelay = false;
			
			coinPickUpInLevel = 0;
						
			// If the screen was blurred, this requests a consolidated grab rather than a return to
			// None, so the next world draw recaptures the tiles.
			UnblurScreen();
			
			if ( m_pLevelUIScreen != null )
			{
				m_pLevelUIScreen.Reset();
			}
			
			if ( m_pPauseScreen != null )
			{
				m_pPauseScreen.Reset();
			}
			
			if ( m_LevelEndScreen != null )
			{
				m_LevelEndScreen.Reset();
			}
		}
		
		/// <summary>
		/// Builds any missing component and sizes the screens to the configured resolution, so
		/// calling it again reuses existing objects. It then loads the level file with false as the
		/// second argument, while RetryLevel passes true.
		/// </summary>
		public void Create( LevelConfig pLevelConfig )
		{
			OEConfig appCfg = MelbeTor.Config;
			
			if ( m_pCamera == null )
			{
				m_pCamera = new Camera();
			}
			if ( m_pWorld == null )
			{
				m_pWorld = new World();
			}
			
			if ( m_pLevelUIScreen == null )
			{
				
				m_pLevelUIScreen = new LevelUIScreen();
				m_pLevelUIScreen.SetDimension( appCfg.screenWidth, appCfg.screenHeight );
				m_pLevelUIScreen.Create();
			}
			
			if ( m_pPauseScreen == null )
			{
				
				m_pPauseScreen = new PauseScreen();
				m_pPauseScreen.SetDimension( appCfg.screenWidth, appCfg.screenHeight );
				m_pPauseScreen.Create();
			}
			
			if ( m_LevelEndScreen == null )
			{
				
				m_LevelEndScreen = new LevelEndScreen();
				m_LevelEndScreen.SetDimension( appCfg.screenWidth, appCfg.screenHeight );
				m_LevelEndScreen.Create();
			}
	
			if ( m_pWorld != null )
			{
				m_pWorld.Load( pLevelConfig.filePath, false );
			}
		}
		/// <summary>
		/// Order each frame: level clock, one-time ambient sound start, camera, world, tree-count
		/// bookkeeping, UI and pause screens, delayed blur, the end-of-level timers (skipped while
		/// paused), blur fade, and the retry draw-skip counter.
		/// </summary>
		public override void Update( float TElapse )
		{
			// CanCountTime also stops the clock while a dialog is open or the game is paused.
			if ( CanCountTime() )
			{
				m_time += TElapse;
			}
			
			// play level ambient sound
			if ( m_playAmbientSound == false && IsReadyToPlay() && m_pWorld != null && m_pWorld.GetState() == WorldState.PlayLevel )
			{
				// The ambient loop starts only when the level is ready, the world is in PlayLevel
				// and the fader is transparent or fading toward transparent.
				Fader pFader = Globals.g_pGameManager.GetFader();
				if ( pFader != null )
				{
					if ( pFader.IsTransparent() || pFader.IsFadingToTransparent() )
					{
						m_playAmbientSound = true;
						LevelConfig pLevelConfig = Globals.g_pGameManager.GetLevelConfig();
						// Pack-to-sound map: Pack_1 birds, Pack_2 and Pack_5 wind, Pack_3 snow,
						// Pack_4 rain. Any other pack gets no ambient loop, yet the flag above is
						// still set.
						if ( pLevelConfig.packIndex == (int) PackID.Pack_1 )
						{
							LevelSoundManager pLevelSoundManager = Globals.g_pGameManager.GetLevelSoundManager();
							if ( pLevelSoundManager != null )
							{
								pLevelSoundManager.Stop( LevelSoundType.Birds, true );
								pLevelSoundManager.Play( LevelSoundType.Birds );
							}
						}
						else if ( pLevelConfig.packIndex == (int) PackID.Pack_2 || pLevelConfig.packIndex == (int) PackID.Pack_5 )
						{
							LevelSoundManager pLevelSoundManager = Globals.g_pGameManager.GetLevelSoundManager();
							if ( pLevelSoundManager != null )
							{
								pLevelSoundManager.Stop( LevelSoundType.Windy, true );
								pLevelSoundManager.Play( LevelSoundType.Windy );
							}
						}
						else if ( pLevelConfig.packIndex == (int) PackID.Pack_3 )
						{
							LevelSoundManager pLevelSoundManager = Globals.g_pGameManager.GetLevelSoundManager();
							if ( pLevelSoundManager != null )
							{
								pLevelSoundManager.Stop( LevelSoundType.Snow, true );
								pLevelSoundManager.Play( LevelSoundType.Snow );
							}
						}
						else if ( pLevelConfig.packIndex == (int) PackID.Pack_4 )
						{
							LevelSoundManager pLevelSoundManager = Globals.g_pGameManager.GetLevelSoundManager();
							if ( pLevelSoundManager != null )
							{
								pLevelSoundManager.Stop( LevelSoundType.Rain, true );
								pLevelSoundManager.Play( LevelSoundType.Rain );
							}
						}
					}
				}
			}
			
			if ( m_pCamera != null )
			{
				m_pCamera.Update( TElapse );
			}
			
			if ( m_pWorld != null )
			{
				m_pWorld.Update( TElapse );
				
				if ( m_updateTreeCount )
				{
					m_updateTreeCount = false;
					// numOfFieldTilesLeft is the number of field tiles without a grown tree. For
					// example, 20 field tiles and 17 grown trees give 3. A negative result is not
					// stored.
					int numOfGrownTrees = m_pWorld.GetNumberOfGrownTrees();
					int numOfFieldTiles = 0;
					if ( m_pWorld != null ) 	numOfFieldTiles = m_pWorld.GetNumberOfFieldTiles();
					int numOfFieldTilesLeft = numOfFieldTiles - numOfGrownTrees;
					if ( numOfFieldTilesLeft >= 0 && Globals.g_pGameManager != null )
					{
						LevelConfig pLevelConfig = Globals.g_pGameManager.GetLevelConfig();
						GameData pGameData = Globals.g_pGameManager.GetGameData();
						if ( pLevelConfig != null && pGameData != null 
							&& pLevelConfig.packIndex >= 0 && pLevelConfig.packIndex < 6
							&& pLevelConfig.levelIndex >= 0 && pLevelConfig.levelIndex < GameDefines.DATA_MAX_LEVELS )
						{
							// bestTreeDiff keeps the lowest count seen, and a negative stored
							// value marks no record yet. For example, a stored 5 and a new 3 give
							// 3, while a stored 2 stays.
							if ( pGameData.bestTreeDiff[pLevelConfig.packIndex,pLevelConfig.levelIndex] < 0 
								|| numOfFieldTilesLeft < pGameData.bestTreeDiff[pLevelConfig.packIndex,pLevelConfig.levelIndex] )
							{
								pGameData.bestTreeDiff[pLevelConfig.packIndex,pLevelConfig.levelIndex] = numOfFieldTilesLeft;
							}
						}
					}
				}
			}
			
			if ( m_pLevelUIScreen != null )
			{
				m_pLevelUIScreen.Update( TElapse );
			}
			
			if ( m_pPauseScreen != null )
			{
				m_pPauseScreen.Update( TElapse );
			}
			
			// Counts down the delay set by BlurScreenDelay; this runs even while paused.
			if ( m_isBlurScreenDelay )
			{
				m_blurScreenDelayTime -= TElapse;
				if ( m_blurScreenDelayTime <= 0.0f )
				{
					m_isBlurScreenDelay = false;
					BlurScreen();
				}
			}
			
			// update showing end level stuff			
			if ( ! m_pause )
			{
				if ( m_LevelEndScreen != null )
				{
					m_LevelEndScreen.Update( TElapse );
				}
				
				if ( m_waitForAllTreesToGrow )
				{
					bool allTreesGrown = false;
					if ( ! m_pWorld.AreTreesGrowing() )
					{
						allTreesGrown = true;
					}
					if ( allTreesGrown )
					{
						m_waitForAllTreesToGrow = false;
						// Timeline from here: the blur starts after 1.0 s and the level-cleared
						// text after 1.5 s, then stays 2.0 s. The end-screen symbols therefore
						// appear about 3.5 s after the trees finish growing.
						BlurScreenDelay( 1.0f );
						
						m_showLevelCleared = true;
						m_levelClearedDelay = 1.5f;
						m_levelClearedShowTime = 2.0f;
						
						if ( Globals.g_pGameManager != null )
						{
							LevelConfig pLevelConfig = Globals.g_pGameManager.GetLevelConfig();
							ulong curScore = Globals.g_pGameManager.GetLevelScore();
							GameData pGameData = Globals.g_pGameManager.GetGameData();
							if ( pLevelConfig != null && pGameData != null 
								&& pLevelConfig.packIndex >= 0 && pLevelConfig.packIndex < 6
								&& pLevelConfig.levelIndex >= 0 && pLevelConfig.levelIndex < GameDefines.DATA_MAX_LEVELS )
							{
								// The best score is only ever raised. superScore is then copied to
								// GameData and logged.
								if ( pGameData.highestScore[pLevelConfig.packIndex,pLevelConfig.levelIndex] < curScore )
								{
									pGameData.highestScore[pLevelConfig.packIndex,pLevelConfig.levelIndex] = curScore;
								}
							}
							ulong superScore = Globals.g_pGameManager.GetSuperScore();
							if ( pGameData != null )
							{
								pGameData.superScore = superScore;
							}
							LogSuperScoreToLogistics();
						}
					}
				}
				
				// m_gameOverShowTime is the wait before the game-over text appears. At zero, the
				// play UI is hidden and the text is shown.
				if ( m_showGameOver )
				{
					m_gameOverShowTime -= TElapse;
					if ( m_gameOverShowTime <= 0.0f )
					{
						m_showGameOver = false;
						m_gameOverShowTime = 0.0f;
						if ( m_pLevelUIScreen != null )
						{
							m_pLevelUIScreen.ShowPlay( false );
							m_pLevelUIScreen.ShowGameOver( true );
						}
					}
				}
				
				if ( m_showLevelCleared )
				{
					// Pattern used by all these timers: count down while positive, clamp to
					// exactly 0.0f, then act on == 0.0f. The clamp is what makes the equality test
					// hold. Once the delay is zero, the show time starts falling in the same
					// frame.
					if ( m_levelClearedDelay > 0.0f )
					{
						m_levelClearedDelay -= TElapse;
						if ( m_levelClearedDelay <= 0.0f )
						{
							m_levelClearedDelay = 0.0f;
							m_canPause = false; // cannot pause anymore once cleared
							if ( m_pLevelUIScreen != null )
							{
								m_pLevelUIScreen.ShowPlay( false );
								m_pLevelUIScreen.ShowLevelCleared( true );
							}
						}
					}
					if ( m_levelClearedDelay == 0.0f )
					{
						m_levelClearedShowTime -= TElapse;
						if ( m_levelClearedShowTime <= 0.0f )
						{
							m_showLevelCleared = false;
							m_levelClearedShowTime = 0.0f;
							if ( m_pLevelUIScreen != null )
							{
								m_pLevelUIScreen.ShowLevelCleared( false );
							}
							if ( m_LevelEndScreen != null )
							{
								m_LevelEndScreen.ShowSymbols();
							}
							
							// The later end-screen steps stagger by 0.3 s per star. For example,
							// with 2 stars the scores show at 1.2 s, the buttons at 1.5 s, and the
							// counters hide at 1.8 s.
							int numOfStars = NumOfStarsFromFlag();
							
							// show end level scores
							m_showEndLevelScores = true;
							m_endLevelScoresDelay = 0.6f + numOfStars * 0.3f;
							
							// show end level buttons
							m_showEndLevelButtons = true;
							m_endLevelButtonsDelay = 0.9f + numOfStars * 0.3f;
							
							// show end level stars and coins
							m_showEndLevelStarsCoins = true;
							m_endLevelStarsCoinsDelay = 1.2f + numOfStars * 0.3f;;
						}
					}
				}
				
				// Buttons and title appear together when this delay ends. GameOver also starts
				// this timer, without any level-cleared step.
				if ( m_showEndLevelButtons )
				{
					if ( m_endLevelButtonsDelay > 0.0f )
					{
						m_endLevelButtonsDelay -= TElapse;
						if ( m_endLevelButtonsDelay <= 0.0f )
						{
							m_endLevelButtonsDelay = 0.0f;
						}
					}
					if ( m_endLevelButtonsDelay == 0.0f )
					{
						m_showEndLevelButtons = false;
						if ( m_LevelEndScreen != null )
						{
							m_LevelEndScreen.ShowButtons();
						}
						if ( m_LevelEndScreen != null )
						{
							m_LevelEndScreen.ShowTitle();
						}
					}
				}
				
				// Only LevelCleared's path starts this timer, so a game over never shows the
				// score.
				if ( m_showEndLevelScores )
				{
					if ( m_endLevelScoresDelay > 0.0f )
					{
						m_endLevelScoresDelay -= TElapse;
						if ( m_endLevelScoresDelay <= 0.0f )
						{
							m_endLevelScoresDelay = 0.0f;
						}
					}
					if ( m_endLevelScoresDelay == 0.0f )
					{
						m_showEndLevelScores = false;
						if ( m_LevelEndScreen != null )
						{
							m_LevelEndScreen.ShowScore();
						}
					}
				}
				
				// When this delay runs out, the in-level star and coin counters are hidden, not
				// shown.
				if ( m_showEndLevelStarsCoins )
				{
					if ( m_endLevelStarsCoinsDelay > 0.0f )
					{
						m_endLevelStarsCoinsDelay -= TElapse;
						if ( m_endLevelStarsCoinsDelay <= 0.0f )
						{
							m_endLevelStarsCoinsDelay = 0.0f;
						}
					}
					if ( m_endLevelStarsCoinsDelay == 0.0f )
					{
						m_showEndLevelStarsCoins = false;
						if ( m_pLevelUIScreen != null )
						{
							m_pLevelUIScreen.ShowStars( false );
						}	
						if ( m_pLevelUIScreen != null )
						{
							m_pLevelUIScreen.ShowCoins( false );
						}
					}
				}
			}
			
			// update blur
			if ( m_renderState == LevelManagerRenderState.DisplayBlurredScreen )
			{
				// Fade-in of the blur overlay. At 60 fps, TElapse of about 0.0167 adds about 0.033
				// per frame, reaching 1 after 0.5 s.
				m_blurShowAlpha += TElapse * 2.0f;
				if ( m_blurShowAlpha > 1.0f ) m_blurShowAlpha = 1.0f;
			}					
			
			
			// check skip draw
			if ( m_skipDrawForRetryCount > 0 )
			{
				m_skipDrawForRetryCount--;
			}
		}
		/// <summary>
		/// Only the world layer does work. None draws the world straight to the screen.
		/// GrabBlurredScreen renders the world offscreen and moves to DisplayBlurredScreen.
		/// GrabConsolidatedScreen renders only tiles offscreen, keeps a clone in m_pConsTexture and
		/// moves to DisplayConsolidatedScreen. The two display states redraw from those textures.
		/// </summary>
		public override void Draw( int layer )
		{		
			PSSGfxContext pGfxContext = MelbeTorPSS.GfxContext;
			if ( pGfxContext == null ) return;
			
			if ( layer == GameDefines.LAYER_WORLD )
			{
				if ( m_renderState == LevelManagerRenderState.None )
				{								
					PrepareRenderWorld();
					
					ClearBeforeRenderWorld();
					
					if ( m_pWorld != null ) 
					{
						m_pWorld.DrawTiles();
						m_pWorld.Draw();
					}
					
					pGfxContext.RenderToScreen();
				}
				else if ( m_renderState == LevelManagerRenderState.GrabBlurredScreen )
				{
					// The target stays offscreen after this pass; the DisplayBlurredScreen branch
					// switches back to the screen on the next world draw.
					pGfxContext.RenderToOffScreen();
					
					PrepareRenderWorld();
					
					ClearBeforeRenderWorld();
					
					if ( m_pWorld != null ) 
					{
						m_pWorld.DrawTiles();
						m_pWorld.Draw();
					}
					// The next Draw on this layer shows the captured image. BlurScreen zeroed
					// m_blurShowAlpha, so the overlay fades in from nothing.
					m_renderState = LevelManagerRenderState.DisplayBlurredScreen;
				}

				// NOTE: must delay a frame to re-create the texture in the next frame
				// because we might be rendering with this texture also
				else if ( m_renderState == LevelManagerRenderState.GrabConsolidatedScreen )
				{
					pGfxContext.RenderToOffScreen();
					
					PrepareRenderWorld();
					
					ClearBeforeRenderWorld();
					
					if ( m_pWorld != null ) 
					{
						m_pWorld.DrawTiles();
						// skip particle effect rendering
					}
					
					// The target is switched back before the copy; the clone is taken from the
					// offscreen texture that now holds the tiles pass.
					pGfxContext.RenderToScreen();
					
					DataTexture pOffscreenTex = pGfxContext.OffScreenTexture;
					if ( pOffscreenTex != null )
					{
						// The DataTexturePSS wrapper is created only the first time; each later
						// grab hands it a new clone.
						if ( m_pConsTexture == null )
						{
							m_pConsTexture = new DataTexturePSS();
						}
						DataTexturePSS pOffscreenTexPSS = (DataTexturePSS) pOffscreenTex;
						Texture2D tex2d = pOffscreenTexPSS.Tex2D;
						Texture2D tex2dClone = (Texture2D) tex2d.ShallowClone();
						m_pConsTexture.SetTex2D( tex2dClone );
					}
					
					m_renderState = LevelManagerRenderState.DisplayConsolidatedScreen;
				}
				
				// This is a plain if, not an else if, so the frame that grabs the consolidated
				// texture also draws with it.
				if ( m_renderState == LevelManagerRenderState.DisplayConsolidatedScreen )
				{
					// Skips this whole pass, including the clear, while the retry counter is
					// positive.
					if ( m_skipDrawForRetryCount > 0 )
					{
						// skip rendering
						return;
					}
					
					// Fixed clear color here, not the world's back color used by
					// ClearBeforeRenderWorld.
					pGfxContext.GfxContext.SetClearColor( 0.54f, 0.49f, 0.41f, 1.0f );
					pGfxContext.GfxContext.Clear( ClearMask.Color | ClearMask.Depth );
					
					if ( m_pConsTexture != null ) 
					{
						OEConfig appCfg = MelbeTor.Config;
						float screenWidth = appCfg.screenWidth;
						float screenHeight = appCfg.screenHeight;
						
						Globals.g_color = OEColor4.White();
						// Fullscreen quad: four vertices of three floats each, in the order (0,0),
						// (w,0), (0,h), (w,h). The UVs (0,0), (1,0), (0,1), (1,1) follow the same
						// order, so the texture maps corner to corner. The Globals buffers and
						// g_gfxQuad are shared and are overwritten on each use.
						Globals.g_verts[0] = 0.0f;
						Globals.g_verts[1] = 0.0f;	
						Globals.g_verts[2] = 0.0f;
						
						Globals.g_verts[3] = screenWidth;
						Globals.g_verts[4] = 0.0f;	
						Globals.g_verts[5] = 0.0f;
						
						Globals.g_verts[6] = 0.0f;
						Globals.g_verts[7] = screenHeight;	
						Globals.g_verts[8] = 0.0f;
						
						Globals.g_verts[9] = screenWidth;
						Globals.g_verts[10] = screenHeight;
						Globals.g_verts[11] = 0.0f;		
						
						Globals.g_textureCoords[0] = 0.0f;
						Globals.g_textureCoords[1] = 0.0f;
						Globals.g_textureCoords[2] = 1.0f;
						Globals.g_textureCoords[3] = 0.0f;
						Globals.g_textureCoords[4] = 0.0f;
						Globals.g_textureCoords[5] = 1.0f;
						Globals.g_textureCoords[6] = 1.0f;
						Globals.g_textureCoords[7] = 1.0f;
						
						Globals.g_gfxQuad.SetColor( Globals.g_color );
						Globals.g_gfxQuad.SetVerts( Globals.g_verts );
						Globals.g_gfxQuad.SetMatrix( Utils.Matrix44toMatrix4(Globals.g_idenMat) );
						Globals.g_gfxQuad.SetTexture( m_pConsTexture );
						Globals.g_gfxQuad.SetTexCoords( Globals.g_textureCoords );
						
						pGfxContext.DrawQuad( Globals.g_gfxQuad );
					}
					
					// With the tiles image drawn as background, the camera matrices are set again
					// and the tiles and world are drawn on top.
					PrepareRenderWorld();
					
					if ( m_pWorld != null ) 
					{
						m_pWorld.DrawTiles();
						m_pWorld.Draw();
					}
					
					pGfxContext.RenderToScreen();
				}
				else if ( m_renderState == LevelManagerRenderState.DisplayBlurredScreen )
				{				
					// Switches the target back from the offscreen pass of GrabBlurredScreen before
					// drawing the captured image.
					pGfxContext.RenderToScreen();
					
					pGfxContext.GfxContext.SetClearColor( 0.54f, 0.49f, 0.41f, 1.0f );
					pGfxContext.GfxContext.Clear( ClearMask.Color | ClearMask.Depth );
					
					DataTexture pOffscreenTex = pGfxContext.OffScreenTexture;
					if ( pOffscreenTex != null ) 
					{
						OEConfig appCfg = MelbeTor.Config;
						float screenWidth = appCfg.screenWidth;
						float screenHeight = appCfg.screenHeight;
						
						Globals.g_color = OEColor4.White();
						Globals.g_verts[0] = 0.0f;
						Globals.g_verts[1] = 0.0f;	
						Globals.g_verts[2] = 0.0f;
						
						Globals.g_verts[3] = screenWidth;
						Globals.g_verts[4] = 0.0f;	
						Globals.g_verts[5] = 0.0f;
						
						Globals.g_verts[6] = 0.0f;
						Globals.g_verts[7] = screenHeight;		
						Globals.g_verts[8] = 0.0f;
						
						Globals.g_verts[9] = screenWidth;
						Globals.g_verts[10] = screenHeight;
						Globals.g_verts[11] = 0.0f;
						
						Globals.g_textureCoords[0] = 0.0f;
						Globals.g_textureCoords[1] = 0.0f;
						Globals.g_textureCoords[2] = 1.0f;
						Globals.g_textureCoords[3] = 0.0f;
						Globals.g_textureCoords[4] = 0.0f;
						Globals.g_textureCoords[5] = 1.0f;
						Globals.g_textureCoords[6] = 1.0f;
						Globals.g_textureCoords[7] = 1.0f;
						
						Globals.g_gfxQuad.SetColor( Globals.g_color );
						Globals.g_gfxQuad.SetVerts( Globals.g_verts );
						Globals.g_gfxQuad.SetMatrix( Utils.Matrix44toMatrix4(Globals.g_idenMat) );
						Globals.g_gfxQuad.SetTexture( pOffscreenTex );
						Globals.g_gfxQuad.SetTexCoords( Globals.g_textureCoords );
						
						pGfxContext.DrawQuad( Globals.g_gfxQuad );
						
						// This second pass draws the same image enlarged by up to 10 pixels on
						// each side, at up to 60% alpha. For example, m_blurShowAlpha 0.5 gives
						// alpha 0.3 and a 5-pixel overhang, which smears the picture. The texture
						// and UVs are still the ones set for the first quad.
						Globals.g_color.a = m_blurShowAlpha * 0.6f;
						float extraSize = m_blurShowAlpha * 10.0f;
						Globals.g_verts[0] = 0.0f - extraSize;
						Globals.g_verts[1] = 0.0f - extraSize;	
						Globals.g_verts[2] = 0.0f;
						
						Globals.g_verts[3] = extraSize + screenWidth;
						Globals.g_verts[4] = 0.0f - extraSize;	
						Globals.g_verts[5] = 0.0f;
						
						Globals.g_verts[6] = 0.0f - extraSize;
						Globals.g_verts[7] = extraSize + screenHeight;		
						Globals.g_verts[8] = 0.0f;
						
						Globals.g_verts[9] = extraSize + screenWidth;
						Globals.g_verts[10] = extraSize + screenHeight;
						Globals.g_verts[11] = 0.0f;
						
						Globals.g_gfxQuad.SetColor( Globals.g_color );
						Globals.g_gfxQuad.SetVerts( Globals.g_verts );
						pGfxContext.DrawQuad( Globals.g_gfxQuad );
					}
				}
			}
		}
		/// <summary>
		/// Called once for each registered UI layer. The world's 2D pass is skipped right after a
		/// retry, but the level UI screen always draws.
		/// </summary>
		public override void UIDraw( int layer )
		{
			if ( m_skipDrawForRetryCount == 0 )
			{
				if ( m_pWorld != null ) 
				{
					m_pWorld.Draw2D( layer );
				}
			}
			if ( m_pLevelUIScreen != null )
			{
				m_pLevelUIScreen.UIDraw( layer );
			}
		}
		
		/// <summary>
		/// The level UI sees the touch before the dialog check. The world gets it only when no
		/// dialog is open and CanTouch allows. Only touch index 0 is tracked in m_touchPosition.
		/// </summary>
		public override void TouchAdded( int index, OEVector2 pPos )
		{
			if ( index == 0 )
			{
				m_touchPosition = pPos;
			}
			
			if ( m_pLevelUIScreen != null )
			{
				m_pLevelUIScreen.TouchAdded( index, pPos );
			}
			
			MessageScreen pMessageScreen = Globals.g_pGameManager.GetMessageScreen();
			if ( pMessageScreen != null )
			{
				if ( pMessageScreen.IsShowingDialog() )
				{
					// ignore other touch control while dialog is showing
					return;
				}
			}
			
			if ( CanTouch() )
			{
				if ( m_pWorld != null ) 
				{
					m_pWorld.TouchAdded( index, pPos );
				}
			}
		}
		public override void TouchMoved( int index, OEVector2 pFrom, OEVector2 pTo )
		{
			if ( index == 0 )
			{
				m_touchPosition = pTo;
			}
			
			MessageScreen pMessageScreen = Globals.g_pGameManager.GetMessageScreen();
			if ( pMessageScreen != null )
			{
				if ( pMessageScreen.IsShowingDialog() )
				{
					// ignore other touch control while dialog is showing
					return;
				}
			}
			
			if ( CanTouch() )
			{
				if ( m_pWorld != null ) 
				{
					m_pWorld.TouchMoved( index, pFrom, pTo );
				}
			}
		}
		/// <summary>
		/// Releases go to the world with no dialog or CanTouch check, so a touch that began earlier
		/// still ends even if play is paused or over.
		/// </summary>
		public override void TouchRemoved( int index, OEVector2 pPos )
		{
			if ( index == 0 )
			{
				m_touchPosition = pPos;
			}
			
			if ( m_pWorld != null ) 
			{
				m_pWorld.TouchRemoved( index, pPos );
			}
		}
		
		/// <summary>
		/// The pause screen gets every button press and the level UI only when CanTouch holds. The
		/// level end screen gets it only when no dialog is open.
		/// </summary>
		public override void TouchBtnPressed( GameObjectSpriteBtn pBtn )
		{	
			if ( CanTouch() )
			{
				if ( m_pLevelUIScreen != null )
				{
					m_pLevelUIScreen.TouchBtnPressed( pBtn );
				}
			}
			if ( m_pPauseScreen != null )
			{
				m_pPauseScreen.TouchBtnPressed( pBtn );
			}
			
			MessageScreen pMessageScreen = Globals.g_pGameManager.GetMessageScreen();
			if ( pMessageScreen != null )
			{
				if ( pMessageScreen.IsShowingDialog() )
				{
					// ignore other touch control while dialog is showing
					return;
				}
			}
			if ( m_LevelEndScreen != null )
			{
				m_LevelEndScreen.TouchBtnPressed( pBtn );
			}
		}
		/// <summary>
		/// Forwarded to the level UI with no gating.
		/// </summary>
		public override void TouchBtnTouched( GameObjectSpriteBtn pBtn )
		{
			if ( m_pLevelUIScreen != null )
			{
				m_pLevelUIScreen.TouchBtnTouched( pBtn );
			}
		}
		/// <summary>
		/// Start and Back are handled here and never reach the world. Both do nothing once the
		/// level has ended.
		/// </summary>
		public override void GamePadBtnPressed( int index )
		{
			// special we need to check for pause
			if ( index == (int)ePSS_GAMEPAD_BUTTON.Start )
			{
				if ( ! IsEndOfLevel() )
				{
					if ( IsPaused() )
					{
						Pause( false );
						
						CommonSoundManager pCommonSoundManager = Globals.g_pGameManager.GetCommonSoundManager();
						if ( pCommonSoundManager != null )
						{
							pCommonSoundManager.Play( CommonSoundType.UIButton );
						}
					}
					else
					{
						// Pause(true) may be refused when m_canPause is false, but the dialog
						// clear and sound below still run.
						Pause( true );
						
						DialogManager pDialogManager = Globals.g_pGameManager.GetDialogManager();
						if ( pDialogManager != null )
						{
							pDialogManager.Clear();
						}
						
						CommonSoundManager pCommonSoundManager = Globals.g_pGameManager.GetCommonSoundManager();
						if ( pCommonSoundManager != null )
						{
							pCommonSoundManager.Play( CommonSoundType.UIButtonBack );
						}
					}
				}
				return;
			}
			
			if ( index == (int)ePSS_GAMEPAD_BUTTON.Back )
			{
				if ( ! IsEndOfLevel() )
				{
					// Back while paused leaves for level select, passing the current pack and
					// level. Back while playing pauses instead.
					if ( IsPaused() )
					{
						if ( Globals.g_pGameManager != null )
						{
							FrontendConfig pFrontendConfig = new FrontendConfig();
							LevelConfig pLevelConfig = Globals.g_pGameManager.GetLevelConfig();
							if ( pLevelConfig != null )
							{
								pFrontendConfig.forwardType = FrontendForwardType.LevelSelect;
								pFrontendConfig.packIndex = pLevelConfig.packIndex;
								pFrontendConfig.levelIndex = pLevelConfig.levelIndex;
							}
							Globals.g_pGameManager.SetStateFrontend( pFrontendConfig );
						}
						LogisticManager pLogisticManager = Globals.g_pGameManager.GetLogisticManager();
						if ( pLogisticManager != null )
						{
							pLogisticManager.LogEventParam( LogisticType.InGameUI, "PRESS", "LEVEL_BACK_HARDWARE" );
						}
						CommonSoundManager pCommonSoundManager = Globals.g_pGameManager.GetCommonSoundManager();
						if ( pCommonSoundManager != null )
						{
							pCommonSoundManager.Play( CommonSoundType.UIButton );
						}
					}
					else if ( ! IsPaused() )
					{
						Pause( true );
						
						DialogManager pDialogManager = Globals.g_pGameManager.GetDialogManager();
						if ( pDialogManager != null )
						{
							pDialogManager.Clear();
						}
					}
				}
				return;
			}
			
			MessageScreen pMessageScreen = Globals.g_pGameManager.GetMessageScreen();
			if ( pMessageScreen != null )
			{
				if ( pMessageScreen.IsShowingDialog() )
				{
					// ignore other touch control while dialog is showing
					return;
				}
			}
			
			// Other buttons go to the world only with no dialog open and while CanTouch holds.
			if ( CanTouch() )
			{
				// normal game pad button pressed
				if ( m_pWorld != null ) 
				{
					m_pWorld.GamePadBtnPressed( index );
				}
			}
		}
		/// <summary>
		/// Same gating as GamePadBtnPressed for ordinary buttons.
		/// </summary>
		public override void GamePadBtnReleased( int index )
		{
			MessageScreen pMessageScreen = Globals.g_pGameManager.GetMessageScreen();
			if ( pMessageScreen != null )
			{
				if ( pMessageScreen.IsShowingDialog() )
				{
					// ignore other touch control while dialog is showing
					return;
				}
			}
			
			if ( CanTouch() )
			{
				if ( m_pWorld != null ) 
				{
					m_pWorld.GamePadBtnReleased( index );
				}
			}
		}
		
		public Camera GetCamera() { return m_pCamera; }
		public World GetWorld() { return m_pWorld; }
		public LevelUIScreen GetLevelUIScreen() { return m_pLevelUIScreen; }
		
		/// <summary>
		/// Pausing needs m_canPause; it hides the play UI, shows the pause screen, tells the world
		/// and blurs. Unpausing always runs and reverses each step, and UnblurScreen requests a
		/// consolidated redraw.
		/// </summary>
		public void Pause( bool pause )
		{
			if ( pause )
			{
				if ( m_canPause )
				{
					m_pause = true;
					if ( m_pLevelUIScreen != null )
					{
						m_pLevelUIScreen.ShowPlay( false );
					}
					if ( m_pPauseScreen != null )
					{
						m_pPauseScreen.Show( true );
					}
					if ( m_pWorld != null )
					{
						m_pWorld.OnPause();
					}
					BlurScreen();
				}
			}
			else
			{
				m_pause = false;
				if ( m_pLevelUIScreen != null )
				{
					m_pLevelUIScreen.ShowPlay( true );
				}
				if ( m_pPauseScreen != null )
				{
					m_pPauseScreen.Show( false );
				}
				if ( m_pWorld != null )
				{
					m_pWorld.OnUnpause();
				}
				UnblurScreen();
			}
		}
		public bool IsPaused() { return m_pause; }
		
		/// <summary>
		/// A world whose vehicle exists and is not alive means game over. Every other case,
		/// including no world or no vehicle, counts as cleared.
		/// </summary>
		public void EndLevel()
		{
			bool lose = false;
			if ( m_pWorld != null )
			{
				Vehicle pVehicle = m_pWorld.GetVehicle();
				if ( pVehicle != null && ! pVehicle.IsAlive() )
				{
					lose = true;
				}
			}
			if ( lose )
			{
				GameOver();
			}
			else
			{
				LevelCleared();
			}
		}
		public bool IsEndOfLevel() { return m_endOfLevel; }
		
		/// <summary>
		/// Restarts the current level without rebuilding components. It returns early without a
		/// level config; otherwise it collects garbage, resets state, reloads the world with true
		/// and hides the pause screen. It then counts and logs the replay and skips one world draw.
		/// </summary>
		public void RetryLevel()
		{
			LevelConfig pLevelConfig = Globals.g_pGameManager.GetLevelConfig();
			if ( pLevelConfig == null ) return;
			
			Utils.GCCollect();
			
			Reset();
			
			m_retryCount++;
			if ( m_pWorld != null ) 
			{
				m_pWorld.Load( pLevelConfig.filePath, true );
			}
			if ( m_pPauseScreen != null )
			{
				m_pPauseScreen.Show( false );
			}
			if ( Globals.g_pGameManager != null )
			{
				GameData pGameData = Globals.g_pGameManager.GetGameData();
				if ( pGameData != null && pLevelConfig.packIndex >= 0 && pLevelConfig.packIndex < 6
					&& pLevelConfig.levelIndex >= 0 && pLevelConfig.levelIndex < GameDefines.DATA_MAX_LEVELS )
				{
					pGameData.replayCount[pLevelConfig.packIndex,pLevelConfig.levelIndex]++;
				}
			}
			if ( Globals.g_pGameManager != null )
			{
				LogisticManager pLogisticManager = Globals.g_pGameManager.GetLogisticManager();
				if ( pLogisticManager != null )
				{
					char[] levelStr = new char[32];
					// Level numbers in the log are 1-based, so levelIndex 0 is logged as "1". Only
					// packs 1 to 5 are logged.
					levelStr = String.Format( "{0:D}", pLevelConfig.levelIndex + 1 ).ToCharArray();
					if ( pLevelConfig.packIndex == (int)PackID.Pack_1 )
					{
						pLogisticManager.LogEventParam( LogisticType.RetryPack1, "LEVEL", new String(levelStr) );
					}
					else if ( pLevelConfig.packIndex == (int)PackID.Pack_2 )
					{
						pLogisticManager.LogEventParam( LogisticType.RetryPack2, "LEVEL", new String(levelStr) );
					}
					else if ( pLevelConfig.packIndex == (int)PackID.Pack_3 )
					{
						pLogisticManager.LogEventParam( LogisticType.RetryPack3, "LEVEL", new String(levelStr) );
					}
					else if ( pLevelConfig.packIndex == (int)PackID.Pack_4 )
					{
						pLogisticManager.LogEventParam( LogisticType.RetryPack4, "LEVEL", new String(levelStr) );
					}
					else if ( pLevelConfig.packIndex == (int)PackID.Pack_5 )
					{
						pLogisticManager.LogEventParam( LogisticType.RetryPack5, "LEVEL", new String(levelStr) );
					}
				}
			}
			
			m_skipDrawForRetryCount = 1;
		}
		/// <summary>
		/// Only when the world reports a successful undo does the UI update and a new consolidated
		/// tiles image get requested.
		/// </summary>
		public void UndoLevel()
		{
			if ( m_pWorld != null && m_pWorld.UndoLevel() )
			{
				if ( m_pLevelUIScreen != null )
				{
					m_pLevelUIScreen.OnUndo();
				}
				GenerateConsolidatedTexture();
			}
		}
		public void UIUpdateTreeCount()
		{
			m_updateTreeCount = true;
		}
		
		/// <summary>
		/// The saved star total rises on every call, whatever the value of pickup.
		/// </summary>
		public void PickUpStar( bool pickup )
		{
			m_starPickedUp = pickup;
			
			GameData pGameData = Globals.g_pGameManager.GetGameData();
			if ( pGameData != null )
			{
				pGameData.starPickUpTotalCount++;
			}
		}
		
		/// <summary>
		/// Each coin can take time off the clock and counts toward the 60-coin achievement. From
		/// the 60th coin on, the achievement is requested again for every coin. The coin also goes
		/// to the game manager with the double flag and adds one or two to the saved totals.
		/// </summary>
		public void PickUpCoin()
		{
			if ( m_canMinusTimeWithCoin )
			{
				// For example, m_coinTime 0.5 against m_time 0.3 clamps the clock to 0.
				m_time -= m_coinTime;
				if ( m_time < 0.0 )
				{
					m_time = 0.0;
				}
			}
			
			coinPickUpInLevel++;
			if ( coinPickUpInLevel >= 60u )
			{
				Social pSocial = Globals.g_pGameManager.GetSocial();
				if ( pSocial != null )
				{
					pSocial.UnlockAchievement( (int)AchievementType.CollectLevelCorn );
				}
			}
			
			if ( Globals.g_pGameManager != null )
			{
				Globals.g_pGameManager.PickUpCoin( m_doubleCoins );
			}
			if ( m_pLevelUIScreen != null )
			{
				m_pLevelUIScreen.ShowCoins( true );
			}
			
			// update game data
			if ( Globals.g_pGameManager != null )
			{
				LevelConfig pLevelConfig = Globals.g_pGameManager.GetLevelConfig();
				GameData pGameData = Globals.g_pGameManager.GetGameData();
				
				if ( pLevelConfig != null && pGameData != null )
				{
					pGameData.coinPickUpTotalCount++;
						
					if ( m_doubleCoins )
					{
						pGameData.coinPickUpTotalCount++;
					}
						
					if ( pLevelConfig.packIndex >= 0 && pLevelConfig.packIndex < 6 
						&& pLevelConfig.levelIndex >= 0 && pLevelConfig.levelIndex < GameDefines.DATA_MAX_LEVELS )
					{
						pGameData.coinPickUpCount[pLevelConfig.packIndex,pLevelConfig.levelIndex]++;
					
						if ( m_doubleCoins )
						{
							pGameData.coinPickUpCount[pLevelConfig.packIndex,pLevelConfig.levelIndex]++;
						}
					}
				}
			}
		}
		public uint GetStarFlag() { return m_starFlag; }
		/// <summary>
		/// Counts the three star bits; bit 0x1 is not counted. For example, a flag of 0x6 gives 2.
		/// </summary>
		public int NumOfStarsFromFlag() 
		{ 
			int numOfStars = 0;
			if ( ( m_starFlag & 0x2 ) == 0x2 ) { numOfStars++; }
			if ( ( m_starFlag & 0x4 ) == 0x4 ) { numOfStars++; }
			if ( ( m_starFlag & 0x8 ) == 0x8 ) { numOfStars++; }
			return numOfStars;
		}
		
		/// <summary>
		/// Starts the level clock and the UI countdown; Reset clears the flag again.
		/// </summary>
		public void SetCanCountTime() 
		{ 
			m_canCountTime = true; 
			if ( m_pLevelUIScreen != null ) 
			{
				m_pLevelUIScreen.SetCanCountdown( true );	
			}
		}
		public bool CanCountTime() 
		{ 
			MessageScreen pMessageScreen = Globals.g_pGameManager.GetMessageScreen();
			if ( pMessageScreen != null )
			{
				if ( pMessageScreen.IsShowingDialog() )
				{
					// do not count time while dialog is showing
					return false;
				}
			}
			
			if ( IsPaused() )
			{
				return false;
			}
			
			return m_canCountTime; 
		}
		public double GetTime() { return m_time; }
		
		public void SetTime( double time ) { m_time = time; }
		
		public double GetClearedTime() { return m_clearedTime; }
		/// <summary>
		/// Compares whole seconds, because both values are truncated by the uint cast. For example,
		/// 30.9 s against a limit of 30 gives 30 &lt;= 30, which is true. With no world it returns
		/// false.
		/// </summary>
		public bool DidClearInTime()
		{
			if ( m_pWorld != null )
			{
				uint curTime;
				// LevelCleared stores m_clearedTime and sets m_endOfLevel before UnlockStarsInGame
				// calls this, so the stored time is the one used there.
				if ( m_endOfLevel )
					curTime = (uint)GetClearedTime();
				else
					curTime = (uint)GetTime();
				
				uint timeToBeat = (uint) m_pWorld.GetTimeToBeat();

				if ( curTime <= timeToBeat )
				{
					return true;
				}
			}
			return false;
		}
		
		public void UIRemoveItem( int index )
		{
			if ( m_pLevelUIScreen != null )
			{
				m_pLevelUIScreen.RemoveItem( index );
			}
		}
		public void UICancelItem( int index )
		{
			if ( m_pLevelUIScreen != null )
			{
				m_pLevelUIScreen.CancelItem( index );
			}
		}
		
		/// <summary>
		/// Stays on until Reset; PickUpCoin then counts each coin twice in GameData.
		/// </summary>
		public void SetDoubleCoins()
		{
			m_doubleCoins = true;
		}
		
		public bool IsDoubleCoins()
		{
			return m_doubleCoins;
		}
		
		/// <summary>
		/// Calls stack: two calls give 0.5 s off per coin.
		/// </summary>
		public void SetMinusCoinTime()
		{
			m_canMinusTimeWithCoin = true;
			m_coinTime += 0.25f;
		}
		
		/// <summary>
		/// Only Normal pack mode notifies the world.
		/// </summary>
		public void PrepareToPlay()
		{
			GamePackModeType packModeType = Globals.g_pGameManager.GetPackModeType();
			if ( packModeType == GamePackModeType.Normal )
			{
				if ( m_pWorld != null )
				{
					m_pWorld.OnPrepareToPlay();
				}
			}
		}
		
		public bool IsReadyToPlay() { return m_readyToPlay; }
		/// <summary>
		/// Marks the level ready in every pack mode, which opens CanTouch. Normal mode also
		/// notifies the world and UI, while PlantFirst only shows the play UI.
		/// </summary>
		public void ReadyToPlay()
		{
			m_readyToPlay = true;
			GamePackModeType packModeType = Globals.g_pGameManager.GetPackModeType();
			if ( packModeType == GamePackModeType.Normal )
			{
				if ( m_pWorld != null )
				{
					m_pWorld.OnReadyToPlay();
				}
				if ( m_pLevelUIScreen != null )
				{
					m_pLevelUIScreen.OnReadyToPlay();
				}
				if ( m_pLevelUIScreen != null )
				{
					m_pLevelUIScreen.ShowPlay( true );
				}
			}
			else if ( packModeType == GamePackModeType.PlantFirst )
			{
				if ( m_pLevelUIScreen != null )
				{
					m_pLevelUIScreen.ShowPlay( true );
				}
			}
		}
		
		public int GetRetryCount() { return m_retryCount; }
		
		public bool CanBlurScreen()
		{
			// can always do it
			return true;
		}
		/// <summary>
		/// Each call starts from a fresh grab, so calling it while already blurred recaptures the
		/// scene and restarts the fade.
		/// </summary>
		public void BlurScreen()
		{
			if ( CanBlurScreen() )
			{					
				m_renderState = LevelManagerRenderState.GrabBlurredScreen;
				m_blurShowAlpha = 0.0f;
			}
		}
		/// <summary>
		/// Overwrites any pending delay rather than keeping the shorter one.
		/// </summary>
		public void BlurScreenDelay( float time )
		{
			m_blurScreenDelayTime = time;
			m_isBlurScreenDelay = true;
		}
		/// <summary>
		/// Only leaves the blurred states; in None or the consolidated states it just zeroes the
		/// alpha.
		/// </summary>
		public void UnblurScreen()
		{
			m_blurShowAlpha = 0.0f;
			if ( m_renderState == LevelManagerRenderState.GrabBlurredScreen 
				|| m_renderState == LevelManagerRenderState.DisplayBlurredScreen )
			{
				BackToNormalRender();	
			}
		}
		public void BackToNormalRender()
		{
			m_renderState = LevelManagerRenderState.GrabConsolidatedScreen;
		}
		public LevelManagerRenderState GetRenderState() { return m_renderState; }
		
		/// <summary>
		/// Sets the same state as BackToNormalRender.
		/// </summary>
		public void GenerateConsolidatedTexture()
		{
			m_renderState = LevelManagerRenderState.GrabConsolidatedScreen;
		}
		/// <summary>
		/// Drops the reference without calling Dispose on it; a later grab creates a new
		/// DataTexturePSS.
		/// </summary>
		public void DestroyConsolidatedTexture()
		{
			if ( m_pConsTexture != null )
			{
				m_pConsTexture = null;
			}
		}
		
		/// <summary>
		/// Timeline: the blur starts after 1.5 s and the game-over text after 2.0 s; the buttons
		/// follow at 2.9 s and the counters hide at 3.2 s. The level-cleared and score steps are
		/// not used. The total and per-level game-over counts then go up.
		/// </summary>
		protected void GameOver()
		{
			m_endOfLevel = true;
			
			BlurScreenDelay( 1.5f );
			
			// show game over text first
			m_showGameOver = true;
			m_gameOverShowTime = 2.0f;
	
			// no level cleared dialog
	
			// only show the buttons
			m_showEndLevelButtons = true;
			m_endLevelButtonsDelay = m_gameOverShowTime + 0.9f;
	
			// show end level stars and coins
			m_showEndLevelStarsCoins = true;
			m_endLevelStarsCoinsDelay = m_gameOverShowTime + 1.2f;
			
			// update game data
			if ( Globals.g_pGameManager != null )
			{
				LevelConfig pLevelConfig = Globals.g_pGameManager.GetLevelConfig();
				GameData pGameData = Globals.g_pGameManager.GetGameData();
				
				if ( pLevelConfig != null && pGameData != null )
				{
					pGameData.gameOverTotalCount++;
						
					if ( pLevelConfig.packIndex >= 0 && pLevelConfig.packIndex < 6 
						&& pLevelConfig.levelIndex >= 0 && pLevelConfig.levelIndex < GameDefines.DATA_MAX_LEVELS )
					{
						pGameData.gameOverCount[pLevelConfig.packIndex,pLevelConfig.levelIndex]++;
					}
				}
			}
		}
		
		/// <summary>
		/// Stores the cleared time first, since the star and speed-run checks read it, then stops
		/// the UI countdown. It checks the last level of each pack (index DATA_MAX_LEVELS - 1)
		/// against its speed-run target, then records the completion and the best time.
		/// </summary>
		protected void LevelCleared()
		{
			m_endOfLevel = true;
			
			// wait for all trees to grow
			m_waitForAllTreesToGrow = true;
			
			// store cleared time
			m_clearedTime = m_time;
			
			// unlock the stars if got it
			UnlockStarsInGame();
			
			if ( m_pLevelUIScreen != null )
			{
				m_pLevelUIScreen.SetCanCountdown( false );
			}
			
			Social pSocial = Globals.g_pGameManager.GetSocial();
			if ( pSocial != null )
			{
				LevelConfig pLevelConfig = Globals.g_pGameManager.GetLevelConfig();
				if ( pLevelConfig != null )
				{
					if ( pLevelConfig.packIndex == (int)PackID.Pack_1 && pLevelConfig.levelIndex == GameDefines.DATA_MAX_LEVELS - 1 )
					{
						// Pack 1 Level 26
						float targetTime = 11.0f;
						if ( m_clearedTime < targetTime )
						{
							pSocial.UnlockAchievement( (int)AchievementType.SpeedRun01_26 );
						}
					}
					else if ( pLevelConfig.packIndex == (int)PackID.Pack_2 && pLevelConfig.levelIndex == GameDefines.DATA_MAX_LEVELS - 1 )
					{
						// Pack 2 Level 26
						float targetTime = 20.0f;
						if ( m_clearedTime < targetTime )
						{
							pSocial.UnlockAchievement( (int)AchievementType.SpeedRun02_26 );
						}
					}
					else if ( pLevelConfig.packIndex == (int)PackID.Pack_3 && pLevelConfig.levelIndex == GameDefines.DATA_MAX_LEVELS - 1 )
					{
						// Pack 3 Level 26
						float targetTime = 27.0f;
						if ( m_clearedTime < targetTime )
						{
							pSocial.UnlockAchievement( (int)AchievementType.SpeedRun03_26 );
						}
					}
					else if ( pLevelConfig.packIndex == (int)PackID.Pack_4 && pLevelConfig.levelIndex == GameDefines.DATA_MAX_LEVELS - 1 )
					{
						// Pack 4 Level 26
						float targetTime = 17.0f;
						if ( m_clearedTime < targetTime )
						{
							pSocial.UnlockAchievement( (int)AchievementType.SpeedRun04_26 );
						}
					}
					else if ( pLevelConfig.packIndex == (int)PackID.Pack_5 && pLevelConfig.levelIndex == GameDefines.DATA_MAX_LEVELS - 1 )
					{
						// Pack 5 Level 26
						float targetTime = 24.0f;
						if ( m_clearedTime < targetTime )
						{
							pSocial.UnlockAchievement( (int)AchievementType.SpeedRun05_26 );
						}
					}
				}
			}
			
			// update game data
			if ( Globals.g_pGameManager != null )
			{
				LevelConfig pLevelConfig = Globals.g_pGameManager.GetLevelConfig();
				GameData pGameData = Globals.g_pGameManager.GetGameData();
				
				if ( pLevelConfig != null && pGameData != null 
					&& pLevelConfig.packIndex >= 0 && pLevelConfig.packIndex < 6
					&& pLevelConfig.levelIndex >= 0 && pLevelConfig.levelIndex < GameDefines.DATA_MAX_LEVELS )
				{
					pGameData.completedCount[pLevelConfig.packIndex,pLevelConfig.levelIndex]++;
					
					// A bestTime below zero means no record yet, so the first clear is always
					// stored; after that only a faster time replaces it.
					if ( pGameData.bestTime[pLevelConfig.packIndex,pLevelConfig.levelIndex] < 0.0 
						|| m_clearedTime < pGameData.bestTime[pLevelConfig.packIndex,pLevelConfig.levelIndex] )
					{
						pGameData.bestTime[pLevelConfig.packIndex,pLevelConfig.levelIndex] = 
							m_clearedTime;
					}
				}
			}
		}
		/// <summary>
		/// Rebuilds m_starFlag from scratch, and the time bit 0x8 is tested only when all field
		/// tiles are blocked. For example, a star taken and tiles blocked but a slow clear give
		/// 0x6, which is two stars. The flag goes to the game manager only when a world exists.
		/// </summary>
		protected void UnlockStarsInGame()
		{
			if ( Globals.g_pGameManager != null )
			{
				LevelConfig pLevelConfig = Globals.g_pGameManager.GetLevelConfig();
				if ( pLevelConfig == null ) return;
				
				if ( m_pWorld != null )
				{
					m_starFlag = 0x0;
					
					if ( m_starPickedUp )
					{
						m_starFlag |= 0x2;
					}
					
					if ( m_pWorld.AreAllFieldTilesBlocked() )
					{
						m_starFlag |= 0x4;
	
						if ( DidClearInTime() )
						{
							m_starFlag |= 0x8;
						}
					}
					
					Globals.g_pGameManager.UnlockStarsInPackLevel( pLevelConfig.packIndex, pLevelConfig.levelIndex, m_starFlag );
				}
			}
		}
		
		/// <summary>
		/// World input requires ready to play, not paused and not at the end of the level.
		/// </summary>
		protected bool CanTouch()
		{
			if ( ! m_readyToPlay ) { return false; }
			if ( m_pause ) { return false; }
			if ( m_endOfLevel ) { return false; }
			
			return true;
		}
		
		/// <summary>
		/// Loads the camera's projection and model matrices into the graphics context. Each world
		/// pass in Draw calls it before drawing. Without a camera, the previous matrices stay in
		/// place.
		/// </summary>
		protected void PrepareRenderWorld()
		{
			OEConfig appCfg = MelbeTor.Config;
			PSSGfxContext pGfxContext = MelbeTorPSS.GfxContext;
			if ( pGfxContext == null ) return;
			
			// set up the 3D projection and camera matrix
			if ( m_pCamera != null )
			{
				Matrix4 projMat = Utils.Matrix44toMatrix4(m_pCamera.GetProjectionMatrix());
				Matrix4 modelMat = Utils.Matrix44toMatrix4(m_pCamera.GetModelMatrix());
				pGfxContext.SetProjectionViewMatrices( projMat, modelMat );
			}
		}
		/// <summary>
		/// Without a world, the clear color left by the previous pass is used.
		/// </summary>
		protected void ClearBeforeRenderWorld()
		{
			PSSGfxContext pGfxContext = MelbeTorPSS.GfxContext;
			if ( pGfxContext == null ) return;
			// clear the screen with world background (sky) color
			if ( m_pWorld != null ) 
			{
				OEColor4 backColor = m_pWorld.GetBackColor();
				pGfxContext.GfxContext.SetClearColor( backColor.r, backColor.g, backColor.b, 1.0f );
			}	
			pGfxContext.GfxContext.Clear();
		}
		
		/// <summary>
		/// Returns without logging when either GameData or the logistic manager is missing.
		/// </summary>
		protected void LogSuperScoreToLogistics()
		{
			GameData pGameData = Globals.g_pGameManager.GetGameData();
			if ( pGameData == null )
			{
				return;
			}
			LogisticManager pLogisticManager = Globals.g_pGameManager.GetLogisticManager();
			if ( pLogisticManager == null )
			{
				return;
			}
			
			ulong superScore = pGameData.superScore;
			
			char[] valueStr = new char[64];
			// Walks v down from 60000 in steps of 1000 and logs the first value strictly below the
			// score. For example, 12500 logs 12000 and 12000 logs 11000; any score above 60000
			// logs 60000. After v = 0 the unsigned subtraction wraps past 60000 and ends the loop,
			// so a score of 0 logs nothing.
			for ( ulong v = 60000; v <= 60000; v -= 1000 )
			{
				if ( superScore > v )
				{
					valueStr = String.Format( "{0:D}", v ).ToCharArray();
					pLogisticManager.LogEventParam( LogisticType.SuperScore, "SAMPLE", new String(valueStr) );
					return;
				}
			}
		}
	}	
}

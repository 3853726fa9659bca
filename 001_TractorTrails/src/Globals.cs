/*
 * Holds game-wide static state: scratch arrays and vectors that any code may overwrite, shared
 * particle data, a 4096-entry vertex buffer of one Float2 and one Float per vertex, and global
 * texture, asset and manager references. The LevelManager_ functions forward to g_pLevelManager
 * after a null check. When it is null they return a neutral default (null, false or 0) or do
 * nothing, so they can be called before a level manager is assigned or after it is cleared.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using GarnoLio;

using OETexture = GarnoLio.DataTexture;
using OECamera = GarnoLio.SimpleCamera;

namespace TractorTrails
{
	public class Globals
	{
		/// <summary>
		/// Starts null and is never assigned in this class, so readers must check it before use.
		/// </summary>
		public static				GameManager g_pGameManager = null;

		//temp
		public static float[]		g_textureCoords = new float[8];
		public static float[]		g_tempTextureCoords = new float[8];
		public static float[]		g_verts = new float[12];
		public static float[]		g_vertsTri = new float[18];
		public static Matrix44		g_idenMat = new Matrix44(true);
		public static OEMatrix43	g_mat = new OEMatrix43(true);
		public static OEVector3		g_min = new OEVector3();
		public static OEVector3		g_max = new OEVector3();
		public static OEVector3		g_up = new OEVector3();
		public static OEVector3		g_perp = new OEVector3();
		public static OEVector3		g_planeZ = new OEVector3();
		public static OEVector3		g_camPosition = new OEVector3();
		public static OEVector3		g_camUp = new OEVector3();
		public static OEVector3		g_regOffset = new OEVector3();
		public static OEVector2		g_regSize = new OEVector2();
		public static OEColor4		g_color = new OEColor4();
		public static OEVector3		g_position = new OEVector3();

		//billboard data
		public static ParticleBillboardData
									g_particleBillboardData = new ParticleBillboardData();
		public static ParticleFlatData
									g_particleFlatData = new ParticleFlatData();
		public static ParticleFireTrackData
									g_particleFireTrackData = new ParticleFireTrackData();

		//this will be set by the billboard "Start"
		public static int			g_vertBufferCount = 0;

		//vertex buffer
		public static VertexBuffer	g_pVertBuffer = new VertexBuffer(
														4096,
														new VertexFormat[] {
														VertexFormat.Float2,
														VertexFormat.Float,
														}
													);

		//Global texture
		public static OETexture		g_pTexture = null;

		//Draw helpers
		public static PSSGfxQuad	g_gfxQuad = new PSSGfxQuad();

		//asset/level functions
		public static Asset			g_pAsset = null;

		/// <summary>
		/// Starts null and, unlike the level manager, has no null-guarded wrappers here, so code
		/// that uses it directly must check it first.
		/// </summary>
		public static FrontendManager 
									g_pFrontendManager = null;

		/// <summary>
		/// Every LevelManager_ function below reads this field at call time, so assigning or
		/// clearing it changes their behaviour at once with no other setup.
		/// </summary>
		public static LevelManager 	g_pLevelManager = null;

		/// <summary>
		/// Returns null when no level manager is set, so callers must handle a missing camera; the
		/// World and LevelUIScreen getters below follow the same rule.
		/// </summary>
		public static Camera LevelManager_GetCamera()
		{
			if(g_pLevelManager != null)
			{
				return g_pLevelManager.GetCamera();
			}
			return null;
		}

		public static World LevelManager_GetWorld()
		{
			if(g_pLevelManager != null)
			{
				return g_pLevelManager.GetWorld();
			}
			return null;
		}

		public static LevelUIScreen LevelManager_GetLevelUIScreen()
		{
			if(g_pLevelManager != null)
			{
				return g_pLevelManager.GetLevelUIScreen();
			}
			return null;
		}

		/// <summary>
		/// Does nothing without a level manager, so a pause request made before one is assigned is
		/// dropped, not kept for later.
		/// </summary>
		public static void LevelManager_Pause(bool pause)
		{
			if(g_pLevelManager != null)
			{
				g_pLevelManager.Pause(pause);
			}
		}

		/// <summary>
		/// Reports false with no level manager, so a missing level reads as not paused.
		/// </summary>
		public static bool LevelManager_IsPaused()
		{
			if(g_pLevelManager != null)
			{
				return g_pLevelManager.IsPaused();
			}
			return false;
		}

		public static void LevelManager_EndLevel()
		{
			if(g_pLevelManager != null)
			{
				g_pLevelManager.EndLevel();
			}
		}

		/// <summary>
		/// With no level manager this is false, so a missing level never reads as finished.
		/// </summary>
		public static bool LevelManager_IsEndOfLevel()
		{
			if(g_pLevelManager != null)
			{
				return g_pLevelManager.IsEndOfLevel();
			}
			return false;
		}

		public static void LevelManager_RetryLevel()
		{
			if(g_pLevelManager != null)
			{
				g_pLevelManager.RetryLevel();
			}
		}

		public static void LevelManager_UndoLevel()
		{
			if(g_pLevelManager != null)
			{
				g_pLevelManager.UndoLevel();
			}
		}

		public static void LevelManager_PickUpStar(bool pickup)
		{
			if(g_pLevelManager != null)
			{
				g_pLevelManager.PickUpStar(pickup);
			}
		}

		public static void LevelManager_PickUpCoin()
		{
			if(g_pLevelManager != null)
			{
				g_pLevelManager.PickUpCoin();
			}
		}

		public static void LevelManager_SetDoubleCoins()
		{
			if(g_pLevelManager != null)
			{
				g_pLevelManager.SetDoubleCoins();
			}
		}

		public static void LevelManager_SetMinusCoinTime()
		{
			if(g_pLevelManager != null)
			{
				g_pLevelManager.SetMinusCoinTime();
			}
		}

		/// <summary>
		/// Returns 0 with no level manager, which cannot be told apart from a level with no star
		/// bits set.
		/// </summary>
		public static UInt32 LevelManager_GetStarFlag()
		{
			if(g_pLevelManager != null)
			{
				return g_pLevelManager.GetStarFlag();
			}
			return 0;
		}

		public static int LevelManager_GetRetryCount()
		{
			if(g_pLevelManager != null)
			{
				return g_pLevelManager.GetRetryCount();
			}
			return 0;
		}

		public static void LevelManager_UIUpdateTreeCount()
		{
			if(g_pLevelManager != null)
			{
				g_pLevelManager.UIUpdateTreeCount();
			}
		}

		/// <summary>
		/// The index is passed through unchecked; any range handling is left to the level manager.
		/// </summary>
		public static void LevelManager_UIRemoveItem(int index)
		{
			if(g_pLevelManager != null)
			{
				g_pLevelManager.UIRemoveItem(index);
			}
		}

		public static void LevelManager_UICancelItem(int index)
		{
			if(g_pLevelManager != null)
			{
				g_pLevelManager.UICancelItem(index);
			}
		}
	}
}

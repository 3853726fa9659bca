/*
 * Starts the game and holds shared static helpers. Main fills an engine config and creates the
 * engine, social, system and game manager objects as static fields. It gives the social and system
 * objects to the game manager, loads the splash assets, and then blocks in the engine main loop;
 * the objects are disposed only after that loop returns. GameUtils scales sizes by screen height
 * against a 640 reference, looks up localized text, maps compass directions to grid offsets, and
 * builds a nine-slice frame's vertex and texture coordinate arrays from one texture region.
 */
using GarnoLio;

namespace TractorTrails
{
    public class AppMain
    {
        public static MelbeTorPSS m_pEngine;
        public static GameManager m_pGameManager;
        public static SocialDefines m_pSocialDefines;
        public static Social m_pSocial;
        public static System m_pSystem;

        public static void Main (string[] args)
        {
            OEConfig oEConfig = new OEConfig();
            oEConfig.screenScaleFactor = 1.0f;
            oEConfig.offScreenBufferWidth = -1;
            oEConfig.offScreenBufferHeight = -1;
            oEConfig.depthBufferWidth = -1;
            oEConfig.depthBufferHeight = -1;
            oEConfig.bgObjectsNumLayers = 0;
            oEConfig.bgObjectsNumPerLayer = 0;
            oEConfig.gameObjectsNumLayers = 1;
            oEConfig.gameObjectsNumPerLayer = 1;
            oEConfig.uiObjectsNumLayers = 16;
            m_pEngine = new MelbeTorPSS(oEConfig);

            //  define social
            m_pSocialDefines = new SocialDefines();
            m_pSocial = new Social();
            if (m_pSocial != null && m_pSocialDefines != null)
            {
                // Gives the social object the achievement list from the defines before the game
                // manager receives that social object.
                m_pSocial.SetAchievementInfoList(m_pSocialDefines.list, 33);
            }

            m_pSystem = new System();

            m_pGameManager = new GameManager();
            if (m_pGameManager != null)
            {
                // Social and system are set on the game manager before the splash assets load.
                m_pGameManager.SetSocial(m_pSocial);
                m_pGameManager.SetSystem(m_pSystem);
                m_pGameManager.LoadAssetSplash();
            }

            // Control stays here until the engine loop returns, so everything below is shutdown.
            m_pEngine.PSS_MainLoop();

            // The game manager is disposed first, then the social and system objects it was given;
            // the engine is released by clearing its reference, not disposed.
            m_pGameManager.Dispose();
            m_pSocial.Dispose();
            m_pSystem.Dispose();
            m_pEngine = null;
        }
    }



    public class GameUtils
    {
        /// <summary>
        /// Ratio of the current screen height to 640; a 960-high screen gives 1.5 and a 320-high
        /// screen gives 0.5.
        /// </summary>
        public static float GetScaleCoef()
        {
            float baseH = 640.0f;
            OEConfig oEConfig = MelbeTor.Config;
            float scaleFactor = 1.0f;
            scaleFactor = oEConfig.screenHeight / baseH;
            return scaleFactor;
        }

        public static float GetScreenScaleFactor()
        {
            // Twice the height ratio, so a 960-high screen gives 3.0.
            return GetScaleCoef() * 2.0f;
        }

        /// <summary>
        /// Sets the sprite to its region's source size times size and the height ratio; a 100x40
        /// region at size 1 on a 960-high screen becomes 150x60. With no texture the sprite keeps
        /// its size.
        /// </summary>
        public static void ApplyGameObjectSpriteToScaleFactor(GameObjectSprite pObject, int region, float size = 1.0f)
        {
            if (pObject == null) return;

            float f = GetScaleCoef();

            DataTexture pTexture = pObject.Texture;
            if (pTexture != null)
            {
                float sW = pTexture.GetRegionSourceWidth(region);
                float sH = pTexture.GetRegionSourceHeight(region);
                pObject.SetSize(sW * size * f, sH * size * f);
            }
        }

        /// <summary>
        /// Both character dimensions get the same value, size times the height ratio.
        /// </summary>
        public static void ApplyGameObjectTextToScaleFactor(GameObjectText pObject, float size = 1.0f)
        {
            if (pObject == null) return;

            float f = GetScaleCoef();
            pObject.SetCharSize(size * f, size * f);
        }

        /// <summary>
        /// The texture is only checked for null. Null returns value unscaled; otherwise value times
        /// the ratio, so 10 on a 1280-high screen gives 20.
        /// </summary>
        public static float ApplyValueToScaleFactor(DataTexture pTexture, float value = 1.0f)
        {
            if (pTexture == null) return value;

            float f = GetScaleCoef();
            return value * f;
        }

        /// <summary>
        /// Falls back to the key itself when no text data is loaded, so callers always receive a
        /// string.
        /// </summary>
        public static string MLT(string pKey)
        {
            DataMLT pDataMLT = Globals.g_pGameManager.GetDataMLT();
            if (pDataMLT != null)
            {
                return pDataMLT.GetText(pKey);
            }
            return pKey;
        }

        /// <summary>
        /// Offsets grow x eastward and y southward, so moving East from cell (3,5) gives (4,5). Any
        /// other direction value leaves both at 0.
        /// </summary>
        public static void GetDirectionOffsetsFromType(DirectionType directionType, out int pIndexXOffsetOut, out int pIndexYOffsetOut)
        {
            pIndexXOffsetOut = 0;
            pIndexYOffsetOut = 0;

            if (directionType == DirectionType.North)
            {
                pIndexXOffsetOut = 0;
                pIndexYOffsetOut = -1;
            }
            else if (directionType == DirectionType.East)
            {
                pIndexXOffsetOut = 1;
                pIndexYOffsetOut = 0;
            }
            else if (directionType == DirectionType.South)
            {
                pIndexXOffsetOut = 0;
                pIndexYOffsetOut = 1;
            }
            else if (directionType == DirectionType.West)
            {
                pIndexXOffsetOut = -1;
                pIndexYOffsetOut = 0;
            }
        }

        /// <summary>
        /// Builds nine quads in a 3x3 grid centred on the origin, corners at cornerSize with edges
        /// and centre stretched to fill size. Both arrays must hold at least 108 floats, and the
        /// region's corners are written into Globals.g_textureCoords.
        /// </summary>
        public static void GenerateFrameVertsTexCoords(OEVector2 size, OEVector2 cornerSize, AssetDefines.Texture texture, int region, ref float[] frameVerts, ref float[] frameTexCoords)
        {
            // hstretch
            // vstretch
            // corner
            OEVector2[] ss = new OEVector2[9];
            // Cell sizes in row order; size 200x100 with corners 20x10 gives 20x10 corners, 160x10
            // top and bottom edges, 20x80 side edges and a 160x80 centre.
            ss[0].x = cornerSize.x;
            ss[0].y = cornerSize.y;
            ss[1].x = size.x - cornerSize.x * 2.0f;
            ss[1].y = cornerSize.y;
            ss[2].x = cornerSize.x;
            ss[2].y = cornerSize.y;

            ss[3].x = cornerSize.x;
            ss[3].y = size.y - cornerSize.y * 2.0f;
            ss[4].x = size.x - cornerSize.x * 2.0f;
            ss[4].y = size.y - cornerSize.y * 2.0f;
            ss[5].x = cornerSize.x;
            ss[5].y = size.y - cornerSize.y * 2.0f;

            ss[6].x = cornerSize.x;
            ss[6].y = cornerSize.y;
            ss[7].x = size.x - cornerSize.x * 2.0f;
            ss[7].y = cornerSize.y;
            ss[8].x = cornerSize.x;
            ss[8].y = cornerSize.y;

            OEVector2[] ll = new OEVector2[9];
            OEVector2 c = new OEVector2();
            // c is half the centre size and ll holds each cell's centre; in the example c is
            // (80,40), the top-left centre is (-90,-45) and the right-edge centre is (90,0).
            c.x = ss[4].x * 0.5f;
            c.y = ss[4].y * 0.5f;

            ll[0].x = -c.x - ss[0].x * 0.5f;
            ll[0].y = -c.y - ss[0].y * 0.5f;
            ll[1].x = 0.0f;
            ll[1].y = -c.y - ss[1].y * 0.5f;
            ll[2].x = c.x + ss[2].x * 0.5f;
            ll[2].y = -c.y - ss[2].y * 0.5f;

            ll[3].x = -c.x - ss[3].x * 0.5f;
            ll[3].y = 0.0f;
            ll[4].x = 0.0f;
            ll[4].y = 0.0f;
            ll[5].x = c.x + ss[5].x * 0.5f;
            ll[5].y = 0.0f;

            ll[6].x = -c.x - ss[6].x * 0.5f;
            ll[6].y = c.y + ss[6].y * 0.5f;
            ll[7].x = 0.0f;
            ll[7].y = c.y + ss[7].y * 0.5f;
            ll[8].x = c.x + ss[8].x * 0.5f;
            ll[8].y = c.y + ss[8].y * 0.5f;


            OEVector2 d = new OEVector2();
            int iv = 0;
            for (int i = 0; i < 9; i++)
            {
                // Each cell becomes triangles a,b,c and d,c,b, which is 6 vertices of 2 floats;
                // the example top-left cell spans x -100..-80 and y -50..-40.
                d = ss[i] * 0.5f;
                // tris
                //                      a b 
                //                      c d 
                frameVerts[iv + 0] = ll[i].x - d.x;
                frameVerts[iv + 1] = ll[i].y - d.y;
                frameVerts[iv + 2] = ll[i].x + d.x;
                frameVerts[iv + 3] = ll[i].y - d.y;
                frameVerts[iv + 4] = ll[i].x - d.x;
                frameVerts[iv + 5] = ll[i].y + d.y;
                frameVerts[iv + 6] = ll[i].x + d.x;
                frameVerts[iv + 7] = ll[i].y + d.y;
                frameVerts[iv + 8] = ll[i].x - d.x;
                frameVerts[iv + 9] = ll[i].y + d.y;
                frameVerts[iv + 10] = ll[i].x + d.x;
                frameVerts[iv + 11] = ll[i].y - d.y;
                iv += 12;
            }
            if (iv > 12 * 9) OEUtils.Log("AchievementPanelButton: iv > 54! %d", iv);

            // repeat pattern generation

            DataTexture dataTexture = Globals.g_pAsset.GetTexture(texture);
            if (dataTexture != null)
            {
                // Overwrites the shared global coordinates with the region's corners, then shifts
                // each by dcw in x and dch in y so sampling sits half a texel inside the region
                // edge.
                dataTexture.GetRegionCoords(region, Globals.g_textureCoords);

                float dcw = 0.0f;
                float dch = 0.0f;
                dcw = (0.5f / dataTexture.GetWidth()) * dataTexture.GetMaxU();
                dch = (0.5f / dataTexture.GetHeight()) * dataTexture.GetMaxU();

                Globals.g_textureCoords[0] += dcw;
                Globals.g_textureCoords[1] -= dch;
                Globals.g_textureCoords[2] -= dcw;
                Globals.g_textureCoords[3] -= dch;
                Globals.g_textureCoords[4] += dcw;
                Globals.g_textureCoords[5] += dch;
                Globals.g_textureCoords[6] -= dcw;
                Globals.g_textureCoords[7] += dch;
            }

            // If the texture was not found, the global coordinates still hold values from an
            // earlier call. cp is the span from corner 0 to corner 6.
            OEVector2 cp = new OEVector2();
            cp.x = Globals.g_textureCoords[6] - Globals.g_textureCoords[0];
            cp.y = Globals.g_textureCoords[7] - Globals.g_textureCoords[1];

            OEVector2 cpos = new OEVector2();
            cpos.x = Globals.g_textureCoords[0];
            cpos.y = Globals.g_textureCoords[1];
            int it = 0;
            for (int j = 0; j < 3; j++)
            {
                for (int i = 0; i < 3; i++)
                {
                    // Each cell takes a third of the span regardless of cornerSize, and its vertex
                    // order matches frameVerts so every UV lines up with its position.
                    frameTexCoords[it] = cpos.x; it++;
                    frameTexCoords[it] = cpos.y; it++;
                    frameTexCoords[it] = cpos.x + cp.x * 0.333f; it++;
                    frameTexCoords[it] = cpos.y + 0.0f; it++;
                    frameTexCoords[it] = cpos.x + 0.0f; it++;
                    frameTexCoords[it] = cpos.y + cp.y * 0.333f; it++;
                    frameTexCoords[it] = cpos.x + cp.x * 0.333f; it++;
                    frameTexCoords[it] = cpos.y + cp.y * 0.333f; it++;
                    frameTexCoords[it] = cpos.x + 0.0f; it++;
                    frameTexCoords[it] = cpos.y + cp.y * 0.333f; it++;
                    frameTexCoords[it] = cpos.x + cp.x * 0.333f; it++;
                    frameTexCoords[it] = cpos.y + 0.0f; it++;
                    cpos.x += cp.x * 0.333f;
                }
                // After each row, x returns to the left edge and y steps down one third.
                cpos.x = Globals.g_textureCoords[0];
                cpos.y += cp.y * 0.333f;
            }
            if (it > 2 * 9 * 3 * 3) OEUtils.Log("AchievementPanelButton: it > 108! %d", it);

        }
    }


}

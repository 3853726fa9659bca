/*
 * Tracks a cursor's position and the tile it points at. SetPosition writes the position into m_mat
 * and raises m_update, and the next Update rebuilds the origin and axis points from that matrix
 * and derives unit right and up vectors from them. Update also keeps trying to fetch the focus
 * texture coordinates from the generic texture until that texture is available. SetTile stores the
 * target tile, resets the tile table and sets alpha to full. Reset and Create clear the tile, and
 * Draw and PlantTree check for it first.
 */
using GarnoLio;

namespace TractorTrails
{
    public class Cursor
    {
        protected bool m_update;
        protected bool m_updateTexture;
        protected Tile m_pTile;
        protected Matrix44 m_mat = new Matrix44(true);
        /// <summary>
        /// The origin comes first, followed by the points 64 units along x, y and z, all
        /// transformed by m_mat during Update.
        /// </summary>
        protected OEVector3[] m_originVerts = new OEVector3[4];
        /// <summary>
        /// Four u,v pairs copied from region 0 of the generic texture.
        /// </summary>
        protected float[] m_focusTexCoords = new float[2*4];
        protected OEVector3 m_flatRight = new OEVector3();
        protected OEVector3 m_flatUp = new OEVector3();
        protected TileTable m_tileTable = new TileTable();
        protected float m_alpha;

        public Cursor()
        {
            m_update = false;
            Utils.Matrix44_SetIdentity(ref m_mat);
            for ( int i = 0; i < 4; i++ )
            {
                m_originVerts[i].Set(0.0f, 0.0f, 0.0f);
            }
            for ( int i = 0; i < (2*4); i++ )
            {
                m_focusTexCoords[i] = 0;
            }
            m_flatRight.Set(0.0f, 0.0f, 0.0f);
            m_flatUp.Set(0.0f, 0.0f, 0.0f);
            m_updateTexture = true;
            m_pTile = null;
            m_tileTable.Init();
            m_alpha = 0.0f;
        }

        public virtual void Dispose()
        {
        }

        public void Reset()
        {
            m_pTile = null;
        }

        public virtual void Create()
        {
            Reset();
        }

        public virtual void Update(float TElapse)
        {
            // This is retried on every frame until the texture exists, then switched off, so a
            // texture that loads late is still picked up.
            if ( m_updateTexture )
            {
                DataTexture asset = Globals.g_pAsset.GetTexture(AssetDefines.Texture.Generic);
                if ( asset != null )
                {
                    asset.GetRegionCoords(0, m_focusTexCoords);
                    m_updateTexture = false;
                }
            }

            if ( m_update )
            {
                m_update = false;
                // Each axis point starts 64 units from the origin. After both go through the
                // matrix, their difference gives a direction, and normalising removes the 64
                // length.
                m_originVerts[0].Set(0.0f, 0.0f, 0.0f);
                m_originVerts[1] = m_originVerts[0];
                m_originVerts[1].x += 64.0f;
                m_originVerts[2] = m_originVerts[0];
                m_originVerts[2].y += 64.0f;
                m_originVerts[3] = m_originVerts[0];
                m_originVerts[3].z += 64.0f;
                for ( int i = 0; i < 4; i++ )
                {
                    Utils.Matrix44_ApplyVector3(m_mat, ref m_originVerts[i]);
                }
                m_flatRight = m_originVerts[1] - m_originVerts[0];
                OEMaths.Vector3_Normalize(ref m_flatRight);
                m_flatUp = m_originVerts[2] - m_originVerts[0];
                OEMaths.Vector3_Normalize(ref m_flatUp);
            }
        }

        public virtual void Draw()
        {
            DataTexture asset = Globals.g_pAsset.GetTexture(AssetDefines.Texture.Generic);
            if ( asset == null )
            {
                return;
            }
            if ( m_pTile == null )
            {
                return;
            }
            World world = Globals.LevelManager_GetWorld();
        }

        public virtual void DrawDebug()
        {
        }

        /// <summary>
        /// Only moves the matrix; the derived points and vectors stay stale until the next Update
        /// sees m_update.
        /// </summary>
        public void SetPosition(OEVector3 pPosition)
        {
            Utils.Matrix44_SetPosition(ref m_mat, pPosition);
            m_update = true;
        }

        public void GetPosition(out OEVector3 pPositionOut)
        {
            Utils.Matrix44_GetPosition(ref m_mat, out pPositionOut);
        }

        /// <summary>
        /// Resets m_tileTable through GetTable and makes the cursor fully opaque.
        /// </summary>
        public void SetTile(Tile pTile, ItemType itemType)
        {
            m_pTile = pTile;
            GetTable(itemType, m_tileTable);
            m_alpha = 1.0f;
        }

        public void GetTable(ItemType itemType, TileTable pTileTableOut)
        {
            if ( pTileTableOut == null )
            {
                return;
            }

            pTileTableOut.Init();
        }

        /// <summary>
        /// Returns false when no tile is selected or no world is available, and true otherwise.
        /// </summary>
        public bool PlantTree(ItemType itemType)
        {
            if ( m_pTile == null )
            {
                return false;
            }
            World world = Globals.LevelManager_GetWorld();
            if ( world == null )
            {
                return false;
            }

            return true;
        }
    }
}

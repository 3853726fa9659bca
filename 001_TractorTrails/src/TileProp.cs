/*
 * Base types for things drawn on tiles. Entity links entities into a doubly linked list and
 * supplies a sort key and a vertex hook. TileProp keeps a transform matrix, the tile it sits on,
 * and a texture and region pair with dirty flags that subclasses read in Update to rebuild
 * geometry.
 */
using GarnoLio;

namespace TractorTrails
{
	public class Entity
	{
		/// <summary>
		/// Links used by whatever list holds the entity; both start null.
		/// </summary>
		public Entity 	m_pNextEntity;
		public Entity 	m_pPrevEntity;

		public Entity()
		{
			m_pNextEntity = null;
			m_pPrevEntity = null;
		}

		public virtual void Dispose()
		{
			
		}

		public virtual float GetSortingValue()
		{
			return 0.0f;
		}

		public virtual void DrawVerts()
		{

		}
	}
	
	public class TileProp : Entity
	{
		/// <summary>
		/// Set when geometry must be rebuilt; SetPosition sets it and subclasses clear it.
		/// </summary>
		protected bool 		m_update;

		protected Matrix44	m_mat;

		protected Tile 		m_pTile;

		protected bool 		m_updateTexture;
		/// <summary>
		/// -1 means no texture or region has been chosen yet.
		/// </summary>
		protected int 		m_texture;
		protected int 		m_textureRegion;
		
		public TileProp() : base()
		{
			m_update = true;
			
			m_mat = new Matrix44(true);

			Utils.Matrix44_SetIdentity(ref m_mat);

			m_pTile = null;
			
			m_updateTexture = true;
			m_texture = -1;
			m_textureRegion = -1;
		}

		public override void Dispose()
		{
			base.Dispose();
		}
		
		public virtual void Create()
		{
			
		}

		public virtual void Update(float TElapse)
		{
			
		}

		public virtual void Draw()
		{
			
		}

		public virtual void DrawDebug()
		{
		}

		public override float GetSortingValue()
		{
			// Squared distance from the camera, whose position comes from row 3 of its inverse
			// model matrix; 0 when there is no camera. Squaring keeps the order of distances
			// without a square root.
			float value = 0.0f;
			
			Camera pCamera = Globals.LevelManager_GetCamera();
			if(pCamera != null)
			{
				Matrix44 invCamMat = pCamera.GetInvModelMatrix();
				OEVector3 camPos = new OEVector3();
				camPos.x = invCamMat.M[3,0];
				camPos.y = invCamMat.M[3,1];
				camPos.z = invCamMat.M[3,2];
				
				OEVector3 vec;
				GetPosition(out vec);
				
				value = OEMaths.Vector3_Dist2(camPos, vec);
			}
			
			return value;
		}
		
		public void SetTile(Tile pTile)
		{
			m_pTile = pTile;
		}

		public virtual void SetPosition(OEVector3 pPosition)
		{
			Utils.Matrix44_SetPosition(ref m_mat, pPosition);
			m_update = true;
		}
		
		public void GetPosition(out OEVector3 pPositionOut)
		{
			Utils.Matrix44_GetPosition(ref m_mat, out pPositionOut);
		}

		public virtual TilePropType GetTilePropType()
		{
			return TilePropType.None;
		}
		
		protected void SetTexture(int texture, int textureRegion)
		{
			// With the same texture and region nothing changes, so m_updateTexture is not raised
			// and the UVs are not recopied.
			if(m_texture == texture && m_textureRegion == textureRegion)
			{
				return;
			}

			m_texture = texture;
			m_textureRegion = textureRegion;			
			m_updateTexture = true;
		}
	}
}

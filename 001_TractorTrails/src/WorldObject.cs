/*
 * Base state for placed world objects: a transform matrix holding the position, a texture id and
 * region, and two dirty flags. SetPosition raises m_update and SetTexture raises m_updateTexture,
 * and subclasses such as Tree rebuild their quad and texture coordinates in Update when these are
 * set, then clear them.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

using GarnoLio;
using System.Xml;

namespace TractorTrails
{
	public class WorldObject : Entity
	{
		protected bool m_update;
		protected bool m_updateTexture;
		protected int m_texture;
		protected int m_textureRegion;
		protected Matrix44 m_mat = new Matrix44 (true);
		protected float m_width;
		protected float m_height;
		public bool m_setToDestroy;

		public WorldObject ()
		{
			// Starting dirty makes the first Update build geometry and texture coordinates.
			m_update = true;
			Utils.Matrix44_SetIdentity (ref m_mat);
			
			m_updateTexture = true;
			// -1 means no texture or region yet; subclasses test m_textureRegion > -1 before
			// reading region data.
			m_texture = -1;
			m_textureRegion = -1;
			
			m_width = 0.0f;
			m_height = 0.0f;
			
			m_setToDestroy = false;
		}
		
		public override void Dispose ()
		{
			base.Dispose ();
		}

		public virtual void Create ()
		{
			
		}

		public virtual void Update (float TElapse)
		{
			
		}
		
		public virtual void Draw ()
		{
			
		}
		
		public virtual void DrawDebug ()
		{
			
		}
		
		public override float GetSortingValue()
		{
			float sortValue = 0.0f;
			Camera cam = Globals.LevelManager_GetCamera ();
			if (cam != null)
			{
				// Camera position comes from row 3 of the inverse model matrix; squared distance
				// skips a square root, and the value stays 0 with no camera.
				Matrix44 invCam = cam.GetInvModelMatrix ();
				OEVector3 camPos = new OEVector3 ();
				camPos.x = invCam.M[3, 0];
				camPos.y = invCam.M[3, 1];
				camPos.z = invCam.M[3, 2];
				OEVector3 pos = new OEVector3 ();
				GetPosition (out pos);
				sortValue = OEMaths.Vector3_Dist2 (camPos, pos);
			}
			return sortValue;
		}
		
		public virtual void SetPosition (OEVector3 pPosition)
		{
			Utils.Matrix44_SetPosition (ref m_mat, pPosition);
			m_update = true;
		}
		
		public void GetPosition (out OEVector3 pPositionOut)
		{
			Utils.Matrix44_GetPosition (ref m_mat, out pPositionOut);
		}
		
		public void SetWidthHeight (float width, float height)
		{
			m_width = width;
			m_height = height;
		}
		
		public virtual WorldObjectType GetWorldObjectType ()
		{
			return WorldObjectType.None;
		}
		
		/// <summary>
		/// Only flags the object; nothing here removes it.
		/// </summary>
		public void Kill ()
		{
			m_setToDestroy = true;
		}
		
		protected void SetTexture (int texture, int textureRegion)
		{
			// The early return keeps an unchanged frame from forcing another texture rebuild.
			if ((m_texture == texture) && (m_textureRegion == textureRegion))
			{
				return;
			}
			
			m_texture = texture;
			m_textureRegion = textureRegion;
			
			m_updateTexture = true;
		}
		
		public virtual void GenerateHistoryStates ()
		{
			
		}
		
		public virtual void OnSaveHistory (XmlWriter writer)
		{
			
		}
		
		public virtual void OnLoadHistory (XmlNode xmlNode)
		{
			
		}
	}
}

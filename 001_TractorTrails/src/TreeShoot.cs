using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

using GarnoLio;
#if OE_RELEASE
#endif

namespace TractorTrails
{
	public class TreeShoot : TileProp
	{
		protected float[] m_verts;
		protected float[] m_texCoords;
		protected TextureAnimController m_pAnimController;
		protected int m_lastFrameID;
		protected OEVector3 m_objRight;
		protected OEVector3 m_objIn;
		protected OEVector3 m_objUp;
		
		public TreeShoot ()
		{
			m_verts = new float[3 * 2 * 3];
			m_texCoords = new float[2 * 2 * 3];
			m_objRight = new OEVector3 ();
			m_objIn = new OEVector3 ();
			m_objUp = new OEVector3 ();
			
			m_pAnimController = new TextureAnimController ();
			m_pAnimController.SetOnAnimDelegate (new OnAnimDelegate (OnAnim));
			m_lastFrameID = -1;
		}
		
		public override void Dispose ()
		{
			if (m_verts != null)
			{
				m_verts = null;
			}
			if (m_texCoords != null)
			{
				m_texCoords = null;
			}
			
			if (m_pAnimController != null)
			{
				m_pAnimController.Dispose ();
				m_pAnimController = null;
			}
			
			base.Dispose ();
		}
		
		public override void Create ()
		{
			base.Create ();
			SetTexture ((int)AssetDefines.Texture.TileProp, 0);
			PlayAnim ((int)AssetDefines.TextureAnim.TreeShoot_Pop);
			
		}
		
		public override void Update(float TElapse)
		{
			base.Update (TElapse);
			
			if (m_pAnimController != null)
			{
				m_pAnimController.Update (TElapse);
				int frameID = m_pAnimController.GetFrameID ();
				if (m_lastFrameID != frameID)
				{
					m_lastFrameID = frameID;
					SetTexture (m_texture, frameID);
				}
			}
			
			Camera pCamera = Globals.LevelManager_GetCamera ();
			if (pCamera != null)
			{
				if (pCamera.IsUpdated ())
				{
					m_update = true;
				}
			}
			
			// Post texture update processing
			if (m_updateTexture)
			{
				DataTexture pTexture = Globals.g_pAsset.GetTexture (m_texture);
				if (pTexture != null)
				{
					m_updateTexture = false;
					m_update = true;
					
					if (m_textureRegion > -1)
					{
						pTexture.GetRegionCoords (m_textureRegion, Globals.g_textureCoords);
						
						// Unroll triangles to make 2 triangles
						m_texCoords[0]  = Globals.g_textureCoords[0];
						m_texCoords[1]  = Globals.g_textureCoords[1];
						m_texCoords[2]  = Globals.g_textureCoords[2];
						m_texCoords[3]  = Globals.g_textureCoords[3];
						m_texCoords[4]  = Globals.g_textureCoords[4];
						m_texCoords[5]  = Globals.g_textureCoords[5];
						m_texCoords[6]  = Globals.g_textureCoords[6];
						m_texCoords[7]  = Globals.g_textureCoords[7];
						m_texCoords[8]  = Globals.g_textureCoords[4];
						m_texCoords[9]  = Globals.g_textureCoords[5];
						m_texCoords[10] = Globals.g_textureCoords[2];
						m_texCoords[11] = Globals.g_textureCoords[3];
					}
				}
			}
			
			if (m_update)
			{
				m_update = false;
				
				// Compute up and right vectors
				if (pCamera != null)
				{
					Matrix44 camMat = pCamera.GetInvModelMatrix ();
					OEVector3 worldPos = new OEVector3 ();
					GetPosition (out worldPos);
					Globals.g_camPosition.x = camMat.M[3, 0];
					Globals.g_camPosition.y = camMat.M[3, 1];
					Globals.g_camPosition.z = camMat.M[3, 2];
					Globals.g_camUp.x = camMat.M[1, 0];
					Globals.g_camUp.y = camMat.M[1, 1];
					Globals.g_camUp.z = camMat.M[1, 2];
					
					m_objIn = Globals.g_camPosition - worldPos;
					OEMaths.Vector3_Normalize (ref m_objIn);
					
					m_objRight = OEMaths.Vector3_Cross (Globals.g_camUp, m_objIn);
					m_objUp = OEMaths.Vector3_Cross (m_objIn, m_objRight);
				}
				
				Globals.g_regOffset.Set (0.0f, 0.0f, 0.0f);
				Globals.g_regSize.Set (0.0f, 0.0f);
				float textureSize = 0.0f;
				float textureCount = 0.0f;
				DataTexture pTexture = Globals.g_pAsset.GetTexture (m_texture);
				if (pTexture != null)
				{
					if (m_textureRegion > -1)
					{
						OEVector2 offset = pTexture.GetRegionOffset (m_textureRegion);
						Globals.g_regOffset.Set (offset.x, offset.y, 0.0f);
						Globals.g_regSize.x = pTexture.GetRegionWidth (m_textureRegion);
						Globals.g_regSize.y = pTexture.GetRegionHeight (m_textureRegion);
						textureSize = pTexture.GetRegionSourceWidth (m_textureRegion);
						textureCount = pTexture.GetRegionSourceHeight (m_textureRegion);
					}
				}
				
				float width = 64.0f;
				float height = 64.0f;
				float unitX = width / textureSize;
				float unitY = height / textureCount;
				
				float halfWidth = Globals.g_regSize.x * unitX * 0.5f;
				float halfHeight = Globals.g_regSize.y * unitY * 0.5f;
				float topOffset = height * 0.25f;
				
				Globals.g_regOffset.x *= unitX;
				Globals.g_regOffset.y *= unitY;
				
				m_verts[0] = Globals.g_regOffset.x + m_objRight.x * -halfWidth + m_objUp.x * -halfHeight + m_objUp.x * topOffset;
				m_verts[1] = Globals.g_regOffset.y + m_objRight.y * -halfWidth + m_objUp.y * -halfHeight + m_objUp.y * topOffset;
				m_verts[2] = Globals.g_regOffset.z + m_objRight.z * -halfWidth + m_objUp.z * -halfHeight + m_objUp.z * topOffset;
				m_verts[3] = Globals.g_regOffset.x + m_objRight.x * halfWidth + m_objUp.x * -halfHeight + m_objUp.x * topOffset;
				m_verts[4] = Globals.g_regOffset.y + m_objRight.y * halfWidth + m_objUp.y * -halfHeight + m_objUp.y * topOffset;
				m_verts[5] = Globals.g_regOffset.z + m_objRight.z * halfWidth + m_objUp.z * -halfHeight + m_objUp.z * topOffset;
				
				m_verts[6] = Globals.g_regOffset.x + m_objRight.x * -halfWidth + m_objUp.x * halfHeight + m_objUp.x * topOffset;
				m_verts[7] = Globals.g_regOffset.y + m_objRight.y * -halfWidth + m_objUp.y * halfHeight + m_objUp.y * topOffset;
				m_verts[8] = Globals.g_regOffset.z + m_objRight.z * -halfWidth + m_objUp.z * halfHeight + m_objUp.z * topOffset;
				m_verts[9] = Globals.g_regOffset.x + m_objRight.x * halfWidth + m_objUp.x * halfHeight + m_objUp.x * topOffset;
				m_verts[10] = Globals.g_regOffset.y + m_objRight.y * halfWidth + m_objUp.y * halfHeight + m_objUp.y * topOffset;
				m_verts[11] = Globals.g_regOffset.z + m_objRight.z * halfWidth + m_objUp.z * halfHeight + m_objUp.z * topOffset;
				
				m_verts[12] = Globals.g_regOffset.x + m_objRight.x * -halfWidth + m_objUp.x * halfHeight + m_objUp.x * topOffset;
				m_verts[13] = Globals.g_regOffset.y + m_objRight.y * -halfWidth + m_objUp.y * halfHeight + m_objUp.y * topOffset;
				m_verts[14] = Globals.g_regOffset.z + m_objRight.z * -halfWidth + m_objUp.z * halfHeight + m_objUp.z * topOffset;
				m_verts[15] = Globals.g_regOffset.x + m_objRight.x * halfWidth + m_objUp.x * -halfHeight + m_objUp.x * topOffset;
				m_verts[16] = Globals.g_regOffset.y + m_objRight.y * halfWidth + m_objUp.y * -halfHeight + m_objUp.y * topOffset;
				m_verts[17] = Globals.g_regOffset.z + m_objRight.z * halfWidth + m_objUp.z * -halfHeight + m_objUp.z * topOffset;
				
				for (int i = 0; i < 2 * 3 * 3; i+= 3)
				{
					Utils.Matrix44_ApplyFloat3 (m_mat, ref m_verts[i + 0], ref m_verts[i + 1], ref m_verts[i + 2]);
				}
			}
		}
		
		public override void Draw()
		{
			base.Draw ();
			
			World pWorld = Globals.LevelManager_GetWorld ();
			if (pWorld != null)
			{
				EntityDrawer pEntityDrawer = pWorld.GetEntityDrawer ();
				if (pEntityDrawer != null)
				{
					pEntityDrawer.RegisterEntity (this);
				}
			}
		}
		
		public override void DrawDebug ()
		{
			base.DrawDebug ();
		}
		
		public override float GetSortingValue()
		{
			float sortValue = 0.0f;
			Camera cam = Globals.LevelManager_GetCamera ();
			if (cam != null)
			{
				Matrix44 invCam = cam.GetInvModelMatrix ();
				OEVector3 camPos = new OEVector3 ();
				camPos.x = invCam.M[3, 0];
				camPos.y = invCam.M[3, 1];
				camPos.z = invCam.M[3, 2];
				OEVector3 pos = new OEVector3 ();
				GetPosition (out pos);
				pos.y += 16.0f;
				sortValue = OEMaths.Vector3_Dist2 (camPos, pos);
			}
			return sortValue;
		}
		
		public override void DrawVerts ()
		{
		}
		
		public void SetToVertBuffer ()
		{
			Globals.g_pVertBuffer.SetVertices (0, m_verts, Globals.g_vertBufferCount, 0, 2 * 3);
			Globals.g_pVertBuffer.SetVertices (1, m_texCoords, Globals.g_vertBufferCount, 0, 2 * 3);
			Globals.g_vertBufferCount += 2 * 3;
			Globals.g_pTexture = Globals.g_pAsset.GetTexture (m_texture);
		}
		
		public override TilePropType GetTilePropType ()
		{
			return TilePropType.TreeShoot;
		}
		
		public override void SetPosition (OEVector3 pPosition)
		{
			pPosition.z -= 4.0f;
			base.SetPosition (pPosition);
		}
		
		protected void PlayAnim (int animIdx)
		{
			if (m_pAnimController != null)
			{
				m_pAnimController.SetDataTextureAnim (Globals.g_pAsset.GetTextureAnim (animIdx), animIdx);
				m_pAnimController.Play ();
			}
		}
		
		protected void OnAnim (CallbackData pData)
		{
			if (pData.param1 == 1 && pData.param2 == (int)AssetDefines.TextureAnim.TreeShoot_Pop)
			{
				// Shoot-pop-shift anim
				PlayAnim ((int)AssetDefines.TextureAnim.TreeShoot_Idle);
			}
		}
		
		protected void SpawnDirt ()
		{
			ParticleManager particleManager = null;
			World world = Globals.LevelManager_GetWorld ();
			if (world != null)
			{
				particleManager = world.GetParticleManager ();
			}	
			if (particleManager != null)
			{
				OEVector3 pos = new OEVector3 ();
				GetPosition (out pos);
				
				ParticleBillboardData data = Globals.g_particleBillboardData;
				data.Init ();
				
				data.stateCount = 2;
				data.texture = (int)AssetDefines.Texture.Generic;
				data.region = 19;
				data.position = pos;
				data.position.x -= 8.0f;
				data.position.y -= 4.0f;
				data.gravity.Set (0.0f, 0.0f, -128.0f);
				data.size.Set (64.0f, 64.0f);
				
				// Appear
				data.state[0].sizeCoef.Set (0.5f, 0.5f);
				data.state[0].alpha = 1.0f;
				data.state[0].velocity.Set (0.0f, 0.0f, 64.0f);
				data.state[0].timeToNextState = 0.5f;
				
				// Disappear
				data.state[1].sizeCoef.Set (0.0f, 0.0f);
				data.state[1].alpha = 0.0f;
				
				particleManager.SpawnBillboard (data);
			}
		}
	}
}

using System;
using System.Linq;

using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

using GarnoLio;
#if OE_RELEASE
#endif

namespace TractorTrails
{
	public class Tree : TileProp
	{
		protected float[] m_verts;
		protected float[] m_texCoords;
		protected TextureAnimController m_pAnimController;
		protected int m_lastFrameID;
		protected OEVector3 m_objRight;
		protected OEVector3 m_objIn;
		protected OEVector3 m_objUp;
		protected bool m_updateSway;
		protected float m_tick;
		protected bool m_canSway;
		protected float m_skewSpeed;
		protected float m_skewSpeedDec;
		protected bool m_spawnBurst;
		
		public Tree ()
		{
			m_verts = new float[3 * 2 * 3];
			m_texCoords = new float[2 * 2 * 3];
			m_objRight = new OEVector3 ();
			m_objIn = new OEVector3 ();
			m_objUp = new OEVector3 ();
			
			m_pAnimController = new TextureAnimController ();
			m_pAnimController.SetOnAnimDelegate (new OnAnimDelegate (OnAnim));
			m_lastFrameID = -1;
			
			m_updateSway = false;
			m_tick = 0.0f;
			m_canSway = false;
			m_skewSpeed = 1.0f;
			m_skewSpeedDec = 60.0f;
			m_spawnBurst = false;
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
			PlayAnim ((int)AssetDefines.TextureAnim.Tree_Pop);
	
			m_tick = OEMaths.Rand () * 90.0f;
			m_canSway = false;
			m_skewSpeed = 1.0f;
			m_skewSpeedDec = 60.0f;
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
			
			float sway = 0.0f;
			float swayAmount = 0.0f;
			if (m_canSway)
			{
				m_updateSway = true;
				if (m_skewSpeed > 1.0f)
				{
					m_skewSpeed -= TElapse * m_skewSpeedDec;
					if (m_skewSpeed <= 1.0f)
					{
						m_skewSpeed = 1.0f;
						m_skewSpeedDec = 60.0f;
					}
				}
				m_tick += TElapse * m_skewSpeed;
				sway = OEMaths.Sin (m_tick);
				swayAmount = sway * 4.0f;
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
					m_updateSway = true;
					
					if (m_textureRegion > -1)
					{
						// Adjust 32x32 and 64x64's tex coords to be 2x2 minimum
						pTexture.GetRegionCoords (m_textureRegion, Globals.g_textureCoords);
						float unitX = 0.0f;
						float unitY = 0.0f;
						unitX = 0.25f / pTexture.GetWidth () * (float)pTexture.GetMaxU ();
						unitY = 0.25f / pTexture.GetHeight () * (float)pTexture.GetMaxU ();
						Globals.g_textureCoords[0] += unitX;
						Globals.g_textureCoords[1] -= unitY;
						Globals.g_textureCoords[2] -= unitX;
						Globals.g_textureCoords[3] -= unitY;
						Globals.g_textureCoords[4] += unitX;
						Globals.g_textureCoords[5] += unitY;
						Globals.g_textureCoords[6] -= unitX;
						Globals.g_textureCoords[7] += unitY;
						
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
				if (pCamera != null)
				{
					// Compute up and right vectors
					Matrix44 camMat = pCamera.GetInvModelMatrix ();
					OEVector3 worldPos = new OEVector3 ();
					OEVector3 worldIn = new OEVector3 ();
					OEVector3 worldUp = new OEVector3 ();
					GetPosition (out worldPos);
					worldIn.x = camMat.M[3, 0];
					worldIn.y = camMat.M[3, 1];
					worldIn.z = camMat.M[3, 2];
					worldUp.x = camMat.M[1, 0];
					worldUp.y = camMat.M[1, 1];
					worldUp.z = camMat.M[1, 2];
					
					m_objIn = worldIn - worldPos;
					OEMaths.Vector3_Normalize (ref m_objIn);
					
					m_objRight = OEMaths.Vector3_Cross (worldUp, m_objIn);
					m_objUp = OEMaths.Vector3_Cross (m_objIn, m_objRight);
				}
			}
			
			// Update sway
			if ((m_update == true) || (m_updateSway == true))
			{
				OEVector3 regOffset = new OEVector3 ();
				OEVector2 regSize = new OEVector2 ();
				regOffset.Set (0.0f, 0.0f, 0.0f);
				regSize.Set (0.0f, 0.0f);
				float textureSize = 0.0f;
				float textureCount = 0.0f;
				DataTexture pTexture = Globals.g_pAsset.GetTexture (m_texture);
				if (pTexture != null)
				{
					if (m_textureRegion > -1)
					{
						OEVector2 offset = pTexture.GetRegionOffset (m_textureRegion);
						regOffset.Set (offset.x, offset.y, 0.0f);
						regSize.x = pTexture.GetRegionWidth (m_textureRegion);
						regSize.y = pTexture.GetRegionHeight (m_textureRegion);
						textureSize = pTexture.GetRegionSourceWidth (m_textureRegion);
						textureCount = pTexture.GetRegionSourceHeight (m_textureRegion);
					}
				}
				
				float width = 64.0f;
				float height = 64.0f;
				float unitX = width / textureSize;
				float unitY = height / textureCount;
				
				float halfWidth = regSize.x * unitX * 0.5f;
				float halfHeight = regSize.y * unitY * 0.5f;
				float topOffset = height * 0.25f;
				
				regOffset.x *= unitX;
				regOffset.y *= unitY;
				
				m_verts[0] = regOffset.x + m_objRight.x * -halfWidth + m_objUp.x * -halfHeight + m_objUp.x * topOffset;
				m_verts[1] = regOffset.y + m_objRight.y * -halfWidth + m_objUp.y * -halfHeight + m_objUp.y * topOffset;
				m_verts[2] = regOffset.z + m_objRight.z * -halfWidth + m_objUp.z * -halfHeight + m_objUp.z * topOffset;
				m_verts[3] = regOffset.x + m_objRight.x * halfWidth + m_objUp.x * -halfHeight + m_objUp.x * topOffset;
				m_verts[4] = regOffset.y + m_objRight.y * halfWidth + m_objUp.y * -halfHeight + m_objUp.y * topOffset;
				m_verts[5] = regOffset.z + m_objRight.z * halfWidth + m_objUp.z * -halfHeight + m_objUp.z * topOffset;
				
				m_verts[6] = regOffset.x + m_objRight.x * -halfWidth + m_objUp.x * halfHeight + m_objRight.x * swayAmount + m_objUp.x * topOffset;
				m_verts[7] = regOffset.y + m_objRight.y * -halfWidth + m_objUp.y * halfHeight + m_objRight.y * swayAmount + m_objUp.y * topOffset;
				m_verts[8] = regOffset.z + m_objRight.z * -halfWidth + m_objUp.z * halfHeight + m_objRight.z * swayAmount + m_objUp.z * topOffset;
				m_verts[9] = regOffset.x + m_objRight.x * halfWidth + m_objUp.x * halfHeight + m_objRight.x * swayAmount + m_objUp.x * topOffset;
				m_verts[10] = regOffset.y + m_objRight.y * halfWidth + m_objUp.y * halfHeight + m_objRight.y * swayAmount + m_objUp.y * topOffset;
				m_verts[11] = regOffset.z + m_objRight.z * halfWidth + m_objUp.z * halfHeight + m_objRight.z * swayAmount + m_objUp.z * topOffset;
				
				m_verts[12] = regOffset.x + m_objRight.x * -halfWidth + m_objUp.x * halfHeight + m_objRight.x * swayAmount + m_objUp.x * topOffset;
				m_verts[13] = regOffset.y + m_objRight.y * -halfWidth + m_objUp.y * halfHeight + m_objRight.y * swayAmount + m_objUp.y * topOffset;
				m_verts[14] = regOffset.z + m_objRight.z * -halfWidth + m_objUp.z * halfHeight + m_objRight.z * swayAmount + m_objUp.z * topOffset;
				m_verts[15] = regOffset.x + m_objRight.x * halfWidth + m_objUp.x * -halfHeight + m_objUp.x * topOffset;
				m_verts[16] = regOffset.y + m_objRight.y * halfWidth + m_objUp.y * -halfHeight + m_objUp.y * topOffset;
				m_verts[17] = regOffset.z + m_objRight.z * halfWidth + m_objUp.z * -halfHeight + m_objUp.z * topOffset;
				
				for (int i = 0; i < 2 * 3 * 3; i+= 3)
				{
					Utils.Matrix44_ApplyFloat3 (m_mat, ref m_verts[i + 0], ref m_verts[i + 1], ref m_verts[i + 2]);
				}
			}
			
			if (m_update)
			{
				m_update = false;
			}
			if (m_updateSway)
			{
				m_updateSway = false;
			}
			
			if (m_spawnBurst == true)
			{
				m_spawnBurst = false;
				
				SpawnBurst ();
				
				LevelSoundManager pSoundManager = Globals.g_pGameManager.GetLevelSoundManager ();
				if (pSoundManager != null)
				{
					pSoundManager.Play (LevelSoundType.TreeBurst);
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
			return TilePropType.Tree;
		}
		
		public void HitByVehicle ()
		{
			Shake (45.0f, 60.0f);
			SpawnHitBurst ();
			
			// Tree hit
			PlayAnim ((int)AssetDefines.TextureAnim.Tree_Shake);
		}
		
		public void PlayAnim (int animIdx)
		{
			if (m_pAnimController != null)
			{
				m_pAnimController.SetDataTextureAnim (Globals.g_pAsset.GetTextureAnim (animIdx), animIdx);
				m_pAnimController.Play ();
			}
		}
		
		public void PlayAnimPopEnd ()
		{
			// New random idle animation
			m_canSway = CanSway ();
			int rand = OEMaths.IRand () % 3;
			switch (rand)
			{
				case 0:
					PlayAnim ((int)AssetDefines.TextureAnim.Tree_Pop_End1);
					break;
				case 1:
					PlayAnim ((int)AssetDefines.TextureAnim.Tree_Pop_End2);
					break;
				case 2:
					PlayAnim ((int)AssetDefines.TextureAnim.Tree_Pop_End3);
					break;
			}
		}
		
		public void PlayAnimIdle ()
		{
			// New random idle animation
			m_canSway = CanSway ();
			int rand = OEMaths.IRand () % 3;
			switch (rand)
			{
				case 0:
					PlayAnim ((int)AssetDefines.TextureAnim.Tree_Idle1);
					break;
				case 1:
					PlayAnim ((int)AssetDefines.TextureAnim.Tree_Idle2);
					break;
				case 2:
					PlayAnim ((int)AssetDefines.TextureAnim.Tree_Idle3);
					break;
			}
		}
		
		public void SpawnBurstOnUpdate ()
		{
			m_spawnBurst = true;
		}
		
		public void Shake (float power, float deceleration)
		{
			m_skewSpeed = power;
			m_skewSpeedDec = deceleration;
		}
		
		protected void OnAnim (CallbackData pData)
		{
			if (pData.param1 == 1)
			{
				if (pData.param2 == (int)AssetDefines.TextureAnim.Tree_Pop)
				{
					// New random idle animation
					PlayAnimPopEnd();
				}
				else if (pData.param2 == (int)AssetDefines.TextureAnim.Tree_Pop_End1)
				{
					PlayAnim ((int)AssetDefines.TextureAnim.Tree_Idle1);
				}
				else if (pData.param2 == (int)AssetDefines.TextureAnim.Tree_Pop_End2)
				{
					PlayAnim ((int)AssetDefines.TextureAnim.Tree_Idle2);
				}
				else if (pData.param2 == (int)AssetDefines.TextureAnim.Tree_Pop_End3)
				{
					PlayAnim ((int)AssetDefines.TextureAnim.Tree_Idle3);
				}
			}
		}
		
		protected bool CanSway ()
		{
			World world = Globals.LevelManager_GetWorld ();
			if (world == null)
			{
				return true;
			}
			return world.CanSwayTrees ();
		}
		
		protected void SpawnBurst ()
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
				
				data.stateCount = 3;
				data.texture = (int)AssetDefines.Texture.Generic;
				data.region = 19;
				data.position = pos;
				data.size.Set (64.0f, 64.0f);
				float angleStep = (float)Math.PI / 4.0f;
				float angle = 0.0f;
				for (int i = 0; i < 8; ++i)
				{
					// Star large from centre
					data.state[0].sizeCoef.Set (0.25f, 0.25f);
					data.state[0].alpha = 0.0f;
					data.state[0].velocity.x = OEMaths.Cos (angle) * 100.0f;
					data.state[0].velocity.y = OEMaths.Sin (angle) * 100.0f;
					data.state[0].rotation = 0.0f + OEMaths.Rand () * (float)Math.PI * 2.0f;
					data.state[0].timeToNextState = 0.1f + OEMaths.Rand () * 0.1f;
					
					// Normal size
					data.state[1].sizeCoef.Set (0.4f, 0.4f);
					data.state[1].alpha = 1.0f;
					data.state[1].velocity.x = OEMaths.Cos (angle) * 8.0f;
					data.state[1].velocity.y = OEMaths.Sin (angle) * 8.0f;
					data.state[1].rotation = data.state[0].rotation + (OEMaths.Rand () * 2.0f - 1.0f) * (float)Math.PI / 4.0f;
					data.state[1].timeToNextState = 0.3f + OEMaths.Rand () * 0.3f;
					
					// Disappear
					data.state[2].sizeCoef.Set (0.0f, 0.0f);
					data.state[2].alpha = 0.0f;
					
					particleManager.SpawnBillboard (data);
					
					angle += angleStep;
				}
				
				// Large leafs from top
				data.stateCount = 3;
				data.texture = (int)AssetDefines.Texture.Generic;
				data.region = 9;
				data.position = pos + (m_objUp * 32.0f);
				data.gravity.Set (0.0f, 0.0f, -16.0f);
				data.size.Set (16.0f, 32.0f);
				angleStep = (float)Math.PI / 4.0f;
				angle = 0.0f;
				for (int i = 0; i < 8; ++i)
				{
					if (OEMaths.Rand () > 0.25f)
					{
						// Star large from centre
						data.state[0].sizeCoef.Set (0.0f, 0.0f);
						data.state[0].alpha = 0.0f;
						data.state[0].velocity.x = OEMaths.Cos (angle) * 100.0f;
						data.state[0].velocity.y = OEMaths.Sin (angle) * 100.0f;
						data.state[0].velocity.z = 16.0f;
						data.state[0].rotation = 0.0f + OEMaths.Rand () * (float)Math.PI * 2.0f;
						data.state[0].timeToNextState = 0.15f + OEMaths.Rand () * 0.15f;
						
						// Normal size
						float size = 0.5f + OEMaths.Rand () * 0.25f;
						data.state[1].sizeCoef.Set (size, size);
						data.state[1].alpha = 1.0f;
						data.state[1].velocity.x = OEMaths.Cos (angle) * 8.0f;
						data.state[1].velocity.y = OEMaths.Sin (angle) * 8.0f;
						data.state[1].velocity.z = 16.0f;
						data.state[1].rotation = data.state[0].rotation + (OEMaths.Rand () * 2.0f - 1.0f) * (float)Math.PI / 4.0f;
						data.state[1].timeToNextState = 0.75f + OEMaths.Rand () * 0.75f;
						
						// Disappear
						data.state[2].sizeCoef.Set (size, size);
						data.state[2].alpha = 0.0f;
						
						particleManager.SpawnBillboard (data);
					}
					
					angle += angleStep;
				}
			}
		}
		
		protected void SpawnHitBurst ()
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
				
				float angleStep = (float)Math.PI / 4.0f;
				float angle = 0.0f;
				
				// Large leafs from top
				data.stateCount = 3;
				data.texture = (int)AssetDefines.Texture.Generic;
				data.region = 9;
				data.position = pos + (m_objUp * 32.0f);
				data.gravity.Set (0.0f, 0.0f, -16.0f);
				data.size.Set (16.0f, 32.0f);
				angleStep = (float)Math.PI / 8.0f;
				angle = 0.0f;
				for (int i = 0; i < 16; ++i)
				{
					if (OEMaths.Rand () > 0.25f)
					{
						// Star large from centre
						data.state[0].sizeCoef.Set (0.0f, 0.0f);
						data.state[0].alpha = 0.0f;
						data.state[0].velocity.x = OEMaths.Cos (angle) * 100.0f;
						data.state[0].velocity.y = OEMaths.Sin (angle) * 100.0f;
						data.state[0].velocity.z = 16.0f;
						data.state[0].rotation = 0.0f + OEMaths.Rand () * (float)Math.PI * 2.0f;
						data.state[0].timeToNextState = 0.15f + OEMaths.Rand () * 0.15f;
						
						// Normal size
						float size = 0.5f + OEMaths.Rand () * 0.25f;
						data.state[1].sizeCoef.Set (size, size);
						data.state[1].alpha = 1.0f;
						data.state[1].velocity.x = OEMaths.Cos (angle) * 8.0f;
						data.state[1].velocity.y = OEMaths.Sin (angle) * 8.0f;
						data.state[1].velocity.z = 16.0f;
						data.state[1].rotation = data.state[0].rotation + (OEMaths.Rand () * 2.0f - 1.0f) * (float)Math.PI / 4.0f;
						data.state[1].timeToNextState = 0.5f + OEMaths.Rand () * 0.5f;
						
						// Disappear
						data.state[2].sizeCoef.Set (size, size);
						data.state[2].alpha = 0.0f;
						
						particleManager.SpawnBillboard (data);
					}
					
					angle += angleStep;
				}
			}
		}
	}
}

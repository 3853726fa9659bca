/*
 * Draws an animated pickup sprite as a camera-facing quad of two triangles, rebuilt whenever the
 * camera or frame changes. Update advances the animation and copies the current frame's texture
 * coordinates. It then rebuilds six world-space vertices into the prop's own arrays.
 * SetToVertBuffer appends those vertices to the shared global vertex buffer rather than drawing
 * them itself. Collecting plays a final clip; when it ends, the OnAnim callback raises the flag
 * that IsReadyToKill reports.
 */
using GarnoLio;
using Sce.PlayStation.Core;

namespace TractorTrails
{
	public class Star : TileProp
	{
		/// <summary>
		/// Six vertices with three floats each, forming two triangles as a list; m_texCoords holds
		/// the matching six UV pairs.
		/// </summary>
		protected float[] m_verts;
		protected float[] m_texCoords;
		protected TextureAnimController m_pAnimController;
		protected int m_lastFrameID;
		/// <summary>
		/// Set by OnAnim when the collect clip 48 reports param1 of 1, and read through
		/// IsReadyToKill.
		/// </summary>
		protected bool m_readyToKill;
		protected OEVector3 m_objRight = new OEVector3();
		protected OEVector3 m_objIn = new OEVector3();
		protected OEVector3 m_objUp = new OEVector3();
		
		public Star()
		{
			m_verts = new float[18];
			m_texCoords = new float[12];
			m_objRight.Set(0.0f, 0.0f, 0.0f);
			m_objIn.Set(0.0f, 0.0f, 0.0f);
			m_objUp.Set(0.0f, 0.0f, 0.0f);
			
			m_pAnimController = new TextureAnimController();
			m_pAnimController.SetOnAnimDelegate(new OnAnimDelegate(OnAnim));
			m_lastFrameID = -1;
			m_readyToKill = false;
		}
		
		public override void Dispose()
		{
			if(m_verts != null)
			{
				m_verts = null;
			}
			
			if(m_texCoords != null)
			{
				m_texCoords = null;
			}
			
			if(m_pAnimController != null)
			{
				if(m_pAnimController != null)
				{
					m_pAnimController.Dispose();
				}
				m_pAnimController = null;
			}
			
			base.Dispose();
		}
		
		public override void Create()
		{
			base.Create();
			SetTexture(11, 0);
			PlayAnim(47);
		}
		
		public override void Update(float TElapse)
		{
			base.Update(TElapse);

			if(m_pAnimController != null)
			{
				m_pAnimController.Update(TElapse);
				int frameID = m_pAnimController.GetFrameID();
				if(m_lastFrameID != frameID)
				{
					m_lastFrameID = frameID;
					SetTexture(m_texture, frameID);
				}
			}
			
			Camera cam = Globals.LevelManager_GetCamera();
			// Unlike a texture-only trigger, any camera update also forces a rebuild, so the quad
			// keeps facing the camera.
			if(cam != null && cam.IsUpdated())
			{
				m_update = true;
			}
			
			if(m_updateTexture)
			{
				DataTexture pTex = Globals.g_pAsset.GetTexture(m_texture);
				if(pTex != null)
				{
					m_updateTexture = false;
					m_update = true;
					
					if(m_textureRegion > -1)
					{
						pTex.GetRegionCoords(m_textureRegion, Globals.g_textureCoords);
						m_texCoords[0] = Globals.g_textureCoords[0];
						m_texCoords[1] = Globals.g_textureCoords[1];
						
						m_texCoords[2] = Globals.g_textureCoords[2];
						m_texCoords[3] = Globals.g_textureCoords[3];
						
						m_texCoords[4] = Globals.g_textureCoords[4];
						m_texCoords[5] = Globals.g_textureCoords[5];
						
						m_texCoords[6] = Globals.g_textureCoords[6];
						m_texCoords[7] = Globals.g_textureCoords[7];
						
						// The second triangle reuses corners 2 and 1, so the last two UV pairs
						// repeat entries 4-5 and 2-3.
						m_texCoords[8] = Globals.g_textureCoords[4];
						m_texCoords[9] = Globals.g_textureCoords[5];
						
						m_texCoords[10] = Globals.g_textureCoords[2];
						m_texCoords[11] = Globals.g_textureCoords[3];
					}
				}
			}
			
			
			if(m_update)
			{
				m_update = false;
				
				if(cam != null)
				{
					Matrix44 mat = cam.GetInvModelMatrix();
					OEVector3 camPos = new OEVector3();
					OEVector3 camRight = new OEVector3();
					OEVector3 pos;
					camPos.Set(0.0f, 0.0f, 0.0f);
					camRight.Set(0.0f, 0.0f, 0.0f);
					GetPosition(out pos);
					
					camPos.x = mat.M[3, 0];
					camPos.y = mat.M[3, 1];
					camPos.z = mat.M[3, 2];
					camRight.x = mat.M[1, 0];
					camRight.y = mat.M[1, 1];
					camRight.z = mat.M[1, 2];
					
					m_objIn = camPos-pos;
					OEMaths.Vector3_Normalize(ref m_objIn);
					m_objRight = OEMaths.Vector3_Cross(camRight, m_objIn);
					m_objUp = OEMaths.Vector3_Cross(m_objIn, m_objRight);
				}
				
				OEVector3 offset = new OEVector3();
				OEVector2 size = new OEVector2();
				offset.Set(0.0f, 0.0f, 0.0f);
				size.Set(0.0f, 0.0f);
				
				float regionSourceWidth = 0.0f;
				float regionSourceHeight = 0.0f;
				DataTexture pTex = Globals.g_pAsset.GetTexture(m_texture);
				if(pTex != null && m_textureRegion > -1)
				{
					OEVector2 regionOffset = pTex.GetRegionOffset(m_textureRegion);
					offset.Set(regionOffset.x, regionOffset.y, 0.0f);
					size.x = pTex.GetRegionWidth(m_textureRegion);
					size.y = pTex.GetRegionHeight(m_textureRegion);
					regionSourceWidth = pTex.GetRegionSourceWidth(m_textureRegion);
					regionSourceHeight = pTex.GetRegionSourceHeight(m_textureRegion);
				}
				
				// 48-unit sprite, so roundUp lifts the quad by 12 along up.
				float spriteWidth = 48.0f;
				float spriteHeight = 48.0f;
				
				float spriteCoef = spriteWidth/regionSourceWidth;
				float spriteCoefH = spriteHeight/regionSourceHeight;
				
				float roundX = size.x*spriteCoef*0.5f;
				float roundY = size.y*spriteCoefH*0.5f;
				float roundUp = spriteHeight*0.25f;
				offset.x *= spriteCoef;
				offset.y *= spriteCoefH;

				m_verts[0] = offset.x + m_objRight.x*-roundX + m_objUp.x*-roundY + m_objUp.x*roundUp;
				m_verts[1] = offset.y + m_objRight.y*-roundX + m_objUp.y*-roundY + m_objUp.y*roundUp;
				m_verts[2] = offset.z + m_objRight.z*-roundX + m_objUp.z*-roundY + m_objUp.z*roundUp;
				
				m_verts[3] = offset.x + m_objRight.x*roundX + m_objUp.x*-roundY + m_objUp.x*roundUp;
				m_verts[4] = offset.y + m_objRight.y*roundX + m_objUp.y*-roundY + m_objUp.y*roundUp;
				m_verts[5] = offset.z + m_objRight.z*roundX + m_objUp.z*-roundY + m_objUp.z*roundUp;
				
				m_verts[6] = offset.x + m_objRight.x*-roundX + m_objUp.x*roundY + m_objUp.x*roundUp;
				m_verts[7] = offset.y + m_objRight.y*-roundX + m_objUp.y*roundY + m_objUp.y*roundUp;
				m_verts[8] = offset.z + m_objRight.z*-roundX + m_objUp.z*roundY + m_objUp.z*roundUp;
				
				m_verts[9] = offset.x + m_objRight.x*roundX + m_objUp.x*roundY + m_objUp.x*roundUp;
				m_verts[10] = offset.y + m_objRight.y*roundX + m_objUp.y*roundY + m_objUp.y*roundUp;
				m_verts[11] = offset.z + m_objRight.z*roundX + m_objUp.z*roundY + m_objUp.z*roundUp;
				
				// Vertices 12-17 repeat the top-left and bottom-right corners to close the second
				// triangle.
				m_verts[12] = offset.x + m_objRight.x*-roundX + m_objUp.x*roundY + m_objUp.x*roundUp;
				m_verts[13] = offset.y + m_objRight.y*-roundX + m_objUp.y*roundY + m_objUp.y*roundUp;
				m_verts[14] = offset.z + m_objRight.z*-roundX + m_objUp.z*roundY + m_objUp.z*roundUp;
				
				m_verts[15] = offset.x + m_objRight.x*roundX + m_objUp.x*-roundY + m_objUp.x*roundUp;
				m_verts[16] = offset.y + m_objRight.y*roundX + m_objUp.y*-roundY + m_objUp.y*roundUp;
				m_verts[17] = offset.z + m_objRight.z*roundX + m_objUp.z*-roundY + m_objUp.z*roundUp;
				
				for(int i = 0; i < 18; i += 3)
				{
					Utils.Matrix44_ApplyFloat3(m_mat, ref m_verts[i], ref m_verts[i+1], ref m_verts[i+2]);
				}
			}
		}
		
		public override void Draw()
		{
			base.Draw();
			
			World pWorld = Globals.LevelManager_GetWorld();
			if(pWorld != null)
			{
				EntityDrawer pEDrawer = pWorld.GetEntityDrawer();
				if(pEDrawer != null)
				{
					pEDrawer.RegisterEntity(this);
				}
			}
		}
		
		public override void DrawDebug()
		{
			base.DrawDebug();
		}
		
		/// <summary>
		/// Returns the Vector3_Dist2 value between camera and star, or 0 when there is no camera.
		/// </summary>
		public override float GetSortingValue()
		{
			float distance = 0.0f;
			Camera pCam = Globals.LevelManager_GetCamera();
			if(pCam != null)
			{
				Matrix44 mat = pCam.GetInvModelMatrix();
				OEVector3 camPos = new OEVector3();
				camPos.Set(0.0f, 0.0f, 0.0f);
				OEVector3 pos;
				
				camPos.x = mat.M[3, 0];
				camPos.y = mat.M[3, 1];
				camPos.z = mat.M[3, 2];
				
				GetPosition(out pos);
				
				distance = OEMaths.Vector3_Dist2(camPos, pos);
			}
			return distance;
		}
		
		public override void DrawVerts()
		{
		}
		
		/// <summary>
		/// Writes six vertices at the current global count and advances it by 6, so the next call
		/// appends after them. It also sets the shared texture used for the batch.
		/// </summary>
		public void SetToVertBuffer()
		{
			Globals.g_pVertBuffer.SetVertices(0, m_verts, Globals.g_vertBufferCount, 0, 6);
			Globals.g_pVertBuffer.SetVertices(1, m_texCoords, Globals.g_vertBufferCount, 0, 6);
			Globals.g_vertBufferCount += 6;
			
			Globals.g_pTexture = Globals.g_pAsset.GetTexture(m_texture);
		}
		
		public override TilePropType GetTilePropType ()
		{
			return TilePropType.Star;
		}
		
		public override void SetPosition(OEVector3 pPosition)
		{
			// Every position set here is lowered by 4 on z before it is stored.
			pPosition.z -= 4.0f;
			base.SetPosition(pPosition);
		}
		
		public void PlayAnim(int animIdx)
		{
			if(m_pAnimController != null)
			{
				m_pAnimController.SetDataTextureAnim(Globals.g_pAsset.GetTextureAnim(animIdx), animIdx);
				m_pAnimController.Play();
			}
		}
		
		public void CollectedStar()
		{
			PlayAnim(48);
		}
		
		public bool IsReadyToKill()
		{
			return m_readyToKill;
		}
		
		protected void OnAnim(CallbackData pData)
		{
			if(pData.param1 == 1)
			{
				if(pData.param2 == 48)
				{
					m_readyToKill = true;
				}
			}
		}
	};
}

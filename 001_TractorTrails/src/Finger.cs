/*
 * Draws an animated finger sprite as a camera-facing quad that is placed by its own matrix rather
 * than the object's matrix. Each Update advances the texture animation and rebuilds texture
 * coordinates when the texture changes. When a camera move, a texture change or SetFingerPosition
 * sets the flag, it also recomputes the billboard axes and writes the four world-space vertices
 * into the shared Globals buffers before handing them to the quad. Draw only queues the object
 * with the world's entity drawer, and DrawVerts issues the quad. The quad is created on the first
 * texture refresh, so nothing is drawn before that.
 */
using GarnoLio;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Audio;

namespace TractorTrails
{
	public class Finger : WorldObject
	{
		/// <summary>
		/// Opacity that is written into the quad's colour at the end of every Update. It is 1 here,
		/// but subclasses may change it.
		/// </summary>
		protected float m_alpha;
		/// <summary>
		/// Placement of the finger. Its translation is set through SetFingerPosition and moves the
		/// built vertices into world space.
		/// </summary>
		protected Matrix44 m_fingerMat = new Matrix44(true);
		
		protected TextureAnimController m_pAnimController;
		/// <summary>
		/// Last animation frame passed to SetTexture. Starting at -1 makes the first Update apply
		/// whatever frame the controller reports.
		/// </summary>
		protected int m_lastFrameID;
		
		// Billboard stuff
		protected GarnoLio.OEVector3 m_objRight = new GarnoLio.OEVector3();
		/// <summary>
		/// Unit vector toward the camera, plus the quad's right and up axes. All three are
		/// recomputed together whenever m_update is handled.
		/// </summary>
		protected GarnoLio.OEVector3 m_objIn = new GarnoLio.OEVector3();
		protected GarnoLio.OEVector3 m_objUp = new GarnoLio.OEVector3();
		
		/// <summary>
		/// Created on the first texture refresh that finds a loaded texture with a valid region. It
		/// stays null until then, which keeps DrawVerts from drawing.
		/// </summary>
		private GarnoLio.PSSGfxQuad m_gfxQuad;
		
		public Finger()
		{
			Utils.Matrix44_SetIdentity(ref m_fingerMat);
			
			m_alpha = 1.0f;
			m_objRight.Set(0.0f, 0.0f, 0.0f);
			m_objIn.Set(0.0f, 0.0f, 0.0f);
			m_objUp.Set(0.0f, 0.0f, 0.0f);
			
			m_pAnimController = new TextureAnimController();
			// The controller calls OnAnim back during playback. The hook does nothing in this
			// class.
			m_pAnimController.SetOnAnimDelegate(OnAnim);
			m_lastFrameID = -1;
			
			m_gfxQuad = null;
		}
		
		public override void Dispose()
		{
			if(null != m_pAnimController)
			{
				m_pAnimController.Dispose();
				m_pAnimController = null;
			}
			
			if(null != m_gfxQuad)
			{
				m_gfxQuad.Dispose();
				m_gfxQuad = null;
			}
		
			base.Dispose();
		}
		
		public override void Create()
		{
			base.Create();
						
			SetTexture((int)AssetDefines.Texture.Generic, 0);
			
			PlayAnim((int)AssetDefines.TextureAnim.FingerOne);

		}
		
		public override void Update(float TElapse)
		{
			base.Update(TElapse);

			if(null != m_pAnimController)
			{
				m_pAnimController.Update(TElapse);
				
				int frameID = m_pAnimController.GetFrameID();
				// SetTexture is called only when the frame index actually changes, so a frame held
				// across several updates is set once.
				if(m_lastFrameID != frameID)
				{
					m_lastFrameID = frameID;
					
					SetTexture(m_texture, frameID);
				}
			}

			Camera pCamera = Globals.LevelManager_GetCamera();
			
			if(null != pCamera)
			{
				// A moved camera changes the billboard orientation, so the vertices must be
				// rebuilt this frame.
				if(pCamera.IsUpdated() == true)
				{
					m_update = true;
				}
			}
			
			// m_updateTexture stays set until the texture asset is available, so a texture that is
			// still loading is retried on later updates.
			if(m_updateTexture == true)
			{
				DataTexture pDataTexture = Globals.g_pAsset.GetTexture(m_texture);
				if(null != pDataTexture)
				{
					m_updateTexture = false;
					// A new region can change size and offset, so the vertices are rebuilt as
					// well.
					m_update = true;
					
					// A negative region index leaves the texture coordinates and the quad
					// untouched.
					if(m_textureRegion > -1)
					{
						pDataTexture.GetRegionCoords(m_textureRegion, Globals.g_textureCoords);
						
						float sizeSeamU = 0.0f;
						float sizeSeamV = 0.0f;
						// Half a texel in U and V, both scaled by the texture's max U. The four
						// pairs below are the U,V of the quad's corners, and each is nudged by
						// this amount with its own signs so sampling stays just inside the region.
						sizeSeamU = (0.5f / pDataTexture.GetWidth()) * pDataTexture.GetMaxU();
						sizeSeamV = (0.5f / pDataTexture.GetHeight()) * pDataTexture.GetMaxU();
						Globals.g_textureCoords[0] += sizeSeamU; Globals.g_textureCoords[1] -= sizeSeamV;
						Globals.g_textureCoords[2] -= sizeSeamU; Globals.g_textureCoords[3] -= sizeSeamV;
						Globals.g_textureCoords[4] += sizeSeamU; Globals.g_textureCoords[5] += sizeSeamV;
						Globals.g_textureCoords[6] -= sizeSeamU; Globals.g_textureCoords[7] += sizeSeamV;
						
						// The quad is built once. Its matrix is identity because the vertices are
						// already transformed by m_fingerMat, and alpha testing keeps transparent
						// texels out of the output.
						if(null == m_gfxQuad)
						{
							m_gfxQuad = new PSSGfxQuad();
							m_gfxQuad.SetTexture(pDataTexture);
							m_gfxQuad.SetMatrix(Utils.Matrix44toMatrix4(Globals.g_idenMat));
							m_gfxQuad.EnableAlphaTest(true);
						}
						
						if(null != m_gfxQuad)
						{
							m_gfxQuad.SetTexCoords(Globals.g_textureCoords);
						}
					}
				}
			}
			
			if(m_update == true)
			{
				// The flag is cleared up front, and a later SetFingerPosition sets it again for
				// the next Update.
				m_update = false;
				
				// Without a camera, the axes from the last rebuild are reused. Before any rebuild
				// they are all zero, so every vertex collapses onto the region offset.
				if(null != pCamera)
				{
					// In the camera's inverse model matrix, row 3 holds the camera position and
					// row 1 its up axis, which are what the two blocks below read.
					Matrix44 viewMat = pCamera.GetInvModelMatrix();
					GarnoLio.OEVector3 objPosition;
					GarnoLio.OEVector3 camPos = new GarnoLio.OEVector3();
					GarnoLio.OEVector3 camUp = new GarnoLio.OEVector3();
			
					GetPosition(out objPosition);
					
					camPos.x = viewMat.M[3,0];
					camPos.y = viewMat.M[3,1];
					camPos.z = viewMat.M[3,2];
	
					camUp.x = viewMat.M[1,0];
					camUp.y = viewMat.M[1,1];
					camUp.z = viewMat.M[1,2];
					
					// Unit vector from the object's GetPosition, not the finger matrix, toward the
					// camera. The cross products right = up x in and up = in x right then give a
					// frame facing the camera.
					m_objIn = camPos - objPosition;
					OEMaths.Vector3_Normalize(ref m_objIn);	
																
					m_objRight = GarnoLio.OEMaths.Vector3_Cross(camUp, m_objIn);
					m_objUp = GarnoLio.OEMaths.Vector3_Cross(m_objIn, m_objRight);
				}
				
				GarnoLio.OEVector3 position = new GarnoLio.OEVector3();
				GarnoLio.OEVector2 size = new GarnoLio.OEVector2();
				
				position.Set(0.0f, 0.0f, 0.0f);
				size.Set(0.0f, 0.0f);
		
				float sourceSizeW = 0.0f;
				float sourceSizeH = 0.0f;
				
				DataTexture pDataTexture = Globals.g_pAsset.GetTexture(this.m_texture);
				if(null != pDataTexture)
				{
					// With no loaded texture or no region, the offset, size and source size all
					// stay zero.
					if(m_textureRegion > -1)
					{
						GarnoLio.OEVector2 regionOffset = pDataTexture.GetRegionOffset(m_textureRegion);
			
						position.Set(regionOffset.x, regionOffset.y, 0.0f);
		
						size.x = pDataTexture.GetRegionWidth(m_textureRegion);
						size.y = pDataTexture.GetRegionHeight(m_textureRegion);
						
						sourceSizeW = pDataTexture.GetRegionSourceWidth(m_textureRegion);
						sourceSizeH = pDataTexture.GetRegionSourceHeight(m_textureRegion);
					}
				}
				
				// The finger is always sized to 32 by 32 units of its source image, and the scale
				// converts source pixels to world units. For example, a 64 pixel source gives 0.5,
				// so a 48 pixel wide trimmed region spans 24 units (halfWidth 12).
				float realWidth = 32;
				float realHeight = 32;
				
				float realScaleX = realWidth / sourceSizeW;
				float realScaleY = realHeight / sourceSizeH;
				
				float halfWidth = size.x * realScaleX * 0.5f;
				float halfHeight = size.y * realScaleY * 0.5f;
				// Shifts the whole quad along its up axis by half the unscaled source height, for
				// example 32 units for a 64 pixel source.
				float halfOffsetHeight = sourceSizeH * 0.5f;
				
				// The region's offset inside its source image is scaled the same way and added to
				// every corner.
				position.x *= realScaleX;
				position.y *= realScaleY;
				
				// Corners are written in this order along the right and up axes: left-bottom,
				// right-bottom, left-top, right-top. Each takes three floats in the static
				// Globals.g_verts buffer.
				Globals.g_verts[0] = position.x + m_objRight.x * -halfWidth + m_objUp.x * -halfHeight + m_objUp.x * halfOffsetHeight;
				Globals.g_verts[1] = position.y + m_objRight.y * -halfWidth + m_objUp.y * -halfHeight + m_objUp.y * halfOffsetHeight;
				Globals.g_verts[2] = position.z + m_objRight.z * -halfWidth + m_objUp.z * -halfHeight + m_objUp.z * halfOffsetHeight;
				Globals.g_verts[3] = position.x + m_objRight.x * halfWidth + m_objUp.x * -halfHeight + m_objUp.x * halfOffsetHeight;
				Globals.g_verts[4] = position.y + m_objRight.y * halfWidth + m_objUp.y * -halfHeight + m_objUp.y * halfOffsetHeight;
				Globals.g_verts[5] = position.z + m_objRight.z * halfWidth + m_objUp.z * -halfHeight + m_objUp.z * halfOffsetHeight;
				Globals.g_verts[6] = position.x + m_objRight.x * -halfWidth + m_objUp.x * halfHeight + m_objUp.x * halfOffsetHeight;
				Globals.g_verts[7] = position.y + m_objRight.y * -halfWidth + m_objUp.y * halfHeight + m_objUp.y * halfOffsetHeight;
				Globals.g_verts[8] = position.z + m_objRight.z * -halfWidth + m_objUp.z * halfHeight + m_objUp.z * halfOffsetHeight;
				Globals.g_verts[9] = position.x + m_objRight.x * halfWidth + m_objUp.x * halfHeight + m_objUp.x * halfOffsetHeight;
				Globals.g_verts[10] = position.y + m_objRight.y * halfWidth + m_objUp.y * halfHeight + m_objUp.y * halfOffsetHeight;
				Globals.g_verts[11] = position.z + m_objRight.z * halfWidth + m_objUp.z * halfHeight + m_objUp.z * halfOffsetHeight;
				
				// Moves each corner from local offsets to the finger's world position.
				for(int loop=0; loop < 12; loop += 3)
				{
					Utils.Matrix44_ApplyFloat3(m_fingerMat, ref Globals.g_verts[loop + 0], ref Globals.g_verts[loop + 1], ref Globals.g_verts[loop + 2]);
				}
				
				if(null != m_gfxQuad)
				{
					m_gfxQuad.SetVerts(Globals.g_verts);
				}
			}
			
			// Alpha is pushed every frame, so a change to m_alpha shows without a vertex rebuild.
			if(null != m_gfxQuad)
			{
				Globals.g_color.Set(1.0f, 1.0f, 1.0f, m_alpha);
				m_gfxQuad.SetColor(Globals.g_color);
			}
		}
		
		public override void Draw()
		{
			base.Draw();
			
			World pWorld = Globals.LevelManager_GetWorld();
			if(null != pWorld)
			{
				EntityDrawer pEntDrawer = pWorld.GetEntityDrawer();
				if(null != pEntDrawer)
				{
					// This only queues the object with the world's entity drawer; the quad itself
					// is issued from DrawVerts.
					pEntDrawer.RegisterEntity(this);
				}
			}
		}
		
		public override void DrawDebug()
		{
			base.DrawDebug();
		}
		
		public override float GetSortingValue()
		{
			// A huge negative value places the finger at the extreme low end of any ordering by
			// this value.
			return -3.4e+37f;
		}
		
		public override void DrawVerts()
		{
			// Nothing is drawn until both the texture asset and the quad exist.
			DataTexture pDataTexture = Globals.g_pAsset.GetTexture(m_texture);
			if(null != pDataTexture)
			{
				if(null != m_gfxQuad)
				{
					m_gfxQuad.Draw();
				}
			}
		}
		
		public override WorldObjectType GetWorldObjectType()
		{
			return WorldObjectType.Finger;
		}
		
		public virtual void PlayAnim(int animIdx)
		{
			if(null != m_pAnimController)
			{
				// Switches the controller to the given animation and starts it. The new frames
				// reach the quad through the frame check in Update.
				m_pAnimController.SetDataTextureAnim(Globals.g_pAsset.GetTextureAnim(animIdx), animIdx);
				m_pAnimController.Play();
			}
		}
		
		public void SetFingerPosition(OEVector3 pPosition)
		{
			Utils.Matrix44_SetPosition(ref m_fingerMat, pPosition);
			
			// Forces a vertex rebuild on the next Update so the quad follows the new position.
			m_update = true;
		}
		
		public void GetFingerPosition(out OEVector3 pPositionOut)
		{
			// Reads back the translation that SetFingerPosition wrote.
			Utils.Matrix44_GetPosition(ref m_fingerMat, out pPositionOut);
		}
		
		protected virtual void OnAnim(CallbackData pData)
		{	
		}
	}
}

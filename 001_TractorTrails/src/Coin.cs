/*
 * Draws a bobbing coin as a camera-facing quad over a tile. Create picks the texture and starts a
 * texture animation. Each Update advances that animation, turns its current frame into a texture
 * region and copies that region's corner UVs. It then rebuilds the quad from the camera's right
 * and up axes plus a sine bob height, and moves the six vertices by the prop matrix. Draw only
 * registers the coin with the world's EntityDrawer, while SetToVertBuffer appends the finished
 * vertices and UVs to the shared global vertex buffer.
 */
using System;

using GarnoLio;

namespace TractorTrails
{
	public class Coin : TileProp
	{

		/// <summary>
		/// Two triangles of three xyz vertices make 18 floats, in the order the quad is built in
		/// Update.
		/// </summary>
		protected float[] 				m_verts;
		/// <summary>
		/// Matching UVs: six vertices of two floats each.
		/// </summary>
		protected float[] 				m_texCoords;

		protected TextureAnimController m_pAnimController;
		/// <summary>
		/// Starts at -1 so the first frame ID read in Update always differs and sets the texture
		/// region.
		/// </summary>
		protected int					m_lastFrameID;
		protected float					m_animSpeed;

		protected bool 					m_canFloat;
		protected bool 					m_updateFloat;
		/// <summary>
		/// Time since the last float rebuild; it is compared with m_updateFloatTimeMax, which
		/// Create sets to 0.
		/// </summary>
		protected float 				m_updateFloatTime;
		protected float 				m_updateFloatTimeMax;
		/// <summary>
		/// Phase of the sine bob; Create randomizes it so coins placed together do not move in
		/// step.
		/// </summary>
		protected float					m_tick;

		protected bool					m_showShadow;

		/// <summary>
		/// Centre point plus nine rim points of a flat shadow circle, filled in Update only when
		/// m_showShadow is set.
		/// </summary>
		protected OEVector3[] 			m_shadowVerts = new OEVector3[10];
        protected OEVector3 			m_objRight = new OEVector3();
        protected OEVector3 			m_objIn = new OEVector3();
        protected OEVector3 			m_objUp = new OEVector3();		

		public Coin() : base()
		{
			m_verts = new float[2 * 3 * 3];
			m_texCoords = new float[2 * 3 * 2];

			for(int i = 0; i < 10; i++)
			{
				m_shadowVerts[i].Set(0, 0, 0);
			}
			
			m_objRight.Set(0, 0, 0);
			m_objIn.Set(0, 0, 0);
			m_objUp.Set(0, 0, 0);

			m_pAnimController = new TextureAnimController();
			m_pAnimController.SetOnAnimDelegate(OnAnim);
			m_lastFrameID = -1;
			m_animSpeed = 0.0f;

			m_canFloat = false;
			m_updateFloat = false;
			m_updateFloatTime = 0.0f;
			m_updateFloatTimeMax = 0.0f;
			
			m_tick = 0.0f;
			m_showShadow = false;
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
				m_pAnimController.Dispose();
				m_pAnimController = null;
			}
			
			base.Dispose();
		}

		public override void Create()
		{
			base.Create();

			// Animation playback rate is 0.75 plus 0.5 times Rand(), so each coin's animation runs
			// at its own speed.
			m_animSpeed = 0.75f + OEMaths.Rand() * 0.50f;
			
			SetTexture(11, 0);
			PlayAnim(46);
			
			m_tick = OEMaths.Rand() * 60.0f;
			m_canFloat = true;
			m_updateFloatTime = 0.0f;
			m_updateFloatTimeMax = 0.0f;
			m_updateFloat = true;
		}

		public override void Update(float TElapse)
		{
			base.Update(TElapse);

			
			if(m_pAnimController != null)
			{
				// Animation time is scaled by this coin's speed, and a changed frame ID is used
				// directly as the region of m_texture; SetTexture then flags the UVs for refresh.
				m_pAnimController.Update(TElapse * m_animSpeed);
				
				int frameID = m_pAnimController.GetFrameID();
				if(m_lastFrameID != frameID)
				{
					m_lastFrameID = frameID;
					SetTexture(m_texture, frameID);
				}
			}

			// Without floating, floatDist stays 1 and z stays 8, and the later lift of 11.2 (32 ×
			// 0.35) gives a fixed height of 19.2.
			float floatDist = 1.0f;
			float z = 0.0f + 8.0f;
			
			if(m_canFloat)
			{
				// The bob phase advances 2.5 radians per second, and sin gives floatDist in -1..1.
				// That makes z span 0..16 here and 11.2..27.2 after the lift below.
				m_tick += TElapse * 2.5f;
				floatDist = OEMaths.Sin(m_tick);
				
				z += (floatDist * 8.0f);

				// Allow floatyness to jump up and down
				m_updateFloatTime += TElapse;
				// Since m_updateFloatTimeMax is 0 after Create, this is true on every update, so
				// the quad is rebuilt each frame while the coin floats.
				if(m_updateFloatTime >= m_updateFloatTimeMax)
				{
					m_updateFloatTime = 0.0f;
					m_updateFloat = true;
				}
			}

			Camera pCamera = Globals.LevelManager_GetCamera();
			
			if(pCamera != null)
			{				
				// A moved camera forces the billboard axes to be recomputed below.
				if(pCamera.IsUpdated() == true)
				{
					m_update = true;
				}
			}
			
			if(m_updateTexture)
			{
				DataTexture pDataTexture = Globals.g_pAsset.GetTexture(m_texture);
				// If the texture is not loaded yet, m_updateTexture stays set and the copy is
				// retried next update.
				if(pDataTexture != null)
				{
					m_updateTexture = false;
					
					if(m_textureRegion > -1)
					{
						pDataTexture.GetRegionCoords(m_textureRegion, Globals.g_textureCoords);
						
						// The first four corner UVs fill vertices 0 to 3, and vertices 4 and 5
						// reuse corners 2 and 1, matching the second triangle built below.
						m_texCoords[0] = Globals.g_textureCoords[0];
						m_texCoords[1] = Globals.g_textureCoords[1];
						m_texCoords[2] = Globals.g_textureCoords[2];
						m_texCoords[3] = Globals.g_textureCoords[3];
						m_texCoords[4] = Globals.g_textureCoords[4];
						m_texCoords[5] = Globals.g_textureCoords[5];
						m_texCoords[6] = Globals.g_textureCoords[6];
						m_texCoords[7] = Globals.g_textureCoords[7];
						m_texCoords[8] = Globals.g_textureCoords[4];
						m_texCoords[9] = Globals.g_textureCoords[5];
						m_texCoords[10] = Globals.g_textureCoords[2];
						m_texCoords[11] = Globals.g_textureCoords[3];
					}
				}
			}
			
			if(m_update && pCamera != null)
            {				
				// Row 3 of the camera's inverse model matrix is its position, and row 1 is its up
				// axis.
				Matrix44 pInvModelMatrix = pCamera.GetInvModelMatrix();

				OEVector3 propPos = new OEVector3();
				OEVector3 cameraPos = new OEVector3();

				GetPosition(out propPos);
				
				cameraPos.x = pInvModelMatrix.M[3, 0];
				cameraPos.y = pInvModelMatrix.M[3, 1];
				cameraPos.z = pInvModelMatrix.M[3, 2];

				OEVector3 up = new OEVector3();
				up.x = pInvModelMatrix.M[1, 0];
				up.y = pInvModelMatrix.M[1, 1];
				up.z = pInvModelMatrix.M[1, 2];

				m_objIn.x = cameraPos.x - propPos.x;
				m_objIn.y = cameraPos.y - propPos.y;
				m_objIn.z = cameraPos.z - propPos.z;

				// m_objIn is the unit direction from the coin to the camera. Right = up × in and
				// up = in × right give axes that turn the quad to face the camera, and these axes
				// persist until the next m_update.
				OEMaths.Vector3_Normalize(ref m_objIn);

				#region Rotation With up

				m_objRight = OEMaths.Vector3_Cross(up, m_objIn);
				m_objUp = OEMaths.Vector3_Cross(m_objIn, m_objRight);
				
				#endregion
            }
            
			// Rebuilt when the camera or position changed or when the bob needs refreshing.
			if(m_update || m_updateFloat)
			{
				OEVector3 propPos = new OEVector3();
				OEVector2 size = new OEVector2();

				propPos.Set(0,0,0);
				size.Set(0, 0);

				float texWidth = 0.0f;
				float texHeight = 0.0f;
				
				DataTexture pDataTexture = Globals.g_pAsset.GetTexture(m_texture);
				if(pDataTexture != null)
				{
					if(m_textureRegion > -1)
					{
						// Region offset and size are in source-texture pixels and are converted to
						// world units by 32 / source size. Example: a 64-pixel-wide source with a
						// 48-pixel region gives scale 0.5 and halfWidth 12.
						OEVector2 offset = pDataTexture.GetRegionOffset(m_textureRegion);
						propPos.Set(offset.x, offset.y, 0);

						size.x = pDataTexture.GetRegionWidth(m_textureRegion);
						size.y = pDataTexture.GetRegionHeight(m_textureRegion);

						texWidth = pDataTexture.GetRegionSourceWidth(m_textureRegion);
						texHeight = pDataTexture.GetRegionSourceHeight(m_textureRegion);
					}

					// Both flags are cleared only when the texture exists; otherwise the rebuild
					// repeats next update.
					m_update = false;
					
					if(m_updateFloat)
					{
						m_updateFloat = false;
					}
				}

				float scaleWorld = 32.0f;
				float scaleWorldHeight = 32.0f;
				
				float scaleTexWidth = scaleWorld / texWidth;
				float scaleTexHeight = scaleWorldHeight / texHeight;

				float halfWidth = size.x * scaleTexWidth * 0.5f;
				float halfHeight = size.y * scaleTexHeight * 0.5f;

				z += scaleWorld * 0.35f;
				
				propPos.x = propPos.x * scaleTexWidth;
				propPos.y = propPos.y * scaleTexHeight;

				// Vertices 0, 1, 2 are bottom-left, bottom-right and top-left, and 3, 4, 5 are
				// top-right, top-left and bottom-right. Each corner is offset along the camera
				// right and up axes, and z lifts the whole quad along up.
				m_verts[0]	= propPos.x + m_objRight.x * -halfWidth 	+ m_objUp.x * -halfHeight 	+ m_objUp.x * z;
				m_verts[1]	= propPos.y + m_objRight.y * -halfWidth 	+ m_objUp.y * -halfHeight 	+ m_objUp.y * z;
				m_verts[2]	= propPos.z + m_objRight.z * -halfWidth 	+ m_objUp.z * -halfHeight 	+ m_objUp.z * z;

				m_verts[3]	= propPos.x + m_objRight.x * halfWidth 		+ m_objUp.x * -halfHeight 	+ m_objUp.x * z;
				m_verts[4]	= propPos.y + m_objRight.y * halfWidth 		+ m_objUp.y * -halfHeight 	+ m_objUp.y * z;
				m_verts[5]	= propPos.z + m_objRight.z * halfWidth 		+ m_objUp.z * -halfHeight 	+ m_objUp.z * z;

				m_verts[6]	= propPos.x + m_objRight.x * -halfWidth 	+ m_objUp.x * halfHeight 	+ m_objUp.x * z;
				m_verts[7]	= propPos.y + m_objRight.y * -halfWidth 	+ m_objUp.y * halfHeight 	+ m_objUp.y * z;
				m_verts[8]	= propPos.z + m_objRight.z * -halfWidth 	+ m_objUp.z * halfHeight 	+ m_objUp.z * z;

				m_verts[9]	= propPos.x + m_objRight.x * halfWidth 		+ m_objUp.x * halfHeight 	+ m_objUp.x * z;
				m_verts[10]	= propPos.y + m_objRight.y * halfWidth 		+ m_objUp.y * halfHeight 	+ m_objUp.y * z;
				m_verts[11]	= propPos.z + m_objRight.z * halfWidth 		+ m_objUp.z * halfHeight 	+ m_objUp.z * z;

				m_verts[12] = propPos.x + m_objRight.x * -halfWidth 	+ m_objUp.x * halfHeight 	+ m_objUp.x * z;
				m_verts[13] = propPos.y + m_objRight.y * -halfWidth 	+ m_objUp.y * halfHeight 	+ m_objUp.y * z;
				m_verts[14] = propPos.z + m_objRight.z * -halfWidth 	+ m_objUp.z * halfHeight 	+ m_objUp.z * z;

				m_verts[15] = propPos.x + m_objRight.x * halfWidth 		+ m_objUp.x * -halfHeight 	+ m_objUp.x * z;
				m_verts[16] = propPos.y + m_objRight.y * halfWidth 		+ m_objUp.y * -halfHeight 	+ m_objUp.y * z;
				m_verts[17] = propPos.z + m_objRight.z * halfWidth 		+ m_objUp.z * -halfHeight 	+ m_objUp.z * z;

				if(m_showShadow == true)
				{
					// The radius shrinks as the coin rises: 8 - 2 × floatDist gives 6 at the top
					// of the bob and 10 at the bottom.
					float shadowRadius = 8.0f - floatDist * 2.0f;
					
					float s = (float)(Math.PI * 0.25);
					float r = 0.0f;

					m_shadowVerts[0].Set(0,0,0);

					// Nine rim points step 45 degrees from 0, so the ninth lands at 360 degrees
					// and closes the circle on the first.
					for(int i = 1; i < 10; i++)
					{
						m_shadowVerts[i].x = OEMaths.Cos(r) * shadowRadius;
						m_shadowVerts[i].y = OEMaths.Sin(r) * shadowRadius;
						m_shadowVerts[i].z = 0.0f;

						r += s;
					}
				}
				
				// The quad is built in local space, and m_mat, whose position SetPosition sets,
				// moves each vertex into the world.
				for(int i = 0; i < 6 * 3; i+=3)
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
				EntityDrawer pEntityDrawer = pWorld.GetEntityDrawer();
				if(pEntityDrawer != null)
				{
					// Only queues the coin; its vertices are not written here.
					pEntityDrawer.RegisterEntity(this);
				}
			}
		}

		public override void DrawDebug()
		{

		}
		
		public override void DrawVerts()
		{
		}
		
		public void SetToVertBuffer()
		{
			// Writes six vertices at the current shared count into buffer 0 (positions) and buffer
			// 1 (UVs), then advances the count so the next entity appends after them.
			Globals.g_pVertBuffer.SetVertices(0, m_verts, Globals.g_vertBufferCount, 0, 6);
			Globals.g_pVertBuffer.SetVertices(1, m_texCoords, Globals.g_vertBufferCount, 0, 6);
			Globals.g_vertBufferCount += 6;
			
			// Sets the shared current texture to this coin's texture.
			Globals.g_pTexture = Globals.g_pAsset.GetTexture(m_texture);
		}

		public override TilePropType GetTilePropType()
		{
			return TilePropType.Coin;
		}
		
		public void PlayAnim(int animIdx)
		{
			if(m_pAnimController != null)
			{
				// Loads the animation at animIdx from the asset store into the controller and
				// starts it playing.
				m_pAnimController.SetDataTextureAnim(Globals.g_pAsset.GetTextureAnim(animIdx), animIdx);
				m_pAnimController.Play();
			}
		}

		protected void OnAnim(CallbackData pData)
		{
			int pAnimID = (int)pData.param1;
		}
	}
}

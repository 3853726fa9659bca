/*
 * Draws a camera-facing sprite prop on a map tile, animates it, and reacts to being hit twice.
 * Create picks the texture, the start animation, a speed and a mirror flag. Each Update advances
 * the animation and runs any shake. When the frame changes, it rebuilds the texture coordinates
 * and the four billboard corners into one PSSGfxQuad. Draw only registers the prop with the
 * world's EntityDrawer, which later calls DrawVerts to render the quad. ChipAway moves it through
 * two damage stages that switch animation, spawn a particle burst, count the hit and play a sound.
 */
using System;
using GarnoLio;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace TractorTrails
{
	public class Rock : TileProp
	{
		/// <summary>
		/// Drives frame changes; its callback OnAnim chains follow-up animations after the damage
		/// clips.
		/// </summary>
		protected TextureAnimController m_pAnimController;
		/// <summary>
		/// Last frame pushed to SetTexture; -1 means none yet, so the first Update always applies a
		/// frame.
		/// </summary>
		protected int m_lastFrameID;
		protected bool m_updateShake;
		/// <summary>
		/// Seconds of shake left; shakeCoef divides it by 0.5, so the jitter fades as it runs down.
		/// </summary>
		protected float m_shakeTime;
		/// <summary>
		/// Time until the next jitter step; a new random offset is applied at most every 0.05 s
		/// while shaking.
		/// </summary>
		protected float m_shakeCountdown;
		protected bool m_drawBehindOthers;
		protected float m_animSpeed;
		protected bool m_flip;
		
		/// <summary>
		/// Billboard basis built from the camera, reused on later rebuilds and by SpawnHayBurst to
		/// place particles above the prop.
		/// </summary>
		protected OEVector3 m_objRight = new OEVector3();
		protected OEVector3 m_objIn = new OEVector3();
		protected OEVector3 m_objUp = new OEVector3();

		/// <summary>
		/// Created lazily on the first texture update that finds the texture, so it stays null
		/// until the asset is available.
		/// </summary>
		private PSSGfxQuad m_gfxQuad = null;
		
		public Rock()
		{
			m_objRight.Set(0.0f, 0.0f, 0.0f);
			m_objIn.Set(0.0f, 0.0f, 0.0f);
			m_objUp.Set(0.0f, 0.0f, 0.0f);
			
			m_pAnimController = null;
			m_pAnimController = new TextureAnimController();
			m_pAnimController.SetOnAnimDelegate(new OnAnimDelegate(OnAnim));
			m_lastFrameID = -1;
			
			m_updateShake = false;
			m_shakeTime = 0.0f;
			m_shakeCountdown = 0.0f;
			m_drawBehindOthers = false;
			
			m_animSpeed = 0.0f;
			m_flip = false;
			
			m_gfxQuad = null;
		}
		
		public override void Dispose()
		{
			if(m_pAnimController != null)
			{
				m_pAnimController.Dispose();
				m_pAnimController = null;
			}
			
			if(m_gfxQuad != null)
			{
				m_gfxQuad.Dispose();
				m_gfxQuad = null;
			}
			
			base.Dispose();
		}
		
		public override void Create()
		{
			base.Create();
			
			// Scales the animation clock by 0.75 plus half of OEMaths.Rand(), so props do not
			// animate in lockstep.
			m_animSpeed = 0.75f + OEMaths.Rand()*0.5f;
			
			SetTexture(15, 1);
			PlayAnim(41);
			
			// The random choice applies only without a tile; with a tile, parity sets it: (2,3)
			// gives 6 % 2 = 0, no flip, and (2,2) gives 5 % 2 = 1, flip. Neighbouring tiles
			// therefore alternate.
			m_flip = Convert.ToBoolean(OEMaths.IRand() % 2);
			if(m_pTile != null)
			{
				m_flip = Convert.ToBoolean((m_pTile.GetIndexX() + m_pTile.GetIndexY() + 1) % 2);
			}
		}
		
		public override void Update(float TElapse)
		{
			base.Update(TElapse);
			
			if(m_pAnimController != null)
			{
				// Elapsed time is scaled by m_animSpeed, so each prop's clip runs at its own rate.
				m_pAnimController.Update(m_animSpeed*TElapse);
				int frameID = m_pAnimController.GetFrameID();
				if(m_lastFrameID != frameID)
				{
					m_lastFrameID = frameID;
					// SetTexture is only called on a frame change; it marks the texture for the
					// rebuild further down in this Update.
					SetTexture(m_texture, frameID);
				}
			}
			
			if(m_updateShake)
			{
				m_shakeTime -= TElapse;
				if(m_shakeTime <= 0.0f)
				{
					m_shakeTime = 0.0f;
					m_updateShake = false;
				}
				
				bool shake = false;
				m_shakeCountdown -= TElapse;
				if(m_shakeCountdown <= 0.0f)
				{
					m_shakeCountdown = 0.05f;
					shake = true;
				}
				
				if(shake)
				{
					// At 0.5 s left the coefficient is 1, so the offset reaches up to 8 units on x
					// and y. At 0.25 s it is 0.5, so up to 4 units.
					float shakeCoef = m_shakeTime/0.5f;
					
					if(m_pTile != null)
					{
						OEVector3 pos = new OEVector3();
						OEVector3 offset = new OEVector3();
						float shakeAmount = 8.0f;
						offset.x= shakeCoef*((OEMaths.Rand()*2.0f-1.0f)*shakeAmount);
						offset.y = shakeCoef*((OEMaths.Rand()*2.0f-1.0f)*shakeAmount);
						offset.z = 0.0f;
						pos.Set(0.0f, 0.0f, 0.0f);
						pos += offset;

						Matrix44 mat = m_pTile.GetMatrix();
						// The jitter is built around the origin and mapped through the tile
						// matrix, so the prop ends up next to its tile's own position, not offset
						// from its last shaken spot.
						Utils.Matrix44_ApplyVector3(mat, ref pos);
						SetPosition(pos);
					}
				}
			}
			
			Camera pCam = Globals.LevelManager_GetCamera();
			
			// Retried each frame until the asset lookup succeeds; only then are the flags cleared
			// and a geometry rebuild requested.
			if(m_updateTexture)
			{
				DataTexture pTex = Globals.g_pAsset.GetTexture(m_texture);
				if(pTex != null)
				{
					m_updateTexture = false;
					m_update = true;
					
					if(m_textureRegion > -1)
					{
						pTex.GetRegionCoords(m_textureRegion, Globals.g_tempTextureCoords);
						// Swaps the UV pairs of the left and right corners (0 with 1, 2 with 3) to
						// mirror the sprite horizontally.
						if(m_flip == true)
						{
							Globals.g_textureCoords[0] = Globals.g_tempTextureCoords[2];
							Globals.g_textureCoords[1] = Globals.g_tempTextureCoords[3];
							Globals.g_textureCoords[2] = Globals.g_tempTextureCoords[0];
							Globals.g_textureCoords[3] = Globals.g_tempTextureCoords[1];
							Globals.g_textureCoords[4] = Globals.g_tempTextureCoords[6];
							Globals.g_textureCoords[5] = Globals.g_tempTextureCoords[7];
							Globals.g_textureCoords[6] = Globals.g_tempTextureCoords[4];
							Globals.g_textureCoords[7] = Globals.g_tempTextureCoords[5];
						}
						else
						{
							Globals.g_textureCoords[0] = Globals.g_tempTextureCoords[0];
							Globals.g_textureCoords[1] = Globals.g_tempTextureCoords[1];
							Globals.g_textureCoords[2] = Globals.g_tempTextureCoords[2];
							Globals.g_textureCoords[3] = Globals.g_tempTextureCoords[3];
							Globals.g_textureCoords[4] = Globals.g_tempTextureCoords[4];
							Globals.g_textureCoords[5] = Globals.g_tempTextureCoords[5];
							Globals.g_textureCoords[6] = Globals.g_tempTextureCoords[6];
							Globals.g_textureCoords[7] = Globals.g_tempTextureCoords[7];
						}
						
						if(m_gfxQuad == null)
						{
							m_gfxQuad = new PSSGfxQuad();
							m_gfxQuad.SetTexture(pTex);
							m_gfxQuad.SetColor(OEColor4.White());
							// The quad's own matrix is identity because the vertices below are
							// already transformed by m_mat.
							m_gfxQuad.SetMatrix(Utils.Matrix44toMatrix4(Globals.g_idenMat));
							m_gfxQuad.EnableAlphaTest(true);
						}
						
						if(m_gfxQuad != null)
						{
							m_gfxQuad.SetTexCoords(Globals.g_textureCoords);
						}
						
					}
				}
			}
			
			
			// Geometry is rebuilt only when m_update is set. Here that follows a texture change,
			// so camera motion alone does not rebuild the billboard.
			if(m_update)
			{
				m_update = false;
				
				if(pCam != null)
				{
					Matrix44 mat = pCam.GetInvModelMatrix();
					OEVector3 camPos = new OEVector3();
					OEVector3 camRight = new OEVector3();
					OEVector3 pos;
					camPos.Set(0.0f, 0.0f, 0.0f);
					camRight.Set(0.0f, 0.0f, 0.0f);
					GetPosition(out pos);
					
					// Row 3 of the inverse model matrix holds the camera position, and row 1 holds
					// the axis used as camera right.
					camPos.x = mat.M[3, 0];
					camPos.y = mat.M[3, 1];
					camPos.z = mat.M[3, 2];
					camRight.x = mat.M[1, 0];
					camRight.y = mat.M[1, 1];
					camRight.z = mat.M[1, 2];
					
					// in points from the prop to the camera. right and up come from cross products
					// with it, so the quad faces the camera.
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
				
				float spriteWidth = 128.0f;
				float spriteHeight = 128.0f;
				
				// Scales the trimmed region back to a 128-unit sprite. For example, a 64-wide
				// source with a 40-wide region gives a coefficient of 2 and roundX = 40.
				float spriteCoef = spriteWidth/regionSourceWidth;
				float spriteCoefH = spriteHeight/regionSourceHeight;
				
				float roundX = size.x*spriteCoef*0.5f;
				float roundY = size.y*spriteCoefH*0.5f;
				// Lifts the quad by a quarter of the sprite height (32) along up, so it stands
				// above its anchor point.
				float roundUp = spriteHeight*0.25f;
				offset.x *= spriteCoef;
				offset.y *= spriteCoefH;
				
				if(m_flip)
				{
					// Mirrors the trim offset so it matches the flipped texture coordinates.
					offset.x = offset.x*-1.0f;
				}

				// Corners in order: bottom-left, bottom-right, top-left, top-right, in the same
				// order as the texture coordinate pairs above.
				Globals.g_verts[0] = offset.x + m_objRight.x*-roundX + m_objUp.x*-roundY + m_objUp.x*roundUp;
				Globals.g_verts[1] = offset.y + m_objRight.y*-roundX + m_objUp.y*-roundY + m_objUp.y*roundUp;
				Globals.g_verts[2] = offset.z + m_objRight.z*-roundX + m_objUp.z*-roundY + m_objUp.z*roundUp;
				
				Globals.g_verts[3] = offset.x + m_objRight.x*roundX + m_objUp.x*-roundY + m_objUp.x*roundUp;
				Globals.g_verts[4] = offset.y + m_objRight.y*roundX + m_objUp.y*-roundY + m_objUp.y*roundUp;
				Globals.g_verts[5] = offset.z + m_objRight.z*roundX + m_objUp.z*-roundY + m_objUp.z*roundUp;
				
				Globals.g_verts[6] = offset.x + m_objRight.x*-roundX + m_objUp.x*roundY + m_objUp.x*roundUp;
				Globals.g_verts[7] = offset.y + m_objRight.y*-roundX + m_objUp.y*roundY + m_objUp.y*roundUp;
				Globals.g_verts[8] = offset.z + m_objRight.z*-roundX + m_objUp.z*roundY + m_objUp.z*roundUp;
				
				Globals.g_verts[9] = offset.x + m_objRight.x*roundX + m_objUp.x*roundY + m_objUp.x*roundUp;
				Globals.g_verts[10] = offset.y + m_objRight.y*roundX + m_objUp.y*roundY + m_objUp.y*roundUp;
				Globals.g_verts[11] = offset.z + m_objRight.z*roundX + m_objUp.z*roundY + m_objUp.z*roundUp;
				
				for(int i = 0; i < 12; i += 3)
				{
					// Moves each corner from local space into the world with the entity matrix.
					Utils.Matrix44_ApplyFloat3(m_mat, ref Globals.g_verts[i], ref Globals.g_verts[i+1], ref Globals.g_verts[i+2]);
				}
				
				if(m_gfxQuad != null)
				{
					m_gfxQuad.SetVerts(Globals.g_verts);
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
		/// When set by the second hit, this returns a fixed very large value in place of the base
		/// value.
		/// </summary>
		public override float GetSortingValue()
		{
			if(m_drawBehindOthers == true)
			{
				// 3.4e+37 is close to the largest float, so it sorts beyond any ordinary value.
				return 3.4e+37f;
			}
			return base.GetSortingValue();
		}
		
		public override void DrawVerts()
		{
			DataTexture pTex = Globals.g_pAsset.GetTexture(m_texture);
			if(pTex != null && m_gfxQuad != null)
			{
				m_gfxQuad.Draw();
			}
		}
		
		public override TilePropType GetTilePropType ()
		{
			return TilePropType.Rock;
		}
		
		/// <summary>
		/// Only counts 1 and 2 do anything; any other count leaves the prop unchanged.
		/// </summary>
		public void ChipAway(int crashCount)
		{
			if(crashCount == 1)
			{
				PlayAnim(42);
				
	    		GameData pData = Globals.g_pGameManager.GetGameData();
	    		DialogManager diaManager = Globals.g_pGameManager.GetDialogManager();
	    		// The dialog is shown once per game data, guarded by its dialogPlayed flag.
	    		if(pData != null && diaManager != null && pData.dialogPlayed[(int)DialogID.ScarecrowHit] == false)
	    		{
					diaManager.Show(DialogID.ScarecrowHit, 1.0f, false);
	    			pData.dialogPlayed[(int)DialogID.ScarecrowHit] = true;
	    		}
				
				SpawnHayBurst();
				if(pData != null)
				{
					pData.scarecrowHitTotalCount ++;
				}
				
				LevelSoundManager sMgr = Globals.g_pGameManager.GetLevelSoundManager();
				if(sMgr != null)
				{
					sMgr.Play(LevelSoundType.HayBurst);
				}
			}
			else if(crashCount == 2)
			{
				PlayAnim(44);
				// Sets the prop to sort with the fixed value in GetSortingValue and drops it 32
				// units on z.
				m_drawBehindOthers = true;
				
				SpawnHayBurst();
				
				GameData pData = Globals.g_pGameManager.GetGameData();
				if(pData != null)
				{
					pData.scarecrowDestroyTotalCount ++;
				}
				
				LevelSoundManager sMgr = Globals.g_pGameManager.GetLevelSoundManager();
				if(sMgr != null)
				{
					sMgr.Play(LevelSoundType.HayBurst);
				}
				
				OEVector3 pos;
				GetPosition(out pos);
				pos.z -= 32.0f;
				SetPosition(pos);
			}
		}
		
		public void PlayAnim(int animIdx)
		{
			if(m_pAnimController != null)
			{
				m_pAnimController.SetDataTextureAnim(Globals.g_pAsset.GetTextureAnim(animIdx), animIdx);
				m_pAnimController.Play();
			}
		}
		
		/// <summary>
		/// Chains clips: when the controller reports param1 of 1 for clip 42 it plays 43, and for
		/// 44 it plays 45.
		/// </summary>
		protected void OnAnim(CallbackData pData)
		{
			if(pData.param1 == 1)
			{
				if(pData.param2 == 42)
				{
					PlayAnim(43);
				}
				else if(pData.param2 == 44)
				{
					PlayAnim(45);
				}
			}
		}
		
		/// <summary>
		/// Starts a 0.5 s shake that Update runs down.
		/// </summary>
		protected void Shake()
		{
			m_updateShake = true;
			m_shakeTime = 0.5f;
		}
		
		protected void SpawnHayBurst()
		{
			ParticleManager pMan = null;
			World pWorld = Globals.LevelManager_GetWorld();
			if(pWorld != null)
			{
				pMan = pWorld.GetParticleManager();
			}
			
			if(pMan != null)
			{
				OEVector3 pos;
				GetPosition(out pos);
				
				// One shared global billboard record is refilled and spawned for each particle.
				ParticleBillboardData pBD = Globals.g_particleBillboardData;
				
				pBD.Init();
				float vStep = 0.7853982f;
				float vOff = 0.0f;
				float sizeCoef;
				pBD.stateCount = 3;
				pBD.texture = (int)AssetDefines.Texture.Generic;
				pBD.region = 17;
				pBD.position = pos+m_objUp*32.0f;
				pBD.gravity.Set(0.0f, 0.0f, -128.0f);
				pBD.size.Set(16.0f, 24.0f);
				
				// pi/8 per step, so 16 steps cover a full circle of directions.
				vStep = 0.7853982f/2.0f;
				vOff = 0.0f;
				for(int i = 0; i < 16; i++)
				{
					// Roughly a quarter of the directions are skipped, but the angle still
					// advances so the spacing stays even.
					if(OEMaths.Rand() <= 0.25f)
					{
						vOff += vStep;
						continue;
					}
					
					// Stage 0 starts invisible at zero size and bursts outward at speed 100.
					pBD.state[0].sizeCoef.Set(0.0f, 0.0f);
					pBD.state[0].alpha = 0.0f;
                    pBD.state[0].velocity.x = OEMaths.Cos(vOff)*100.0f;
                    pBD.state[0].velocity.y = OEMaths.Sin(vOff)*100.0f;
                    pBD.state[0].velocity.z = 16.0f;
					pBD.state[0].rotation = OEMaths.Rand()*3.1415927f;
					pBD.state[0].timeToNextState = 0.15f+OEMaths.Rand()*0.15f;
					
					// Stage 1 fades in at half to three-quarter size and slows to speed 8.
					sizeCoef = 0.5f + OEMaths.Rand()*0.25f;
					pBD.state[1].sizeCoef.Set(sizeCoef, sizeCoef);
					pBD.state[1].alpha = 1.0f;
                    pBD.state[1].velocity.x = OEMaths.Cos(vOff)*8.0f;
                    pBD.state[1].velocity.y = OEMaths.Sin(vOff)*8.0f;
                    pBD.state[1].velocity.z = 16.0f;
					pBD.state[1].rotation = pBD.state[0].rotation+(OEMaths.Rand()*2.0f-1.0f)*0.7853982f;
					pBD.state[1].timeToNextState = 0.5f+OEMaths.Rand()*0.5f;
					
					// Stage 2 doubles that size while fading out.
					pBD.state[2].sizeCoef.Set(sizeCoef*2.0f, sizeCoef*2.0f);
					pBD.state[2].alpha = 0.0f;
					
					pMan.SpawnBillboard(pBD);
					
					vOff += vStep;
				}
			}
		}
	};
}

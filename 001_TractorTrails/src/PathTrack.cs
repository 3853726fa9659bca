/*
 * Draws a fading trail of up to 24 points as textured quads and can emit fire particles along it.
 * The point ring buffer, body size and vertex arrays come from the PathLine base. Create sizes the
 * arrays. Update fades each point's alpha and counts down its fire timer. UpdateVerts rebuilds two
 * triangles per live point, oldest first, and uploads three streams to one vertex buffer that Draw
 * renders with the trail texture. Create must run before UpdateVerts, which writes into the arrays
 * it allocates.
 */
using GarnoLio;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Audio;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Imaging;

namespace TractorTrails
{
	public class PathTrack : PathLine
	{

		/// <summary>
		/// Four floats per vertex, parallel to m_verts.
		/// </summary>
		protected float[]						m_colors;
		protected bool							m_canSpawnFire;
		protected bool							m_createFire;
		protected float							m_spawnFireTime;

		protected VertexBuffer					m_pVertBuffer;


		public PathTrack()
		{
			m_colors = null;
			m_canSpawnFire = false;
			m_createFire = false;
			m_spawnFireTime = 0;
			m_pVertBuffer = null;
		}

		public override void Dispose()
		{
			if (m_colors != null)
			{
				m_colors = null;
			}


			if (m_pVertBuffer != null)
			{
				m_pVertBuffer.Dispose();
				m_pVertBuffer = null;
			}

			base.Dispose();
		}


		/// <summary>
		/// Zeroes the colours too, alpha included.
		/// </summary>
		public override void Reset()
		{
			base.Reset();

			if (m_colors != null)
			{
				for (int i = 0; i < m_colors.Length; ++i)
				{
					m_colors[i] = 0f;
				}
			}

		}


		/// <summary>
		/// Allocates only arrays still null, so a second call keeps existing data. With 24 points:
		/// 144 vertices, 432 position floats, 288 texture floats, 576 colour floats.
		/// </summary>
		public override void Create()
		{
			// Points 
			{
				if (m_pointList.pointArray == null)
				{
					int pCount = GetPointCountMax();

					m_pointList.pointArray = new CursorPoint[pCount];
					for (int i = 0; i < pCount; ++i)
					{
						m_pointList.pointArray[i] = new CursorPoint();
						m_pointList.pointArray[i].Init();
					}
				}
			}


			// Verts 
			{
				if (m_verts == null)
				{
					int vCount = GetVertCounMax() * 3;

					m_verts = new float[vCount];
				}
			}


			// Texture Coords 
			{
				if (m_texCoords == null)
				{
					int tCount = GetTexCoordCounMax();

					m_texCoords = new float[tCount];
				}
			}


			// Colors
			{
				if (m_colors == null)
				{
					int cCount = GetVertCounMax() * 4;

					m_colors = new float[cCount];

					for (int i = 0; i < cCount; ++i)
					{
						m_colors[i] = 0;
					}
				}
			}


			// More
			{
				if (m_pVertBuffer == null)
				{
					int vCount = GetVertCounMax();
					// Order matches the streams UpdateVerts uploads: 0 positions, 1 texture
					// coordinates, 2 colours.
					VertexFormat[] pVertexFormat =
					{
						VertexFormat.Float3,
						VertexFormat.Float2,
						VertexFormat.Float4
					};

					m_pVertBuffer = new VertexBuffer(vCount, pVertexFormat);
				}
			}
		}



		/// <summary>
		/// Each slot fires at most once per positive spawnFireTime, since the timer is zeroed when
		/// it runs out.
		/// </summary>
		public override void Update(float TElapse)
		{
			OEVector3 startPos = new OEVector3();
			OEVector3 startPosA = new OEVector3();
			OEVector3 startPosB = new OEVector3();

			OEVector3 fireDirA = new OEVector3();
			OEVector3 fireDirB = new OEVector3();


			float hBody = m_bodyRegSize.x * 0.5f;
			float vBody = m_bodyRegSize.y * 0.5f;

			if (m_pointList.pointArray != null)
			{
				int count = GetPointCountMax();

				for (int index = 0; index < count; ++index)
				{
					// Dec Alpha
					m_pointList.pointArray[index].alpha -= TElapse;
					if (m_pointList.pointArray[index].alpha <= 0f)
					{
						m_pointList.pointArray[index].alpha = 0;
					}

					// Spawn Fire
					if (m_canSpawnFire && m_pointList.pointArray[index].spawnFireTime > 0f)
					{
						m_pointList.pointArray[index].spawnFireTime -= TElapse;
						if (m_pointList.pointArray[index].spawnFireTime <= 0f)
						{
							m_pointList.pointArray[index].spawnFireTime = 0f;

							// Calculate Fire position around point

							OEVector3 perp = m_pointList.pointArray[index].perp;
							OEVector3 lineDir = m_pointList.pointArray[index].line;
							// A zero direction has no length to normalise by.
							if (lineDir.x != 0f || lineDir.y != 0f || lineDir.z != 0f)
							{
								OEMaths.Vector3_Normalize(ref lineDir);
							}


							// Diagonally opposite corners of the point's quad: -vBody along the
							// line and -hBody across, then +vBody and +hBody.
							startPos = m_pointList.pointArray[index].position + (lineDir * (-vBody) + perp * (-hBody));
							startPosA = m_pointList.pointArray[index].position + (lineDir * vBody + perp * hBody);


							// Spawn Fire

							fireDirA = m_pointList.pointArray[index].line * -1f;
							if (fireDirA.x != 0f || fireDirA.y != 0f || fireDirA.z != 0f)
							{
								OEMaths.Vector3_Normalize(ref fireDirA);
							}


							SpawnFire(startPos, m_pointList.pointArray[index].alpha, fireDirA);
							SpawnFire(startPosA, m_pointList.pointArray[index].alpha, fireDirA);
						}
					}
					

				}
			}
		
			m_update = true;
			base.Update(TElapse);
		}


		public override void Draw()
		{
			// With no points or no graphics context nothing is drawn; DrawDebug still runs when
			// the texture lookup fails.
			if (m_pointList.pointCount == 0)
			{
				return;
			}

			PSSGfxContext v_Context = MelbeTorPSS.GfxContext;
			if (v_Context == null)
			{
				return;
			}


			DataTexture tex = Globals.g_pAsset.GetTexture(m_texture);
			if (tex != null)
			{
				Matrix44 v_Mat = new Matrix44(true);

				v_Context.DrawTexTriangles(
					Utils.Matrix44toMatrix4(v_Mat),
					m_pVertBuffer,
					(((GarnoLio.DataTexturePSS ) tex).Tex2D),
					0,
					false);
			}

			DrawDebug();
		}



		public void SetCanSpawnFire(bool canSpawnFire)
		{
			m_canSpawnFire = canSpawnFire;
		}



		// ------- PROTECTED -------

		protected override void UpdateVerts()
		{
			OEVector3 pos = new OEVector3();

			// Starts at the oldest live point: head 3, count 5, 24 slots gives 3 - 5 = -2, wrapped
			// to 22, then visits 22, 23, 0, 1, 2.
			int index = m_pointList.pointHead - m_pointList.pointCount;
			if (index < 0)
			{
				index = GetPointCountMax() + index;
			}

			m_vertCount = 0;
			m_texCount = 0;

			int i = 0;
			int t = 0;
			int c = 0;

			int count = m_pointList.pointCount;
			for (int n = 0; n < count; ++n)
			{
				// Verts
				{
					// Six vertices per point, so 24 points fill the 144-vertex limit exactly; the
					// check runs before the six writes.
					if (m_vertCount < GetVertCounMax())
					{
						if(m_verts != null)
						{
							float hBody = m_bodyRegSize.x * 0.5f;
							float vBody = m_bodyRegSize.y * 0.5f;

							OEVector3 perp = m_pointList.pointArray[index].perp;
							OEVector3 lineDir = m_pointList.pointArray[index].line;


							if (lineDir.x != 0f || lineDir.y != 0f || lineDir.z != 0f)
							{
								OEMaths.Vector3_Normalize(ref lineDir);
							}

							pos = m_pointList.pointArray[index].position;
							{
								// Corners c0 (-v,-h), c1 (+v,-h), c2 (-v,+h), c3 (+v,+h) form
								// triangles c0,c1,c2 and c3,c2,c1, which share the c1-c2 edge.
								m_verts[i++] = pos.x + (lineDir.x * (-vBody) + perp.x * (-hBody));
								m_verts[i++] = pos.y + (lineDir.y * (-vBody) + perp.y * (-hBody));
								m_verts[i++] = pos.z + (lineDir.z * (-vBody) + perp.z * (-hBody));
								m_vertCount++;
							
								pos = m_pointList.pointArray[index].position;
								m_verts[i++] = pos.x + (lineDir.x * vBody + perp.x * (-hBody));
								m_verts[i++] = pos.y + (lineDir.y * vBody + perp.y * (-hBody));
								m_verts[i++] = pos.z + (lineDir.z * vBody + perp.z * (-hBody));
								m_vertCount++;
							
							
								pos = m_pointList.pointArray[index].position;
								m_verts[i++] = pos.x + (lineDir.x * (-vBody) + perp.x * hBody);
								m_verts[i++] = pos.y + (lineDir.y * (-vBody) + perp.y * hBody);
								m_verts[i++] = pos.z + (lineDir.z * (-vBody) + perp.z * hBody);
								m_vertCount++;
							
								pos = m_pointList.pointArray[index].position;
								m_verts[i++] = pos.x + (lineDir.x * vBody + perp.x * hBody);
								m_verts[i++] = pos.y + (lineDir.y * vBody + perp.y * hBody);
								m_verts[i++] = pos.z + (lineDir.z * vBody + perp.z * hBody);
								m_vertCount++;
							
								pos = m_pointList.pointArray[index].position;
								m_verts[i++] = pos.x + (lineDir.x * (-vBody) + perp.x * hBody);
								m_verts[i++] = pos.y + (lineDir.y * (-vBody) + perp.y * hBody);
								m_verts[i++] = pos.z + (lineDir.z * (-vBody) + perp.z * hBody);
								m_vertCount++;
							
								pos = m_pointList.pointArray[index].position;
								m_verts[i++] = pos.x + (lineDir.x * vBody + perp.x * (-hBody));
								m_verts[i++] = pos.y + (lineDir.y * vBody + perp.y * (-hBody));
								m_verts[i++] = pos.z + (lineDir.z * vBody + perp.z * (-hBody));
								m_vertCount++;
							
							
								// Alpha
								{
									// White with one fifth of the point's alpha, so alpha 1 draws
									// at 0.2.
									m_colors[c++] = 1f;
									m_colors[c++] = 1f;
									m_colors[c++] = 1f;
									m_colors[c++] = m_pointList.pointArray[index].alpha * 0.2f;
									t++;

									m_colors[c++] = 1f;
									m_colors[c++] = 1f;
									m_colors[c++] = 1f;
									m_colors[c++] = m_pointList.pointArray[index].alpha * 0.2f;
									t++;

									m_colors[c++] = 1f;
									m_colors[c++] = 1f;
									m_colors[c++] = 1f;
									m_colors[c++] = m_pointList.pointArray[index].alpha * 0.2f;
									t++;

									m_colors[c++] = 1f;
									m_colors[c++] = 1f;
									m_colors[c++] = 1f;
									m_colors[c++] = m_pointList.pointArray[index].alpha * 0.2f;
									t++;

									m_colors[c++] = 1f;
									m_colors[c++] = 1f;
									m_colors[c++] = 1f;
									m_colors[c++] = m_pointList.pointArray[index].alpha * 0.2f;
									t++;

									m_colors[c++] = 1f;
									m_colors[c++] = 1f;
									m_colors[c++] = 1f;
									m_colors[c++] = m_pointList.pointArray[index].alpha * 0.2f;
									t++;
								}

							}
						}
					}
					else
					{
						OEUtils.Log("PathLine: m_vertCount bigger than array!");
					}


				}

				// TexCoords
				{
					if (m_texCount < GetTexCoordCounMax())
					{
						// Texcoords
						{
							// Pairs 0-1, 4-5, 2-3, 6-7 go to c0, c1, c2, c3 in that order, so each
							// corner keeps one texture coordinate in both triangles.
							m_texCoords[m_texCount++] = m_bodyTexCoords[0];
							m_texCoords[m_texCount++] = m_bodyTexCoords[1];
							m_texCoords[m_texCount++] = m_bodyTexCoords[4];
							m_texCoords[m_texCount++] = m_bodyTexCoords[5];
							m_texCoords[m_texCount++] = m_bodyTexCoords[2];
							m_texCoords[m_texCount++] = m_bodyTexCoords[3];

							m_texCoords[m_texCount++] = m_bodyTexCoords[6];
							m_texCoords[m_texCount++] = m_bodyTexCoords[7];
							m_texCoords[m_texCount++] = m_bodyTexCoords[2];
							m_texCoords[m_texCount++] = m_bodyTexCoords[3];
							m_texCoords[m_texCount++] = m_bodyTexCoords[4];
							m_texCoords[m_texCount++] = m_bodyTexCoords[5];
						}

					}
					else
					{
						OEUtils.Log("PathLine: m_texCount bigger than array!");
					}
				}


				index++;
				if (index >= GetPointCountMax())
				{
					index = 0;
				}

			}

			if (m_pVertBuffer != null)
			{
				m_pVertBuffer.SetVertices(0, m_verts);
				m_pVertBuffer.SetVertices(1, m_texCoords);
				m_pVertBuffer.SetVertices(2, m_colors);
			}
		}


		/// <summary>
		/// Capacity from which the limits derive: 24 × 6 = 144 vertices and 144 × 2 = 288 texture
		/// floats.
		/// </summary>
		protected override int GetPointCountMax()
		{
			return 24;
		}

		protected override int GetVertCounMax()
		{
			return GetPointCountMax() * 6;
		}

		protected override int GetTexCoordCounMax()
		{
			return GetVertCounMax() * 2;
		}


		protected void SpawnFire(OEVector3 pPosition, float size, OEVector3 pFireDirection)
		{
			ParticleManager v_ParticleManager = null;

			World v_World = Globals.LevelManager_GetWorld();
			if (v_World != null)
			{
				v_ParticleManager = v_World.GetParticleManager();
			}

			if (v_ParticleManager != null)
			{
				// Shared particle data is re-initialised on every call, so no setting carries over
				// from the previous spawn.
				ParticleFireTrackData t_Particle = Globals.g_particleFireTrackData;
				t_Particle.Init();
				t_Particle.stateCount = 2;
				t_Particle.texture = (int)AssetDefines.Texture.Generic;
				t_Particle.region = 41;


				t_Particle.position = pPosition;
				t_Particle.position.x += (-4f + (OEMaths.Rand() * 8f));
				t_Particle.position.y += (-4f + (OEMaths.Rand() * 8f));
				t_Particle.gravity.Set(0f, 0f, 0f);
				t_Particle.size.Set(64f, 64f);
				t_Particle.additive = true;
				t_Particle.fireDirection = pFireDirection;


				// For direction (1,0): hcSize 0.25 and vcSize 0, so state 0 sizes (0.75, 0.375)
				// and state 1 sizes (1.5, 0.0625) while alpha goes from 0.25 to 0.
				float sizeCoef = 0.5f;
				float horBlur = OEMaths.Abs(pFireDirection.x);
				float hcSize = sizeCoef * horBlur * 0.5f;
				float verBlur = OEMaths.Abs(pFireDirection.y);
				float vcSize = sizeCoef * verBlur * 0.5f;


				t_Particle.state[0].sizeCoef.Set(sizeCoef + hcSize, (sizeCoef * 0.75f) + vcSize);


				t_Particle.state[0].alpha = 0.25f;
				t_Particle.state[0].timeToNextState = 0.25f + (OEMaths.Rand() * 0.25f);

				t_Particle.state[1].sizeCoef.Set(sizeCoef + (hcSize * 4f), (sizeCoef * 0.125f) + (vcSize * 4f));
				t_Particle.state[1].alpha = 0f;

				v_ParticleManager.SpawnFireTrack(t_Particle);
			}
		}
	}
}

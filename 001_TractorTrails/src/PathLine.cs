/*
 * Builds and draws a trail as textured geometry from a ring buffer of points. The trail is either
 * a continuous ribbon (PathLine) or a row of separate dots (PathDot), and each adds a head quad
 * beyond the newest point. Call Create before AddPoint, which ignores points until the ring
 * exists, and before CreateToCache, which indexes the ring directly. AddPoint stores each point's
 * segment and sideways direction and raises m_update. Update loads texture region coordinates once
 * the texture is available, then rebuilds the vertex and texture-coordinate arrays when m_update
 * is set. Draw uploads those arrays to the shared global vertex buffer and draws the triangles and
 * quads.
 */
using GarnoLio;

namespace TractorTrails
{
	public class PathLine
	{
		public  PathLine()
		{
			m_bodyRegSize.Set( 0.0f, 0.0f );
			m_headRegSize.Set( 0.0f, 0.0f );
			m_verts = null;
			for( int i = 0; i < 8; i++ ) m_bodyTexCoords[i] = 0.0f;
			m_texCoords = null;
			m_vertCount = 0;
			m_texCount = 0;
			for( int i = 0; i < 12; i++ ) m_headVerts[i] = 0.0f;
			for( int i = 0; i < 8; i++ ) m_headTexCoords[i] = 0.0f;
			m_texture = 0;
			m_regionBody = -1;
			m_regionCorner = -1;
			m_regionHead = -1;
			m_update = false;
			// Starts true so that the first Update to find the texture reads the region
			// coordinates; nothing in this class raises it again.
			m_updateTexture = true;
			m_headGfxQuad = null;
		}
		
		/// <summary>
		/// Drops the geometry arrays and disposes the head quad but keeps the point ring; a later
		/// Create rebuilds only the pieces that are null.
		/// </summary>
		public virtual void Dispose()
		{
			if( m_verts != null ) {
				m_verts = null;
			}
			
			if( m_texCoords != null ) {
				m_texCoords = null;
			}

			if( m_headGfxQuad != null ) {
				m_headGfxQuad.Dispose();
				m_headGfxQuad = null;
			}
		}
		
		/// <summary>
		/// Empties the ring without freeing it, so Draw then returns early; m_vertCount keeps its
		/// old value until the next UpdateVerts.
		/// </summary>
		public virtual void Reset()
		{
			m_pointList.pointHead = 0;
			m_pointList.pointCount = 0;
			if( m_pointList.pointArray != null ) {
				for( int i = 0; i < m_pointList.pointArray.Length; i++ ) {
					if( m_pointList.pointArray[i] != null ) {
						m_pointList.pointArray[i].Init();
					}
				}
			}
		}
		
		/// <summary>
		/// Allocates only missing pieces, so repeated calls are harmless. m_verts holds three
		/// floats per vertex: for PathLine, 256 points give 512 vertices, which is 1536 floats, and
		/// m_texCoords holds 1024 floats.
		/// </summary>
		public virtual void Create()
		{
			if( m_pointList.pointArray == null ) {
				int pointCountMax = GetPointCountMax();
				m_pointList.pointArray = new CursorPoint[pointCountMax];
				for( int i = 0; i < pointCountMax; i++ ) {
					m_pointList.pointArray[i] = new CursorPoint();
					m_pointList.pointArray[i].Init();
				}
			}
			
			if( m_verts == null ) {
				int vertCountMax = GetVertCounMax() * 3;
				m_verts = new float[vertCountMax];
			}
			
			if( m_texCoords == null ) {
				int texCoordCountMax = GetTexCoordCounMax();
				m_texCoords = new float[texCoordCountMax];
			}

			if( m_headGfxQuad == null ) {
				m_headGfxQuad = new PSSGfxQuad();
				Matrix44 m = new Matrix44( true );
				m_headGfxQuad.SetMatrix( Utils.Matrix44toMatrix4( m ) );
				OEColor4 white = OEColor4.White();
				m_headGfxQuad.SetColor( white );
			}
		}
		
		public virtual void Update( float timeElapse )
		{
			if( m_updateTexture == true ) {
				// Returns early from the texture work while the texture is not yet available, so
				// the coordinates are retried on every Update until it appears.
				DataTexture pTex = Globals.g_pAsset.GetTexture(m_texture);
				if( pTex != null ) {
					m_updateTexture = false;
					m_update = true;

					pTex = Globals.g_pAsset.GetTexture(m_texture);
					if( pTex != null ) {
						pTex.GetRegionCoords( m_regionBody, m_bodyTexCoords );
						float ds = 0.0f;
						float dt = 0.0f;
						// Half a texel, scaled by the texture's max U. For example, width 256 and
						// max U 1.0 give ds = 0.5/256 = 0.00195. Both region rectangles get each
						// corner shifted by this amount.
						ds = 0.5f/pTex.GetWidth()  * pTex.GetMaxU();
						dt = 0.5f/pTex.GetHeight() * pTex.GetMaxU();
						m_bodyTexCoords[0] += ds;
						m_bodyTexCoords[1] -= dt;
						m_bodyTexCoords[2] -= ds;
						m_bodyTexCoords[3] -= dt;
						m_bodyTexCoords[4] += ds;
						m_bodyTexCoords[5] += dt;
						m_bodyTexCoords[6] -= ds;
						m_bodyTexCoords[7] += dt;

						pTex.GetRegionCoords( m_regionHead, m_headTexCoords );
						m_headTexCoords[0] += ds;
						m_headTexCoords[1] -= dt;
						m_headTexCoords[2] -= ds;
						m_headTexCoords[3] -= dt;
						m_headTexCoords[4] += ds;
						m_headTexCoords[5] += dt;
						m_headTexCoords[6] -= ds;
						m_headTexCoords[7] -= dt;
						
						
						if( m_headGfxQuad != null ) {
							m_headGfxQuad.SetTexture( pTex );
							m_headGfxQuad.SetTexCoords( m_headTexCoords );
						}
					}
				}
			}

			// Set by AddPoint, by ReducePoints in PathDot, or by a successful texture load, so
			// geometry is rebuilt at most once per Update however many points were added.
			if( m_update == true ) {
				m_update = false;
				UpdateVerts();
			}
		}
		
		public virtual void Draw()
		{
			if( m_pointList.pointCount == 0 ) return;

			PSSGfxContext context = MelbeTorPSS.GfxContext;
			if( context == null ) return;

			DataTexture pTex = Globals.g_pAsset.GetTexture(m_texture);
			if( pTex != null ) {
				OEColor4 col = OEColor4.White();
				
				Matrix44 m = new Matrix44( true );
				// Channel 0 gets three floats of position per vertex and channel 1 gets the
				// matching texture coordinates; both are given m_vertCount vertices.
				Globals.g_pVertBuffer.SetVertices( 0, m_verts, 0, 0, m_vertCount );
				Globals.g_pVertBuffer.SetVertices( 1, m_texCoords, 0, 0, m_vertCount );
				
				context.DrawTexTriangles( Utils.Matrix44toMatrix4(m), Globals.g_pVertBuffer, ((DataTexturePSS)pTex).Tex2D, col, m_vertCount, false, false, false );
				
				// Drawn after the body so the head quad lies over the trail's end.
				if( m_headGfxQuad != null ) {
					m_headGfxQuad.Draw();
				}
			}
			DrawDebug();
		}
		
		public virtual void DrawDebug()
		{
		}

		public virtual void ReducePoints()
		{
			
		}
		
		/// <summary>
		/// Does not raise m_updateTexture, so region coordinates already loaded by Update are not
		/// reread for the new values.
		/// </summary>
		public void SetTexture( int texture, int regionBody, int regionCorner, int regionHead )
		{
			m_texture = texture;
			m_regionBody = regionBody;
			m_regionCorner = regionCorner;
			m_regionHead = regionHead;
		}
				
		public void SetBodySize( float width, float height )
		{
			m_bodyRegSize.Set( width, height );
		}
		
		public void SetHeadSize( float width, float height )
		{
			m_headRegSize.Set( width, height );
		}
		
		/// <summary>
		/// Writes the point into the slot at pointHead, links it to the previous point, and then
		/// advances pointHead with wraparound. Once the ring is full, that slot holds the oldest
		/// point, so it gets overwritten.
		/// </summary>
		public void AddPoint( OEVector3 pPoint )
		{
			if( m_pointList.pointArray == null ) {
				return;
			}

			int headPos = m_pointList.pointHead;
			m_pointList.pointArray[headPos].Init();
			m_pointList.pointArray[headPos].position = pPoint;
			m_pointList.pointArray[headPos].positionFrom = pPoint;
			m_pointList.pointArray[headPos].alpha = 1.0f;
			// Half the time a small random delay is stored in spawnFireTime and otherwise zero.
			if( OEMaths.Rand() > 0.5f ) m_pointList.pointArray[headPos].spawnFireTime = (OEMaths.Rand() * 0.1f);
			else m_pointList.pointArray[headPos].spawnFireTime = 0.0f;
			
			m_pointList.pointCount++;
			
			// pointCount saturates at the ring size, which is what turns further adds into
			// overwrites of the oldest point.
			if( m_pointList.pointCount >= GetPointCountMax() ) {
				m_pointList.pointCount = GetPointCountMax();
			}
			if( m_pointList.pointCount > 1 ) {
				// The previous point sits one slot back; at slot 0 it wraps to the last slot.
				int prevHeadPos = headPos - 1;
				if( prevHeadPos < 0 ) prevHeadPos = GetPointCountMax() - 1;
				m_pointList.pointArray[headPos].positionFrom = (m_pointList.pointArray[prevHeadPos].position);
				m_pointList.pointArray[headPos].lineDistSqr = (OEMaths.Vector3_Dist2(m_pointList.pointArray[headPos].position, m_pointList.pointArray[headPos].positionFrom ));
				OEVector3 line = (m_pointList.pointArray[headPos].line = (m_pointList.pointArray[headPos].position - m_pointList.pointArray[headPos].positionFrom));
				m_pointList.pointArray[headPos].lineAngle = ( OEMaths.ATan2(line.x, line.y) );
				// g_up and g_perp are shared globals used here as scratch; up is +Z, so every perp
				// lies in the XY plane.
				Globals.g_up.Set( 0.0f, 0.0f, 1.0f );
				// A repeated point gives a zero segment, which is left unnormalised; its perp then
				// comes out zero and the ribbon collapses to a line at that point.
				if( line.x != 0.0f || line.y != 0.0f || line.z != 0.0f ) {
					OEMaths.Vector3_Normalize( ref line );
				}
				
				// With only two points, the first one has no segment of its own, so both take the
				// perp of the single segment.
				if( m_pointList.pointCount == 2 ) {
					Globals.g_perp = OEMaths.Vector3_Cross( Globals.g_up, line );
					m_pointList.pointArray[headPos].perp = (Globals.g_perp);
					m_pointList.pointArray[prevHeadPos].perp = (Globals.g_perp);
				} else if( m_pointList.pointCount > 2 ) {
					Globals.g_perp = OEMaths.Vector3_Cross( Globals.g_up, line );
					m_pointList.pointArray[headPos].perp = (Globals.g_perp);
					// Recomputes the previous point's perp from the point before it to the new
					// point, spanning both segments. For A(0,0), B(10,0), C(10,10): this vector is
					// C-A, normalised to (0.707,0.707), so B's perp = up×that = (-0.707,0.707,0),
					// while C's perp = (-1,0,0).
					OEVector3 prevLine = (m_pointList.pointArray[headPos].position - m_pointList.pointArray[prevHeadPos].positionFrom);
					if( prevLine.x != 0.0f || prevLine.y != 0.0f || prevLine.z != 0.0f ) {
						OEMaths.Vector3_Normalize( ref prevLine );
					}
			
					Globals.g_perp = OEMaths.Vector3_Cross( Globals.g_up, prevLine );
					m_pointList.pointArray[prevHeadPos].perp = (Globals.g_perp);
				}
			}
			
			m_pointList.pointHead++;
			if( m_pointList.pointHead >= GetPointCountMax() ) {
				m_pointList.pointHead = 0;
			}

			m_update = true;
		}
		/// <summary>
		/// Rewinds pointHead by count, clamped to pointCount, with wraparound. For example, head 1
		/// and count 3 with 256 slots gives 1-3 = -2, and -2 + 256 = 254. Unlike ReducePoints, it
		/// sets no update flag.
		/// </summary>
		public void RemoveLastAddedPoints( int count )
		{
				if( count > m_pointList.pointCount ) count = m_pointList.pointCount;
				
				m_pointList.pointHead -= count;
				if( m_pointList.pointHead < 0 ) {
					m_pointList.pointHead = GetPointCountMax() + m_pointList.pointHead;
				}

				m_pointList.pointCount -= count;
				if( m_pointList.pointCount < 0 ) {
					m_pointList.pointCount = 0;
				}
		}
		
		/// <summary>
		/// Walks the ring from oldest to newest and writes two vertices per point, offset each way
		/// along perp by half the body width. At the newest point it also fills the head quad's
		/// corners.
		/// </summary>
		protected virtual void UpdateVerts()
		{
			if( m_pointList.pointArray == null ) {
				return;
			}
			
			OEVector3 pos0;
			OEVector3 pos1;
			// The oldest point is count slots behind the head. For example, head 3 and count 5
			// with 256 slots gives -2, which wraps to 254.
			int headPos = m_pointList.pointHead - m_pointList.pointCount;
			if( headPos < 0 ) {
				headPos = GetPointCountMax() + headPos;
			}
			int reloadTexCoord = 0;
			m_vertCount = 0;
			m_texCount = 0;
			
			int index = 0;
			for( int i = 0, s = m_pointList.pointCount; i < s; i++ ) {
				//  verts
				if( m_vertCount < GetVertCounMax() ) {
					if( m_verts != null ) {
						float wid = m_bodyRegSize.x*0.5f;
		
						OEVector3 perp = m_pointList.pointArray[headPos].perp;
						pos0 = m_pointList.pointArray[headPos].position;
						m_verts[index++] = pos0.x + perp.x * wid;
						m_verts[index++] =  pos0.y + perp.y * wid;
						m_verts[index++] =  pos0.z + perp.z * wid;
						m_vertCount++;
			
						pos0 = m_pointList.pointArray[headPos].position;
						m_verts[index++] =  pos0.x + perp.x * -wid;
						m_verts[index++] =  pos0.y + perp.y * -wid;
						m_verts[index++] =  pos0.z + perp.z * -wid;
						m_vertCount++;
					}
				} else {
					OEUtils.Log( "PathLine: m_vertCount bigger than array!" );
				}

				// head
				if( i == (s-1) ) {
					float wid = m_headRegSize.x*0.5f;
					float hei = m_headRegSize.y;
	
					OEVector3 perp = m_pointList.pointArray[headPos].perp;
					OEVector3 line = m_pointList.pointArray[headPos].line;
					if( line.x != 0.0f || line.y != 0.0f || line.z != 0.0f ) {
						OEMaths.Vector3_Normalize( ref line );
					}
					pos0 = m_pointList.pointArray[headPos].position;
					pos1 = pos0 + (line * hei);
					m_headVerts[0]  =  pos1.x + perp.x * -wid;
					m_headVerts[1]  =  pos1.y + perp.y * -wid;
					m_headVerts[2]  =  pos1.z + perp.z * -wid;
					m_headVerts[3]  =  pos1.x + perp.x * wid;
					m_headVerts[4]  =  pos1.y + perp.y * wid;
					m_headVerts[5]  =  pos1.z + perp.z * wid;
					m_headVerts[6]  =  pos0.x + perp.x * -wid;
					m_headVerts[7]  =  pos0.y + perp.y * -wid;
					m_headVerts[8]  =  pos0.z + perp.z * -wid;
					m_headVerts[9]  =  pos0.x + perp.x * wid;
					m_headVerts[10] =  pos0.y + perp.y * wid;
					m_headVerts[11] =  pos0.z + perp.z * wid;
				}

				// tex-coords
				if( m_texCount < GetTexCoordCounMax() ) {
					// Alternates the region's first and second corner pairs between successive
					// points. Points 0, 2 and 4 get floats 0–3 and points 1, 3 and 5 get floats
					// 4–7, so each segment spans the region once.
					if( reloadTexCoord == 0 ) {
						if( m_texCoords != null ) {
							m_texCoords[m_texCount++] = m_bodyTexCoords[0];
							m_texCoords[m_texCount++] = m_bodyTexCoords[1];
							m_texCoords[m_texCount++] = m_bodyTexCoords[2];
							m_texCoords[m_texCount++] = m_bodyTexCoords[3];
						}
					} else {
						if( m_texCoords != null ) {
							m_texCoords[m_texCount++] = m_bodyTexCoords[4];
							m_texCoords[m_texCount++] = m_bodyTexCoords[5];
							m_texCoords[m_texCount++] = m_bodyTexCoords[6];
							m_texCoords[m_texCount++] = m_bodyTexCoords[7];
						}
					}
					reloadTexCoord = (reloadTexCoord+1)%2;
				} else {
					OEUtils.Log( "PathLine: m_texCount bigger than array!" );
				}
			
				headPos++;
				if( headPos >= GetPointCountMax() ) {
					headPos = 0;
				}
			}
			
			if( m_headGfxQuad != null ) {
				m_headGfxQuad.SetVerts( m_headVerts );
			}
		}
		
		/// <summary>
		/// Sizes chain from this value: vertices = points×2 and texture-coordinate floats =
		/// vertices×2. Subclasses override all three together.
		/// </summary>
		protected virtual int GetPointCountMax()
		{
			return 256;
		}

		protected virtual int GetVertCounMax()
		{
			return GetPointCountMax() * 2;
		}

		protected virtual int GetTexCoordCounMax()
		{
			return GetVertCounMax() * 2;
		}
		
		/// <summary>
		/// Fills every slot with points 32 units apart on X, then Reset empties the ring again.
		/// pointArray must already exist, or the Length access throws.
		/// </summary>
		public void CreateToCache()
		{
			OEVector3 position;

			position = new OEVector3();
			for( int i = 0; i < m_pointList.pointArray.Length; i++ ) {
				position.x = i*32.0f;
				position.y = 0.0f;
				position.z = 0.0f;
				AddPoint( position );
			}
			Reset();
		}
				
		/// <summary>
		/// A ring in which pointHead is the next slot to write and the live points are the
		/// pointCount slots before it.
		/// </summary>
		protected CursorPointList m_pointList = new CursorPointList();
		
		/// <summary>
		/// m_verts holds positions, three floats per vertex; m_texCoords holds two floats per
		/// vertex. The counts show how much of each was written by the last UpdateVerts.
		/// </summary>
		protected float[] m_verts;
		protected float[] m_texCoords;
		protected int     m_vertCount;
		protected int     m_texCount;
			
		/// <summary>
		/// x is the full width across the trail; for the head, y is its length along the segment
		/// (PathDot halves both around a centre).
		/// </summary>
		protected OEVector2 m_bodyRegSize = new OEVector2();
		protected OEVector2 m_headRegSize = new OEVector2();
	
		protected int m_texture;
		protected int m_regionBody;
		protected int m_regionCorner;
		protected int m_regionHead;
	
		protected bool m_update;
		protected bool m_updateTexture;
		
		/// <summary>
		/// Four (u,v) corner pairs, filled from the texture region and then shifted by half a
		/// texel.
		/// </summary>
		protected float[] m_bodyTexCoords = new float[8];
		protected float[] m_headVerts = new float[12];
		protected float[] m_headTexCoords = new float[8];
		protected PSSGfxQuad m_headGfxQuad;
	}


	/// <summary>
	/// Draws each point as its own quad along the segment direction, with a body-sized pre-head
	/// quad and a head-sized quad ahead of the newest point, and trims points the vehicle reaches.
	/// </summary>
	public class PathDot : PathLine
	{
		public PathDot()
		{
			for( int i = 0; i < 12; i++ ) m_preHeadVerts[i] = 0.0f;
			m_preHeadGfxQuad = null;
		}
		
		public override void Dispose()
		{
			if( m_preHeadGfxQuad != null ) {
				m_preHeadGfxQuad.Dispose();
				m_preHeadGfxQuad = null;
			}
			
			base.Dispose();
		}
		
		public override void Create()
		{
			base.Create();

			if( m_preHeadGfxQuad == null ) {
				m_preHeadGfxQuad = new PSSGfxQuad();
				Matrix44 m = new Matrix44( true );
				m_preHeadGfxQuad.SetMatrix( Utils.Matrix44toMatrix4( m ) );
				OEColor4 white = OEColor4.White();
				m_preHeadGfxQuad.SetColor( white );
			}
		}
		
		public override void Draw()
		{
			if( m_pointList.pointCount == 0) return;

			PSSGfxContext context = MelbeTorPSS.GfxContext;
			if( context == null ) return;

			DataTexture pTex = Globals.g_pAsset.GetTexture(m_texture);
			if( pTex != null ) {
				OEColor4 col = OEColor4.White();
				
				Matrix44 m = new Matrix44( true );
				Globals.g_pVertBuffer.SetVertices( 0, m_verts, 0, 0, m_vertCount );
				Globals.g_pVertBuffer.SetVertices( 1, m_texCoords, 0, 0, m_vertCount );
				
				context.DrawTexTriangles( Utils.Matrix44toMatrix4(m), Globals.g_pVertBuffer, ((DataTexturePSS)pTex).Tex2D, col, m_vertCount, false, false, false );
				
				// Texture is set on both quads at every draw; the pre-head is drawn first, so the
				// head lies over it.
				if( m_preHeadGfxQuad != null ) {
					m_preHeadGfxQuad.SetTexture( pTex );
					m_preHeadGfxQuad.Draw();
				}
				
				if( m_headGfxQuad != null ) {
					m_headGfxQuad.SetTexture( pTex );
					m_headGfxQuad.Draw();
				}
			}
			DrawDebug();
		}
		
		/// <summary>
		/// Finds the oldest point within 32 units of the vehicle and drops it and all older points,
		/// plus one newer point. Shrinking pointCount while leaving pointHead unchanged removes
		/// points from the oldest end. Nothing changes if there is no world or vehicle, or if no
		/// point is in range.
		/// </summary>
		public override void ReducePoints()
		{
			int headPos = m_pointList.pointHead - m_pointList.pointCount;
			if( headPos < 0 ) headPos = GetPointCountMax() + headPos;
			
			World pWorld = Globals.LevelManager_GetWorld();
			if( pWorld == null ) return;
			Vehicle pVeh = pWorld.GetVehicle();
			if( pVeh == null ) return;
			OEVector3 vehPos;
			pVeh.GetPosition( out vehPos );
			
			float dist = 0.0f;
			// Distances are compared squared: 32 units gives 1024.
			float minDist = (float)(32.0*32.0);
			int reduceCount = 0;
			for( int i = 0, j = m_pointList.pointCount; i < j; i++ ) {
				dist = OEMaths.Vector3_Dist2( vehPos, m_pointList.pointArray[headPos].position );
				if( dist < minDist ) {
					// Index i counts from the oldest point, so i+2 removes it and one more. For
					// example, a hit at i = 2 removes four points.
					reduceCount = i+2;
					break;
				}
				headPos++;
				if( headPos >= GetPointCountMax() ) {
					headPos = 0;
				}
			}

			if( reduceCount > 0 ) {
				m_pointList.pointCount -= reduceCount;
				if( m_pointList.pointCount < 0 ) {
					m_pointList.pointCount = 0;
				}
				m_update = true;
			}
		}
		
		/// <summary>
		/// Emits six vertices per point, forming two triangles of a rectangle centred on the point,
		/// with half the body height along the segment and half the body width along perp.
		/// </summary>
		protected override void UpdateVerts()
		{
			OEVector3 pos0;
			OEVector3 pos1;
			int headPos = m_pointList.pointHead - m_pointList.pointCount;
			if( headPos < 0 ) {
				headPos = GetPointCountMax() + headPos;
			}

			m_vertCount = 0;
			m_texCount = 0;
			
			int index = 0;
			for( int i = 0, s = m_pointList.pointCount; i < s; i++ ) {

				//  verts
				if( m_vertCount < GetVertCounMax() ) {
					if( m_verts != null ) {
						float wid = m_bodyRegSize.x*0.5f;
						float hei = m_bodyRegSize.y*0.5f;
	
						OEVector3 perp = m_pointList.pointArray[headPos].perp;
						OEVector3 line = m_pointList.pointArray[headPos].line;
						if( line.x != 0.0f || line.y != 0.0f || line.z != 0.0f ) {
							OEMaths.Vector3_Normalize( ref line );
						}
						
						pos0 = m_pointList.pointArray[headPos].position;
						// Vertex order is (-h,-w), (+h,-w), (-h,+w), then (+h,+w), (-h,+w),
						// (+h,-w), where h runs along the segment and w along perp.
						m_verts[index++] =  pos0.x + line.x*-hei + perp.x * -wid;
						m_verts[index++] =  pos0.y + line.y*-hei + perp.y * -wid;
						m_verts[index++] =  pos0.z + line.z*-hei + perp.z * -wid;
						m_vertCount++;

						pos0 = m_pointList.pointArray[headPos].position;
						m_verts[index++] =  pos0.x + line.x*hei + perp.x * -wid;
						m_verts[index++] =  pos0.y + line.y*hei + perp.y * -wid;
						m_verts[index++] =  pos0.z + line.z*hei + perp.z * -wid;
						m_vertCount++;

						pos0 = m_pointList.pointArray[headPos].position;
						m_verts[index++] =  pos0.x + line.x*-hei + perp.x * wid;
						m_verts[index++] =  pos0.y + line.y*-hei + perp.y * wid;
						m_verts[index++] =  pos0.z + line.z*-hei + perp.z * wid;
						m_vertCount++;

						pos0 = m_pointList.pointArray[headPos].position;
						m_verts[index++] = pos0.x + line.x*hei + perp.x * wid;
						m_verts[index++] = pos0.y + line.y*hei + perp.y * wid;
						m_verts[index++] = pos0.z + line.z*hei + perp.z * wid;
						m_vertCount++;

						pos0 = m_pointList.pointArray[headPos].position;
						m_verts[index++] = pos0.x + line.x*-hei + perp.x * wid;
						m_verts[index++] = pos0.y + line.y*-hei + perp.y * wid;
						m_verts[index++] = pos0.z + line.z*-hei + perp.z * wid;
						m_vertCount++;
			
						pos0 = m_pointList.pointArray[headPos].position;
						m_verts[index++] = pos0.x + line.x*hei + perp.x * -wid;
						m_verts[index++] = pos0.y + line.y*hei + perp.y * -wid;
						m_verts[index++] = pos0.z + line.z*hei + perp.z * -wid;
						m_vertCount++;

					}
				} else {
					OEUtils.Log( "PathLine: m_vertCount bigger than array!" );
				}
				
				// head
				if( i == (s-1) ) {
					float wid = m_bodyRegSize.x*0.5f;
					float hei = m_bodyRegSize.y*0.5f;
	
					OEVector3 perp = m_pointList.pointArray[headPos].perp;
					OEVector3 line = m_pointList.pointArray[headPos].line;
					if( line.x != 0.0f || line.y != 0.0f || line.z != 0.0f ) {
						OEMaths.Vector3_Normalize( ref line );
					}
					
					pos0 = m_pointList.pointArray[headPos].position;
					// The pre-head rectangle is body-sized, centred 16 units ahead of the newest
					// point, and textured with the body coordinates.
					pos1 = pos0 + (line * 16.0f);
					m_preHeadVerts[0]  = pos1.x + line.x * -hei + perp.x * wid;
					m_preHeadVerts[1]  = pos1.y + line.y * -hei +  perp.y * wid;
					m_preHeadVerts[2]  = pos1.z + line.z * -hei +  perp.z * wid;
					m_preHeadVerts[3]  = pos1.x + line.x * -hei +  perp.x * -wid;
					m_preHeadVerts[4]  = pos1.y + line.y * -hei +  perp.y * -wid;
					m_preHeadVerts[5]  = pos1.z + line.z * -hei +  perp.z * -wid;
					m_preHeadVerts[6]  = pos1.x + line.x * hei +  perp.x * wid;
					m_preHeadVerts[7]  = pos1.y + line.y * hei +  perp.y * wid;
					m_preHeadVerts[8]  = pos1.z + line.z * hei +  perp.z * wid;
					m_preHeadVerts[9]  = pos1.x + line.x * hei + perp.x * -wid;
					m_preHeadVerts[10] = pos1.y + line.y * hei + perp.y * -wid;
					m_preHeadVerts[11] = pos1.z + line.z * hei + perp.z * -wid;
	
					wid = m_headRegSize.x*0.5f;
					hei = m_headRegSize.y*0.5f;
	
					perp = m_pointList.pointArray[headPos].perp;
					line = m_pointList.pointArray[headPos].line;
					if( line.x != 0.0f || line.y != 0.0f || line.z != 0.0f ) {
						OEMaths.Vector3_Normalize( ref line );
					}
					
					pos0 = m_pointList.pointArray[headPos].position;
					// The head rectangle uses the head size and is centred 32 units ahead; its
					// texture coordinates come from Update.
					pos1 = pos0 + (line * 32.0f);
					m_headVerts[0]  =  pos1.x + line.x * hei + perp.x * -wid;
					m_headVerts[1]  =  pos1.y + line.y * hei + perp.y * -wid;
					m_headVerts[2]  =  pos1.z + line.z * hei + perp.z * -wid;
					m_headVerts[3]  = pos1.x + line.x * hei + perp.x * wid;
					m_headVerts[4]  = pos1.y + line.y * hei + perp.y * wid;
					m_headVerts[5]  = pos1.z + line.z * hei + perp.z * wid;
					m_headVerts[6]  = pos1.x + line.x * -hei + perp.x * -wid;
					m_headVerts[7]  = pos1.y + line.y * -hei + perp.y * -wid;
					m_headVerts[8]  = pos1.z + line.z * -hei + perp.z * -wid;
					m_headVerts[9]  = pos1.x + line.x * -hei + perp.x * wid;
					m_headVerts[10] = pos1.y + line.y * -hei + perp.y * wid;
					m_headVerts[11] = pos1.z + line.z * -hei + perp.z * wid;
				}

				// tex-coords
				if( m_texCount < GetTexCoordCounMax() ) {
					if( m_texCoords != null ) {
						// Corner pairs 0, 2, 1 and 3, 1, 2 match the six vertices above, so each
						// dot shows the whole body region.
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
				} else {
					OEUtils.Log( "PathLine: m_texCount bigger than array!" );
				}
			
				headPos++;
				if( headPos >= GetPointCountMax() ) {
					headPos = 0;
				}
			}
			
			if( m_headGfxQuad != null ) {
				m_headGfxQuad.SetVerts( m_headVerts );
			}
			if( m_preHeadGfxQuad != null ) {
				m_preHeadGfxQuad.SetVerts( m_preHeadVerts );
				m_preHeadGfxQuad.SetTexCoords( m_bodyTexCoords );
			}
		}
		
		/// <summary>
		/// The 512 points at six vertices each give 3072 vertices, so m_verts holds 9216 floats and
		/// m_texCoords holds 6144, which is twelve per point.
		/// </summary>
		protected override int GetPointCountMax()
		{
			return 512;
		}

		protected override int GetVertCounMax()
		{
			return GetPointCountMax() * 6;
		}

		protected override int GetTexCoordCounMax()
		{
			return GetVertCounMax() * 2;
		}
		
		protected PSSGfxQuad m_preHeadGfxQuad;
		protected float[] m_preHeadVerts = new float[12];
	}
	
	
	/// <summary>
	/// One trail point, holding the segment from the previous point and the sideways direction used
	/// to offset vertices.
	/// </summary>
	public class CursorPoint
	{
		/// <summary>
		/// Zeroes every field in place rather than replacing the vectors.
		/// </summary>
		public void Init()
		{
			position.Set( 0.0f, 0.0f, 0.0f );
			positionFrom.Set( 0.0f, 0.0f, 0.0f );
			line.Set( 0.0f, 0.0f, 0.0f );
			perp.Set( 0.0f, 0.0f, 0.0f );
			lineDistSqr = 0.0f;
			lineAngle = 0.0f;
			alpha = 0.0f;
			spawnFireTime = 0.0f;
		}

		public OEVector3 position = new OEVector3();
		/// <summary>
		/// Position of the previous point once a segment exists; otherwise the point's own
		/// position.
		/// </summary>
		public OEVector3 positionFrom = new OEVector3();
		/// <summary>
		/// Vector from positionFrom to position; renderers normalise their copy before use.
		/// </summary>
		public OEVector3 line = new OEVector3();
		/// <summary>
		/// Sideways direction from up×segment, in the XY plane; it is zero for a repeated point.
		/// </summary>
		public OEVector3 perp = new OEVector3();
		
		public float lineDistSqr = 0.0f;
		public float lineAngle = 0.0f;
		public float alpha = 0.0f;		// Cursor alpha, active 1 - inactive 0, some alpha in between
		public float spawnFireTime = 0.0f;
	}
	
	/// <summary>
	/// Ring storage: the live points are the pointCount slots ending just before pointHead,
	/// wrapping past the array end.
	/// </summary>
	public class CursorPointList
	{
		public CursorPoint[] pointArray;
		public int pointHead;
		public int pointCount;
		
		public CursorPointList()
		{
			pointArray = null;
			pointHead = 0;
			pointCount = 0;
		}
		
		/// <summary>
		/// Only drops the array reference; PathLine.Create allocates a new one while it is null.
		/// </summary>
		public void Dispose()
		{
			if( pointArray != null ) {
				pointArray = null;
			}
		}
	}
}

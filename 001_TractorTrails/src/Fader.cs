/*
 * Draws a full-screen screen transition and steps it over time, in one of three shapes: a square
 * opening that shrinks around a point, or a wide black band with textured edges sliding across the
 * screen. The engine calls Update, which advances m_time between 0 and m_timeMax by the current
 * state and rebuilds the vertex grid, and then calls UIDraw, which turns that grid into quads.
 * Callers choose the shape with SetType and the timing with SetTimeMax or SetTime, and then call
 * FadeToOpaque or FadeToTransparent. Progress is pct = m_time / m_timeMax, where 0 leaves the
 * screen open and 1 covers it.
 */
namespace TractorTrails
{
	#region using directives
	using GarnoLio;
	#endregion using directives

	public class Fader : IExternalObject
	{
		/// <summary>
		/// Width of each textured strip on either side of the black band in the sliding types. It
		/// also sets how far off screen the band is parked at pct 0 and pct 1.
		/// </summary>
		public const float		SIDE_WIDTH			= 128;



		#region class vars
		protected FaderState								m_state;
		protected FaderType									m_type;

		protected float										m_width;
		protected float										m_height;
		/// <summary>
		/// Stays within 0..m_timeMax while fading, in the same units as the TElapse passed to
		/// Update. Fades resume from the current value.
		/// </summary>
		protected float										m_time;
		protected float										m_timeMax;

		protected float										m_alpha;

		/// <summary>
		/// Counts the Update calls held back after FadeToTransparent. It is reset there.
		/// </summary>
		protected int										m_updateCounter;

		/// <summary>
		/// The first index is the column (x) and the second is the row (y). Only the 4x4 corner
		/// lattice [0..3,0..3] is read or written, which gives 3x3 cells for the circle or 3x1 for
		/// the sides.
		/// </summary>
		protected OEVector2[,] 								m_verts = new OEVector2[5,5];

		protected OEVector2									m_circlePosition = new OEVector2();
		#endregion class vars



		private PSSGfxSimpleQuad							m_pGfxSimpleQuad = new PSSGfxSimpleQuad();
		private PSSGfxQuad									m_pGfxQuad = new PSSGfxQuad();
		/// <summary>
		/// Passed to every quad draw and converted to a Matrix4 on each call.
		/// </summary>
		private OEMatrix43									m_mat = new OEMatrix43(true);



		#region class methods
		public Fader()
		{
			// get game engine ref
			OEConfig pEngineSettings = MelbeTor.Config;

			// Once registered, the engine drives Update and UIDraw (UI layer 14) until Dispose
			// deregisters the object.
			MelbeTor.Engine.RegisterExternalUpdateObject(this);
			MelbeTor.Engine.RegisterExternalDrawUIObject(this, 14);

			m_state = FaderState.None;
			m_type = FaderType.Normal;

			m_width = pEngineSettings.screenWidth;
			m_height = pEngineSettings.screenHeight;
			m_time = 0.0f;
			m_timeMax = 2.0f;

			m_alpha = 0.0f;

			m_updateCounter = 0;

			// init verts
			for( int i = 0; i < 4; i++ )
			{
				for( int j = 0; j < 4; j++ )
				{
					m_verts[i,j].Set( 0, 0 );
				}
			}

			// circle center point
			m_circlePosition.Set( pEngineSettings.screenWidth*0.5f, pEngineSettings.screenHeight*0.5f );
		}

		public virtual void Dispose()
		{
			if( m_pGfxSimpleQuad != null )
			{
				m_pGfxSimpleQuad.Dispose();
				m_pGfxSimpleQuad = null;
			}

			if( m_pGfxQuad != null )
			{
				m_pGfxQuad.Dispose();
				m_pGfxQuad = null;
			}

			// deregister
			MelbeTor.Engine.DeRegisterExternalUpdateObject( this );
			MelbeTor.Engine.DeRegisterExternalDrawUIObject( this );
		}



		public override void Update( float TElapse )
		{
			// Set only while a fade is running, including the frame where the fade finishes, so
			// the grid also records the clamped end value.
			bool bUpdateVerts = false;

			// are we fading and updating?
			if( m_state == FaderState.ToOpaque )
			{
				m_time += TElapse;
				if( m_time >= m_timeMax )
				{
					m_time = m_timeMax;
					m_state = FaderState.Opaque;
				}

				bUpdateVerts = true;
			}
			else if( m_state == FaderState.ToTransparent )
			{
				// delay our update by a couple of frames
				if( m_updateCounter >= 2 )
				{
					// Because the counter is reset to 0, the first two calls after
					// FadeToTransparent only increment it, and time begins dropping on the third
					// call.
					m_time -= TElapse;
					if( m_time <= 0.0f )
					{
						m_time = 0.0f;
						m_state = FaderState.Transparent;
					}
				}
				else
				{
					m_updateCounter++;
				}

				bUpdateVerts = true;
			}

			// Alpha is recomputed every frame, whether or not a fade is running. When m_timeMax <=
			// 0 it keeps its last value.
			if( m_type == FaderType.Normal )
			{
				if( m_timeMax > 0 )
				{
					m_alpha = m_time / m_timeMax;
				}
			}
			else if( m_type == FaderType.Circle )
			{
				// only do this if the verts need to be updated
				if( bUpdateVerts == true )
				{
					OEConfig pEngineSettings = MelbeTor.Config;

					float pct = 0;
					if( m_timeMax > 0 )
					{
						pct = m_time / m_timeMax;
					}

					// Example with width 960: maxSize 1728. At pct 0.5 the opening is 864 wide,
					// and at pct 1 it shrinks to 0 so the black cells meet.
					float maxSize = pEngineSettings.screenWidth * 1.8f;

					SetCircleVerts( m_circlePosition.x, m_circlePosition.y, (1.0f-pct) * maxSize );
				}
			}
			else if( m_type == FaderType.SideFromRight )
			{
				if( bUpdateVerts == true )
				{
					OEConfig pEngineSettings = MelbeTor.Config;

					// xPos runs from screenWidth at pct 0 (band just past the right edge) to
					// -SIDE_WIDTH at pct 1. Example with width 960 at pct 0.5: -128 + 0.5*1088 =
					// 416.
					float pct = 0;
					if( m_timeMax > 0 )
					{
						pct = m_time / m_timeMax;
					}

					// center the left most part off screen plus it's width.
					// then slide over
					float xPos = -SIDE_WIDTH + (1.0f - pct) * (pEngineSettings.screenWidth + SIDE_WIDTH );
					float yPos = 0;

					SetSideVerts( xPos, yPos );
				}
			}
			else if( m_type == FaderType.SideFromLeft )
			{
				if( bUpdateVerts == true )
				{
					OEConfig pEngineSettings = MelbeTor.Config;

					// At pct 0, xPos is -SIDE_WIDTH - (screenWidth + SIDE_WIDTH), which puts the
					// whole band left of the screen. It slides right to the same end position,
					// -SIDE_WIDTH, at pct 1.
					float pct = 0;
					if( m_timeMax > 0 )
					{
						pct = m_time / m_timeMax;
					}

					// center the left most part off screen plus it's width.
					// then slide to the left
					float xPos = -SIDE_WIDTH + (1.0f - pct) * -(pEngineSettings.screenWidth + SIDE_WIDTH );
					float yPos = 0;

					SetSideVerts( xPos, yPos );
				}
			}
		}



		/// <summary>
		/// Reads only the grid that Update built. In the None state it still draws with the zeroed
		/// grid from the constructor, whose quads have no area.
		/// </summary>
		public override void UIDraw( int layer )
		{
			// nothing to draw while fully transparent
			if( m_state == FaderState.Transparent )
			{
				return;
			}

			OEColor4 c;

			c = new OEColor4();

			// normal fade
			if( m_type == FaderType.Normal )
			{
				return;
			}
			else if( m_type == FaderType.Circle )
			{
				// Walks the 3x3 cells. The centre cell spans the opening, and the eight cells
				// around it reach one screen width further out in each direction.
				for( int y = 0; y < 3; y++ )
				{
					for( int x = 0; x < 3; x++ )
					{
						// Packs the cell's corners as xyz with z = 0 in the order [a,b], [a+1,b],
						// [a,b+1], [a+1,b+1]. The shared buffer is refilled before each draw.
						Globals.g_verts[0] = m_verts[y,x].x;
						Globals.g_verts[1] = m_verts[y,x].y;
						Globals.g_verts[2] = 0;
						Globals.g_verts[3] = m_verts[y+1,x].x;
						Globals.g_verts[4] = m_verts[y+1,x].y;
						Globals.g_verts[5] = 0;
						Globals.g_verts[6] = m_verts[y,x+1].x;
						Globals.g_verts[7] = m_verts[y,x+1].y;
						Globals.g_verts[8] = 0;
						Globals.g_verts[9] = m_verts[y+1,x+1].x;
						Globals.g_verts[10] = m_verts[y+1,x+1].y;
						Globals.g_verts[11] = 0;

						// draw a solid in the center
						if( y == 1 && x == 1 )
						{
							// Only the centre cell is textured, with region 44 of texture 2. If
							// that texture is missing, the centre is left undrawn.
							DataTexture pTexture = Globals.g_pAsset.GetTexture( 2 );
							if( pTexture != null )
							{
								c = OEColor4.White();

								m_pGfxQuad.SetVerts( Globals.g_verts );

								pTexture.GetRegionCoords( 44, Globals.g_textureCoords );
								ApplyHalfTexel( pTexture, ref Globals.g_textureCoords );
								m_pGfxQuad.SetTexCoords( Globals.g_textureCoords );

								m_pGfxQuad.SetTexture( pTexture );
								m_pGfxQuad.SetMatrix( GarnoLio.PSSUtils.OEMatrix43toMatrix4( m_mat ) );
								m_pGfxQuad.SetColor( c );
								m_pGfxQuad.Draw();
							}
						}
						else
						{
							c = OEColor4.Black();

							m_pGfxSimpleQuad.SetVerts( Globals.g_verts );
							m_pGfxSimpleQuad.SetMatrix( GarnoLio.PSSUtils.OEMatrix43toMatrix4( m_mat ) );
							m_pGfxSimpleQuad.SetColor( c );
							m_pGfxSimpleQuad.Draw();
						}
					}
				}
			}
			else if( m_type == FaderType.SideFromLeft || m_type == FaderType.SideFromRight )
			{
				// Three columns, with corners ordered as in the circle case: a left strip textured
				// with region 45, a black body one screen wide, and a right strip textured with
				// region 46.
				for( int x = 0; x < 3; x++ )
				{
					Globals.g_verts[0] = m_verts[x,0].x;
					Globals.g_verts[1] = m_verts[x,0].y;
					Globals.g_verts[2] = 0;
					Globals.g_verts[3] = m_verts[x+1,0].x;
					Globals.g_verts[4] = m_verts[x+1,0].y;
					Globals.g_verts[5] = 0;
					Globals.g_verts[6] = m_verts[x,1].x;
					Globals.g_verts[7] = m_verts[x,1].y;
					Globals.g_verts[8] = 0;
					Globals.g_verts[9] = m_verts[x+1,1].x;
					Globals.g_verts[10] = m_verts[x+1,1].y;
					Globals.g_verts[11] = 0;

					if( x == 0 )
					{
						DataTexture pTexture1 = Globals.g_pAsset.GetTexture( 2 );
						if( pTexture1 != null )
						{
							c = OEColor4.White();

							m_pGfxQuad.SetVerts( Globals.g_verts );

							pTexture1.GetRegionCoords( 45, Globals.g_textureCoords );
							ApplyHalfTexel( pTexture1, ref Globals.g_textureCoords );
							m_pGfxQuad.SetTexCoords( Globals.g_textureCoords );

							m_pGfxQuad.SetTexture( pTexture1 );
							m_pGfxQuad.SetMatrix( GarnoLio.PSSUtils.OEMatrix43toMatrix4( m_mat ) );
							m_pGfxQuad.SetColor( c );
							m_pGfxQuad.Draw();
						}
					}
					else if( x == 1 )
					{
						c = OEColor4.Black();

						m_pGfxSimpleQuad.SetVerts( Globals.g_verts );
						m_pGfxSimpleQuad.SetMatrix( GarnoLio.PSSUtils.OEMatrix43toMatrix4( m_mat ) );
						m_pGfxSimpleQuad.SetColor( c );
						m_pGfxSimpleQuad.Draw();
					}
					else if( x == 2 )
					{
						DataTexture pTexture2 = Globals.g_pAsset.GetTexture( 2 );
						if( pTexture2 != null )
						{
							c = OEColor4.White();

							m_pGfxQuad.SetVerts( Globals.g_verts );

							pTexture2.GetRegionCoords( 46, Globals.g_textureCoords );
							ApplyHalfTexel( pTexture2, ref Globals.g_textureCoords );
							m_pGfxQuad.SetTexCoords( Globals.g_textureCoords );

							m_pGfxQuad.SetTexture( pTexture2 );
							m_pGfxQuad.SetMatrix( GarnoLio.PSSUtils.OEMatrix43toMatrix4( m_mat ) );
							m_pGfxQuad.SetColor( c );
							m_pGfxQuad.Draw();
						}
					}
				}
			}
		}



		public void SetType( FaderType type )
		{
			m_type = type;
		}

		/// <summary>
		/// Changing the maximum mid-fade changes pct at once. m_time is clamped to the new maximum
		/// only when a ToOpaque step reaches it.
		/// </summary>
		public void SetTimeMax( float timeMax )
		{
			m_timeMax = timeMax;
		}

		/// <summary>
		/// Lets a caller start a fade from any point, such as m_timeMax before FadeToTransparent.
		/// </summary>
		public void SetTime( float time )
		{
			m_time = time;
		}

		public void SetCirclePosition( float x, float y )
		{
			m_circlePosition.Set( x, y );
		}



		/// <summary>
		/// Time grows from its current value until it reaches m_timeMax, and the state then becomes
		/// Opaque.
		/// </summary>
		public void FadeToOpaque()
		{
			m_state = FaderState.ToOpaque;
		}

		/// <summary>
		/// Resetting the counter restarts the two-update hold for every fade-out.
		/// </summary>
		public void FadeToTransparent()
		{
			m_state = FaderState.ToTransparent;
			m_updateCounter = 0;
		}



		public bool IsFading()
		{
			if( m_state == FaderState.ToOpaque || m_state == FaderState.ToTransparent )
			{
				return true;
			}

			return false;
		}

		public bool IsFadingToOpaque()
		{
			if( m_state == FaderState.ToOpaque )
			{
				return true;
			}

			return false;
		}

		public bool IsFadingToTransparent()
		{
			if( m_state == FaderState.ToTransparent )
			{
				return true;
			}

			return false;
		}

		public bool IsOpaque()
		{
			if( m_state == FaderState.Opaque )
			{
				return true;
			}

			return false;
		}

		public bool IsTransparent()
		{
			if( m_state == FaderState.Transparent )
			{
				return true;
			}

			return false;
		}
		#endregion class methods



		#region utility methods
		protected void SetCircleVerts( float x, float y, float size )
		{
			// get game engine ref
			OEConfig pConfig = MelbeTor.Config;

			// Example with centre (480,272) and size 864: the opening spans x 48..912 and y
			// -160..704.
			float halfSize = size*0.5f;

			float width = pConfig.screenWidth;

			// place inner verts around the center point
			m_verts[1,1].x = x - halfSize; m_verts[1,1].y = y - halfSize;
			m_verts[2,1].x = x + halfSize; m_verts[2,1].y = y - halfSize;
			m_verts[1,2].x = x - halfSize; m_verts[1,2].y = y + halfSize;
			m_verts[2,2].x = x + halfSize; m_verts[2,2].y = y + halfSize;

			// set outer verts based on inner verts
			m_verts[0,0].x = m_verts[1,1].x - width;		m_verts[0,0].y = m_verts[1,1].y - width;
			// Every outer vertex is offset from an inner corner by the screen width. This keeps
			// the black ring covering the screen even when the opening has shrunk to zero size.
			m_verts[1,0].x = m_verts[1,1].x;				m_verts[1,0].y = m_verts[1,1].y - width;

			m_verts[2,0].x = m_verts[2,1].x;				m_verts[2,0].y = m_verts[2,1].y - width;
			m_verts[3,0].x = m_verts[2,1].x + width;		m_verts[3,0].y = m_verts[2,1].y - width;

			m_verts[0,1].x = m_verts[1,1].x - width;		m_verts[0,1].y = m_verts[1,1].y;
			m_verts[0,2].x = m_verts[1,2].x - width;		m_verts[0,2].y = m_verts[1,2].y;

			m_verts[3,1].x = m_verts[2,1].x + width;		m_verts[3,1].y = m_verts[2,1].y;
			m_verts[3,2].x = m_verts[2,2].x + width;		m_verts[3,2].y = m_verts[2,2].y;

			m_verts[0,3].x = m_verts[1,2].x - width;		m_verts[0,3].y = m_verts[1,2].y + width;
			m_verts[1,3].x = m_verts[1,2].x;				m_verts[1,3].y = m_verts[1,2].y + width;

			m_verts[2,3].x = m_verts[2,2].x;				m_verts[2,3].y = m_verts[2,2].y + width;
			m_verts[3,3].x = m_verts[2,2].x + width;		m_verts[3,3].y = m_verts[2,2].y + width;
		}



		/// <summary>
		/// Lays out four vertex columns from x: x, x+SIDE_WIDTH, x+SIDE_WIDTH+screenWidth, and
		/// x+2*SIDE_WIDTH+screenWidth. Each has a top row at y and a bottom row at y+screenHeight.
		/// </summary>
		protected void SetSideVerts( float x, float y )
		{
			// get game engine ref
			OEConfig pConfig = MelbeTor.Config;

			float width = SIDE_WIDTH;

			// create two verts of width side and 1 vert of width screenwidth
			// draw dark color in middle
			m_verts[0,0].x = x;				m_verts[0,0].y = y;
			m_verts[1,0].x = x + width;		m_verts[1,0].y = y;
			m_verts[0,1].x = x;				m_verts[0,1].y = y + pConfig.screenHeight;
			m_verts[1,1].x = x + width;		m_verts[1,1].y = y + pConfig.screenHeight;

			m_verts[1,0].x = m_verts[1,0].x;				m_verts[1,0].y = m_verts[1,0].y;
			// The body column is placed from the inner edge of the left strip, so it starts
			// exactly where the strip ends.
			m_verts[2,0].x = m_verts[1,0].x + pConfig.screenWidth;		m_verts[2,0].y = m_verts[1,0].y;
			m_verts[1,1].x = m_verts[1,0].x;				m_verts[1,1].y = m_verts[1,0].y + pConfig.screenHeight;
			m_verts[2,1].x = m_verts[1,0].x + pConfig.screenWidth;		m_verts[2,1].y = m_verts[1,0].y + pConfig.screenHeight;

			m_verts[2,0].x = m_verts[2,0].x;				m_verts[2,0].y = m_verts[2,0].y;
			// The right strip starts where the body ends.
			m_verts[3,0].x = m_verts[2,0].x + width;		m_verts[3,0].y = m_verts[2,0].y;
			m_verts[2,1].x = m_verts[2,0].x;				m_verts[2,1].y = m_verts[2,0].y + pConfig.screenHeight;
			m_verts[3,1].x = m_verts[2,0].x + width;		m_verts[3,1].y = m_verts[2,0].y + pConfig.screenHeight;
		}



		// shifts the coords inward by half a texel
		// to avoid jagged edges on the fade tiles
		protected void ApplyHalfTexel( DataTexture pTexture, ref float[] pTexCoords )
		{
			// Must run after GetRegionCoords fills the four (u,v) pairs and before SetTexCoords
			// uploads them. A texture width or height of zero would produce infinite offsets.
			float halfTU = 0;
			float halfTV = 0;

			// Example: a 256-texel width with maxU 1 gives 0.5/256 ≈ 0.00195.
			halfTU = 0.5f / pTexture.GetWidth() * pTexture.GetMaxU();
			halfTV = 0.5f / pTexture.GetHeight() * pTexture.GetMaxU();

			// The u of pairs 0 and 2 moves up and the u of pairs 1 and 3 moves down. The v of
			// pairs 0 and 1 moves down and the v of pairs 2 and 3 moves up.
			pTexCoords[0] += halfTU;
			pTexCoords[1] -= halfTV;

			pTexCoords[2] -= halfTU;
			pTexCoords[3] -= halfTV;

			pTexCoords[4] += halfTU;
			pTexCoords[5] += halfTV;

			pTexCoords[6] -= halfTU;
			pTexCoords[7] += halfTV;
		}
		#endregion utility methods
	}
}

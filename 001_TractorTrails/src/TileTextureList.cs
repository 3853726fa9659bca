/*
 * Keeps up to 16 named textures between loads. A load cycle goes: ResetForLoad clears the need
 * flags, LoadTexture reuses a cached texture or loads a new one into a free slot, and
 * DestroyUnneededTextures releases any slot that was not asked for again. Update then applies auto
 * regions to newly loaded textures one frame later, counting down m_texturesToLoadCount.
 */
using GarnoLio;

namespace TractorTrails
{
	public class TileTextureList
	{
		public const 	int 				MAX_TEXTURES = 16;
		protected		DataTexture[] 		m_pTileTexture = new DataTexture[MAX_TEXTURES];
		protected		string[] 			m_textureName = new string[MAX_TEXTURES];
		/// <summary>
		/// True for slots that LoadTexture has asked for since the last ResetForLoad.
		/// </summary>
		protected		bool[] 				m_needTexture = new bool[MAX_TEXTURES];
		protected		int[] 				m_regCountX = new int[MAX_TEXTURES];
		protected		int[] 				m_regCountY = new int[MAX_TEXTURES];
		/// <summary>
		/// Slots that still need SetAutoRegions applied in Update.
		/// </summary>
		protected		bool[] 				m_setAutoRegion = new bool[MAX_TEXTURES];
		protected		int					m_texturesToLoadCount;

		public TileTextureList()
		{
			for ( int i = 0; i < MAX_TEXTURES; i++ )
			{
				m_pTileTexture[ i ] = null;
				m_textureName[ i ] = string.Format( "" );
				m_needTexture[ i ] = false;
				m_regCountX[ i ] = 0;
				m_regCountY[ i ] = 0;
				m_setAutoRegion[ i ] = false;
			}
			
			m_texturesToLoadCount = 0;
		}
		
		public virtual void Dispose()
		{
			DestroyAllTextures();
		}
		
		public void ResetForLoad()
		{
			// Loaded textures are kept. Only the need and region flags are cleared.
			for ( int i = 0; i < MAX_TEXTURES; i++ )
			{
				m_needTexture[ i ] = false;
				m_setAutoRegion[ i ] = false;
			}
			
			m_texturesToLoadCount = 0;
		}
		
		public DataTexture LoadTexture( string pName, string pExt, int regCountX, int regCountY )
		{
			int it;
			for ( it = 0; it < MAX_TEXTURES; it++ )
			{
				// Names are compared with a case-sensitive, culture-sensitive comparison. A reused
				// texture keeps its earlier region counts.
				if ( m_pTileTexture[ it ] != null  &&  string.Compare( m_textureName[ it ], pName ) == 0 )
				{
					m_needTexture[ it ] = true;
					return m_pTileTexture[ it ];
				}
			}
			
			int index = -1;
			for ( int i = 0; i < MAX_TEXTURES; i++ )
			{
				if ( m_pTileTexture[ i ] == null )
				{
					index = i; 
					break;
				}
			}
			
			if ( index > -1 )
			{
				OEConfig config = MelbeTor.Config;
				
				string name = new string( new char[ 64 ] );
				// For example, "grass" becomes "grass@2x".
				name = string.Format( "{0}@2x", pName );
				try
				{
					m_pTileTexture[ index ] = MelbeTor.Engine.DataLoadTexture( name, pExt );					
				}
				catch
				{
					// If loading fails, the slot stays null while the name and flags are still
					// recorded. The count is not raised and null is returned.
					Utils.GCCollect();
					OEUtils.Log( "Failed to load!" );
				}
				
				m_regCountX[ index ] = regCountX;
				m_regCountY[ index ] = regCountY;
				m_setAutoRegion[ index ] = true;
				m_textureName[ index ] = string.Format( "{0}", pName );
				m_needTexture[ index ] = true;
				if ( m_pTileTexture[ index ] != null ) m_texturesToLoadCount++;
				
				return m_pTileTexture[ index ];
			}
			
			// Null is returned when all 16 slots hold textures.
			return null;
		}

		public void DestroyAllTextures()
		{
			// Releases every texture, whether needed or not, and clears its name and need flag.
			for ( int i =0 ; i < MAX_TEXTURES ; i++ )
			{
				if ( m_pTileTexture[ i ] != null )
				{
					OEUtils.Log( "Nulling texture: " + m_textureName[ i ] );
					MelbeTor.Engine.DataReleaseObject( m_pTileTexture[ i ] );
					m_pTileTexture[ i ] = null;
				}
				
				m_textureName[ i ] = string.Format( "" );
				m_needTexture[ i ] = false;
			}
			
			Utils.GCCollect();
		}
		
		public void DestroyUnneededTextures()
		{
			for ( int i =0 ; i < MAX_TEXTURES ; i++ )
			{
				if ( m_pTileTexture[ i ] != null && m_needTexture[ i ] == false )
				{
					OEUtils.Log( "Nulling texture: " + m_textureName[ i ] );
					MelbeTor.Engine.DataReleaseObject( m_pTileTexture[ i ] );
					m_pTileTexture[ i ] = null;
					m_textureName[ i ] = string.Format( "" );
				}
			}
			
			Utils.GCCollect();
		}
		
		public DataTexture GetTexture( int index )
		{
			if ( index < 0 || index >= MAX_TEXTURES ) return null;
			return m_pTileTexture[ index ];
		}
		
		public void Update( float TElapse ) 
		{
			// Region setup happens only when both counts are positive. Either way the slot's flag
			// is cleared and the count drops by one. For example, counts of 4 and 0 are marked
			// done without any regions being set.
			if ( m_texturesToLoadCount > 0 )
			{
				for ( int i = 0; i < MAX_TEXTURES; i++ )
				{
					if ( m_setAutoRegion[ i ] == true )
					{
						if ( m_pTileTexture[ i ] != null )
						{
							if ( m_regCountX[ i ] > 0 && m_regCountY[ i ] > 0 )
							{
								m_pTileTexture[ i ].SetAutoRegions( m_regCountX[ i ], m_regCountY[ i ] );
							}
							m_setAutoRegion[ i ] = false;
							m_texturesToLoadCount--;
						}
					}
				}
			}
		}
		
		public int GetTexturesToLoadCount()
		{
			return m_texturesToLoadCount;
		}		
	}
}

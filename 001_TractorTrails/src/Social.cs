/*
 * Defines the achievement table, per-achievement progress records, leaderboard descriptors, and a
 * base Social class that holds achievement state and gives platform subclasses virtual hooks.
 * SocialDefines builds 33 AchievementInfo entries, each with a type equal to its array position. A
 * caller registers that array with SetAchievementInfoList before using Social's lookups or XML
 * methods. Until then, GetAchievementInfo returns null and both SaveToXML and LoadFromXML return
 * without doing anything. UnlockAchievement records the unlock in m_achData, which is indexed by
 * type, then shows a notification and calls OnAchievementUnlocked. SaveToXML and LoadFromXML carry
 * the unlocked flag and percentage between sessions, keyed by typeName.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Environment;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

namespace TractorTrails
{
    /// <summary>
    /// Builds the fixed table of achievement descriptors that is handed to
    /// Social.SetAchievementInfoList together with a count.
    /// </summary>
    public class SocialDefines
    {		
        /// <summary>
        /// The length 33 matches the number of entries the constructor fills. Adding an entry
        /// without growing the array throws IndexOutOfRangeException at the new list[i] assignment.
        /// </summary>
        public AchievementInfo[] list = new AchievementInfo[33]; 
        
        /// <summary>
        /// Each block fills list[i] and then increments i, so every entry's type equals its
        /// position. GetAchievementInfo and SaveToXML depend on that, because they index the list
        /// by type or pair list position with m_achData by index.
        /// </summary>
        public SocialDefines()    // Here list items 
        {
            // The running index i is also each entry's type value. Inserting a block in the middle
            // shifts the positions of every later entry, so their type values must be renumbered
            // to stay equal to position.
            int i = 0;
            list[i]       = new AchievementInfo();
            list[i].type  = 0;
            // LoadFromXML finds saved progress by matching this string exactly. Renaming a
            // typeName makes existing saves for that achievement be skipped on load.
            list[i].typeName = "AchievementTypeBuyItem";
            list[i].name  = "Gone Shopping";

            list[i].description = "Purchase an item from the shop.";
            list[i].score = 10;
            // UnlockAchievement passes iconRegion to MessageScreen.AddNotify as the notification
            // icon. Every entry here uses 59, so all unlock notifications show the same icon.
            list[i].iconRegion = 59;
            list[i].ID  = "1411882";
            ++i;
            
            list[i]         = new AchievementInfo();
            list[i].type    = 1;
            list[i].typeName = "AchievementTypeBuyAllItems";
            list[i].name    = "Shopaholic";

            list[i].description = "Purchase all items at least once.";
            list[i].score = 30;
            list[i].iconRegion = 59;
            list[i].ID  = "1591812";
            ++i;
            
            list[i]         = new AchievementInfo();
            list[i].type    = 2;
            list[i].typeName = "AchievementTypeCollectCorn";
            list[i].name    = "Corn Collector";

            list[i].description = "Pick up a total of 2000 corn.";
            list[i].score = 30;
            list[i].iconRegion = 59;
            list[i].ID  = "1591822";
            ++i;
            
            list[i]         = new AchievementInfo();
            list[i].type    = 3;
            list[i].typeName = "AchievementTypePlantTrees";
            list[i].name    = "Keep On Poppin'";

            list[i].description = "Plant 15000 trees.";
            list[i].score = 30;
            list[i].iconRegion = 59;
            list[i].ID  = "1591882";
            ++i;
            
            list[i]         = new AchievementInfo();
            list[i].type    = 4;
            list[i].typeName = "AchievementTypeCollectLevelCorn";
            list[i].name    = "Good Harvest";

            list[i].description = "Collect 60 corn in a single level.";
            list[i].score = 30;
            list[i].iconRegion = 59;
            list[i].ID  = "1591832";
            ++i;
            
            list[i]         = new AchievementInfo();
            list[i].type    = 5;
            list[i].typeName = "AchievementTypeBeAScarecrow";
            list[i].name    = "Shoo! Shoo!";

            list[i].description = "Startle 1500 birds.";
            list[i].score = 20;
            list[i].iconRegion = 59;
            list[i].ID  = "1591872";
            ++i;
            
            list[i]         = new AchievementInfo();
            list[i].type    = 6;
            list[i].typeName = "AchievementTypeQueueUp";
            list[i].name    = "Queue Up";

            list[i].description = "Drive 25 times over rafts without stopping.";
            list[i].score = 10;
            list[i].iconRegion = 59;
            list[i].ID  = "1591842";
            ++i;
            
            list[i]         = new AchievementInfo();
            list[i].type    = 7;
            list[i].typeName = "AchievementTypeKillScarecrow";
            list[i].name    = "Hit'em Twice";

            list[i].description = "Hit the same scarecrow twice without stopping.";
            list[i].score = 10;
            list[i].iconRegion = 59;
            list[i].ID  = "1591852";
            ++i;
            
            list[i]         = new AchievementInfo();
            list[i].type    = 8;
            list[i].typeName = "AchievementTypeMultiScarecrow";
            list[i].name    = "Backbreaker";

            list[i].description = "Hit 7 different scarecrows without stopping.";
            list[i].score = 20;
            list[i].iconRegion = 59;
            list[i].ID  = "1591862";
            ++i;
            
            list[i]         = new AchievementInfo();
            list[i].type    = 9;
            list[i].typeName = "AchievementTypeSpeedRun01_26";
            list[i].name    = "Speed Run 1-26";

            list[i].description = "Complete level 1-26 with all trees under 11s.";
            list[i].score = 20;
            list[i].iconRegion = 59;
            list[i].ID  = "1538282";
            ++i;
            
            list[i]         = new AchievementInfo();
            list[i].type    = 10;
            list[i].typeName = "AchievementTypeSpeedRun02_26";
            list[i].name    = "Speed Run 2-26";

            list[i].description = "Complete level 2-26 with all trees under 20s.";
            list[i].score = 20;
            list[i].iconRegion = 59;
            list[i].ID  = "1538292";
            ++i;
            
            list[i]         = new AchievementInfo();
            list[i].type    = 11;
            list[i].typeName = "AchievementTypeSpeedRun03_26";
            list[i].name    = "Speed Run 3-26";

            list[i].description = "Complete level 3-26 with all trees under 27s.";
            list[i].score = 20;
            list[i].iconRegion = 59;
            list[i].ID  = "1538302";
            ++i;
            
            list[i]         = new AchievementInfo();
            list[i].type    = 12;
            list[i].typeName = "AchievementTypeSpeedRun04_26";
            list[i].name    = "Speed Run 4-26";

            list[i].description = "Complete level 4-26 with all trees under 17s.";
            list[i].score = 20;
            list[i].iconRegion = 59;
            list[i].ID  = "1538312";
            ++i;
            
            list[i]         = new AchievementInfo();
            list[i].type    = 13;
            list[i].typeName = "AchievementTypeSpeedRun05_26";
            list[i].name    = "Speed Run 5-26";

            list[i].description = "Complete level 5-26 with all trees under 24s.";
            list[i].score = 20;
            list[i].iconRegion = 59;
            list[i].ID  = "1538322";
            ++i;
            
            list[i]         = new AchievementInfo();
            list[i].type    = 14;
            list[i].typeName = "AchievementTypeSuperPlanter1";
            list[i].name    = "Super Planter 1";

            list[i].description = "Plant 10 trees in a row without stopping.";
            list[i].score = 10;
            list[i].iconRegion = 59;
            list[i].ID  = "1538332";
            ++i;
            
            list[i]         = new AchievementInfo();
            list[i].type    = 15;
            list[i].typeName = "AchievementTypeSuperPlanter2";
            list[i].name    = "Super Planter 2";

            list[i].description = "Plant 50 trees in a row without stopping.";
            list[i].score = 20;
            list[i].iconRegion = 59;
            list[i].ID  = "1538342";
            ++i;
            
            list[i]         = new AchievementInfo();
            list[i].type    = 16;
            list[i].typeName = "AchievementTypeSuperPlanter3";
            list[i].name    = "Super Planter 3";

            list[i].description = "Plant 100 trees in a row without stopping.";
            list[i].score = 30;
            list[i].iconRegion = 59;
            list[i].ID  = "1538352";
            ++i;
            
            list[i]         = new AchievementInfo();
            list[i].type    = 17;
            list[i].typeName = "AchievementTypeSuperPlanter4";
            list[i].name    = "Super Planter 4";

            list[i].description = "Plant 175 trees in a row without stopping.";
            list[i].score = 40;
            list[i].iconRegion = 59;
            list[i].ID  = "1564762";
            ++i;
            
            list[i]         = new AchievementInfo();
            list[i].type    = 18;
            list[i].typeName = "AchievementTypeSecretNest01";
            list[i].name    = "Secret Nest In Pack 1";

            list[i].description = "Find the secret nest in 'Fielding Good'.";
            list[i].score = 20;
            list[i].iconRegion = 59;
            list[i].ID  = "1591892";
            ++i;
            
            list[i]         = new AchievementInfo();
            list[i].type    = 19;
            list[i].typeName = "AchievementTypeSecretNest02";
            list[i].name    = "Secret Nest In Pack 2";

            list[i].description = "Find the secret nest in 'Don't Bank On It'.";
            list[i].score = 20;
            list[i].iconRegion = 59;
            list[i].ID  = "1591902";
            ++i;
            
            list[i]         = new AchievementInfo();
            list[i].type    = 20;
            list[i].typeName = "AchievementTypeSecretNest03";
            list[i].name    = "Secret Nest In Pack 3";

            list[i].description = "Find the secret nest in 'It's Snow Joke'.";
            list[i].score = 20;
            list[i].iconRegion = 59;
            list[i].ID  = "1591912";
            ++i;
            
            list[i]         = new AchievementInfo();
            list[i].type    = 21;
            list[i].typeName = "AchievementTypeSecretNest04";
            list[i].name    = "Secret Nest In Pack 4";

            list[i].description = "Find the secret nest in 'Stuck In A Maize'.";
            list[i].score = 20;
            list[i].iconRegion = 59;
            list[i].ID  = "1591922";
            ++i;
            
            list[i]         = new AchievementInfo();
            list[i].type    = 22;
            list[i].typeName = "AchievementTypeSecretNest05";
            list[i].name    = "Secret Nest In Pack 5";

            list[i].description = "Find the secret nest in 'Grazy Old Coot'.";
            list[i].score = 20;
            list[i].iconRegion = 59;
            list[i].ID  = "1591932";
            ++i;
            
            list[i]         = new AchievementInfo();
            list[i].type    = 23;
            list[i].typeName = "AchievementTypeUnlock01";
            list[i].name    = "Pack 1 Unlocked!";

            list[i].description = "Unlock all levels in 'Fielding Good'.";
            list[i].score = 10;
            list[i].iconRegion = 59;
            list[i].ID  = "1538232";
            ++i;
            
            list[i]         = new AchievementInfo();
            list[i].type    = 24;
            list[i].typeName = "AchievementTypeUnlock02";
            list[i].name    = "Pack 2 Unlocked!";

            list[i].description = "Unlock all levels in 'Don't Bank On It'.";
            list[i].score = 10;
            list[i].iconRegion = 59;
            list[i].ID  = "1538242";
            ++i;
            
            list[i]         = new AchievementInfo();
            list[i].type    = 25;
            list[i].typeName = "AchievementTypeUnlock03";
            list[i].name    = "Pack 3 Unlocked!";

            list[i].description = "Unlock all levels in 'It's Snow Joke'.";
            list[i].score = 10;
            list[i].iconRegion = 59;
            list[i].ID  = "1538252";
            ++i;
            
            list[i]         = new AchievementInfo();
            list[i].type    = 26;
            list[i].typeName = "AchievementTypeUnlock04";
            list[i].name    = "Pack 4 Unlocked!";

            list[i].description = "Unlock all levels in 'Stuck In A Maize'.";
            list[i].score = 10;
            list[i].iconRegion = 59;
            list[i].ID  = "1538262";
            ++i;
            
            list[i]         = new AchievementInfo();
            list[i].type    = 27;
            list[i].typeName = "AchievementTypeUnlock05";
            list[i].name    = "Pack 5 Unlocked!";

            list[i].description = "Unlock all levels in 'Grazy Old Coot'.";
            list[i].score = 10;
            list[i].iconRegion = 59;
            list[i].ID  = "1538272";
            ++i;
            
            list[i]         = new AchievementInfo();
            list[i].type    = 28;
            list[i].typeName = "AchievementTypePerfect01";
            list[i].name    = "Pack 1 Perfect!";

            list[i].description = "Collect all stars in 'Fielding Good'.";
            list[i].score = 30;
            list[i].iconRegion = 59;
            list[i].ID  = "1605222";
            ++i;
            
            list[i]         = new AchievementInfo();
            list[i].type    = 29;
            list[i].typeName = "AchievementTypePerfect02";
            list[i].name    = "Pack 2 Perfect!";

            list[i].description = "Collect all stars in 'Don't Bank On It'.";
            list[i].score = 30;
            list[i].iconRegion = 59;
            list[i].ID  = "1605232";
            ++i;
            
            list[i]         = new AchievementInfo();
            list[i].type    = 30;
            list[i].typeName = "AchievementTypePerfect03";
            list[i].name    = "Pack 3 Perfect!";

            list[i].description = "Collect all stars in 'It's Snow Joke'.";
            list[i].score = 30;
            list[i].iconRegion = 59;
            list[i].ID  = "1605242";
            ++i;
            
            list[i]         = new AchievementInfo();
            list[i].type    = 31;
            list[i].typeName = "AchievementTypePerfect04";
            list[i].name    = "Pack 4 Perfect!";

            list[i].description = "Collect all stars in 'Stuck In A Maize'.";
            list[i].score = 30;
            list[i].iconRegion = 59;
            list[i].ID  = "1605252";
            ++i;
            
            list[i]         = new AchievementInfo();
            list[i].type    = 32;
            list[i].typeName = "AchievementTypePerfect05";
            list[i].name    = "Pack 5 Perfect!";

            list[i].description = "Collect all stars in 'Grazy Old Coot'.";
            list[i].score = 30;
            list[i].iconRegion = 59;
            list[i].ID  = "1605262";
            // After this increment i is 33, equal to the array length. That is the count to pass
            // to SetAchievementInfoList so that its loops stay inside the array.
            ++i;
        }
    }				

    /////////////////////////////////////////////////////////////////////////////////////

    public class AchievementInfo
    {
        public int type;
        /// <summary>
        /// The initializer is a string of 32 null characters, not an empty string. SocialDefines
        /// replaces it for every entry it builds.
        /// </summary>
        public string typeName = new string(new char[32]);
        public int score; 
        public string name	 = new string(new char[32]);
        public string description = new string(new char[128]);
        public int iconRegion;
        public string ID	= new string(new char[32]);
    }			  

    /// <summary>
    /// Holds the mutable progress for one achievement type. Social keeps one instance per possible
    /// type, up to MAX_ACHIEVEMENTS.
    /// </summary>
    public class AchievementData
    {
        public bool unlocked;
        /// <summary>
        /// The percentage starts at 0 and is set to 1.0 by UnlockAchievement. LoadFromXML can
        /// overwrite it with any parsed float.
        /// </summary>
        public float percentage;
        
        /// <summary>
        /// Resets the record to locked with 0 progress. It is called from the Social constructor
        /// and from InitData.
        /// </summary>
        public void Init()
        {
            unlocked	  = false;
            percentage		  = 0.0f;
        }
    }


	/// <summary>
	/// Leaderboard descriptor. GetLeaderboardInfo looks these up by type within the registered
	/// list.
	/// </summary>
	public class LeaderboardInfo
	{
	    public int	type;
	    public string	typeName = new string(new char[32]);
	    public string	name	 = new string(new char[32]);
	    public string	ID	= new string(new char[32]);
	}

	public class LeaderboardData
	{
	    /// <summary>
	    /// The score is stored as a long, while SubmitScore takes a ulong.
	    /// </summary>
	    public long	score;
		
        public void	Init()
        {
            score		  = 0;
        }
	}
	
	/// <summary>
	/// Base social service with no platform back end. It keeps achievement state in memory and
	/// leaves scores, user identity and sync to subclasses through virtual methods.
	/// </summary>
	public class Social
	{
        public class Constants
        {
	        /// <summary>
	        /// This is the capacity of m_achData and the exclusive upper bound for every
	        /// achievementType argument. The 33 types defined in SocialDefines fit within it.
	        /// </summary>
	        public const int    MAX_ACHIEVEMENTS = 64;
	        /// <summary>
	        /// Upper bound for leaderboard type arguments in GetLeaderboardInfo.
	        /// </summary>
	        public const int	MAX_LEADERBOARDS = 4;
        } 
	 
	    protected AchievementInfo[]	m_pAchInfoList;       // Information of all Achievements(Achievements)
	    /// <summary>
	    /// The number of entries in m_pAchInfoList that the loops read. It can be less than the
	    /// array length, but it must never exceed it.
	    /// </summary>
	    protected int			m_achInfoCount = 0;
	    protected LeaderboardInfo[]	m_pLeaderboardInfoList;   // Information of all leaderboards
	    protected int			m_leaderboardInfoCount = 0;
        /// <summary>
        /// Indexed by achievement type, not by list position. All 64 slots exist whether or not a
        /// type is defined.
        /// </summary>
        protected AchievementData[] m_achData = new AchievementData[ Constants.MAX_ACHIEVEMENTS ];     // Achievement data that has been done
	    
	    /// <summary>
	    /// Lists start unregistered, which makes lookups return null. Every m_achData slot is
	    /// allocated here, so GetAchievementData never returns null for an in-range type.
	    /// </summary>
	    public Social()
	    {
            m_pAchInfoList = null;
            m_achInfoCount = 0;
            m_pLeaderboardInfoList = null;
            m_leaderboardInfoCount = 0;
            
            for( int i=0; i<Constants.MAX_ACHIEVEMENTS; ++i )
            {
                m_achData[i] = new AchievementData();
                m_achData[i].Init();
            }
	    }
	    
	    public virtual void	Dispose()
	    {
	    }

        /// <summary>
        /// The base class reports no support. Platform subclasses can override it.
        /// </summary>
        public virtual bool	CanSupportiGameCenter()
        {
            return false;
        }

	    public virtual void		Start()
	    {		
	    }
	    public virtual void		Update( float TElapse )
	    {
	    }

	    // Initialization of Achievement data
	    public virtual void  InitData()
	    {
		   // Resets all 64 slots, not just the registered ones. Calling it before LoadFromXML
		   // gives defaults to any achievement missing from the save.
		   for( int i=0; i<Constants.MAX_ACHIEVEMENTS; ++i )
		   {
			   m_achData[i].Init();
		   }
	    }

	    // Synchronize Achievement data
	    public virtual void  SyncData()
	    {
	    }
	    
	    // Register Achievements list
	    public void	SetAchievementInfoList( AchievementInfo[] pAchInfoList, int count )
	    {
		   // Stores the caller's array reference and count as given. Later loops read indices 0 to
		   // count-1, so a count larger than the array causes IndexOutOfRangeException.
		   m_pAchInfoList = pAchInfoList;
		   m_achInfoCount = count;
	    }
	    
	    // Register Leaderboard list
	    public void	SetLeaderboardInfoList( LeaderboardInfo[] pLeaderboardInfoList, int count )
	    {
		   // Same contract as SetAchievementInfoList, applied to leaderboards and
		   // GetLeaderboardInfo.
		   m_pLeaderboardInfoList = pLeaderboardInfoList;
		   m_leaderboardInfoCount = count;
	    }

        public void SaveToXML( XmlWriter writer )
        {
            // Without a registered list nothing is written, not even an empty Achievements
            // element.
            if( m_pAchInfoList == null )
        	    return;
        	    
        	writer.WriteStartElement( "Achievements" );
    	    // Pairs list position i with m_achData[i]. This is the right slot only because each
    	    // entry's type equals its position, as SocialDefines builds them.
    	    for( int i=0; i<m_achInfoCount; ++i )
	        {
                writer.WriteStartElement( "Achievement" );
                
                // The idx attribute is written but LoadFromXML does not read it. Loading matches
                // records by typeName.
                writer.WriteAttributeString( "idx", i.ToString() );
        		writer.WriteAttributeString( "typeName", (m_pAchInfoList[i].typeName).ToString() );
        		// The bool is written as 0 or 1, which LoadFromXML parses back through
        		// Convert.ToInt32. For example, an unlocked first entry produces typeName
        		// AchievementTypeBuyItem, unlocked 1, percentage 1.
        		writer.WriteAttributeString( "unlocked", Convert.ToInt32(m_achData[i].unlocked).ToString() );
        		// The value is formatted with float.ToString() under the current culture, and
        		// LoadFromXML parses it back with Convert.ToSingle under the current culture.
        		writer.WriteAttributeString( "percentage", m_achData[i].percentage.ToString() );
        		
        	    writer.WriteEndElement();
	        }
    	    writer.WriteEndElement();
        }
        /// <summary>
        /// Expects xmlNode to be the parent of the Achievements element that SaveToXML wrote.
        /// Records are applied by typeName, so their order in the file does not matter.
        /// </summary>
        public void LoadFromXML( XmlNode xmlNode )
        {
            if( m_pAchInfoList == null )
        	    return;
        	    
            XmlAttribute attr;
        	// If the save has no Achievements element, the current in-memory state is left
        	// unchanged.
        	XmlNode node = xmlNode.SelectSingleNode( "Achievements" );
            if( node != null )
        	{
                XmlNodeList nodeList = node.SelectNodes( "Achievement" );
    	        for( int i = 0; i < nodeList.Count; ++i )
        	    {
            	    XmlNode n = nodeList[i];
            		
        	        // The value -1 means no match. It stays -1 when the typeName attribute is
        	        // missing or names no registered achievement, and the record is then skipped.
        	        int type = -1;
            	    attr = n.Attributes[ "typeName" ];
                	if( attr != null ) {
        	            for( int j=0; j<m_achInfoCount; ++j )
            	        {
                            // This is an exact, case-sensitive comparison. The first registered
                            // entry whose name matches supplies the type.
                            if( String.Compare( attr.Value, m_pAchInfoList[j].typeName ) == 0 ) {
            	                type = m_pAchInfoList[j].type;
	                    	    break;
                            }
            	        }
                	}
                	
                	// These three checks make sure type is a valid m_achData index before any
                	// write. They also drop types at or beyond the registered count.
                	if( type < 0 )
                	    continue;
                	if( type >= m_achInfoCount )
                	    continue;
                	if( type >= Constants.MAX_ACHIEVEMENTS )
                	    continue;
            		
                	attr = n.Attributes[ "unlocked" ];
                	if( attr != null ) {
			            // Zero parses to false and any other integer to true. Text that is not an
			            // integer throws FormatException, which escapes this method.
			            m_achData[ type ].unlocked = Convert.ToBoolean(Convert.ToInt32(attr.Value));
                	}
                	// A missing attribute leaves the existing value in place, so a record can
                	// update just one of the two fields.
                	attr = n.Attributes[ "percentage" ];
                	if( attr != null ) {
			            m_achData[ type ].percentage = Convert.ToSingle(attr.Value);
                	}
        	    }
            }
        }

	    // Retrieve AchievementInfo
	    public AchievementInfo GetAchievementInfo( int achievementType )
	    {
		   // Before the list is registered, every lookup returns null.
		   if( m_pAchInfoList==null )
			   return null;
			
		   if( achievementType<0 || achievementType>=Constants.MAX_ACHIEVEMENTS )
			   return null;
	
		   // The scan only confirms that some registered entry has this type, and then the method
		   // returns the entry at position achievementType. For example, type 5 finds list[5].type
		   // == 5 and returns list[5]. The result is correct because SocialDefines keeps each type
		   // equal to its position.
		   for( int i=0; i<m_achInfoCount; ++i )
		   {
			   // Locate based on the index
			   if( m_pAchInfoList[i].type == achievementType )
			   {
				return m_pAchInfoList[achievementType];
			   }
		   }
	
		   return null;
	    }

	    // Retrieve Achievement Data
	    public AchievementData GetAchievementData( int achievementType )
	    {
		   // Does not need a registered list. Any type from 0 to 63 returns its slot, even if no
		   // achievement with that type is defined.
		   if( achievementType<0 || achievementType>=Constants.MAX_ACHIEVEMENTS )
			   return null;
	
		   return m_achData[achievementType];
	    }

		// Retrieve LeaderboardInfo
		public LeaderboardInfo GetLeaderboardInfo( int leaderboardType )
		{
		   // Same lookup as GetAchievementInfo, but with the smaller MAX_LEADERBOARDS bound. It
		   // also returns the element at position leaderboardType once a matching type is found.
		   if( m_pLeaderboardInfoList==null )
			   return null;
	
		   if( leaderboardType<0 || leaderboardType>=Constants.MAX_LEADERBOARDS )
			   return null;
	
		   for( int i=0; i<m_leaderboardInfoCount; ++i )
		   {
			   // Locate based on the index
			   if( m_pLeaderboardInfoList[i].type == leaderboardType )
			   {
				   return m_pLeaderboardInfoList[leaderboardType];
			   }
		   }
	
		   return null;
		}

	    /**
	     * Mark Achievement
	     */
	    public virtual void	UnlockAchievement( int achievementType )
	    {
		   // Out-of-range types are ignored silently: no state change, no notification and no hook
		   // call.
		   if( achievementType<0 || achievementType>=Constants.MAX_ACHIEVEMENTS )
			   return;
	
		   // Only the first unlock has any effect. Repeated calls for the same type do not show a
		   // second notification or call OnAchievementUnlocked again.
		   if( !m_achData[achievementType].unlocked )
		   {
			   m_achData[achievementType].unlocked	  = true;
			   m_achData[achievementType].percentage		  = 1.0f;
			
			   // Display contents of Achievement
			   MessageScreen msgScreen = Globals.g_pGameManager.GetMessageScreen();
			
			   // The unlock is recorded even when there is no message screen or the type is not in
			   // the registered list. In those cases only the notification is skipped.
			   if( msgScreen!=null )
			   {
				   AchievementInfo info = GetAchievementInfo( achievementType );

				   if( info!=null )
				   {
					   msgScreen.AddNotify( info.name, info.iconRegion, MessageNotifyType.Achievement );
				   }
			   }
			
			   // Called after the state is updated, whether or not a notification was shown.
			   // Subclasses can read the new unlocked state here.
			   OnAchievementUnlocked();
		   }
	    }

	    // Whether Achievement is satisfied or not
	    public virtual bool	IsAchievementUnlocked( int achievementType )
	    {
		   // Out-of-range types report false rather than throwing.
		   if( achievementType<0 || achievementType>=Constants.MAX_ACHIEVEMENTS )
			   return false;
	
		   return m_achData[ achievementType ].unlocked;
	    }
	    
	    // Register score
	    public virtual void SubmitScore( int leaderboardType, ulong score )
	    {
	    }
	
	    // UserID of PSN/XBox
	    public virtual string	GetUserID()
	    {
 		   // The base class has no platform account. Subclasses provide the real ID.
 		   return "";
	    }
	
	    // UserName of PSN/XBox
	    public virtual string	GetUserName()
	    {
 		   return "";
	    }
	
	    // Called after an Achievement has been unlocked
	    public virtual void	OnAchievementUnlocked()
	    {
	    }
	}
}

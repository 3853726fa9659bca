using Sce.PlayStation.Core;
using System;

namespace TractorTrails
{
	public class PathNodeData
	{
		public	uint									userParam;	// user param/ something to active when reached, or defines the kind of a node
		public	int										index;		// Index of the node in the path finder's node array
		public	int										x;			// The X position in the 2d space
		public	int										y;			// The Y position in the 2d space
		public	byte									flag;		// An int to hold flags, like: "used", "walkable", list membership
		
		public	int[]									adjacentPathNodeIndex	= new int[8];	// Array of Adjacent node indexes
		public	int[]									adjacentScoreOffset		= new int[8];	// Array of Adjacent node indexes scores
		
		
		
		public		PathNodeData()
		{
			reset();
		}
		
		
		
		public	void		reset()
		{
			resetAdjacentNodes();
			
			userParam		= 0;
			index			= 0;
			x				= 0;
			y				= 0;
			// A reset node belongs to no list.
			flag			= TractorTrails.PathDefines.PATHNODE__FLAG_LIST_NONE;
		}
		
		
		public	void		resetAll()
		{
			reset();
		}
		
		/// <summary>
		/// Sets every neighbour slot to -1, meaning no neighbour; getAdjacentPathNodeCount relies
		/// on this marker.
		/// </summary>
		public	void		resetAdjacentNodes()
		{
			// PATH__MAX_ADJACENT must not exceed 8, the length of both arrays.
			for (int i = 0; i < PathDefines.PATH__MAX_ADJACENT; ++i)
			{
				adjacentPathNodeIndex[i]	= -1;
				adjacentScoreOffset[i]		= -1;
			}
		}
	}
}

/*
 * Holds one node's per-search state, G, H, F and parent and child links, and owns its
 * PathNodeData, which reset also clears.
 */
using Sce.PlayStation.Core;

namespace TractorTrails
{
	public class PathNode
	{
		public	PathNode						pParentNode;
		public	PathNode						pChildNode;
		public	uint							G, H, F;
		
		public	PathNodeData					pData;
		
		
		public	PathNode()
		{
			pData								= new PathNodeData();
			
			reset();
		}
		
		public	void		reset()
		{
			pParentNode							= null;
			pChildNode							= null;
			
			G									= 0;
			H									= 0;
			F									= 0;
			
			pData.reset();
		}
		
		
		/// <summary>
		/// Counts adjacency slots not holding -1.
		/// </summary>
		public int	getAdjacentPathNodeCount()
		{
			int count							= 0;
			
			if (pData != null)
			{
				for (int i = 0; i < PathDefines.PATH__MAX_ADJACENT; ++i)
				{
					if (pData.adjacentPathNodeIndex[i] > -1)
					{
						++count;
					}
				}
			}
			
			return count;
		}
	}
}

/*
 * An A* search over a fixed pool of 512 graph nodes whose coordinates and directed links the
 * caller builds. Nodes are claimed with the create methods and joined with linkNodes. findPath
 * then seeds the open list, and process expands the cheapest open node until the destination is
 * expanded or the open list empties. Search state is split between the finder (lists, current
 * parent, state) and each PathNode (G, H, F, parent and child links), so reset must run between
 * searches. On success the path is read forward from the start node through pChildNode.
 */
namespace TractorTrails
{
	/// <summary>
	/// Node flags are bit masks combined in the byte PathNodeData.flag, so each must fit in 8 bits;
	/// the PATHFINDER__STATE values are plain codes compared with ==.
	/// </summary>
	public class PathDefines
	{
		public const int PATH__MAX_NODES					= 512;
		public const float PATH__POSITIONAL_SCALE			= 100f;
		public const bool PATH__DEBUG						= false;

		public const int PATH__MAX_ADJACENT					= 8;

		public const int PATHNODE__FLAG_USED				= 0x02;
		public const int PATHNODE__FLAG_WALKABLE			= 0x04;
		public const int PATHNODE__FLAG_LIST_NONE			= 0x08;
		public const int PATHNODE__FLAG_LIST_OPEN			= 0x10;
		public const int PATHNODE__FLAG_LIST_CLOSE			= 0x20;

		public const int PATHFINDER__STATE_NONE				= 0x00;
		public const int PATHFINDER__STATE_SEARCHING		= 0x01;
		public const int PATHFINDER__STATE_END_FAIL			= 0x02;
		public const int PATHFINDER__STATE_END_SUCCESFUL	= 0x03;

		public PathDefines()
		{
		}
	}
	
	
	public class PathFinder
	{
		protected PathNode[]				m_node;
		protected int						m_createCount;
		protected int						m_createHead;
		protected int						m_nodeCount;
		
		/// <summary>
		/// Kept sorted by ascending F so index 0 is the next node to expand; only the first
		/// m_openCount entries are meaningful.
		/// </summary>
		protected PathNode[]				m_pOpenNode;
		protected int						m_openCount;
		
		protected	PathNode[]				m_pCloseNode;
		protected	int						m_closeCount;
		
		protected	PathNode				m_pStartNode;
		protected PathNode				m_pParentNode;
		protected PathNode				m_pDestinationNode;
		
		protected int						m_state;
		protected int						m_foundNodeCount;
		
		/// <summary>
		/// Divisor from world units to node coordinates; reset() puts it back to
		/// PATH__POSITIONAL_SCALE, so a custom value must be set after every init or reset.
		/// </summary>
		public	float						m_positionalScale;
		
		
		
		
		public PathFinder()
		{
			init();			
		}
		
		public void Dispose()
		{
			destroy();
		}
		
		/// <summary>
		/// Allocates the pool once; the open and closed arrays stay null until setup.
		/// </summary>
		public void init()
		{
			m_node									= new PathNode[PathDefines.PATH__MAX_NODES];
			for (int i = 0; i < PathDefines.PATH__MAX_NODES; ++i)
			{
				m_node[i]								= new PathNode();
			}
			
			m_createCount								= 0;
			m_createHead								= 0;
			m_nodeCount									= PathDefines.PATH__MAX_NODES;
		
			m_pOpenNode									= null;
			m_openCount									= 0;
		
			m_pCloseNode								= null;
			m_closeCount								= 0;
		
			m_pStartNode								= null;					
			m_pParentNode								= null;			
			m_pDestinationNode							= null;
			
			m_state										= PathDefines.PATHFINDER__STATE_NONE;
		
			reset();
		}
		
		public void destroy()
		{
			if (m_pOpenNode != null)
			{
				m_pOpenNode = null;
			}

			if (m_pCloseNode != null)
			{
				m_pCloseNode = null;
			}
		}
		
		
		
		/// <summary>
		/// Wipes every pool node, links, positions and flags included, and allocates the list
		/// arrays if missing; it must run before findPath, since addToOpenList writes into
		/// m_pOpenNode.
		/// </summary>
		public void setup()
		{
			m_nodeCount									= PathDefines.PATH__MAX_NODES;
			m_createCount								= 0;
			m_createHead								= 0;
			
			for (int i = 0; i < m_nodeCount; ++i)
			{
				m_node[i].reset();
			}
			
			if (m_pOpenNode == null)
			{
				m_pOpenNode									= new PathNode[m_nodeCount];
			}
			
			if (m_pCloseNode == null)
			{
				m_pCloseNode								= new PathNode[m_nodeCount];
			}
		}
		
		/// <summary>
		/// Divides by m_positionalScale and truncates toward zero: with scale 100, posX 250 gives 2
		/// and -250 gives -2. Returns the pool index, or -1 when the pool is full.
		/// </summary>
		public int createNodeWithPosition(float posX, float posY, uint userParam)
		{
			int x										= (int)(posX / m_positionalScale);
			int y										= (int)(posY / m_positionalScale);
			return createNodeWithValue(x, y, userParam);
		}
		
		public int createNodeWithValue(int valueX, int valueY, uint userParam)
		{
			int index									= -1;
			PathNode pNode								= createFromFreeNode(ref index);
			if (pNode != null)
			{
				if (pNode.pData != null)
				{
					pNode.pData.flag					|= PathDefines.PATHNODE__FLAG_WALKABLE;
					
					pNode.pData.userParam				= userParam;
					pNode.pData.x						= valueX;
					pNode.pData.y						= valueY;
				}
			}
			return index;
		}
		
		public void setPositionScore(int nodeIndex, float posX, float posY)
		{
			if(!isNodeValid(nodeIndex))
			{
				return;
			}
			
			if (m_node[nodeIndex].pData != null)
			{
				int x										= (int)(posX / m_positionalScale);
				int y										= (int)(posY / m_positionalScale);
				
				m_node[nodeIndex].pData.x					= x;
				m_node[nodeIndex].pData.y					= y;
			}
		}
		
		/// <summary>
		/// Adds a one-way link, so a two-way edge needs two calls; scoreOffset is added to the step
		/// cost across this link.
		/// </summary>
		public void linkNodes(int nodeIndexFrom, int nodeIndexTo, int scoreOffset)
		{
			if (!isNodeValid(nodeIndexFrom))
			{
				return;
			}
			
			if (!isNodeValid(nodeIndexTo))
			{
				return;
			}
			
			addAsAdjacentNode(m_node[nodeIndexFrom], m_node[nodeIndexTo], scoreOffset);
		}
		
		public void setNodeWalkable(int nodeIndex, bool walkable)
		{
			if (!isNodeValid(nodeIndex))
			{
				return;
			}
			
			if (m_node[nodeIndex].pData != null)
			{
				if (walkable)
				{
					m_node[nodeIndex].pData.flag				|= PathDefines.PATHNODE__FLAG_WALKABLE;
				}
				else
				{
					// The complement of an int constant is negative, so the byte cast needs
					// unchecked; the mask 0xFB clears only the walkable bit.
					m_node[nodeIndex].pData.flag				&= unchecked((byte)~PathDefines.PATHNODE__FLAG_WALKABLE);
				}
			}
		}
		
		public void setAllNodesWalkable(bool walkable)
		{
			for (int i = 0; i < m_nodeCount; ++i)
			{
				setNodeWalkable(i, walkable);
			}
		}
		
		
		/// <summary>
		/// Only a used node is destroyed, so m_createCount drops once per node. Slots in every
		/// other node that point at it are set to -1 first, so no link leads the search into the
		/// freed slot.
		/// </summary>
		public void destroyNode(int nodeIndex)
		{
			if (!isNodeValid(nodeIndex))
			{
				return;
			}
			
			if (m_node[nodeIndex].pData != null)
			{
				if ((m_node[nodeIndex].pData.flag & PathDefines.PATHNODE__FLAG_USED) == PathDefines.PATHNODE__FLAG_USED)
				{
					for (int n = 0; n < m_nodeCount; ++n)
					{
						if (nodeIndex != n)
						{
							if (m_node[n].pData != null)
							{
								for(int i = 0; i < PathDefines.PATH__MAX_ADJACENT; ++i)
								{
									if(m_node[n].pData.adjacentPathNodeIndex[i] > -1)
									{
										if(m_node[n].pData.adjacentPathNodeIndex[i] == m_node[nodeIndex].pData.index)
										{
											m_node[n].pData.adjacentPathNodeIndex[i]	= -1;
										}
									}
								}
							}
						}
					}
					
					m_node[nodeIndex].pData.reset();
					m_node[nodeIndex].reset();
					m_createCount--;
				}
			}
		}
		
		
		/// <summary>
		/// Clears search state only: membership returns to FLAG_LIST_NONE and parent/child links
		/// drop, while positions, links and walkable flags stay, so the same graph can be searched
		/// again.
		/// </summary>
		public void reset()
		{
			for (int i = 0; i < m_nodeCount; ++i)
			{
				if (m_node[i].pData != null)
				{
					m_node[i].pData.flag &= unchecked((byte)~PathDefines.PATHNODE__FLAG_LIST_OPEN);
					m_node[i].pData.flag &= unchecked((byte)~PathDefines.PATHNODE__FLAG_LIST_CLOSE);
					m_node[i].pData.flag |= PathDefines.PATHNODE__FLAG_LIST_NONE;
				}
				
				m_node[i].pParentNode			= null;
				m_node[i].pChildNode			= null;
			}

			if (m_pOpenNode != null)
			{
				for (int i = 0; i < m_nodeCount; ++i)
				{
					m_pOpenNode[i]				= null;
				}
			}
			
			if (m_pCloseNode != null)
			{
				for (int i = 0; i < m_nodeCount; ++i)
				{
					m_pCloseNode[i]				= null;
				}
			}
			
			m_openCount							= 0;
			m_closeCount						= 0;
			
			m_pStartNode						= null;
			m_pParentNode						= null;
			m_pDestinationNode					= null;
			
			m_state								= PathDefines.PATHFINDER__STATE_NONE;
			m_foundNodeCount					= 0;
			
			m_positionalScale					= PathDefines.PATH__POSITIONAL_SCALE;
		}


		
		/// <summary>
		/// Does nothing unless both nodes are used and walkable and the state is STATE_NONE; it
		/// only seeds the open list, and process does the expansion.
		/// </summary>
		public void findPath(int startNodeIndex, int endNodeIndex)
		{
			if (!isNodeLegal(startNodeIndex))
			{
				return;
			}
			
			if (!isNodeLegal(endNodeIndex))
			{
				return;
			}
			
			if (m_state != PathDefines.PATHFINDER__STATE_NONE)
			{
				return;
			}
			
			m_pParentNode						= m_node[startNodeIndex];
			m_pStartNode						= m_node[startNodeIndex];
			m_pDestinationNode					= m_node[endNodeIndex];
			
			addToOpenList(m_pParentNode);
			
			m_state								= PathDefines.PATHFINDER__STATE_SEARCHING;
		}
		
		
		public void update(double timeElapsed)
		{
		}
		
		/// <summary>
		/// With all false, runs one expansion per call so a search can be spread across calls.
		/// Success is tested before emptiness because the destination can be expanded just as the
		/// open list empties.
		/// </summary>
		public void process(bool all)
		{	
			while (m_state == PathDefines.PATHFINDER__STATE_SEARCHING)
			{
				processOpenList();
				
				if (hasReachedDestinationNode())
				{
					linkChildNodes();
					m_state		= PathDefines.PATHFINDER__STATE_END_SUCCESFUL;
				}
				else if (isOpenListEmpty())
				{
					m_state		= PathDefines.PATHFINDER__STATE_END_FAIL;
				}

				if (!all)
				{
					break;
				}
			}
		}
		
		
		/// <summary>
		/// Start of a completed path, walked through pChildNode to the destination; null unless the
		/// last search succeeded.
		/// </summary>
		public PathNode foundPath()
		{
			if (m_state == PathDefines.PATHFINDER__STATE_END_SUCCESFUL)
			{
				return m_pStartNode;
			}
			
			return null;
		}
		
		
		public bool foundPath(PathFinderResult pResult)
		{
			if (pResult != null)
			{
				pResult.pStartNode				= null;
				pResult.nodeCount				= 0;
				
				if (m_state == PathDefines.PATHFINDER__STATE_END_SUCCESFUL)
				{
					pResult.pStartNode			= m_pStartNode;
					pResult.nodeCount			= m_foundNodeCount;
					return true;
				}
			}
			
			return false;
		}
		
		
		/// <summary>
		/// Null for an index out of range or an unused node, so empty adjacency slots holding -1
		/// yield null.
		/// </summary>
		public PathNode getPathNode(int nodeIndex)
		{
			if (!isNodeValid(nodeIndex))
			{
				return null;
			}

			if (m_node[nodeIndex].pData != null)
			{
				if ((m_node[nodeIndex].pData.flag & PathDefines.PATHNODE__FLAG_USED) != PathDefines.PATHNODE__FLAG_USED)
				{
					return null;
				}
			}

			return m_node[nodeIndex];
		}
		
		
		/// <summary>
		/// Scans at most m_nodeCount slots round-robin from m_createHead, wrapping at the end. The
		/// head stays on the claimed slot, so the next call starts by skipping it.
		/// </summary>
		protected PathNode createFromFreeNode(ref int pIndexOut)
		{
			pIndexOut											= -1;
			
			PathNode pNode										= null;
			if(m_createCount < m_nodeCount)
			{
				for(int i = 0; i < m_nodeCount; ++i)
				{
					if((m_node[m_createHead].pData.flag & PathDefines.PATHNODE__FLAG_USED) != PathDefines.PATHNODE__FLAG_USED)
					{
						pIndexOut													= m_createHead;
						pNode														= m_node[m_createHead];
						
						// Setup
						pNode.reset();
						
						// Flag as used
						pNode.pData.flag											|= PathDefines.PATHNODE__FLAG_USED;
						// Give index for referencing
						pNode.pData.index											= m_createHead;
						
						m_createCount++;
						break;
					}
					
					++m_createHead;
					if(m_createHead >= m_nodeCount)
					{
						m_createHead												= 0;
					}
				}
			}
			
			return pNode;
		}
		
		
		/// <summary>
		/// Fills the first empty slot. An existing link keeps its original scoreOffset, and with
		/// all PATH__MAX_ADJACENT slots taken the new link is dropped without notice.
		/// </summary>
		protected void addAsAdjacentNode(PathNode pNodeFrom, PathNode pNodeTo, int scoreOffset)
		{
			if (pNodeFrom.pData != null)
			{
				if (pNodeTo.pData != null)
				{
					// PROCESS
					bool present = false;
					for (int i = 0; i < PathDefines.PATH__MAX_ADJACENT; ++i)
					{
						if (pNodeFrom.pData.adjacentPathNodeIndex[i] == pNodeTo.pData.index)
						{
							present = true;
							break;
						}
					}
					
					if (!present)
					{
						for (int i = 0; i < PathDefines.PATH__MAX_ADJACENT; ++i)
						{
							if (pNodeFrom.pData.adjacentPathNodeIndex[i] == -1)
							{
								pNodeFrom.pData.adjacentPathNodeIndex[i] = pNodeTo.pData.index;
								pNodeFrom.pData.adjacentScoreOffset[i] = scoreOffset;
								break;
							}
						}
					}
				}
			}
		}
		
		
		protected bool isNodeValid(int nodeIndex)
		{
			if(nodeIndex >= 0 && nodeIndex < m_nodeCount)
			{
				return true;
			}
			
			return false;
		}
		
		protected bool isNodeLegal(int nodeIndex)
		{
			if (!isNodeValid(nodeIndex))
			{
				return false;
			}
			
			if (m_node[nodeIndex].pData != null)
			{
				if ( (m_node[nodeIndex].pData.flag & PathDefines.PATHNODE__FLAG_WALKABLE) != PathDefines.PATHNODE__FLAG_WALKABLE)
				{
					return false;
				}
				
				if ( (m_node[nodeIndex].pData.flag & PathDefines.PATHNODE__FLAG_USED) != PathDefines.PATHNODE__FLAG_USED)
				{
					return false;
				}
			}

			return true;
		}
		
		
		/// <summary>
		/// Inserts before the first strictly greater F, so ties keep arrival order: F values 3,5,9
		/// plus a new 5 become 3,5,5(new),9. When the list is full the node is neither flagged nor
		/// stored.
		/// </summary>
		protected void	addToOpenList(PathNode pNode)
		{
			if(pNode == null)
			{
				return;
			}
			
			int writeInIndex											= -1;
			
			for(int i = 0; i < m_openCount; ++i)
			{
				// If the Node F value is lower than the indexed one 
				if (pNode.F < m_pOpenNode[i].F)
				{
					// Alloc a space in the OPEN list, we need a "place" where to fit the Node in
					for (int j = m_nodeCount - 1; j > i; --j)
					{
						m_pOpenNode[j]									= m_pOpenNode[j-1];
					}
					
					writeInIndex										= i;
					break;
				}
			}
			
			if(writeInIndex == -1)
			{
				writeInIndex											= m_openCount;
			}
			
			if(writeInIndex >= m_nodeCount)
			{
				return;
			}
			
			if (pNode.pData != null)
			{
				pNode.pData.flag									&= unchecked((byte)~PathDefines.PATHNODE__FLAG_LIST_NONE);
				pNode.pData.flag									&= unchecked((byte)~PathDefines.PATHNODE__FLAG_LIST_CLOSE);
				pNode.pData.flag									|= PathDefines.PATHNODE__FLAG_LIST_OPEN;
			}
			
			m_pOpenNode[writeInIndex]								= pNode;
			m_openCount												++;
		}
		
		
		/// <summary>
		/// Shifts later entries down one place and marks the node LIST_CLOSE, which makes
		/// processAdjacentNode ignore it from then on.
		/// </summary>
		protected void	removeFromOpenList(PathNode pNode)
		{
			if(pNode == null)
			{
				return;
			}
			
			for (int i = 0; i < m_openCount; ++i)
			{
				if (m_pOpenNode[i] == pNode)
				{
					for (int j = i; j < m_nodeCount - 1; ++j)
					{
						m_pOpenNode[j]							= m_pOpenNode[j + 1];
						m_pOpenNode[j + 1]						= null;
					}
					break;
				}
			}

			if (pNode.pData != null)
			{
				pNode.pData.flag								&= unchecked((byte)~PathDefines.PATHNODE__FLAG_LIST_NONE);
				pNode.pData.flag								&= unchecked((byte)~PathDefines.PATHNODE__FLAG_LIST_OPEN);
				pNode.pData.flag								|= PathDefines.PATHNODE__FLAG_LIST_CLOSE;
			}

			m_openCount											--;
		}
		
		
		protected bool isOpenListEmpty()
		{
			if(m_openCount == 0)
			{
				return true;
			}
			
			return false;
		}
		
		
		protected void addToCloseList(PathNode node)
		{
			if(m_closeCount >= m_nodeCount)
			{
				return;
			}
			
			m_pCloseNode[m_closeCount]								= node;
			m_closeCount											++;
		}
		
		
		
		
		/// <summary>
		/// getPathNode returns null for empty slots and freed nodes, so only live neighbours are
		/// scored.
		/// </summary>
		protected void	processAdjacentNodes()
		{
			for (int i = 0; i < PathDefines.PATH__MAX_ADJACENT; ++i)
			{
				if (m_pParentNode.pData != null)
				{
					PathNode pAdjacentNode									= getPathNode(m_pParentNode.pData.adjacentPathNodeIndex[i]);
					if (pAdjacentNode != null)
					{
						processAdjacentNode(pAdjacentNode, m_pParentNode.pData.adjacentScoreOffset[i]);
					}
				}
			}
		}
		
		/// <summary>
		/// Unused or unwalkable neighbours are ignored. A node in no list is scored, parented and
		/// opened; an open node is re-parented only for a strictly lower G; closed nodes stay
		/// unchanged.
		/// </summary>
		protected void	processAdjacentNode(PathNode pAdjacentNode, int scoreOffset)
		{
			if (pAdjacentNode.pData == null)
			{
				return;
			}
			
			if (isNodeLegal(pAdjacentNode.pData.index))
			{
				// If the Adjacent node is in no list yet
				if ((pAdjacentNode.pData.flag & PathDefines.PATHNODE__FLAG_LIST_NONE) == PathDefines.PATHNODE__FLAG_LIST_NONE)
				{
					// Calculate G, H scores 
					pAdjacentNode.G						= calculateGScore(m_pParentNode, pAdjacentNode, scoreOffset);
					pAdjacentNode.H						= calculateHScore(pAdjacentNode.pData.x, pAdjacentNode.pData.y, m_pDestinationNode.pData.x, m_pDestinationNode.pData.y);
					pAdjacentNode.F						= calculateFScore(pAdjacentNode.G, pAdjacentNode.H);
					
					// Set Parent
					pAdjacentNode.pParentNode			= m_pParentNode;
					
					// Add the node to the open list
					addToOpenList(pAdjacentNode);
				}
				else
				{
					// If the Adjacent node is within the open list
					if ((pAdjacentNode.pData.flag & PathDefines.PATHNODE__FLAG_LIST_OPEN) == PathDefines.PATHNODE__FLAG_LIST_OPEN)
					{
						// Check if  G score is lower than the last G passage onto this path
						uint gValue							= calculateGScore(m_pParentNode, pAdjacentNode, scoreOffset);
						if (gValue	< pAdjacentNode.G)
						{
							pAdjacentNode.G					= gValue;
							pAdjacentNode.F					= calculateFScore(pAdjacentNode.G, pAdjacentNode.H);
							pAdjacentNode.pParentNode		= m_pParentNode;
							
							// Keep the open list ordered by F
							removeFromOpenList(pAdjacentNode);
							addToOpenList(pAdjacentNode);
						}
					}
				}
			}
		}
		
		
		/// <summary>
		/// Parent G plus Manhattan distance plus the link offset: parent at (1,1) with G 4,
		/// neighbour at (3,2), offset 1 gives 4 + (2 + 1 + 1) = 8.
		/// </summary>
		protected uint	calculateGScore(PathNode pParentNode, PathNode pAdjacentNode, int scoreOffset)
		{
			if (pParentNode == null)
			{
				return 0;
			}

			if (pAdjacentNode == null)
			{
				return 0;
			}
			
			// Calcualte the score
			int dx											= (pAdjacentNode.pData.x > pParentNode.pData.x) ? pAdjacentNode.pData.x - pParentNode.pData.x: pParentNode.pData.x - pAdjacentNode.pData.x;
			int dy											= (pAdjacentNode.pData.y > pParentNode.pData.y) ? pAdjacentNode.pData.y - pParentNode.pData.y: pParentNode.pData.y - pAdjacentNode.pData.y;
			uint gscore										= (uint) (dx + dy + scoreOffset);

			// Move and bearing score for the node (G score this node)
			return pParentNode.G + gscore;
		}
		
		/// <summary>
		/// Manhattan distance: a neighbour at (3,2) heading for (6,6) gets 3 + 4 = 7, so with G 8
		/// its F is 15.
		/// </summary>
		protected uint	calculateHScore(int startX, int startY, int endX, int endY)
		{
			// Calcualte the score
			int dx											= (endX > startX) ? endX - startX: startX - endX;
			int dy											= (endY > startY) ? endY - startY: startY - endY;
			
			return (uint) (dx + dy);
		}
		
		// F = G + H 
		protected uint	calculateFScore(uint gScore, uint hScore) 
		{
			return gScore + hScore;
		}			


		/// <summary>
		/// Removal searches by reference, so neighbours inserted ahead of the parent during
		/// expansion don't change which entry is removed.
		/// </summary>
		protected void	processOpenList()
		{
			if (m_openCount != 0)
			{
				m_pParentNode									= m_pOpenNode[0];
				processAdjacentNodes();
				removeFromOpenList(m_pParentNode);
				addToCloseList(m_pParentNode);
			}
		}


		/// <summary>
		/// True only when the destination was the node just expanded; merely discovering it keeps
		/// the search running.
		/// </summary>
		protected bool hasReachedDestinationNode()
		{
			if (m_closeCount != 0)
			{
				if (m_pDestinationNode == m_pCloseNode[m_closeCount - 1])
				{
					return true;
				}
			}
			
			return false;
		}
		
		
		/// <summary>
		/// Points each parent's pChildNode at its successor while walking back from the
		/// destination; the count includes both ends, so start, A, destination gives 3.
		/// </summary>
		protected void linkChildNodes()
		{
			if (hasReachedDestinationNode())
			{
				m_foundNodeCount									= 0;

				PathNode pNode										= m_pDestinationNode;
				if (pNode != null)
				{
					do
					{
						if (pNode.pParentNode != null)
						{
							pNode.pParentNode.pChildNode				= pNode;
						}
						pNode											= pNode.pParentNode;

						m_foundNodeCount									++;
					}while(pNode != null);
				}
			}
		}


		public static void LogPathFinder(string pText, params object[] LegacyParamArray)
		{
		}

	}
}

/*
 * Result of a path search: first node and number of nodes.
 */
namespace TractorTrails
{
	public class PathFinderResult
	{
		public PathNode pStartNode;
		public int nodeCount;
	}
}

// Stand-in for the PSM runtime: the game imports Sce.PlayStation.Core.Imaging but uses none of its types.
namespace Sce.PlayStation.Core.Imaging
{
	internal static class ImagingStandIn
	{
	}
}

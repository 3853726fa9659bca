/*
 * Tile props 1 to 5 after None, the zero default.
 */
using Sce.PlayStation.Core;

using GarnoLio;

namespace TractorTrails
{
	public enum TilePropType
	{
		None = 0,
		TreeShoot = 1,
		Tree = 2,
		Star = 3,
		Rock = 4,
		Coin = 5,
	}
}

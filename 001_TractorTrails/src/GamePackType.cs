/*
 * Four packs numbered 0 to 3; Max is their count.
 */
using Sce.PlayStation.Core;

using GarnoLio;

namespace TractorTrails
{
	public enum GamePackType
	{
		Part1 = 0,
		Part2 = 1,
		Part3 = 2,
		Part4 = 3,
		
		Max = 4,
	}
}

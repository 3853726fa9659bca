/*
 * Three placements; None at zero is the default for unset values.
 */
using Sce.PlayStation.Core;

using GarnoLio;

namespace TractorTrails
{
	public enum MessageCharType
	{
		None = 0,		
		Left = 1,
		Right = 2,
	}
}

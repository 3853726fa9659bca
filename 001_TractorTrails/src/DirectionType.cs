/*
 * Four directions clockwise from North at 0, so adding 2 modulo Max gives the opposite one.
 */
using Sce.PlayStation.Core;

namespace TractorTrails
{
	public enum DirectionType {
		North = 0,
		East = 1,
		South = 2,
		West = 3,
		Max = 4,
	}
}

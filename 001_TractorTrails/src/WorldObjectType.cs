/*
 * World object kinds 1 to 17 after None at zero, numbered without gaps; there is no Max member to
 * count them.
 */
using Sce.PlayStation.Core;

namespace TractorTrails
{
	public enum WorldObjectType
	{
		None = 0,

		Furniture = 1,
		FakeTree = 2,
		Grass = 3,
        Mushroom = 4,        
        Flower = 5,
		Butterfly = 6,
		FloatingStar = 7,
		Signpost = 8,
		Moveable = 9,		
		Raft = 10,
		Wagon = 11,
		RainDrop = 12,
		Mist = 13,	
		Finger = 14,
		FingerMove = 15,
		Bird = 16,
		Crow = 17,
	}
}

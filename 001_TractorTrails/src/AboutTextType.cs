/*
 * Numbers fifteen text kinds from 0 to 14 in a fixed order; Max equals their count.
 */
using System;

namespace TractorTrails
{
	public enum AboutTextType
	{
		Version = 0,
		CodeDesc = 1,
		Code = 2,
		ArtDesc = 3,
		Art = 4,
		Copyright = 5,
		Thanks = 6,
		People1 = 7,
		People2 = 8,
		People3 = 9,		
		AudioDesc = 10,
		Audio = 11,
		People4 = 12,
		FollowUs = 13,
		MoreGames = 14,
		Max = 15,
	}
}

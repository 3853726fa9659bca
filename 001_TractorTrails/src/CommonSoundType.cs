/*
 * Six sound slots numbered 0 to 5, with Max as their count.
 */
using GarnoLio;

namespace TractorTrails
{
	public enum CommonSoundType
	{
		UIButton = 0,
		UIButtonBack = 1,
		UIPurchase = 2,		
		UIScore = 3,		
		UIFadeIn = 4,
		UIFadeOut = 5,
		
		Max = 6,
	}
}

/*
 * Three pack states, with Hidden at zero as the default for an unset field.
 */
using Sce.PlayStation.Core;

using GarnoLio;

namespace TractorTrails
{
	public enum GamePackState
	{
		Hidden = 0,		
		Playable = 1,
		ComingSoon = 2,		
	}
}

/*
 * Three particle kinds, with Billboard at zero as the default.
 */
using Sce.PlayStation.Core;
using GarnoLio;

namespace TractorTrails
{
	public enum ParticleType
	{
		Billboard = 0,
		Flat = 1,
		FireTrack = 2,
	}
}

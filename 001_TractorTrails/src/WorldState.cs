/*
 * Four world states numbered implicitly from 0 in the order listed.
 */
using Sce.PlayStation.Core;

using GarnoLio;

namespace TractorTrails
{
	public enum WorldState
	{
		LoadLevel = 0,
		CreatePropertiesAndTextures,
		CreateLevel,
		PlayLevel,
	}
}

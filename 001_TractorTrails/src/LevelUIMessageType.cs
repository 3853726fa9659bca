/*
 * Two messages, with Win at zero as the default.
 */
using Sce.PlayStation.Core;

using GarnoLio;

namespace TractorTrails
{
	public enum LevelUIMessageType
	{
		Win = 0,
		GameOver = 1,
	}
}

/*
 * Two pack modes; Normal, at zero, is the default value.
 */
using Sce.PlayStation.Core;

using GarnoLio;

namespace TractorTrails
{
	public enum GamePackModeType
	{
		Normal = 0,		
		PlantFirst = 1,
	}
}

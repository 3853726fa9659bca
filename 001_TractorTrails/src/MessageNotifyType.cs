/*
 * Two notice kinds, with Achievement at zero as the default.
 */
using Sce.PlayStation.Core;

using GarnoLio;

namespace TractorTrails
{
	public enum MessageNotifyType
	{   
		Achievement = 0,
		Basic = 1,
	}
}

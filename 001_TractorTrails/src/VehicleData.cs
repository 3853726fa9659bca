/*
 * Two vehicle kinds, with OneTile at zero as the default.
 */
using Sce.PlayStation.Core;

namespace TractorTrails
{
	public enum VehicleType {
		OneTile = 0,
		Straight = 1,
	}
}

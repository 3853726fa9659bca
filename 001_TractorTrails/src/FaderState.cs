/*
 * Five fader states; each transition value sits just below its resting value.
 */
namespace TractorTrails
{
	public enum FaderState
	{
		None = 0,
		ToTransparent = 1,
		Transparent = 2,
		ToOpaque = 3,
		Opaque = 4,
	}
}

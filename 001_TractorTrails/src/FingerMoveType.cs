/*
 * Four finger-move kinds; None, at zero, is the default for an unset field.
 */
namespace TractorTrails
{
	public enum FingerMoveType
	{
		None = 0,
		FirstMove = 1,
		MoveDown = 2,
		RaftMove = 3,		
	}
}

/*
 * Float offsets for the character, text, buttons, arrows and close control of the message dialog;
 * the ALT and ALT2 names hold the values used by other dialog layouts, so a layout change means
 * editing the matching set.
 */
namespace TractorTrails
{
	// Layout of MessageDialogPanel, relative to the centre of its frame (frame sizes: GameDefines.MESSAGE_PANEL_DIALOG_*)
	public static class OverlayMessageDefines
	{
		public const float DIALOG_PANEL_CHAR_X					= 176f;
		public const float DIALOG_PANEL_TEXT_X					= 216f;
		public const float DIALOG_PANEL_ALT_TEXT_X				= 224f;
		public const float DIALOG_PANEL_TEXT_Y					= 32f;
		public const float DIALOG_PANEL_ALT_BUTTON_X			= 112f;
		public const float DIALOG_PANEL_ALT_BUTTON_Y			= -36f;
		public const float DIALOG_PANEL_ALT_BUTTON_OFFSET_X		= 80f;
		public const float DIALOG_PANEL_LEFT_ARROW_X			= 208f;
		public const float DIALOG_PANEL_RIGHT_ARROW_X			= 96f;
		public const float DIALOG_PANEL_ALT_ARROW_X				= 216f;
		public const float DIALOG_PANEL_ALT_ARROW_Y				= -44f;
		public const float DIALOG_PANEL_ALT_FRAME_CLOSE_X		= 224f;
		public const float DIALOG_PANEL_ALT2_FRAME_CLOSE_X		= 232f;
		public const float DIALOG_PANEL_ALT_FRAME_CLOSE_Y		= 56f;
	}
}

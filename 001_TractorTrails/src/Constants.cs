/*
 * Shared integer constants: the main frontend texture id, UI layer choices for touch, menu
 * background and HUD, and particle counts for the menu.
 */
namespace TractorTrails
{
	// Main screen title, clouds and sun rays
	public static class Constants
	{
		public const int TEXTURE_MAIN = (int)AssetDefines.Texture.UIFrontendA;
		public const int TITLE_ADDICTIVE_WATER = 39;

		public const int TOUCHABLE_FLAG_ANY = GameDefines.LAYER_UI_MID1;
		public const int UI_LAYER_MENU_BG = GameDefines.LAYER_UI_FOREGOUND1;
		public const int UI_LAYER_HUD = GameDefines.LAYER_UI_FOREGOUND1;

		public const int PARTICLE_MENU_PARTICLE_MAX = 4;
		public const int PARTICLE_MENU_PARTICLE_STATES = 4;
	}
}

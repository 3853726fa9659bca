namespace TractorTrails
{
	// Index of a pack in GameDefines.g_gamePackList (0 is the hidden test pack)
	public enum PackID
	{
		/// <summary>
		/// Numbering starts at 1, so no member names index 0.
		/// </summary>
		Pack_1 = 1,
		Pack_2 = 2,
		Pack_3 = 3,
		Pack_4 = 4,
		Pack_5 = 5,
		Pack_6 = 6,
	}
}

using Sce.PlayStation.Core;
using GarnoLio;

namespace TractorTrails
{
	public class MessageDialogTexts
	{
		public int		textCount;
		/// <summary>
		/// Fixed at 8 slots; textCount is kept separately and starts at 0.
		/// </summary>
		public string[]	text = new string [8];

		public MessageDialogTexts()
		{
		}
	}
	
	public class MessageDialogInfo : MessagePanelInfo
	{
		public int					ID;				// to identify dialog panel by name
		public float				delayTime;		// time to show to screen

		public MessageDialogTexts	dialog = new MessageDialogTexts();

		public MessageCharType		charType;		// character type
		public int					charRegion;		// character texture Id
		public bool					showQuestion;	// show bonus question
		public bool					canNext;		// Can View NEXT button
		public bool					canClose;		// Can View CLOSE button

		public MessageDialogInfo()
		{
			ID = -1;
			delayTime = 0.0f;
	
			dialog.textCount = 0;
			// Fill all 8 slots with empty strings so no entry is null; this bound must match the
			// array size.
			for(int i = 0; i < 8; i++)
			{
				dialog.text[i] = string.Format("{0}", "");
			}
	
			charType		= MessageCharType.None;
			charRegion		= 0;
	
			showQuestion	= false;
			canNext			= true;
			canClose		= true;
		}

		public override void Dispose()
		{
			base.Dispose();
		}
	}
}

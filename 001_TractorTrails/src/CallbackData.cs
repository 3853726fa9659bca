/*
 * Event payload: TextureAnimController sets the sender, the event in param1 and the animation id
 * in param2.
 */
namespace TractorTrails
{
	public struct CallbackData
	{		
		public object pSenderObj;
		public long param1;
		public long param2;
		public long param3;
	}
}

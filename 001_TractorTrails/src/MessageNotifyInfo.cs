/*
 * Holds the data for a notification message: its kind, text and an icon region. The defaults are a
 * basic type, an empty message and region 0.
 */
using System;
using GarnoLio;

namespace TractorTrails
{
    public class MessageNotifyInfo : MessagePanelInfo
    {
		public MessageNotifyType type = MessageNotifyType.Basic;
        public string message = new string(new char[128]);
        public int iconRegion = 0;

		public MessageNotifyInfo()
        {
			type = MessageNotifyType.Basic;
            message = String.Format("{0}", "");
            iconRegion = 0;
        }

        override public void Dispose()
        {
            base.Dispose();
        }
    }
}

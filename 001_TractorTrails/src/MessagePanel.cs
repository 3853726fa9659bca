/*
 * Declares an empty base for message panel data, with a no-op virtual Dispose, and an empty
 * UIPanel subclass whose DrawFrame can be overridden.
 */
using Sce.PlayStation.Core;
using GarnoLio;

namespace TractorTrails
{
	public class MessagePanelInfo
	{
		public MessagePanelInfo()
		{
		}

		public virtual void Dispose()
		{
			
		}
	}
		
	public class MessagePanel : UIPanel
	{
		public MessagePanel()
		{
		}

		public override void Dispose()
		{
			base.Dispose();
		}

		public virtual void DrawFrame()
		{
		}
	}
}

/*
 * Base class for frontend screens: by default it reports no screen type and no exit delay, and
 * does nothing on appear, disappear or hardware back.
 */
using GarnoLio;

namespace TractorTrails
{
	// A full frontend screen; FrontendManager drives the appear/disappear protocol
	public class FrontendScreen : UIPanel
	{
		public virtual FrontendScreenType GetFrontendScreenType()
		{
			return FrontendScreenType.None;
		}

		public virtual float GetExitDelay()
		{
			return 0.0f;
		}

		public virtual void OnWillAppear()
		{
		}

		public virtual void OnDidAppear()
		{
		}

		public virtual void OnWillDisappear()
		{
		}

		public virtual void OnDidDisappear()
		{
		}

		public virtual void TouchHardwareBackPressed()
		{
		}
	}
}

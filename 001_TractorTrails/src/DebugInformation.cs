/*
 * Keeps a 60-slot ring of frame times with a running sum, so each Update swaps out the oldest
 * sample in constant time.
 */
using Sce.PlayStation.Core;

namespace TractorTrails
{
	public class DebugInformation
	{
		public const int DEBUG_INFO__MAX_SAMPLE = 60;
		
		protected float[] m_tickList = new float[DEBUG_INFO__MAX_SAMPLE];
		protected int m_tickHead;
		protected float m_tickSum;

		protected float m_fps;
		
		public DebugInformation()
		{
			for (int i=0; i<DEBUG_INFO__MAX_SAMPLE; i++) {
				m_tickList[i] = 0;
			}
            m_tickHead = 0;
            m_tickSum = 0;
			m_fps = 0;	
		}
		
		public virtual void Dispose()
		{
		}
		
		public void Update(float timeElapse)
		{
			// update mechanism
			m_tickSum -= m_tickList[m_tickHead];
            m_tickSum += timeElapse;
            m_tickList[m_tickHead] = timeElapse;
			if (++m_tickHead == DEBUG_INFO__MAX_SAMPLE) m_tickHead = 0;
			
			// This is the mean frame time; the next line reduces to 60 divided by the sum, so
			// sixty frames of 1/30 give 30. Until 60 samples arrive the zero slots make the rate
			// read high.
			float rawFPS = m_tickSum / DEBUG_INFO__MAX_SAMPLE;
			if (rawFPS>0) m_fps = (1.0f/60.0f)/rawFPS*DEBUG_INFO__MAX_SAMPLE;
		}
		
		public float GetFPS()
		{
			return m_fps;
		}						
	}
}

/*
 * Moves a finger along a queue of up to 16 waypoints, each giving a position, an alpha and a time
 * to reach it. While active, Update interpolates position and alpha linearly from the previous
 * waypoint to the current one and pops the next waypoint when the time runs out. When the queue is
 * exhausted it rewinds to the first waypoint, so the path repeats. The interpolated position is
 * applied before the base Update, so the same frame rebuilds the quad.
 */
using GarnoLio;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Audio;

namespace TractorTrails
{
	public class FingerData
	{
		public OEVector3 position = new OEVector3();
		public float alpha;
		public float timeToReach;
		
		public void Init()
		{
			position.Set(0.0f, 0.0f, 0.0f);
			alpha = 0.0f;
			timeToReach = 0.0f;
		}
	}
	
	public class FingerMove : Finger
	{
		protected int m_fingerDataTail;
		protected int m_fingerDataHead;
		/// <summary>
		/// Fixed 16-slot queue. AddFingerData fills from the tail and ignores entries beyond 16,
		/// while popping only advances the head, so entries stay in place and the head can be
		/// rewound.
		/// </summary>
		protected FingerData[] m_figerData = new FingerData[16];
		protected FingerData m_currentFingerData = new FingerData();
		
		protected float m_time;
		protected float m_timeMax;
		
		protected OEVector3 m_positionFrom = new OEVector3();
		protected OEVector3 m_positionTo = new OEVector3();
		protected float m_alphaFrom;
		protected float m_alphaTo;
		
		protected bool m_lerp;
		
		protected bool m_active;
		
		public FingerMove()
		{
			for(int loop=0; loop < 16; loop++)
			{
				m_figerData[loop] = new FingerData();
				m_figerData[loop].Init();
			}
			m_fingerDataTail = 0;
			m_fingerDataHead = 0;
			m_currentFingerData.Init();
			
			m_time = 0.0f;
			m_timeMax = 0.0f;
			
			m_positionFrom.Set(0.0f, 0.0f, 0.0f);
			m_positionTo.Set(0.0f, 0.0f, 0.0f);
			m_alphaFrom = 0.0f;
			m_alphaTo = 0.0f;
			
			m_lerp = false;
			
			m_active = false;
			
			// Starts fully transparent, so nothing shows until SetActive or a waypoint raises the
			// alpha.
			m_alpha = 0.0f;
		}
		
		public override void Dispose()
		{
			base.Dispose();
		}
		
		public override void Create()
		{
			base.Create();
		}
		
		public override void Update(float TElapse)
		{
			if(true == CanUpdate())
			{
				// Both times start at 0, so the first active Update pops the first waypoint at
				// once. With an empty queue the pop finds nothing and every value stays as it was.
				if(m_time == m_timeMax)
				{
					m_lerp = false;
					
					if(HasFingerDataToPop() == true)
					{
						SetFromPopedData();
						m_lerp = true;
					}
					else
					{
						m_fingerDataHead = 0;
						
						SetFromPopedData();
						m_lerp = true;
					}
				}
				
				if(m_lerp == true)
				{
					m_time += TElapse;
					if(m_time >= m_timeMax)
					{
						m_time = m_timeMax;
					}
					
					float timeValue = 1.0f;
					// A zero time to reach gives 1, which jumps straight to the target. For
					// example, going from (0,0,0) to (10,0,0) over 2 s, at 0.5 s the value is 0.25
					// and the position is (2.5,0,0).
					if(m_timeMax > 0.0f)
					{
						timeValue = m_time / m_timeMax;
					}
					
					OEVector3 pos = new OEVector3();
					pos = m_positionFrom + (m_positionTo - m_positionFrom) * timeValue;
					m_alpha = m_alphaFrom + (m_alphaTo - m_alphaFrom) * timeValue;
					SetFingerPosition(pos);
				}
			}
			
			base.Update(TElapse);
		}
		
		public override WorldObjectType GetWorldObjectType()
		{
			return WorldObjectType.FingerMove;
		}
	
		public void SetActive()
		{
			m_active = true;
			m_alpha = 1.0f;
		}
		
		public bool IsActive()
		{
			return m_active;
		}
		
		public void AddFingerData(FingerData pData)
		{
			if(m_fingerDataTail < 16)
			{
				m_figerData[m_fingerDataTail] = pData;
				m_fingerDataTail++;
			}
		}
		
		public void PopFingerData(out FingerData pDataOut)
		{
			pDataOut = null;
			if(m_fingerDataHead < m_fingerDataTail)
			{
				pDataOut = m_figerData[m_fingerDataHead];
				m_fingerDataHead++;
			}
		}
		
		public bool HasFingerDataToPop()
		{
			if(m_fingerDataHead < m_fingerDataTail)
			{
				return true;
			}
			
			return false;
		}
		
		public void SetFromPopedData()
		{
			FingerData pData;
			PopFingerData(out pData);
			if(null != pData)
			{
				m_time = 0.0f;
				m_timeMax = pData.timeToReach;
				
				// Each segment starts at the previous target, so a waypoint holds only a
				// destination.
				m_positionFrom = m_positionTo;
				m_positionTo = pData.position;
				
				m_alphaFrom = m_alphaTo;
				m_alphaTo = pData.alpha;
			}
		}
		
		public bool CanUpdate()
		{
			return m_active;
		}
	}
}

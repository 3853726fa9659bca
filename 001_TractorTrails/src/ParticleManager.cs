/*
 * Keeps every particle in one fixed array of 128 slots, split by type: billboards use slots 0–79,
 * flats 80–111 and fire tracks 112–127. A spawn takes the first empty or reusable slot in its
 * type's range, reuses any object already there, then calls Init, marks it alive, passes the data
 * and calls Create. Update, Draw and Draw2D visit only alive particles up to the highest alive
 * index. Cleanup only sets a flag, and the next Update carries out the disposal.
 */
using System.Linq;

namespace TractorTrails
{
	public class ParticleManager
	{
		public const int c_maxBillboards = 80;
		public const int c_maxFlats = 32;
		public const int c_maxParticles = 128;
		
		/// <summary>
		/// Set by Cleanup and cleared at the start of the next Update, so disposal never happens in
		/// the middle of an update or draw pass.
		/// </summary>
		protected bool m_cleanUp;
		
		/// <summary>
		/// Highest slot holding an alive (state 0) particle, or -1 when none; it bounds the loops
		/// in Update, Draw and Draw2D.
		/// </summary>
		protected int m_highestIndex;
		protected Particle[] m_pParticle = new Particle[c_maxParticles];
		
		public ParticleManager()
		{
			for (int i = 0; i < c_maxParticles; i++)
			{
				m_pParticle[i] = null;
			}
			
			m_cleanUp = false;
			
			m_highestIndex = -1;
		}
		
		public virtual void Dispose()
		{
			for (int i = 0; i < c_maxParticles; i++)
			{
				if (m_pParticle[i] != null) {
					m_pParticle[i].Dispose();
					m_pParticle[i] = null;
				}
			}
		}
		
		public virtual void Create()
		{
		}
		
		public virtual void Update(float TElapse)
		{
			// Particles in state 1 are disposed and moved to state 2, which lets GetFreeSlotIndex
			// reuse them; the objects stay in the array.
			if (m_cleanUp)
			{
				m_cleanUp = false;
				
				for (int i = 0; i < c_maxParticles; i++)
				{
					if (m_pParticle[i] != null && m_pParticle[i].m_aliveState == 1)
					{
						m_pParticle[i].Dispose();
						m_pParticle[i].m_aliveState = 2;
					}
				}
				
				// Removals can lower the highest alive index, so it is recomputed before the
				// update loop uses it.
				UpdateHighestIndex();
			}
			
			// With m_highestIndex at 85, slots 0 through 85 are visited; when it is -1, the loop
			// does nothing.
			for (int i = 0; i < m_highestIndex + 1; i++)
			{
				if (m_pParticle[i] != null && m_pParticle[i].m_aliveState == 0)
				{
					m_pParticle[i].Update(TElapse);
				}
			}
		}
		
		public virtual void Draw()
		{
			GarnoLio.PSSGfxContext pGfx = GarnoLio.MelbeTorPSS.GfxContext;
			if (pGfx == null) {
				return;
			}
			
			// Depth testing stays off while every particle draws and is turned back on afterwards;
			// without a graphics context nothing is drawn.
			pGfx.EnableDepthTest(false);
			
			for (int i = 0; i < m_highestIndex + 1; i++)
			{
				if (m_pParticle[i] != null && m_pParticle[i].m_aliveState == 0)
				{
					m_pParticle[i].Draw();
				}
			}
			
			pGfx.EnableDepthTest(true);
		}
		
		public virtual void Draw2D(int layer)
		{
			for (int i = 0; i < m_highestIndex + 1; i++)
			{
				if (m_pParticle[i] != null && m_pParticle[i].m_aliveState == 0)
				{
					m_pParticle[i].Draw2D(layer);
				}
			}
		}
		
		public int SpawnBillboard(ParticleBillboardData pNewData)
		{	
			int index = GetFreeSlotIndex(ParticleType.Billboard);
			if (index == -1) {
				return -1;
			}
            
            // A state-2 slot keeps its old object, which Init resets for reuse instead of a new
            // allocation.
            if (m_pParticle[index] == null)
            {
                m_pParticle[index] = new ParticleBillboard();
            }

            m_pParticle[index].Init();
            m_pParticle[index].m_aliveState = 0;
            m_pParticle[index].SetParticleManager(this);
            m_pParticle[index].SetIndex(index);
            
            ((ParticleBillboard)m_pParticle[index]).SetData(pNewData);
            
            m_pParticle[index].Create();
			
			// The new particle may sit above the previous highest index, so the bound is refreshed
			// before returning.
			UpdateHighestIndex();
			return index;
		}
		
		public int SpawnFlat(ParticleFlatData pNewData)
		{
				
			int index = GetFreeSlotIndex(ParticleType.Flat);
			if (index == -1) {
				return -1;
			}
            
            if (m_pParticle[index] == null)
            {
                m_pParticle[index] = new ParticleFlat();
            }

            m_pParticle[index].Init();
            m_pParticle[index].m_aliveState = 0;
            m_pParticle[index].SetParticleManager(this);
            m_pParticle[index].SetIndex(index);
            
            ((ParticleFlat)m_pParticle[index]).SetData(pNewData);
            
            m_pParticle[index].Create();
			
			UpdateHighestIndex();
			return index;
		}
		
		public int SpawnFireTrack(ParticleFireTrackData pNewData)
		{
			int index = GetFreeSlotIndex(ParticleType.FireTrack);
			if (index == -1) {
				return -1;
			}
            
            if (m_pParticle[index] == null)
            {
                m_pParticle[index] = new ParticleFireTrack();
            }

            m_pParticle[index].Init();
            m_pParticle[index].m_aliveState = 0;
            m_pParticle[index].SetParticleManager(this);
            m_pParticle[index].SetIndex(index);
            
            ((ParticleFireTrack)m_pParticle[index]).SetData(pNewData);
            
            m_pParticle[index].Create();
			
			UpdateHighestIndex();
			return index;
		}

		public void Cleanup()
		{
			m_cleanUp = true;
		}
		
		public Particle GetParticle(int index)
		{
			// Out-of-range indices and slots that are empty or not alive give null.
			if (index >= 0 && index < c_maxParticles) {
				if (m_pParticle[index] != null && m_pParticle[index].m_aliveState == 0) {
					return m_pParticle[index];
				}
			}
			
			return null;
		}
		
		protected int GetFreeSlotIndex(ParticleType type)
		{
			int store = -1;
			
			int from;
			int to;
			GetIndexFromTo(type, out from, out to);
			
			// The first null or state-2 slot wins; -1 means that every slot in the range is alive
			// or still waiting for cleanup.
			for (int i = from; i < to; i++) {
				if (m_pParticle[i] == null) {
					store = i;
					break;
				} else if (m_pParticle[i] != null && m_pParticle[i].m_aliveState == 2) {
					store = i;
					break;
				}
			}
			
			return store;
		}
		
		protected void GetIndexFromTo(ParticleType type, out int from, out int to)
		{
			if (type == ParticleType.Billboard)
			{
				from = 0;
				to = c_maxBillboards;
				return;
			}
			else if (type == ParticleType.Flat)
			{
				from = c_maxBillboards;
				to = c_maxBillboards + c_maxFlats;
				return;
			}
			
			// FireTrack, and any type not matched above, gets slots 112 through 127, which is 16
			// slots.
			from = c_maxBillboards + c_maxFlats;
			to = c_maxParticles;
		}
		
		protected void UpdateHighestIndex()
		{
			m_highestIndex = -1;
			// Scanning downward means the first alive slot found is the highest.
			for (int i = c_maxParticles-1; i >= 0; i--) {
				if (m_pParticle[i] != null && m_pParticle[i].m_aliveState == 0) {
					m_highestIndex = i;
					return;
				}
			}
		}
	}
}

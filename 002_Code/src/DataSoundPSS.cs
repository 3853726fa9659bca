/*
 * Loads a sound from the application's asset folder by name and extension and exposes it for
 * creating players. Dispose releases it once, nulls it, then calls the base Dispose.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Audio;

namespace GarnoLio
{
	public class DataSoundPSS : DataSound
	{
		private Sound m_SndData;
		public DataSoundPSS(string name, string extension)
		{
			string path = "/Application/Assets/" + name + "." + extension;
			m_SndData = new Sound(path);
		}

		public Sound Data
		{
			get{
				return m_SndData;
			}	
		}

		public override void Dispose()
		{
			if (m_SndData != null)
			{
				OEUtils.Log("Sound disposed");
				m_SndData.Dispose();
				m_SndData = null;
			}

			base.Dispose();
		}
	}
}

/*
 * Manages one streamed music track and the stored music and sound-effect volumes. MusicPlay stops
 * and frees any previous track before loading the new one from the asset folder, then starts it
 * and reapplies the saved music volume. Both volumes are clamped to 0-1, and the music volume
 * carries over to later tracks. The sound-effect volume is only stored here.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Audio;

namespace GarnoLio
{
	public class PSSAudio
	{
		private BgmPlayer m_MusicPlayer;
		private Bgm m_MusicData;
		private float m_MusicVolume;
		private float m_SFXVolume;

		public PSSAudio ()
		{
			m_MusicVolume = 1.0f;
			m_SFXVolume = 1.0f;
        }

		public void MusicPlay(string name, string extension, bool bLoop = true)
		{
			MusicStop();
			string path = "/Application/Assets/" + name + "." + extension;
			m_MusicData = new Bgm(path);

			if (m_MusicData != null)
			{
				m_MusicPlayer = m_MusicData.CreatePlayer();
				m_MusicPlayer.Loop = bLoop;
				m_MusicPlayer.Play();
				MusicSetVolume(m_MusicVolume);
			}
		}
		
		public void MusicStop()
		{
			if (m_MusicPlayer != null)
			{
				if (m_MusicPlayer.Status == BgmStatus.Playing)
				{
					m_MusicPlayer.Stop();
				}
				// The player is disposed before its Bgm data, and both fields are nulled, so
				// repeated calls do nothing.
				m_MusicPlayer.Dispose();
				m_MusicPlayer = null;
			}

			if (m_MusicData != null)
			{
				m_MusicData.Dispose();
				m_MusicData = null;
			}

		}
		
		public void MusicSetVolume(float Volume)
		{
			m_MusicVolume = Volume;
			if (m_MusicVolume < 0.0f)
			{
				m_MusicVolume = 0.0f;
			}
			if (m_MusicVolume > 1.0f)
			{
				m_MusicVolume = 1.0f;
			}
			// With no track loaded, the clamped value is only stored and is applied by the next
			// MusicPlay.
			if (m_MusicPlayer != null)
			{
				m_MusicPlayer.Volume = m_MusicVolume;
			}
		}
		
		public float MusicGetVolume()
		{
			return m_MusicVolume;
		}
		

		public void SFXSetVolume(float Volume)
		{
			m_SFXVolume = Volume;
			if (m_SFXVolume < 0.0f)
			{
				m_SFXVolume = 0.0f;
			}
			if (m_SFXVolume > 1.0f)
			{
				m_SFXVolume = 1.0f;
			}
		}
		
		public float SFXGetVolume()
		{
			return m_SFXVolume;
		}
	}
}

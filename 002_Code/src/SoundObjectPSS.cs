/*
 * Plays one instance of a loaded sound through a player created from it. The effective volume is
 * the engine master volume times this object's own clamped volume. UpdateGlobalVolume recomputes
 * it and must be called again whenever the master volume changes. After Destroy, every method does
 * nothing and IsPlaying returns false.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Audio;

namespace GarnoLio
{
	public class SoundObjectPSS : SoundObject
	{
		private SoundPlayer m_SoundPlayer;
		private float m_Volume;

		public SoundObjectPSS(DataSoundPSS SndData)
	    {
			m_SoundPlayer = SndData.Data.CreatePlayer();
			m_Volume = 1.0f;
			UpdateGlobalVolume();
	    }
		
		public void Destroy()
		{
			if (m_SoundPlayer != null)
			{
				m_SoundPlayer.Dispose();
				m_SoundPlayer = null;
			}
		}

		public override void Play()
		{
			if (m_SoundPlayer != null)
			{
				m_SoundPlayer.Play();
			}
		}

		/// <summary>
		/// Clamps to 0-1; 1.5 becomes 1.0, and with a master volume of 0.5 the player gets 0.5.
		/// </summary>
		public override void SetVolume(float volume)
		{
			m_Volume = volume;
			if (m_Volume < 0.0f)
			{
				m_Volume = 0.0f;
			}
			if (m_Volume > 1.0f)
			{
				m_Volume = 1.0f;
			}
			UpdateGlobalVolume();
		}

		public void UpdateGlobalVolume()
		{
			if (m_SoundPlayer != null)
			{
				m_SoundPlayer.Volume = MelbeTor.Engine.SoundGetMasterVolume() * m_Volume;
			}
		}

		public override void SetPitch(float pitch)
		{
			if (m_SoundPlayer != null)
			{
				// The pitch value is passed to the playback rate without clamping.
				m_SoundPlayer.PlaybackRate = pitch;
			}
		}

		public override void Stop()
		{
			if (m_SoundPlayer != null)
			{
				m_SoundPlayer.Stop();
			}
		}

		public override void SetLoop(bool bLoop)
		{
			if (m_SoundPlayer != null)
			{
				m_SoundPlayer.Loop = bLoop;
			}
		}

		public override bool IsPlaying()
		{
			return (m_SoundPlayer != null) && (m_SoundPlayer.Status == SoundStatus.Playing);
		}


	}
}

/*
 * Defines a base sound asset whose volume starts at 1.0 and which logs when finalized, and a sound
 * object base whose playback methods do nothing until a subclass overrides them.
 */
namespace GarnoLio
{
	public class DataSound : DataBase
	{
		protected float m_Volume;

		public DataSound()
		{
			m_Volume = 1.0f;
		}

		~DataSound()
		{
			OEUtils.Log ("Sound Freed");
		}
	}

	public class SoundObject
	{
		public SoundObject()
        {
        }

		public virtual void Play()
		{
		}
		public virtual void SetVolume(float volume)
		{
		}
		public virtual void SetPitch(float pitch)
		{
		}
		public virtual void Stop()
		{
		}

		public virtual void SetLoop(bool bLoop)
		{
		}

		public virtual bool IsPlaying()
		{
			return false;
		}

	}
}

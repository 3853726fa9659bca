/*
 * Keeps a fixed pool of pre-spawned sound objects: up to 32 configurations, each with up to 8
 * voices, so one effect can overlap itself. A subclass registers configurations in its constructor
 * with AddConfig and overrides GetSound to supply the audio data. Play then reuses the first idle
 * voice of a configuration, and Stop halts its voices. Play, Stop and the subclasses' enum
 * overloads take a configuration's position in the order it was added, not the asset sound index.
 */
using GarnoLio;

namespace TractorTrails
{
	/// <summary>
	/// Settings for one registered sound: asset index, voice count, random pitch range, volume and
	/// looping.
	/// </summary>
	public class SoundConfig
	{
		public int soundIndex;
		public int maxPlay;
		public float minPitch;
		public float maxPitch;
		public float volume;
		public bool loop;
	}
	
	// Sound Manager
	public class SoundManager
	{
		public const int MAX_SOUND_OBJECT = 32;
		public const int MAX_PER_PLAY = 8;
		
		/// <summary>
		/// Rows are configuration positions and columns are voices; unused cells stay null.
		/// </summary>
		protected SoundObject[,] m_pSoundObj = new SoundObject[MAX_SOUND_OBJECT, MAX_PER_PLAY];
		protected SoundConfig[] m_configList;
		protected int m_configCount;
		
		public SoundManager()
		{
			for (int i = 0; i < MAX_SOUND_OBJECT; ++i)
			{
				for (int j = 0; j < MAX_PER_PLAY; ++j)
				{
					m_pSoundObj[i, j] = null;
				}
			}
			
			m_configList = new SoundConfig[MAX_SOUND_OBJECT];
			m_configCount = 0;
		}
		
		/// <summary>
		/// Silences each voice before stopping it and destroying it through the engine.
		/// </summary>
		public virtual void Dispose()
		{
			for (int i = 0; i < MAX_SOUND_OBJECT; ++i)
			{
				for (int j = 0; j < MAX_PER_PLAY; ++j)
				{
					if (m_pSoundObj[i, j] != null)
					{
						m_pSoundObj[i, j].SetVolume(0.0f);
						m_pSoundObj[i, j].Stop();
						MelbeTor.Engine.SoundObjectDestroy(m_pSoundObj[i, j]);
						m_pSoundObj[i, j] = null;
					}
				}
			}
		}
		
		// PLATFORM DEPENDENT !
		public virtual bool CanPlay()
		{
			// This base gate always allows playback; when an override returns false, both Play
			// overloads return null without playing anything.
			return true;
		}

		// PLATFORM DEPENDENT !
		public virtual DataSound GetSound(int soundIndex)
		{
			// The base class supplies no audio, so configs added without an override spawn no
			// voices.
			return null;
		}
		
		/// <summary>
		/// Registers the next configuration position and spawns its voices up front; once 32
		/// configs exist, it only logs. A maxPlay above 8 is clamped, so 10 becomes 8.
		/// </summary>
		public void AddConfig(int soundIndex, int maxPlay, float minPitch, float maxPitch, float volume, bool loop)
		{
			if (m_configCount >= MAX_SOUND_OBJECT)
			{
				OEUtils.Log("SoundManager: Can't add anymore configs!");
				return;
			}
			
			m_configList[m_configCount] = new SoundConfig();
			m_configList[m_configCount].soundIndex = soundIndex;
			m_configList[m_configCount].maxPlay = maxPlay;
			m_configList[m_configCount].minPitch = minPitch;
			m_configList[m_configCount].maxPitch = maxPitch;
			m_configList[m_configCount].volume = volume;
			m_configList[m_configCount].loop = loop;
			
			if (m_configList[m_configCount].maxPlay > MAX_PER_PLAY)
				m_configList[m_configCount].maxPlay = MAX_PER_PLAY;
				
			// SETUP THIS CONFIG
			for (int j = 0; j < m_configList[m_configCount].maxPlay; ++j)
			{
				if (m_pSoundObj[m_configCount, j] == null)
				{
					// A null sound or a failed spawn leaves that voice cell null, and Play and
					// Stop skip null cells. The position is still consumed, so later positions do
					// not shift.
					DataSound pSound = GetSound(m_configList[m_configCount].soundIndex);
					if (pSound != null)
					{
						m_pSoundObj[m_configCount, j] = MelbeTor.Engine.SoundObjectSpawn(pSound);
						if (m_pSoundObj[m_configCount, j] != null)
						{
							m_pSoundObj[m_configCount, j].SetVolume(m_configList[m_configCount].volume);
							m_pSoundObj[m_configCount, j].SetLoop(m_configList[m_configCount].loop);
						}
						else
						{
							OEUtils.Log("SoundManager: Setup - CANNOT SPAWN SOUND!");
						}
					}
				}
			}
		
			++m_configCount;
		}
		
		/// <summary>
		/// Starts the first idle voice of config index, using a pitch drawn between minPitch and
		/// maxPitch plus the config's volume and loop setting. It returns that voice, or null when
		/// every voice is busy, so the sound is dropped rather than queued.
		/// </summary>
		public virtual SoundObject Play(int index)
		{
			if (index < 0 || index >= MAX_SOUND_OBJECT)
				return null;

			if (!CanPlay())
				return null;
				
			SoundConfig pConfig = m_configList[index];
			
			for (int j = 0; j < pConfig.maxPlay; ++j)
			{
				if (m_pSoundObj[index, j] != null)
				{
					if (!m_pSoundObj[index, j].IsPlaying())
					{
						// CALC PITCH
						float pitch = 1.0f;
						// For example, TreeBurst1 ranges from 0.75 to 1.25, and a random factor of
						// 0.5 gives 0.75 + 0.5 * 0.5 = 1.0. With equal bounds the pitch is fixed.
						pitch = pConfig.minPitch + (pConfig.maxPitch - pConfig.minPitch) * OEMaths.Rand();
						
						m_pSoundObj[index, j].SetPitch(pitch);
						m_pSoundObj[index, j].SetVolume(pConfig.volume);
						m_pSoundObj[index, j].SetLoop(pConfig.loop);
						m_pSoundObj[index, j].Play();
						return m_pSoundObj[index, j];
					}
				}
			}

			return null;
		}
		
		/// <summary>
		/// Uses the same idle-voice search, but the caller's pitch and volume replace the config's.
		/// Loop is not reset here, so a voice keeps whatever loop setting it last received.
		/// </summary>
		public virtual SoundObject Play(int index, float pitch, float volume)
		{
			if (index < 0 || index >= MAX_SOUND_OBJECT)
				return null;

			if (!CanPlay())
				return null;
				
			SoundConfig pConfig = m_configList[index];
			
			for (int j = 0; j < pConfig.maxPlay; ++j)
			{
				if (m_pSoundObj[index, j] != null)
				{
					if (!m_pSoundObj[index, j].IsPlaying())
					{
						float p = pitch;
						m_pSoundObj[index, j].SetPitch(p);
						m_pSoundObj[index, j].SetVolume(volume);
						m_pSoundObj[index, j].Play();
						return m_pSoundObj[index, j];
					}
				}
			}

			return null;
		}
		
		/// <summary>
		/// Stops the config's voices that are playing, or every spawned voice when forceStop is
		/// set.
		/// </summary>
		public virtual void Stop(int index, bool forceStop = false)
		{
			if (index < 0 || index >= MAX_SOUND_OBJECT)
				return;
				
			SoundConfig pConfig = m_configList[index];
			
			for (int j = 0; j < pConfig.maxPlay; ++j)
			{
				if (m_pSoundObj[index, j] != null)
				{
					if (m_pSoundObj[index, j].IsPlaying() || forceStop)
					{
						m_pSoundObj[index, j].Stop();
					}
				}
			}
		}	
	}
	
	// Sound Manager: COMMON
	public class CommonSoundManager : SoundManager
	{
		public CommonSoundManager()
			: base()
		{
			// Registration order gives the common sounds positions 0 to 5.
			AddConfig((int)AssetDefines.Sound.UIClick, 2, 1.0f, 1.0f, 0.75f, false);
			AddConfig((int)AssetDefines.Sound.UIClickBack, 2, 1.0f, 1.0f, 0.75f, false);
			AddConfig((int)AssetDefines.Sound.UIPurchase, 1, 1.0f, 1.0f, 0.75f, false);
			AddConfig((int)AssetDefines.Sound.UIScore, 5, 1.0f, 1.0f, 0.65f, false);
			AddConfig((int)AssetDefines.Sound.UIFadeIn, 1, 1.0f, 1.0f, 0.4f, false);
			AddConfig((int)AssetDefines.Sound.UIFadeOut, 1, 1.0f, 1.0f, 0.4f, false);
		}

		public override DataSound GetSound(int soundIndex)
		{
			return Globals.g_pAsset.GetSound(soundIndex);
		}

		public virtual SoundObject Play(CommonSoundType index)
		{
			return base.Play((int)index);
		}
	}
	
	// Sound Manager: LEVEL
	public class LevelSoundManager : SoundManager
	{
		public LevelSoundManager()
			: base()
		{
			AddConfig((int)AssetDefines.Sound.UIStarPop, 3, 1.0f, 1.0f, 0.65f, false);
			AddConfig((int)AssetDefines.Sound.UIAllStars, 1, 1.0f, 1.0f, 0.75f, false);

			AddConfig((int)AssetDefines.Sound.UICleared, 1, 1.0f, 1.0f, 0.75f, false);
			AddConfig((int)AssetDefines.Sound.UIGameOver, 1, 1.0f, 1.0f, 0.75f, false);
			AddConfig((int)AssetDefines.Sound.UITractorPass, 1, 1.0f, 1.0f, 0.75f, false);

			// The engine loops are registered at volume 0, so the plain Play starts them silent;
			// the pitch and volume overload gives them an audible level.
			AddConfig((int)AssetDefines.Sound.EngineLoop, 1, 1.0f, 1.0f, 0.0f, true);
			AddConfig((int)AssetDefines.Sound.EngineIdleLoop, 1, 1.0f, 1.0f, 0.0f, true);

			AddConfig((int)AssetDefines.Sound.TractorLand, 1, 1.0f, 1.0f, 0.75f, false);
			// The CarBump sounds vary in pitch between 1.0 and 1.25 on each plain Play; TreeBurst1
			// and BirdStartle also use pitch ranges.
			AddConfig((int)AssetDefines.Sound.CarBump1, 2, 1.0f, 1.25f, 0.75f, false);
			AddConfig((int)AssetDefines.Sound.CarBump2, 2, 1.0f, 1.25f, 0.75f, false);

			AddConfig((int)AssetDefines.Sound.CarJump1, 1, 1.0f, 1.0f, 0.8f, false);
			AddConfig((int)AssetDefines.Sound.CarJump2, 1, 1.0f, 1.0f, 0.8f, false);
			AddConfig((int)AssetDefines.Sound.CarJump3, 1, 1.0f, 1.0f, 0.8f, false);

			AddConfig((int)AssetDefines.Sound.CarMud1, 2, 1.0f, 1.0f, 1.0f, false);
			AddConfig((int)AssetDefines.Sound.Horn, 1, 1.0f, 1.0f, 1.0f, false);
			AddConfig((int)AssetDefines.Sound.TreeShootPop, 4, 1.0f, 1.0f, 1.0f, false);
			AddConfig((int)AssetDefines.Sound.TreePop, 4, 1.0f, 1.0f, 0.8f, false);
			AddConfig((int)AssetDefines.Sound.TreeBurst1, 4, 0.75f, 1.25f, 0.25f, false);

			AddConfig((int)AssetDefines.Sound.HayBurst, 2, 1.0f, 1.0f, 1.0f, false);
			AddConfig((int)AssetDefines.Sound.WaterSplash, 1, 1.0f, 1.0f, 1.0f, false);

			AddConfig((int)AssetDefines.Sound.BirdStartle, 2, 0.95f, 1.05f, 0.65f, false);
			AddConfig((int)AssetDefines.Sound.StarPickup, 1, 1.0f, 1.0f, 1.0f, false);

			AddConfig((int)AssetDefines.Sound.Rain, 1, 1.0f, 1.0f, 0.5f, true);
			AddConfig((int)AssetDefines.Sound.Birds, 1, 1.0f, 1.0f, 0.5f, true);
			AddConfig((int)AssetDefines.Sound.Snow, 1, 1.0f, 1.0f, 0.5f, true);
			AddConfig((int)AssetDefines.Sound.Windy, 1, 1.0f, 1.0f, 0.5f, true);
		}

		public override DataSound GetSound(int soundIndex)
		{
			return Globals.g_pAsset.GetSound(soundIndex);
		}
		
		public virtual SoundObject Play(LevelSoundType index)
		{
			return base.Play((int)index);
		}
		
		/// <summary>
		/// Lets level code set a voice's pitch and volume directly, which the silent engine loops
		/// need in order to be heard.
		/// </summary>
		public virtual SoundObject Play(LevelSoundType index, float pitch, float volume)
		{
			return base.Play((int)index, pitch, volume);
		}
		
		public virtual void Stop(LevelSoundType index, bool forceStop = false)
		{
			base.Stop((int)index, forceStop);
		}
	}
}

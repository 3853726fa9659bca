// Stand-in for the PSM runtime: audio. It plays nothing; players keep their settings and report a true status.
using System;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace Sce.PlayStation.Core.Audio
{
	public enum SoundStatus
	{
		Stopped, Playing
	}

	public enum BgmStatus
	{
		Stopped, Playing
	}

	public class Sound : IDisposable
	{
		internal readonly double m_length;	// seconds

		public Sound(string fileName)
		{
			if (!File.Exists(fileName))
			{
				throw new FileNotFoundException("Sound file not found", fileName);
			}
			m_length = WavLength(fileName);
		}

		// data chunk size / byte rate; 0 when the file is not a readable WAV.
		private static double WavLength(string fileName)
		{
			using (BinaryReader r = new BinaryReader(File.OpenRead(fileName)))
			{
				try
				{
					if (Encoding.ASCII.GetString(r.ReadBytes(4)) != "RIFF" || r.ReadInt32() < 0 || Encoding.ASCII.GetString(r.ReadBytes(4)) != "WAVE")
					{
						return 0;
					}
					int byteRate = 0;
					while (true)
					{
						string id = Encoding.ASCII.GetString(r.ReadBytes(4));
						long size = r.ReadUInt32();
						if (id == "data")
						{
							return byteRate > 0 ? size / (double)byteRate : 0;
						}
						long next = r.BaseStream.Position + size + (size & 1);
						if (id == "fmt ")
						{
							r.ReadBytes(8);
							byteRate = r.ReadInt32();
						}
						r.BaseStream.Position = next;
					}
				}
				catch (EndOfStreamException)
				{
					return 0;
				}
			}
		}

		public SoundPlayer CreatePlayer()
		{
			return new SoundPlayer(this);
		}

		public void Dispose() { }
	}

	public class SoundPlayer : IDisposable
	{
		private readonly Sound m_sound;
		private readonly Stopwatch m_clock = new Stopwatch();
		private SoundStatus m_status = SoundStatus.Stopped;

		public float Volume { get; set; } = 1f;
		public float PlaybackRate { get; set; } = 1f;
		public bool Loop { get; set; }

		internal SoundPlayer(Sound sound)
		{
			m_sound = sound;
		}

		// A sound that does not loop stops once its length has passed since Play.
		public SoundStatus Status
		{
			get
			{
				// Status is worked out from the time since Play against the WAV length, not from
				// real playback; in PSM it reports the player's actual state.
				if (m_status == SoundStatus.Playing && !Loop && m_clock.Elapsed.TotalSeconds >= m_sound.m_length)
				{
					Stop();
				}
				return m_status;
			}
		}

		public void Play()
		{
			m_status = SoundStatus.Playing;
			m_clock.Restart();
		}

		public void Stop()
		{
			m_status = SoundStatus.Stopped;
			m_clock.Reset();
		}

		public void Dispose() { }
	}

	public class Bgm : IDisposable
	{
		public Bgm(string fileName)
		{
			if (!File.Exists(fileName))
			{
				throw new FileNotFoundException("Music file not found", fileName);
			}
		}

		public BgmPlayer CreatePlayer()
		{
			return new BgmPlayer();
		}

		public void Dispose() { }
	}

	public class BgmPlayer : IDisposable
	{
		public float Volume { get; set; } = 1f;
		public bool Loop { get; set; }
		public BgmStatus Status { get; private set; } = BgmStatus.Stopped;

		internal BgmPlayer()
		{
		}

		public void Play()
		{
			Status = BgmStatus.Playing;
		}

		public void Stop()
		{
			Status = BgmStatus.Stopped;
		}

		public void Dispose() { }
	}
}

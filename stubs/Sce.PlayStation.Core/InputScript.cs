// Stand-in for the PSM runtime: the host's input, played from a script of timed events (stand-in only).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Input;

namespace Sce.PlayStation.StandIn
{
	// One event a line, '#' starts a comment:
	//   <frame> touch <finger> down|move|up <x> <y>   (pixels, 960x544, origin top-left, y down)
	//   <frame> pad <button> down|up                  (a GamePadButtons name)
	//   <frame> quit
	public static class InputScript
	{
		private static Dictionary<int, List<Action>> m_events;
		internal static List<TouchData> m_fingers = new List<TouchData>();
		internal static GamePadData m_pad;

		public static int Frame { get; private set; } = -1;

		public static void Load(string path)
		{
			LoadText(File.ReadAllText(path));
		}

		public static void LoadText(string text)
		{
			Dictionary<int, List<Action>> events = new Dictionary<int, List<Action>>();
			string[] lines = text.Split('\n');
			for (int i = 0; i < lines.Length; i++)
			{
				string[] t = lines[i].Split('#')[0].Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
				if (t.Length == 0)
				{
					continue;
				}
				Action a = Parse(t);
				int frame;
				if (a == null || !int.TryParse(t[0], NumberStyles.None, CultureInfo.InvariantCulture, out frame))
				{
					throw new FormatException("Input script line " + (i + 1) + ": \"" + lines[i].Trim() + "\"");
				}
				if (!events.ContainsKey(frame))
				{
					events[frame] = new List<Action>();
				}
				events[frame].Add(a);
			}
			m_events = events;
			Frame = -1;
			m_fingers.Clear();
			m_pad = new GamePadData();
			SystemEvents.QuitRequested = false;
		}

		private static Action Parse(string[] t)
		{
			float x, y;
			int id;
			if (t.Length == 2 && t[1] == "quit")
			{
				return () => SystemEvents.QuitRequested = true;
			}
			if (t.Length == 4 && t[1] == "pad" && Enum.IsDefined(typeof(GamePadButtons), t[2]) && (t[3] == "down" || t[3] == "up"))
			{
				GamePadButtons b = Enum.Parse<GamePadButtons>(t[2]);
				return t[3] == "down" ? () => Press(b) : () => Release(b);
			}
			if (t.Length == 6 && t[1] == "touch" && int.TryParse(t[2], NumberStyles.None, CultureInfo.InvariantCulture, out id)
				&& float.TryParse(t[4], NumberStyles.Float, CultureInfo.InvariantCulture, out x)
				&& float.TryParse(t[5], NumberStyles.Float, CultureInfo.InvariantCulture, out y)
				&& (t[3] == "down" || t[3] == "move" || t[3] == "up"))
			{
				TouchStatus s = t[3] == "down" ? TouchStatus.Down : t[3] == "up" ? TouchStatus.Up : TouchStatus.Move;
				return () => SetFinger(id, s, x / 960f - 0.5f, y / 544f - 0.5f);
			}
			return null;
		}

		private static void Press(GamePadButtons b)
		{
			m_pad.ButtonsDown |= b & ~m_pad.Buttons;
			m_pad.Buttons |= b;
		}

		private static void Release(GamePadButtons b)
		{
			m_pad.ButtonsUp |= b & m_pad.Buttons;
			m_pad.Buttons &= ~b;
		}

		// A finger is Down on its down frame, Move while held, Up once on its lift frame, then gone.
		private static void SetFinger(int id, TouchStatus s, float x, float y)
		{
			int i = m_fingers.FindIndex(f => f.ID == id);
			if (s == TouchStatus.Down && i < 0)
			{
				m_fingers.Add(new TouchData { ID = id, Status = s, X = x, Y = y });
			}
			else if (i >= 0)
			{
				TouchData f = m_fingers[i];
				f.X = x;
				f.Y = y;
				f.Status = (s == TouchStatus.Up) ? s : f.Status;
				m_fingers[i] = f;
			}
		}

		internal static void NextFrame()
		{
			if (m_events == null)
			{
				string path = global::System.Environment.GetEnvironmentVariable("PSM_INPUT_SCRIPT");
				if (string.IsNullOrEmpty(path))
				{
					LoadText("");
				}
				else
				{
					Load(path);
				}
			}
			Frame++;
			m_fingers.RemoveAll(f => f.Status == TouchStatus.Up);
			for (int i = 0; i < m_fingers.Count; i++)
			{
				TouchData f = m_fingers[i];
				f.Status = TouchStatus.Move;
				m_fingers[i] = f;
			}
			m_pad.ButtonsDown = 0;
			m_pad.ButtonsUp = 0;
			List<Action> list;
			if (m_events.TryGetValue(Frame, out list))
			{
				foreach (Action a in list)
				{
					a();
				}
			}
		}
	}
}

// Stand-in for the PSM runtime: touch and pad state of the current frame, as the input script holds it.
using System;
using System.Collections.Generic;
using Sce.PlayStation.StandIn;

namespace Sce.PlayStation.Core.Input
{
	public enum TouchStatus
	{
		None, Down, Up, Move, Canceled
	}

	public struct TouchData
	{
		public int ID;
		public TouchStatus Status;
		public float X;	// px / 960 - 0.5
		public float Y;	// py / 544 - 0.5, y down
	}

	public static class Touch
	{
		public static List<TouchData> GetData(int deviceIndex)
		{
			// deviceIndex is ignored, unlike PSM, which picks the touch device by it.
			return new List<TouchData>(InputScript.m_fingers);
		}
	}

	[Flags]
	public enum GamePadButtons
	{
		Left = 1, Up = 2, Right = 4, Down = 8, Square = 16, Triangle = 32, Circle = 64, Cross = 128,
		Start = 256, Select = 512, L = 1024, R = 2048, Enter = 65536, Back = 131072
	}

	public struct GamePadData
	{
		public GamePadButtons Buttons;
		public GamePadButtons ButtonsDown;
		public GamePadButtons ButtonsUp;
	}

	public static class GamePad
	{
		public static GamePadData GetData(int deviceIndex)
		{
			return InputScript.m_pad;
		}
	}
}

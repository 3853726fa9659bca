/*
 * Runs the PSM main loop. Each frame it pumps system events, measures elapsed seconds, turns touch
 * and pad data into handler callbacks, updates objects and draws. Touches map to fixed slots in
 * m_TouchID, so a finger keeps one index while it is down. Drawing goes background, then game,
 * then UI layers, and the loop ends on a system quit or after RequestQuit.
 */
using System.Collections.Generic;
using System.Diagnostics;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Input;

namespace GarnoLio
{
	public class MelbeTorPSS : MelbeTor
	{
		// PSM pad flag of each ePSS_GAMEPAD_BUTTON index (Left = 0 ... Back = 13)
		private static readonly GamePadButtons[] s_GamePadButtons =
		{
			GamePadButtons.Left, GamePadButtons.Up, GamePadButtons.Right, GamePadButtons.Down,
			GamePadButtons.Square, GamePadButtons.Triangle, GamePadButtons.Circle, GamePadButtons.Cross,
			GamePadButtons.Start, GamePadButtons.Select, GamePadButtons.L, GamePadButtons.R,
			GamePadButtons.Enter, GamePadButtons.Back,
		};

		private int[] m_TouchID = new int[OEDefines.TOUCH_NUM_MAX];
		private bool m_QuitRequested;

		public static PSSGfxContext GfxContext { get; private set; }

		public MelbeTorPSS(OEConfig config) : base(config)
		{
			GfxContext = new PSSGfxContext();
			m_pAudio = new PSSAudio();
			for (int i = 0; i < m_TouchID.Length; ++i)
			{
				// Marks every slot free; left at 0, each slot would read as holding finger ID 0.
				m_TouchID[i] = -1;
			}
		}

		public void PSS_MainLoop()
		{
			Stopwatch pTimer = Stopwatch.StartNew();
			while (!SystemEvents.QuitRequested && !m_QuitRequested)
			{
				SystemEvents.CheckEvents();
				float TElapse = (float)pTimer.Elapsed.TotalSeconds;
				// Restarting right after the read makes each TElapse the full length of the
				// previous pass, input and draw included.
				pTimer.Restart();

				UpdateTouch();
				UpdateGamePad();
				ObjectsUpdate(TElapse);
				Draw();
			}
		}

		// The game asks the main loop to end after the current frame
		public void RequestQuit()
		{
			m_QuitRequested = true;
		}

		// PSM touch (-0.5..0.5, y down) to screen pixels (origin bottom left, y up), one slot per finger
		private void UpdateTouch()
		{
			foreach (TouchData data in Touch.GetData(0))
			{
				OEVector2 pos = new OEVector2();
				// Example on 960x544: X=0.25, Y=-0.25 gives (720, 408).
				pos.Set((data.X + 0.5f) * Config.screenWidth, (0.5f - data.Y) * Config.screenHeight);
				int slot = GetTouchSlot(data.ID);
				// An unknown ID takes a free slot only on Down. A move or release of an untracked
				// finger, or a Down with all slots full, is dropped.
				if (slot < 0)
				{
					slot = GetTouchSlot(-1);
					if (data.Status != TouchStatus.Down || slot < 0)
					{
						continue;
					}
					m_TouchID[slot] = data.ID;
					m_TouchPos[slot] = pos;
					if (m_pTouchHandler != null)
					{
						m_pTouchHandler.TouchAdded(slot, pos);
					}
				}
				else if (data.Status == TouchStatus.Up || data.Status == TouchStatus.Canceled)
				{
					m_TouchID[slot] = -1;
					m_TouchPos[slot].Set(-1.0f, -1.0f);
					if (m_pTouchHandler != null)
					{
						// The handler gets the release position, while the stored one is reset to
						// (-1,-1).
						m_pTouchHandler.TouchRemoved(slot, pos);
					}
				}
				else if (pos.x != m_TouchPos[slot].x || pos.y != m_TouchPos[slot].y)
				{
					OEVector2 from = m_TouchPos[slot];
					m_TouchPos[slot] = pos;
					if (m_pTouchHandler != null)
					{
						m_pTouchHandler.TouchMoved(slot, from, pos);
					}
				}
			}
		}

		private int GetTouchSlot(int id)
		{
			return System.Array.IndexOf(m_TouchID, id);
		}

		private void UpdateGamePad()
		{
			GamePadData data = GamePad.GetData(0);
			if (m_pTouchHandler == null)
			{
				return;
			}
			for (int i = 0; i < s_GamePadButtons.Length; ++i)
			{
				// The index passed is the table position, not the flag value: Circle gives 6.
				if ((data.ButtonsDown & s_GamePadButtons[i]) != 0)
				{
					m_pTouchHandler.GamePadBtnPressed(i);
				}
				if ((data.ButtonsUp & s_GamePadButtons[i]) != 0)
				{
					m_pTouchHandler.GamePadBtnReleased(i);
				}
			}
		}

		private void Draw()
		{
			GfxContext.StartBGDraw();
			for (int layer = 0; layer < Config.bgObjectsNumLayers; ++layer)
			{
				ObjectsDraw(eObjectCategory.Background, layer);
			}

			GfxContext.StartGameObjectDraw();
			// The game layer count comes from m_DrawObjects, not the config. In each layer,
			// ObjectsDraw runs before that layer's external objects.
			for (int layer = 0; layer < m_DrawObjects.Length; ++layer)
			{
				ObjectsDraw(eObjectCategory.Game, layer);
				List<IExternalObject> objects = m_DrawObjects[layer];
				for (int i = 0; i < objects.Count; ++i)
				{
					objects[i].Draw(layer);
				}
			}

			GfxContext.StartUIDraw();
			for (int layer = 0; layer < m_DrawUIObjects.Length; ++layer)
			{
				ObjectsDraw(eObjectCategory.UI, layer);
				List<IExternalObject> objects = m_DrawUIObjects[layer];
				for (int i = 0; i < objects.Count; ++i)
				{
					objects[i].UIDraw(layer);
				}
			}
			GfxContext.FinishDraw();
		}
	}
}

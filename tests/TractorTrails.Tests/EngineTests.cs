/*
 * Spawns one 100x50 UI button, records every press the engine reports with the script frame it
 * came on, and plays two touches: finger 0 goes down on the button but slides off to (600,300)
 * before lifting, while finger 1 goes down and lifts on it.
 */
using System.Collections.Generic;
using GarnoLio;
using Sce.PlayStation.StandIn;
using Xunit;

namespace TractorTrails.Tests
{
	public class EngineTests
	{
		private class TouchHandler : IExternalObject
		{
			public List<(GameObjectSpriteBtn, int)> m_Pressed = new List<(GameObjectSpriteBtn, int)>();

			public override void TouchBtnPressed(GameObjectSpriteBtn pBtn)
			{
				m_Pressed.Add((pBtn, InputScript.Frame));
			}
		}

		[Fact]
		public void AButtonIsPressedOnlyByAFingerLiftedOnIt()
		{
			OEConfig config = new OEConfig();
			config.gameObjectsNumLayers = 1;
			config.uiObjectsNumLayers = 16;
			MelbeTorPSS pEngine = new MelbeTorPSS(config);
			// 100x50 at (200,400) in screen pixels, y up: rows 119..169 from the top of the 544 pixel screen
			GameObjectSpriteBtn pBtn = pEngine.ObjectSpawnSpriteBtn(null, eObjectCategory.UI, 3);
			pBtn.SetSize(100, 50);
			pBtn.SetPosition(200, 400, 0);
			TouchHandler pHandler = new TouchHandler();
			pEngine.RegisterExternalTouchHandler(pHandler);

			InputScript.LoadText(
				"1 touch 0 down 210 150\n2 touch 0 move 600 300\n3 touch 0 up 600 300\n" +
				"5 touch 1 down 190 130\n6 touch 1 up 190 130\n8 quit\n");
			pEngine.PSS_MainLoop();

			// Only the lift on frame 6 counts: finger 0 went down on the button but lifted at
			// (600,300), off it.
			Assert.Equal(new[] { (pBtn, 6) }, pHandler.m_Pressed);
		}
	}
}

/*
 * A ground bird on the level: each update it either pecks at random intervals or, once the vehicle
 * comes within 96 units, flies off on a random heading while climbing faster and faster, and kills
 * itself when it leaves the screen area or rises above 1024. Taking flight adds to a saved total,
 * requests an achievement from 1500 on, and plays a startle sound. Crow reuses all of this and
 * only swaps the three animation ids set in the constructor.
 */
using GarnoLio;

namespace TractorTrails
{
	public class Bird : Furniture
	{
		protected int m_animIdle;
		protected int m_animPeck;
		protected int m_animFly;
		protected bool m_flyAway;
		protected float m_peckTime;
		protected OEVector3 m_velocity = new OEVector3();

		public Bird()
		{
			m_animIdle = 61;
			m_animPeck = 62;
			m_animFly = 63;
			m_flyAway = false;
			m_peckTime = 1.0f + OEMaths.Rand() * 3.0f;
			m_velocity.Set(0.0f, 0.0f, 0.0f);
		}

		public override void Update(float TElapse)
		{
			OEVector3 position;
			GetPosition(out position);
			if(m_flyAway == true)
			{
				// Climb speed starts at 64 and gains 128 each second; the sideways speed stays at
				// 96 units per second on the chosen heading.
				m_velocity.z += TElapse * 128.0f;
				SetPosition(position + m_velocity * TElapse);

				// gone once off the screen
				Camera pCamera = Globals.LevelManager_GetCamera();
				OEConfig config = MelbeTor.Config;
				OEVector2 screenPos = new OEVector2();
				if(pCamera != null)
				{
					pCamera.ConvertWorldToScreen(position, out screenPos);
				}
				// Gone once above z 1024, or more than 64 pixels beyond any screen edge.
				if(position.z > 1024.0f || screenPos.x < -64.0f || screenPos.y < -64.0f || screenPos.x > config.screenWidth + 64.0f || screenPos.y > config.screenHeight + 64.0f)
				{
					Kill();
				}
			}
			else
			{
				// startled by the vehicle
				World pWorld = Globals.LevelManager_GetWorld();
				if(pWorld != null && pWorld.GetVehicle() != null)
				{
					OEVector3 vehiclePosition;
					pWorld.GetVehicle().GetPosition(out vehiclePosition);
					// Squared distances avoid a square root: within 96 units the bird is startled.
					if(OEMaths.Vector3_Dist2(position, vehiclePosition) < 96.0f * 96.0f)
					{
						FlyAway();
					}
				}

				m_peckTime -= TElapse;
				if(m_peckTime <= 0.0f)
				{
					m_peckTime = 2.0f + OEMaths.Rand() * 3.0f;
					PlayAnim(m_animPeck);
				}
			}

			base.Update(TElapse);
		}

		public override WorldObjectType GetWorldObjectType()
		{
			return WorldObjectType.Bird;
		}

		public override float GetRealWidth()
		{
			return 32.0f;
		}

		public override float GetRealHeight()
		{
			return 32.0f;
		}

		public override int GetTexture()
		{
			return 11;
		}

		public override bool CanSway()
		{
			return false;
		}

		public override void PlayAnimIdle()
		{
			PlayAnim(m_animIdle);
		}

		public void FlyAway()
		{
			// Repeated triggers are ignored, so a bird gets one heading and is counted once.
			if(m_flyAway == true)
			{
				return;
			}
			m_flyAway = true;

			float angle = OEMaths.Rand() * OEMaths.PI * 2.0f;
			m_velocity.Set(OEMaths.Cos(angle) * 96.0f, OEMaths.Sin(angle) * 96.0f, 64.0f);
			PlayAnim(m_animFly);

			GameData pGameData = Globals.g_pGameManager.GetGameData();
			if(pGameData != null)
			{
				pGameData.birdFlyTotalCount++;
				if(pGameData.birdFlyTotalCount >= 1500)
				{
					Social pSocial = Globals.g_pGameManager.GetSocial();
					if(pSocial != null)
					{
						pSocial.UnlockAchievement((int)AchievementType.BeAScarecrow);
					}
				}
			}

			LevelSoundManager pSoundManager = Globals.g_pGameManager.GetLevelSoundManager();
			if(pSoundManager != null)
			{
				pSoundManager.Play(LevelSoundType.BirdStartle);
			}
		}

		protected override void OnAnim(CallbackData pData)
		{
			// Only the end of a peck returns to idle, and never while the bird is flying.
			if(pData.param1 == (int)TextureAnimEvent.STOPPED && pData.param2 == m_animPeck && m_flyAway == false)
			{
				PlayAnimIdle();
			}
		}
	}
}

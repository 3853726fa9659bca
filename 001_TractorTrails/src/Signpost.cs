/*
 * A furniture object whose visibility follows a three-way state: hidden at alpha 0, shown at alpha
 * 1 with animation 50, or disabled at alpha 0.5. It sorts by the Vector3_Dist2 value from the
 * camera to a point 6 units above itself.
 */
namespace TractorTrails
{
    public class Signpost : Furniture
    {
        // members
        protected SignpostState m_state;

        // functions
        public Signpost()
        {
            m_state = SignpostState.Hide;
        }

        public override void Dispose()
        {
            base.Dispose();
        }

        public override void Create()
        {
            // base.Create runs first, so the zero alpha set after it is what stays in effect.
            base.Create();

            // start hidden
            m_alpha = 0.0f;
        }

        public override void Draw()
        {
            base.Draw();
        }

        public override float GetSortingValue()
        {
            float value = 0;

            // get distance to cam plus some height
            Camera pCamera = Globals.LevelManager_GetCamera();
            if (pCamera != null)
            {
                // The camera position is read from the [3,x] row of the camera's inverse model
                // matrix.
                Matrix44 invModel = pCamera.GetInvModelMatrix();
                GarnoLio.OEVector3 camPos = new GarnoLio.OEVector3();
                camPos.x = invModel.M[3,0];
                camPos.y = invModel.M[3,1];
                camPos.z = invModel.M[3,2];
                GarnoLio.OEVector3 pos;
                GetPosition(out pos);
                // Measuring from 6 units above the base shifts where the sign falls among its
                // neighbours; with no camera the value stays 0.
                pos.y += 6;
                value = GarnoLio.OEMaths.Vector3_Dist2(camPos, pos);
            }
			
			return value;
        }
        public override WorldObjectType GetWorldObjectType()
        {
            return WorldObjectType.Signpost;
        }

        public override float GetRealWidth()
        {
            return 64.0f;
        }
        public override float GetRealHeight()
        {
            return 64.0f;
        }
        public override float GetHeightCoefOffset()
        {
            return 0.35f;
        }

        public override int GetTexture()
        {
            return 11;
        }

        public void SetState(SignpostState state)
        {
            m_state = state;
            // Any state other than these three leaves m_alpha as it was.
            if(m_state == SignpostState.Hide)
            {
                m_alpha = 0.0f;
            }
            else if(m_state == SignpostState.Show)
            {
                m_alpha = 1.0f;
                PlayAnim(50);
            }
            else if(m_state == SignpostState.Disabled)
            {
                m_alpha = 0.5f;
            }
        }

        public SignpostState GetState()
        {
            return m_state;
        }
    }
}

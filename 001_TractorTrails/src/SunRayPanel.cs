/*
 * Wraps a SunRayManager that uses region 41 of the main texture. Create builds the manager once.
 * Each Update gives it the panel's current matrix and then advances it. UpdateMatrix places the
 * panel at the grid's half-height, left cell relative to its parent. The rays are drawn only
 * during the HUD layer pass.
 */
using System.IO;
//
using GarnoLio;

namespace TractorTrails
{
	public class SunRayPanel : UIPanel
	{
		protected SunRayManager				m_pSunRayManager;

		public SunRayPanel():
			base()
		{
			m_pSunRayManager = null;
		}
		public override void Dispose()
		{
			if(m_pSunRayManager!=null) { m_pSunRayManager.Dispose(); m_pSunRayManager=null; }
			base.Dispose();
		}

		public override void Create()
		{
			if(m_pSunRayManager==null)
			{
				m_pSunRayManager = new SunRayManager();
				m_pSunRayManager.SetTextureRegion(Constants.TEXTURE_MAIN, 41);
				m_pSunRayManager.Create();
			}
		}
		public override void Update(float TElapse)
		{
			base.Update(TElapse);

			if(m_pSunRayManager!=null)
			{
				// The matrix is passed before Update so the manager advances with this frame's
				// placement.
				m_pSunRayManager.SetExternalMatrix(m_mat);
				m_pSunRayManager.Update(TElapse);
			}
		}
		public override void UpdateMatrix()
		{
			OEVector3 pos = new OEVector3();
			pos.Set(0.0f, 0.0f, 0.0f);

			OEMatrix43 matTran = new OEMatrix43(true);

			OEMaths.Matrix43_SetIdentity( ref matTran );

			if(m_pParent!=null)
			{
				FrontendManager frontend = Globals.g_pFrontendManager;
				if(frontend!=null) { frontend.GetPositionFromGrid(OE_SCREEN_Y_POS_HALF, OE_SCREEN_X_POS_LEFT, ref pos); }

				OEMaths.Matrix43_SetPosition( ref matTran, pos );
				OEMaths.Matrix43_MultMatrix43( ref m_mat, matTran, m_pParent.GetMatrix() );
			}
		}

		public override void UIDraw(int layer)
		{
			base.UIDraw(layer);

			// Other layers only get the base drawing; the rays appear on the HUD layer alone.
			if(layer==Constants.UI_LAYER_HUD)
			{
				if(m_pSunRayManager!=null) m_pSunRayManager.Draw();
			}
		}
	}
}

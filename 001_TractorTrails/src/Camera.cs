/*
 * Perspective camera that keeps a view matrix, a projection matrix and their inverses, and
 * converts between world points and screen pixels. SetPositionRotation and SetPositionLookat
 * rebuild m_modelMatrix and raise m_updateMatrix. The next Update call rebuilds the projection and
 * its inverse and inverts the model matrix, then sets m_updated for that frame only.
 * GetInvModelMatrix and ConvertScreenToRay read that inverse, so they follow a setter correctly
 * only after Update has run. SetShake keeps Update rebuilding every frame until its countdown
 * reaches zero.
 */
using GarnoLio;

namespace TractorTrails
{
	public class Camera
	{
		public float						m_fov;
		public float						m_aspect;
		public float						m_nearZ;
		public float						m_farZ;

		/// <summary>
		/// Set by the setters and by an active shake; Update consumes it and rebuilds the derived
		/// matrices.
		/// </summary>
		protected bool						m_updateMatrix;
		/// <summary>
		/// True only from the Update that rebuilt the matrices until the next Update call, so
		/// IsUpdated reports a one-frame change.
		/// </summary>
		protected bool						m_updated;

		protected Matrix44					m_projectionMatrix               = new Matrix44(true);
		protected Matrix44					m_modelMatrix                    = new Matrix44(true);
		protected Matrix44					m_invProjectionMatrix            = new Matrix44(true);
		protected Matrix44					m_invModelMatrix                 = new Matrix44(true);

		public OEVector3					m_cachedPosition                 = new OEVector3();
		public OEVector3					m_cachedLookAt                   = new OEVector3();

		protected float						m_shakeTime;
		protected float						m_shakeTimeMax;
		protected float						m_shakePower;
		protected OEVector3					m_shakeFromPosition              = new OEVector3();
		protected OEVector3					m_shakeFromLookAt                = new OEVector3();

		public							Camera()
		{
			//
			// Get windows aspect ratio
			m_aspect				= 0;
			
			//
			// Get fov
			m_fov					= 0.4886922f;
			
			//
			// Near clip
			m_nearZ					= 1.0f;
			
			//
			// Far clip
			m_farZ					= 8000.0f;
			
			//
			// Init matrices
			m_updateMatrix			= true;
			m_updated				= false;
			Utils.Matrix44_SetIdentity(ref m_projectionMatrix);
			Utils.Matrix44_SetIdentity(ref m_modelMatrix);
			Utils.Matrix44_SetIdentity(ref m_invProjectionMatrix);
			Utils.Matrix44_SetIdentity(ref m_invModelMatrix);
			
			m_cachedPosition.Set(0.0f, 0.0f, 0.0f);
			m_cachedLookAt.Set(0.0f, 0.0f, 0.0f);

			m_shakeTime				= 0.0f;
			m_shakeTimeMax			= 0.0f;
			m_shakePower			= 0.0f;

			m_shakeFromPosition.Set(0.0f, 0.0f, 0.0f);
			m_shakeFromLookAt.Set(0.0f, 0.0f, 0.0f);

			// The aspect ratio stays 0 when no graphics context exists.
			PSSGfxContext gfx	= MelbeTorPSS.GfxContext;
			if (gfx != null)
			{
				float ww			= gfx.WindowWidth;
				float wh			= gfx.WindowHeight;
				m_aspect			= ww / wh;
			}
		}

		public virtual void Dispose()
		{
		}
		
		public void Update(float TElapse)
		{
			// Cleared first so the flag marks only the frame in which a rebuild happens.
			if (m_updated) {
				m_updated			= false;
			}

			if (m_shakeTime > 0.0f) {
				m_updateMatrix = true;

				// The countdown is clamped at 0 so the test above stops forcing rebuilds once the
				// shake ends.
				m_shakeTime		-= TElapse;
				if (m_shakeTime < 0.0f) {
					m_shakeTime	= 0.0f;
				}
			}

			if (m_updateMatrix)
			{
				m_updateMatrix = false;
				m_updated = true;
				
				Matrix44 proj = new Matrix44(true);
				Matrix44 tmp = new Matrix44(true);
				
				//
				// Build projection matrix
				Utils.BuildPerspProjMat(ref proj, m_fov, m_aspect, m_nearZ, m_farZ);
				
				// Multiplying by identity leaves m_projectionMatrix equal to the freshly built
				// projection.
				Utils.Matrix44_SetIdentity(ref tmp);
				Utils.Matrix44_MultMatrix44(ref m_projectionMatrix, tmp, proj);
				
				Utils.BuildInvPerspProjMat(ref proj, m_fov, m_aspect, m_nearZ, m_farZ);
				Utils.Matrix44_MultMatrix44(ref m_invProjectionMatrix, proj, tmp);
				
				// The inverse model matrix is refreshed here, not in the setters, so it is stale
				// until Update runs.
				Utils.Matrix44_Invert(ref m_invModelMatrix, m_modelMatrix);
			}
		}
		
		public void SetPositionRotation(OEVector3 pPosition, OEVector3 pRotation)
		{
			Matrix44 rot1 					= new Matrix44(true);
			Matrix44 rot2 					= new Matrix44(true);
			Matrix44 rot3 					= new Matrix44(true);
			Matrix44 rot 					= new Matrix44(true);
			Matrix44 trans					= new Matrix44(true);
			
			Utils.Matrix44_SetIdentity(ref rot1);
			Utils.Matrix44_RotateX(ref rot1, pRotation.x);
			
			Utils.Matrix44_SetIdentity(ref rot2);
			Utils.Matrix44_RotateY(ref rot2, pRotation.y);
			
			Utils.Matrix44_SetIdentity(ref rot3);
			Utils.Matrix44_RotateZ(ref rot3, pRotation.z);
			
			// The three single-axis rotations from pRotation are combined into one rotation
			// matrix.
			Utils.Matrix44_MultMatrix44(ref rot, rot3, rot2);
			Utils.Matrix44_MultMatrix44(ref rot, rot, rot1);

			OEVector3 ptrans 				= new OEVector3();
			ptrans							= OEMaths.Vector3_Neg(pPosition);
			Utils.Matrix44_SetIdentity(ref trans);
			// The translation is the negated position, so the camera position ends up at the
			// view-space origin.
			Utils.Matrix44_SetPosition(ref trans, ptrans);

			Utils.Matrix44_MultMatrix44(ref m_modelMatrix, trans, rot);
			
			m_updateMatrix = true;
		}
		
		public void SetPositionLookat(OEVector3 pPosition, OEVector3 pLookat, float roll)
		{
			OEVector3 lookat				= new OEVector3();
			OEVector3 up					= new OEVector3();
			OEVector3 side					= new OEVector3();
			// World Z is the reference up axis.
			up.Set(0.0f, 0.0f, 1.0f);

			Matrix44 rot 					= new Matrix44(true);
			Matrix44 trans					= new Matrix44(true);

			lookat 		= m_cachedPosition	= pPosition;
			m_cachedLookAt					= pLookat;

			lookat							= pLookat - pPosition;
			// A zero direction, where the eye equals the target, is left unnormalised.
			if (lookat.x != 0.0f || lookat.y != 0.0f || lookat.z != 0.0f)
			{
				OEMaths.Vector3_Normalize(ref lookat);
			}
			
			side 							= (OEMaths.Vector3_Cross(lookat, up));
			// When looking straight along Z the cross product is zero, so the X axis is used as
			// the side vector. Example: eye (0,0,0), target (0,10,0) gives look (0,1,0), side
			// (1,0,0), up (0,0,1).
			if (side.x == 0.0f && side.y == 0.0f && side.z == 0.0f)
			{	// cross product is invalid,  just use default rotation
				side.Set(1.0f, 0.0f, 0.0f);
			}
			OEMaths.Vector3_Normalize(ref side);
			up 								= OEMaths.Vector3_Cross(side, lookat);
			if (up.x != 0.0f || up.y != 0.0f || up.z != 0.0f)
			{
				OEMaths.Vector3_Normalize(ref up);
			}

			Utils.Matrix44_SetIdentity(ref rot);
			// Side, up and the negated look direction fill subscript 1 values 0, 1 and 2, so the
			// camera looks down its own negative Z.
			rot.M[0,0]						= side.x;
			rot.M[1,0]						= side.y;
			rot.M[2,0]						= side.z;
			rot.M[0,1]						= up.x;
			rot.M[1,1]						= up.y;
			rot.M[2,1]						= up.z;
			rot.M[0,2]						= -lookat.x;
			rot.M[1,2]						= -lookat.y;
			rot.M[2,2]						= -lookat.z;

			OEVector3 ppos		 			= new OEVector3();
			ppos							= OEMaths.Vector3_Neg(pPosition);
			Utils.Matrix44_SetIdentity(ref trans);
			Utils.Matrix44_SetPosition(ref trans, ppos);
			
			Utils.Matrix44_MultMatrix44(ref m_modelMatrix, trans, rot);
			
			m_updateMatrix = true;
		}

		public float GetFOV()
		{
			return m_fov;
		}

		public Matrix44 GetProjectionMatrix()
		{
			return m_projectionMatrix;
		}

		public Matrix44 GetModelMatrix()
		{
			return m_modelMatrix;
		}

		public Matrix44 GetInvModelMatrix()
		{
			return m_invModelMatrix;
		}

		public void ConvertWorldToScreen(OEVector3 pWorldPos, out OEVector2 pScreenPosOut)
		{
			OEVector4 v						= new OEVector4(0.0f, 0.0f, 0.0f);

			Matrix44 combinedMatrix			= new Matrix44(true);

			v.Set(pWorldPos.x, pWorldPos.y, pWorldPos.z, 1.0f);
			Utils.Matrix44_MultMatrix44(ref combinedMatrix, m_modelMatrix, m_projectionMatrix);
			Utils.Matrix44_ApplyVector4(combinedMatrix, ref v);

			// Points whose w is not positive are left undivided.
			if (v.w > 0.0f) {
				v 							= v / v.w;
			}

			OEConfig conf					= MelbeTor.Config;
			float halfWidth					= conf.screenWidth*0.5f;
			float halfHeight				= conf.screenHeight*0.5f;
			
			// Normalised coordinates from -1 to 1 map to 0 through the full screen size. Example:
			// x 0.5 on an 800-pixel width gives 400 + 200 = 600.
			pScreenPosOut.x 				= halfWidth + (v.x * halfWidth);
			pScreenPosOut.y 				= halfHeight + (v.y * halfHeight);
		}
		
		public void ConvertScreenToRay(OEVector2 pScreenPos, ref OEVector3 pRayOriginOut, ref OEVector3 pRayDirOut)
		{
			OEVector3 camSpace	= new OEVector3();

			Matrix44 proj	= new Matrix44(true);
			Utils.BuildPerspProjMat(ref proj, m_fov, m_aspect, m_nearZ, m_farZ);
		
			// Camera space position of near clip, normalised to do due to non-linear near clip Z
			OEConfig conf	= MelbeTor.Config;
			// Pixels map back to -1 to 1 and are scaled by the projection terms onto a view-space
			// point at depth -1. The centre pixel gives 0.
			camSpace.x		= (((2.0f * pScreenPos.x) / conf.screenWidth) - 1.0f) / proj.M[1,1] * m_aspect;
			camSpace.y		= (((2.0f * pScreenPos.y) / conf.screenHeight) - 1.0f) / proj.M[0,0] / m_aspect;
			camSpace.z		= -1.0f;

			Matrix44 Minv	= m_invModelMatrix;

			// Only the rotation part of the inverse model matrix is applied. The direction is not
			// normalised.
			pRayDirOut.x	= camSpace.x*Minv.M[0,0] + camSpace.y*Minv.M[1,0] + camSpace.z*Minv.M[2,0];
			pRayDirOut.y	= camSpace.x*Minv.M[0,1] + camSpace.y*Minv.M[1,1] + camSpace.z*Minv.M[2,1];
			pRayDirOut.z	= camSpace.x*Minv.M[0,2] + camSpace.y*Minv.M[1,2] + camSpace.z*Minv.M[2,2];

			// The translation row of the inverse model matrix is the camera's world position.
			pRayOriginOut.x	= Minv.M[3,0];
			pRayOriginOut.y	= Minv.M[3,1];
			pRayOriginOut.z	= Minv.M[3,2];
		}

		public void SetShake(float power, float time)
		{
			m_shakeTime					= time;
			m_shakeTimeMax				= time;
			m_shakePower				= power;
			// The shake's starting point comes from the position and target last given to
			// SetPositionLookat.
			m_shakeFromPosition			= m_cachedPosition;
			m_shakeFromLookAt			= m_cachedLookAt;
		}

		public bool IsUpdated()
		{
			return m_updated;
		}
	}
}

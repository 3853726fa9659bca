/*
 * Base panel whose position lives in row 3 of its matrix; SetPosition marks it dirty so the next
 * Update clears the flag and calls UpdateMatrix once, which subclasses override to rebuild
 * whatever depends on the matrix. SetParent and SetDimension only store their values here.
 */
using GarnoLio;

namespace TractorTrails
{
	// Base of every panel and screen: a local matrix placed under a parent panel.
	// Not registered with the engine: the owner forwards Update/UIDraw/Touch* to it.
	public class UIPanel : IExternalObject
	{
		// Grid codes for FrontendManager.GetPositionFromGrid (row, column)
		protected const int OE_SCREEN_X_POS_LEFT = 0;
		protected const int OE_SCREEN_Y_POS_CENTRE = 0;
		protected const int OE_SCREEN_Y_POS_HALF = 0;

		protected internal OEMatrix43 m_mat = new OEMatrix43(true);
		protected UIPanel m_pParent;
		protected bool m_update;
		protected float m_width;
		protected float m_height;

		public UIPanel()
		{
			m_pParent = null;
			// Starts dirty, so the first Update calls UpdateMatrix even if no position was ever
			// set.
			m_update = true;
			m_width = 0.0f;
			m_height = 0.0f;
		}

		public virtual void Create()
		{
		}

		public override void Update(float TElapse)
		{
			if (m_update)
			{
				m_update = false;
				UpdateMatrix();
			}
		}

		public virtual void UpdateMatrix()
		{
		}

		public void SetParent(UIPanel pParent)
		{
			m_pParent = pParent;
		}

		public void SetUpdate()
		{
			m_update = true;
		}

		public void SetDimension(float width, float height)
		{
			m_width = width;
			m_height = height;
		}

		public float GetWidth()
		{
			return m_width;
		}

		public float GetHeight()
		{
			return m_height;
		}

		public OEMatrix43 GetMatrix()
		{
			return m_mat;
		}

		public void SetPosition(OEVector3 pos)
		{
			OEMaths.Matrix43_SetPosition(ref m_mat, pos);
			m_update = true;
		}

		public void SetPosition(float x, float y)
		{
			SetPosition(new OEVector3(x, y, 0.0f));
		}

		public void SetPosition(float x, float y, float z)
		{
			SetPosition(new OEVector3(x, y, z));
		}

		public OEVector3 GetPosition()
		{
			// Builds a new vector from row 3; changing it does not move the panel, only
			// SetPosition does.
			return new OEVector3(m_mat.M[3, 0], m_mat.M[3, 1], m_mat.M[3, 2]);
		}

		protected static void OE_ASSERT(bool condition)
		{
			// Only logs; execution carries on after a failed check.
			if (!condition)
			{
				OEUtils.Log("OE_ASSERT failed");
			}
		}
	}
}

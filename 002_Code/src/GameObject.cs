/*
 * Base scene object: a tint and a 4x3 transform whose row 3 is the position, starting as opaque
 * white and identity, with empty Update, Draw and Dispose hooks.
 */
using System;

namespace GarnoLio
{
	public class GameObject
	{
		protected eObjectType m_Type;
		protected DataTexture m_Tex;
		protected OEColor4 m_Color;
		protected OEMatrix43 m_Matrix;

		public GameObject()
		{
			m_Color = OEColor4.White();
			m_Matrix = new OEMatrix43(true);
		}

		public virtual void Dispose()
		{
		}

		public virtual void Draw()
		{
		}

		public virtual void Update(float TElapse)
		{
		}

		public void SetAlpha(float a)
		{
			m_Color.a = a;
		}

		public float GetAlpha()
		{
			return m_Color.a;
		}

		public void SetColor(OEColor4 col)
		{
			m_Color = col;
		}

		public void SetPosition(OEVector3 pos)
		{
			OEMaths.Matrix43_SetPosition(ref m_Matrix, pos);
		}

		public void SetPosition(float x, float y, float z)
		{
			SetPosition(new OEVector3(x, y, z));
		}

		public OEVector3 GetPosition()
		{
			return new OEVector3(m_Matrix.M[3, 0], m_Matrix.M[3, 1], m_Matrix.M[3, 2]);
		}

		/// <summary>
		/// The returned struct shares this object's array, so writes through it move the object.
		/// </summary>
		public OEMatrix43 Matrix
		{
			get
			{
				return m_Matrix;
			}
		}

		public void Matrix43Set(OEMatrix43 mat)
		{
			// Copies the 12 values into the existing array, so later changes to mat leave this
			// object alone.
			Array.Copy(mat.M, m_Matrix.M, 12);
		}
	}
}

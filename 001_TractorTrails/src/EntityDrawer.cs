/*
 * Draws each registered entity at once by calling its DrawVerts; the first and last entity
 * references are only ever cleared, by the constructor and ResetForDraw.
 */
namespace TractorTrails
{
	public class EntityDrawer
	{
		protected Entity m_pFirstEntity;
		protected Entity m_pLastAddedEntity;

		public EntityDrawer()
		{
			m_pFirstEntity = null;
			m_pLastAddedEntity = null;
		}

		public virtual void Dispose()
		{
		}

		public void ResetForDraw()
		{
			m_pFirstEntity = null;
			m_pLastAddedEntity = null;
		}

		public void Draw()
		{
		}

		public void RegisterEntity(Entity pEntity)
		{
			pEntity.DrawVerts();
		}
	}
}

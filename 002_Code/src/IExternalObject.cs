/*
 * Base for objects the engine calls back. Every hook has an empty body, so a subclass overrides
 * only what it needs; MelbeTorPSS calls Draw and UIDraw with the index of the layer list that
 * holds the object.
 */
namespace GarnoLio
{
	// What the engine calls on the objects registered with it
	public abstract class IExternalObject
	{
		public virtual void Update(float TElapse)
		{
		}

		public virtual void Draw(int layer)
		{
		}

		public virtual void UIDraw(int layer)
		{
		}

		public virtual void TouchAdded(int index, OEVector2 pPos)
		{
		}

		public virtual void TouchMoved(int index, OEVector2 pFrom, OEVector2 pTo)
		{
		}

		public virtual void TouchRemoved(int index, OEVector2 pPos)
		{
		}

		public virtual void TouchBtnPressed(GameObjectSpriteBtn pBtn)
		{
		}

		public virtual void TouchBtnTouched(GameObjectSpriteBtn pBtn)
		{
		}

		public virtual void GamePadBtnPressed(int index)
		{
		}

		public virtual void GamePadBtnReleased(int index)
		{
		}

		public virtual void Dispose()
		{
		}
	}
}

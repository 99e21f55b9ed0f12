/*
 * Tracks whether a prop is in use. Spawn stores the recycle callback and marks the prop active.
 * Recycle clears the flag and, if a callback was given, passes the prop to it.
 */
namespace Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Props
{
    public class PropSceneObject : BaseSceneObject, IPropSceneObject
    {
        public bool IsActive { get; private set; }

        private PropRecycleCallback _recycleCallback;

        #region Api

        public void Spawn(PropRecycleCallback callback)
        {
            _recycleCallback = callback;
            IsActive = true;
        }

        public void Recycle()
        {
            IsActive = false;

            if (_recycleCallback != null) _recycleCallback.Invoke(this);
        }

        #endregion
    }
}

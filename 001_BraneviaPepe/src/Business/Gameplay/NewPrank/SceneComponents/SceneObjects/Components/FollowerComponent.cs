using System.Collections;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Components
{
    /// <summary>
    /// Keeps a scene object at the helper it follows: its default helper (its place in the scene),
    /// or another target helper for a while.
    /// </summary>
    public class FollowerComponent : BaseSceneComponent, IFollowerComponent
    {
        private IHelperComponent _defaultHelper;
        private IHelperComponent _targetHelper;

        /// <summary>
        /// When set, the object also takes the layer of the helper it follows.
        /// </summary>
        public bool FollowParentLayer { get; set; } = true;

        public void SetDefaultHelper(IHelperComponent helper)
        {
            _defaultHelper = helper;
        }

        public IHelperComponent GetDefaultHelper()
        {
            return _defaultHelper;
        }

        public void SetTargetHelper(IHelperComponent target)
        {
            _targetHelper?.UnbindObject(this);
            _targetHelper = target;
            _targetHelper?.BindObject(this);
            UpdatePosition();
        }

        public void ResetToDefault()
        {
            SetTargetHelper(_defaultHelper);
        }

        public void UpdatePosition()
        {
            if (_targetHelper == null)
            {
                return;
            }

            Transform reference = _targetHelper.GetReferenceTransform();
            transform.position = reference.position;
            transform.rotation = reference.rotation;

            ISceneObject helperObject = _targetHelper.SceneObject;
            ISceneObject sceneObject = SceneObject;
            if (FollowParentLayer && helperObject != null && sceneObject != null && !ReferenceEquals(helperObject, sceneObject))
            {
                sceneObject.Layer = helperObject.Layer;
            }
        }

        /// <summary>
        /// Moves from one object's place towards another's over duration; pathScale is the part of
        /// the way covered (1 reaches the other object). With resetPosition the object goes back to
        /// its helper at the end.
        /// </summary>
        public void GlidePosition(ISceneObject glideFrom, ISceneObject glideTo, float duration, bool resetPosition = true, float pathScale = 1f)
        {
            StopAllCoroutines();
            StartCoroutine(Glide(glideFrom.GameObject.transform.position, glideTo.GameObject.transform.position, duration, resetPosition, pathScale));
        }

        private IEnumerator Glide(Vector3 from, Vector3 to, float duration, bool resetPosition, float pathScale)
        {
            Vector3 end = from + (to - from) * pathScale;
            float elapsed = 0f;
            while (elapsed < duration)
            {
                transform.position = Vector3.Lerp(from, end, elapsed / duration);
                yield return null;
                elapsed += Time.deltaTime;
            }

            transform.position = end;
            if (resetPosition)
            {
                UpdatePosition();
            }
        }
    }
}

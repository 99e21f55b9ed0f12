/*
 * A scene anchor that keeps a list of followers bound to it and can save and restore its local
 * transform. Followers take their place from GetReferenceTransform, which can be pointed at
 * another transform.
 */
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Helpers;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Components
{
    /// <summary>
    /// A place in the scene that other objects follow: characters stand on it, effects play at it.
    /// </summary>
    public class HelperComponent : BaseSceneComponent, IHelperComponent
    {
        /// <summary>
        /// Holds no nulls and no duplicates, because BindObject checks for both; Followers hands
        /// out this list itself, so changes made through it bypass those checks.
        /// </summary>
        private readonly List<IFollowerComponent> _followers = new List<IFollowerComponent>();
        private Transform _referenceTransform;
        /// <summary>
        /// Until StoreTransformAsDefault runs, the defaults are zero position, identity rotation
        /// and unit scale, and ResetToDefaultTransform moves the object there.
        /// </summary>
        private Vector3 _defaultLocalPosition;
        private Quaternion _defaultLocalRotation = Quaternion.identity;
        private Vector3 _defaultLocalScale = Vector3.one;

        public EHelper Type { get; set; }

        public List<IFollowerComponent> Followers => _followers;

        public void StoreTransformAsDefault()
        {
            _defaultLocalPosition = transform.localPosition;
            _defaultLocalRotation = transform.localRotation;
            _defaultLocalScale = transform.localScale;
        }

        public void ResetToDefaultTransform()
        {
            transform.localPosition = _defaultLocalPosition;
            transform.localRotation = _defaultLocalRotation;
            transform.localScale = _defaultLocalScale;
        }

        public void BindObject(IFollowerComponent follower)
        {
            if (follower != null && !_followers.Contains(follower))
            {
                _followers.Add(follower);
            }
        }

        public void UnbindObject(IFollowerComponent follower)
        {
            // Unbinding a follower that is not bound does nothing.
            _followers.Remove(follower);
        }

        /// <summary>
        /// The transform followers take their place from: this object's own unless another was set.
        /// </summary>
        public Transform GetReferenceTransform()
        {
            // Unity's null check also treats a destroyed reference transform as null, so the
            // method then falls back to this object's own transform.
            return _referenceTransform != null ? _referenceTransform : transform;
        }

        public void SetReferenceTransform(Transform referenceTransform)
        {
            _referenceTransform = referenceTransform;
        }
    }
}

/*
 * Declares a helper scene component typed by EHelper. Followers are bound and unbound through
 * BindObject and UnbindObject, and it can store a default transform and restore it. It also has a
 * settable reference transform, and Followers returns the List itself, so callers can change it
 * directly.
 */
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Helpers;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Components
{
    public interface IHelperComponent : ISceneComponent
    {
        EHelper Type { get; set; }

        void ResetToDefaultTransform();
        void StoreTransformAsDefault();

        void BindObject(IFollowerComponent follower);

        void UnbindObject(IFollowerComponent follower);

        List<IFollowerComponent> Followers { get; }

        Transform GetReferenceTransform();

        void SetReferenceTransform(Transform transform);
    }
}

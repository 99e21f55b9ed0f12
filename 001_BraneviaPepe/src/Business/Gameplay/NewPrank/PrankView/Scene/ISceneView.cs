/*
 * Declares a registry of scene objects by string identifier. Objects are added, replaced, renamed
 * and removed by id, and looked up either singly or into a caller-supplied list. It also exposes
 * MaestroSceneObject and MaestroCameraComponent, typed component queries, and management of
 * sub-helpers and defender helpers.
 */
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Helpers;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Components;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Props;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Scene
{
    public interface ISceneView
    {
        MaestroSceneObject MaestroSceneObject { get; }
        MaestroCameraComponent MaestroCameraComponent { get; }
        IList<ISceneObject> GetAllSceneObjects();
        IList<T> GetSceneComponentsOfType<T>() where T : ISceneComponent;
        /// <summary>
        /// excludeHelpers defaults to true for a single lookup, whereas both GetSceneObjects
        /// overloads require it to be passed explicitly.
        /// </summary>
        ISceneObject GetSceneObject(string identifier, bool excludeHelpers = true);
        /// <summary>
        /// Results go into the list the caller passes in rather than a returned one; the overload
        /// below takes several ids at once.
        /// </summary>
        void GetSceneObjects(string id, bool excludeHelpers, IList<ISceneObject> list);
        void GetSceneObjects(IList<string> idList, bool excludeHelpers, IList<ISceneObject> list);
        void AddSceneObject(string identifier, ISceneObject sceneObject);
        void AddSceneObject(string identifier, ISceneObject sceneObject, bool forceChangeIdentifier);
        void ReplaceSceneObject(string identifier, ISceneObject sceneObject);
        /// <summary>
        /// GetOverriddenId takes the same old identifier that this method is given.
        /// </summary>
        void OverrideSceneObjectId(string oldIdentifier, string newIdentifier);
        string GetOverriddenId(string oldIdentifier);
        void AddSubHelpers(ISceneObject sceneObject, string prefix);
        void SetDefenderHelperCount(int count);
        void ResetDefenderHelpers();
        void ClearSubHelpers();
        void RemoveSceneObject(string identifier);
    }
}

/*
 * Implements ISceneView without holding any scene data. Every lookup returns null, the
 * list-filling overloads leave the caller's list untouched, and most mutators do nothing.
 * Registration and attacker/defender assignment only write a Debug.Log line. PrankViewFactory
 * pairs it with the other DebugLog views, so code running in that setup receives null for every
 * scene query.
 */
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Components;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Scene
{
    public class DebugLogSceneView : ISceneView
    {
        public DebugLogSceneView()
        {
        }

        /// <summary>
        /// Both properties are null, which matches the null scene object the factory passes to the
        /// view manager in this setup.
        /// </summary>
        public MaestroSceneObject MaestroSceneObject => null;

        public MaestroCameraComponent MaestroCameraComponent => null;

        public IList<ISceneObject> GetAllSceneObjects()
        {
            return null;
        }

        public IList<T> GetSceneComponentsOfType<T>() where T : ISceneComponent
        {
            return null;
        }

        public ISceneObject GetSceneObject(string identifier, bool excludeHelpers = true)
        {
            return null;
        }

        /// <summary>
        /// The list is neither cleared nor filled, so whatever the caller put in it beforehand
        /// comes back unchanged.
        /// </summary>
        public void GetSceneObjects(string id, bool excludeHelpers, IList<ISceneObject> list)
        {
            // intentionally left empty
        }

        public void GetSceneObjects(IList<string> idList, bool excludeHelpers, IList<ISceneObject> list)
        {
            // intentionally left empty
        }

        /// <summary>
        /// Delegates with forceChangeIdentifier false, so both overloads produce the same single
        /// log line.
        /// </summary>
        public void AddSceneObject(string identifier, ISceneObject sceneObject)
        {
            AddSceneObject(identifier, sceneObject, false);
        }

        public void AddSceneObject(string identifier, ISceneObject sceneObject, bool forceChangeIdentifier)
        {
            // Only the identifier is logged; sceneObject and the flag are ignored and nothing is
            // stored. A later GetSceneObject call for the same identifier therefore still returns
            // null.
            Debug.Log("Registering " + identifier);
        }

        public void ReplaceSceneObject(string identifier, ISceneObject sceneObject)
        {
            // intentionally left empty
        }

        public void OverrideSceneObjectId(string oldIdentifier, string newIdentifier)
        {
            // intentionally left empty
        }

        /// <summary>
        /// Returns null rather than echoing oldIdentifier back, since OverrideSceneObjectId records
        /// nothing.
        /// </summary>
        public string GetOverriddenId(string oldIdentifier)
        {
            return null;
        }

        public void AddSubHelpers(ISceneObject sceneObject, string prefix)
        {
            // intentionally left empty
        }

        public void SetDefenderHelperCount(int count)
        {
            // intentionally left empty
        }

        public void ResetDefenderHelpers()
        {
            // intentionally left empty
        }

        public void ClearSubHelpers()
        {
            // intentionally left empty
        }

        public void SetAttackerSubHelpers(ISceneObject sceneObject)
        {
            // The sceneObject argument is not inspected; the message is identical for any object,
            // including null.
            Debug.Log("Setting attacker");
        }

        public void SetDefenderSubHelpers(ISceneObject sceneObject)
        {
            Debug.Log("Setting defender");
        }

        public void RemoveSceneObject(string identifier)
        {
            // intentionally left empty
        }
    }
}

/*
 * Keeps pooled prop instances and registers them in the scene view under their prop id.
 * Registering a prefab creates one instance and recycles it at once, to warm the pool.
 * RequestProps tops up the scene view's props for an id to a target count and remembers the id.
 * ResetProps then recycles every remembered id's props and forgets them. The pool places idle
 * instances using the default parent transform and the hidden helper.
 */
using System;
using System.Collections.Generic;
using Branevia.DataStructures;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Scene;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Components;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Helpers;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Props;
using UnityEngine;
using Branevia.Pepe.Battle.Common;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager.Props
{
    public class PropManager : IPropManager
    {
        #region Variables

        private readonly ISceneView _sceneView;
        private readonly PropPool _propPool;
        /// <summary>
        /// Ids requested since the last ResetProps, compared without regard to case.
        /// </summary>
        private readonly HashSet<string> _requestedProps;

        /// <summary>
        /// Looked up on first use. If the hidden helper is not found, it stays null and the lookup
        /// is tried again on the next call.
        /// </summary>
        private IHelperComponent _defaultHelperComponent;

        #endregion

        #region Constructors

        public PropManager(ISceneView sceneView)
        {
            _sceneView = sceneView;
            _propPool = new PropPool(GetDefaultTransform, GetDefaultHelper);
            _requestedProps = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        }

        #endregion

        #region IPropManager

        public void AddPropPrefab(string propId, Transform propPrefab)
        {
            _propPool.AddPrefab(propId, propPrefab);
            // Create one inactive instace of each prop to avoid the first spawn to create lag
            IPropSceneObject instance = _propPool.GetPropInstance(propId);
            // Each instance is spawned with RecycleProp as its return callback and is recycled at
            // once, leaving it idle in the pool.
            instance.Spawn(RecycleProp);
            instance.Recycle();
        }

        public bool IsProp(string helperId)
        {
            return _propPool.ContainsProp(helperId);
        }

        public void RequestProps(string propId, int amount)
        {
            // The id is recorded before any instance is created, so ResetProps also clears ids
            // whose request added nothing.
            _requestedProps.Add(propId);
            using (PooledList<ISceneObject> list = PooledList<ISceneObject>.Get())
            {
                _sceneView.GetSceneObjects(propId, true, list);
                int alreadyInstantiatedProps = 0;
                for (int i = 0; i < list.Count; i++)
                {
                    if (list[i] is IPropSceneObject)
                    {
                        alreadyInstantiatedProps++;
                    }
                }

                // Only missing instances are created. For example, amount 3 with 1 existing
                // creates 2. If the existing count is at or above amount, nothing is created and
                // nothing is removed.
                int propsToBeCreated = amount - alreadyInstantiatedProps;
                for (int i = 0; i < propsToBeCreated; i++)
                {
                    IPropSceneObject propInstance = _propPool.GetPropInstance(propId);
                    propInstance.Spawn(RecycleProp);
                    _sceneView.AddSceneObject(propId, propInstance);
                }
            }
        }

        public void ResetProps()
        {
            foreach (var prop in _requestedProps)
            {
                // Each remembered id is recycled once, because the HashSet ignores duplicate
                // requests.
                RecycleProps(prop);
            }
            _requestedProps.Clear();

        }

        #endregion

        #region Private Methods

        private Transform GetDefaultTransform()
        {
            return _sceneView.MaestroSceneObject.DefaultParentTransform;
        }

        private IHelperComponent GetDefaultHelper()
        {
            if (_defaultHelperComponent == null)
            {
                ISceneObject sceneObject = _sceneView.GetSceneObject(EHelper.Hidden.ToString(), excludeHelpers: false);
                _defaultHelperComponent = sceneObject == null ? null : sceneObject.GetSceneComponentOfType<IHelperComponent>();
            }
            return _defaultHelperComponent;
        }

        private void RecycleProps(string propId)
        {
            using (PooledList<ISceneObject> props = PooledList<ISceneObject>.Get())
            {
                _sceneView.GetSceneObjects(propId, true, props);
                for (int i = 0; i < props.Count; i++)
                {
                    IPropSceneObject iprops = props[i] as IPropSceneObject;
                    if (iprops != null)
                    {
                        // Only objects that are props are recycled; other scene objects under the
                        // same id are skipped.
                        iprops.Recycle();
                    }
                }
                // After recycling, the id's entry is removed from the scene view.
                _sceneView.RemoveSceneObject(propId);
            }

        }

        private void RecycleProp(IPropSceneObject prop)
        {
            // Used as the Spawn callback, so an instance goes back to the pool that created it.
            _propPool.RecyclePropInstance(prop);
        }
        #endregion

    }
}

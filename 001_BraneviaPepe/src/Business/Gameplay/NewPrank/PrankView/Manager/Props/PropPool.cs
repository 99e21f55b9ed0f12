/*
 * Keeps idle prop scene objects per prop id so that a recycled prop can be handed out again
 * instead of being instantiated anew. AddPrefab must register an id before GetPropInstance can
 * serve it, because it stores the prefab and an empty stack together. GetPropInstance pops an idle
 * instance when there is one; otherwise it builds a new one from the stored prefab through
 * PropFactory. RecyclePropInstance pushes an instance back under its Identifier. All ids are
 * matched ignoring letter case.
 */
using System;
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Components;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Props;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager.Props
{
    using Exceptions.PrankView;
    using Loader.Props;

    public class PropPool
    {
        /// <summary>
        /// Idle instances per prop id. A key is present here exactly when it is present in
        /// _propPrefabMap, because AddPrefab adds to both and nothing removes from either.
        /// </summary>
        private readonly Dictionary<String, Stack<IPropSceneObject>> _propDictionary;
        /// <summary>
        /// Invoked at each new instantiation rather than at construction, so every new prop gets
        /// the parent and helper that are current at that moment.
        /// </summary>
        private readonly Func<Transform> _getDefaultParentFunc;
        private readonly Func<IHelperComponent> _getDefaultHelperFunc;
        private readonly Dictionary<string, Transform> _propPrefabMap;

        public PropPool(Func<Transform> getDefaultParentFunc, Func<IHelperComponent> getDefaultHelperFunc)
        {
            _propPrefabMap = new Dictionary<string, Transform>(StringComparer.OrdinalIgnoreCase);
        
            _propDictionary = new Dictionary<string, Stack<IPropSceneObject>>(StringComparer.OrdinalIgnoreCase);
            _getDefaultParentFunc = getDefaultParentFunc;
            _getDefaultHelperFunc = getDefaultHelperFunc;
        }

        /// <summary>
        /// True once AddPrefab has registered the id, even when no idle instance is stacked.
        /// </summary>
        public bool ContainsProp(string propId)
        {
            return _propDictionary.ContainsKey(propId);
        }

        /// <summary>
        /// Returns false and keeps the first prefab when the id is already registered in any letter
        /// case.
        /// </summary>
        public bool AddPrefab(String propId, Transform propPrefab)
        {
            if (_propPrefabMap.ContainsKey(propId))
            {
                return false;
            }

            _propPrefabMap.Add(propId, propPrefab);
            _propDictionary.Add(propId, new Stack<IPropSceneObject>(1));
            return true;
        }

        /// <summary>
        /// Throws PrankViewException for an unregistered id; GetAvailableProp has already logged an
        /// error and returned null by then.
        /// </summary>
        public IPropSceneObject GetPropInstance(String propId)
        {
            IPropSceneObject prop = GetAvailableProp(propId);
            if (prop != null)
            {
                return prop;
            }

            throw new PrankViewException($"[PropPool::GetPropInstance] Prop not found: '{propId}'");
        }

        /// <summary>
        /// An instance whose Identifier was never registered is only logged and is not kept.
        /// </summary>
        public void RecyclePropInstance(IPropSceneObject prop)
        {
            if (_propDictionary.TryGetValue(prop.Identifier, out Stack<IPropSceneObject> propStack))
            {
                propStack.Push(prop);
            }
            else
            {
                Debug.LogError($"[PropPool::RecyclePropInstance] Prop id not found for recycling: '{prop.Identifier}'");
            }
        }

        private IPropSceneObject GetAvailableProp(string propId)
        {
            if (_propDictionary.TryGetValue(propId, out Stack<IPropSceneObject> propStack))
            {
                // Example: after "Bucket" is recycled twice, the next two requests pop those
                // instances (last recycled first), and the third request creates a new one from
                // the prefab.
                return propStack.Count > 0 ? propStack.Pop() : CreatePropInstance(_propPrefabMap[propId], propId);
            }

            Debug.LogError($"[PropPool::GetAvailableProp] AddPrefab was never called for prop id: '{propId}'");
            return null;
        }

        private IPropSceneObject CreatePropInstance(Transform prototype, string propId)
        {
            return PropFactory.InstantiateProp(prototype, propId, _getDefaultParentFunc.Invoke(), _getDefaultHelperFunc.Invoke());
        }
    }
}

/*
 * Lays out spawned transforms evenly along the segment from _first to _last, as children of this
 * object. SpawnObject creates an object into the _spawnedObjects slot chosen by order, and
 * RemoveObject drops an entry. Both then call UpdateObjects, which moves every non-null entry to
 * its slot's point on the line and sets its child order to the slot index.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Spawners
{
    public class LineObjectSpawner : MonoBehaviour, ISceneObjectSpawner
    {
        #region UNITY PROPERTIES
        
        [SerializeField]
        [UsedImplicitly]
        private Transform _first;

        [SerializeField]
        [UsedImplicitly]
        private Transform _last;

        /// <summary>
        /// Used by SpawnObject when it is given no prefab; if this is also unset, an empty
        /// GameObject is created instead.
        /// </summary>
        [SerializeField]
        [UsedImplicitly]
        private Transform _defaultPrefab;

        #endregion

        #region ISceneObjectSpawner IMPLEMENTATION

        public Vector3 SpawnCenterPosition
        {
            get { return (_first.position + _last.position) * 0.5f; }
        }
        
        #endregion

        /// <summary>
        /// Indexed by spawn order; null entries are unfilled slots that still count toward the
        /// spacing.
        /// </summary>
        private readonly List<Transform> _spawnedObjects = new List<Transform>();

        /// <summary>
        /// Slot i of n sits at fraction (i + 1) / (n + 1) from _first to _last, so the end points
        /// are never used: with n = 3, slots 0, 1 and 2 land at 0.25, 0.5 and 0.75. With a single
        /// slot, or i past the end, it returns the midpoint.
        /// </summary>
        private Vector3 GetPosition(int i)
        {
            var lerpAmount = 0.5f;
            if (_spawnedObjects.Count > 1 && i < _spawnedObjects.Count)
            {
                var indexOffset = i + 1;

                lerpAmount = (float) indexOffset / (_spawnedObjects.Count + 1);
            }

            return Vector3.Lerp(_first.position, _last.position, lerpAmount);
        }

        public void UpdateObjects()
        {
            for (int i = 0; i < _spawnedObjects.Count; i++)
            {
                var spawnedObject = _spawnedObjects[i];
                if (spawnedObject != null)
                {
                    spawnedObject.position = GetPosition(i);

                    spawnedObject.SetSiblingIndex(i);
                }
            }
        }

        public Transform SpawnObject(int order, Transform objectToSpawn)
        {
            if (objectToSpawn == null)
            {
                objectToSpawn = _defaultPrefab;
            }

            var newObject = objectToSpawn == null
                    ? new GameObject().transform
                    : Instantiate(objectToSpawn);

            // set the proper scene layer
            var mainSceneLayer = gameObject.layer;
            newObject.gameObject.layer = mainSceneLayer;
                    
            // set him as child of the spawner
            newObject.SetParent(transform, false);

            // Pads with nulls so order becomes a valid index; order must not be negative.
            while (order >= _spawnedObjects.Count)
            {
                _spawnedObjects.Add(null);
            }

            // Replaces whatever was stored in this slot.
            _spawnedObjects[order] = newObject;

            UpdateObjects();

            return newObject;
        }

        /// <summary>
        /// List.Remove drops only the first match and shifts later entries down, so they take lower
        /// slots and the spacing is recomputed for the shorter list.
        /// </summary>
        public void RemoveObject(Transform objectToRemove)
        {
            _spawnedObjects.Remove(objectToRemove);

            UpdateObjects();
        }
    }
}

/*
 * Keeps, for each effect id, a list whose first entry is the registered prefab and whose later
 * entries are clones of it. GetVfxInstance returns the first entry whose IsActive is false;
 * otherwise it clones entry 0 under the same parent and appends the clone, so a list only grows.
 */
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.NewPrank.Exceptions.PrankView;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Vfx;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager.Vfx {
    
    public class VfxPool {
        private readonly Dictionary<string, List<IVfxSceneObject>> _vfxDictionary;

        public VfxPool() {
            // Ids ignore case, so "Fire" and "fire" share one list.
            _vfxDictionary = new Dictionary<string, List<IVfxSceneObject>>(System.StringComparer.OrdinalIgnoreCase);
        }
        
        public void AddVfxPrefab(string id, IVfxSceneObject vfxSceneObject) {
            // A second registration under an existing id is ignored, and the original prototype
            // stays.
            if (!_vfxDictionary.ContainsKey(id)) {
                _vfxDictionary[id] = new List<IVfxSceneObject> {vfxSceneObject};
            }
        }

        public IVfxSceneObject GetVfxInstance(string id) {
            if (_vfxDictionary.TryGetValue(id, out var vfxSceneObjectPool)) {
                return GetVfxInstance(vfxSceneObjectPool);
            }
            // Unregistered ids throw instead of returning null.
            throw new PrankViewException($"[VfxPool::GetVfxInstance] Vfx not found: '{id}'");
        }
        
        private static IVfxSceneObject GetVfxInstance(IList<IVfxSceneObject> vfxSceneObjectPool) {
            for (int j = 0; j < vfxSceneObjectPool.Count; j++) {
                if (!vfxSceneObjectPool[j].IsActive) {
                    return vfxSceneObjectPool[j];
                }
            }

            // Entry 0 is always the prototype, and AddVfxPrefab never creates an empty list; for
            // example, [prefab active, clone1 active] adds clone2 made from the prefab, giving
            // three entries.
            var newVfxInstance = CreateVfxInstance(vfxSceneObjectPool[0]);
            vfxSceneObjectPool.Add(newVfxInstance);
            
            return newVfxInstance;
        }

        private static IVfxSceneObject CreateVfxInstance(IVfxSceneObject prototype) {
            var newVfxGameObject = Object.Instantiate(prototype.GameObject, prototype.GameObject.transform.parent);
            return newVfxGameObject.GetComponent<IVfxSceneObject>();
        }
    }
}

/*
 * Plays registered visual effects in the scene view, either attached to helper points so they
 * follow them or placed once at a target's position. Prefabs are registered once through
 * AddVfxPrefab, which adds them to the scene, parks them on the hidden helper, deactivates them
 * and hands them to VfxPool. Each play method takes an instance from the pool, points its follower
 * component at a helper or clears it, and starts it with RecycleVfx as the callback. RecycleVfx
 * parks the instance back on the hidden helper and deactivates it.
 */
using System.Collections.Generic;
using Branevia.DataStructures;
using Branevia.Pepe.Business.Gameplay.NewPrank.Exceptions.PrankView;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Scene;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Components;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Helpers;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Vfx;
using Branevia.Util;
using UnityEngine;
using Object = UnityEngine.Object;
using Branevia.Pepe.Battle.Common;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager.Vfx
{
    public class VfxManager : IVfxManager
    {
        private readonly ISceneView _sceneView;
        private readonly VfxPool _vfxPool;
        private IHelperComponent _cachedHiddenHelper;
        
        /// <summary>
        /// Resolved lazily from the scene object named after EHelper.Hidden and then cached; a null
        /// result is not stored, so the lookup runs again on the next access.
        /// </summary>
        private IHelperComponent _hiddenHelper
        {
            get { return _cachedHiddenHelper ?? (_cachedHiddenHelper = _sceneView.GetSceneObject(EHelper.Hidden.ToString(), false).GetSceneComponentOfType<IHelperComponent>()); }
        }
            
        public VfxManager(ISceneView sceneView) {
            _sceneView = sceneView;
            _vfxPool = new VfxPool();
        }
        
        
        #region IVfxManager impl

        public void AddVfxPrefab(string vfxId, IVfxSceneObject vfxSceneObject) {
            // Registration stops here when the scene view already returns an object for this id,
            // so registering the same id twice keeps the first prefab and never reaches the pool.
            if (_sceneView.GetSceneObject(vfxId, true) != null) {
                return;
            }
            
            _sceneView.AddSceneObject(vfxId, vfxSceneObject);

            var followerComponent = vfxSceneObject.GetSceneComponentOfType<IFollowerComponent>();
            // While unused, the prefab follows the hidden helper; RecycleVfx puts finished
            // instances back on the same helper.
            followerComponent.SetDefaultHelper(_hiddenHelper);
            followerComponent.ResetToDefault();
            
            // VfxPool instantiates clones under the prototype's parent, so reparenting here also
            // decides where every later clone is placed.
            vfxSceneObject.GameObject.transform.parent = _sceneView.MaestroSceneObject.DefaultParentTransform;
            // Unity's Instantiate copies the active state, so clones made from this prefab also
            // start inactive.
            vfxSceneObject.GameObject.SetActive(false);
            
            _vfxPool.AddVfxPrefab(vfxId, vfxSceneObject);
        }
        
        /// <summary>
        /// Plays one instance for each helper found under helperId, so three matching helpers give
        /// three effects and no match plays nothing.
        /// </summary>
        public void PlayVfxOneShotAndFollow(string vfxId, string helperId) {
            using (var helpers = PooledList<IHelperComponent>.Get()) {
                GetHelpers(helperId, helpers);
                for (int i = 0; i < helpers.Count; i++) {
                    var helper = helpers[i];

                    // The instance is fetched inside the loop so that each helper is given its own
                    // follower target.
                    var vfxObject = _vfxPool.GetVfxInstance(vfxId);
                        
                    var followerComponent = vfxObject.GetSceneComponentOfType<IFollowerComponent>();
                    followerComponent.SetDefaultHelper(helper);
                    followerComponent.ResetToDefault();

                    vfxObject.PlayOneShot(RecycleVfx);
                }
            }
        }

        /// <summary>
        /// Uses the first child helper whose type is CharacterVfx; when none is found, null is
        /// passed as the default helper and the effect still plays, unlike
        /// PlayVfxPersistentAndFollow, which throws.
        /// </summary>
        public void PlayVfxOneShotAndFollow(string vfxId, ISceneObject sceneTarget) {
            IVfxSceneObject vfxObject = _vfxPool.GetVfxInstance(vfxId);
            IHelperComponent helperComponent = null;
            
            using (var vfxHelpers = PooledList<IHelperComponent>.Get()) {
                sceneTarget.GetSceneComponentsInChildren(vfxHelpers);
                for (int i = 0; i < vfxHelpers.Count; i++) {
                    if (vfxHelpers[i].Type == EHelper.CharacterVfx) {
                        helperComponent = vfxHelpers[i];
                        break;
                    }
                }
            }
            
            var followerComponent = vfxObject.GetSceneComponentOfType<IFollowerComponent>();
            followerComponent.SetDefaultHelper(helperComponent);
            followerComponent.ResetToDefault();

            vfxObject.PlayOneShot(RecycleVfx);
        }
        
        /// <summary>
        /// Places each instance at its helper's position at call time without following it;
        /// clearing both the default and target helpers detaches the follower.
        /// </summary>
        public void PlayVfxOneShotAtPosition(string vfxId, string helperId) {
            using (var helpers = PooledList<IHelperComponent>.Get()) {
                GetHelpers(helperId, helpers);
                for (int i = 0; i < helpers.Count; i++) {
                    var helper = helpers[i];

                    var vfxObject = _vfxPool.GetVfxInstance(vfxId);
                        
                    var followerComponent = vfxObject.GetSceneComponentOfType<IFollowerComponent>();
                    followerComponent.SetDefaultHelper(null);
                    followerComponent.SetTargetHelper(null);

                    vfxObject.GameObject.transform.position = helper.SceneObject.GameObject.transform.position;
                    
                    // Copies the helper's layer onto the whole effect hierarchy so the effect
                    // shares the helper's layer.
                    GameObjectUtils.SetLayerRecursive(vfxObject.GameObject, helper.SceneObject.GameObject.layer);
                    
                    vfxObject.PlayOneShot(RecycleVfx);
                }
            }
        }

        /// <summary>
        /// Same as the position variant but for a single target object, using the target's own
        /// position and layer.
        /// </summary>
        public void PlayVfxOneShotOnGround(string vfxId, ISceneObject sceneTarget) {
            IVfxSceneObject vfxObject = _vfxPool.GetVfxInstance(vfxId);
            var followerComponent = vfxObject.GetSceneComponentOfType<IFollowerComponent>();
            followerComponent.SetDefaultHelper(null);
            followerComponent.SetTargetHelper(null);
            
            vfxObject.GameObject.transform.position = sceneTarget.GameObject.transform.position;
            
            GameObjectUtils.SetLayerRecursive(vfxObject.GameObject, sceneTarget.GameObject.layer);
            
            vfxObject.PlayOneShot(RecycleVfx);
        }

        /// <summary>
        /// Needs a CharacterVfx helper among the target's child components; if none is found, a
        /// PrankViewException is thrown before any pool instance is taken.
        /// </summary>
        public VfxInstance PlayVfxPersistentAndFollow(string vfxId, ISceneObject followSceneObject) {
            IHelperComponent helper = null;
            using (var couldBeHelpers = PooledList<IHelperComponent>.Get()) {
                followSceneObject.GetSceneComponentsInChildren(couldBeHelpers);
                for (int i = 0; i < couldBeHelpers.Count; i++) {
                    if (couldBeHelpers[i].Type == EHelper.CharacterVfx) {
                        helper = couldBeHelpers[i];
                        break;
                    }
                }
            }
            if (helper == null) {
                throw new PrankViewException($"[VfxManager::PlayVfxPersistentAndFollow] Couldn't find Vfx helper '{EHelper.CharacterVfx}' in scene object '{followSceneObject.Identifier}'");
            }
            
            var vfxObject = _vfxPool.GetVfxInstance(vfxId);
            
            var followerComponent = vfxObject.GetSceneComponentOfType<IFollowerComponent>();
            followerComponent.SetDefaultHelper(helper);
            followerComponent.ResetToDefault();
            
            var playingVfxObject = vfxObject.PlayPersistent(RecycleVfx);

            // Wraps whatever PlayPersistent returns, so the caller can hold on to the running
            // effect; RecycleVfx remains its completion callback.
            return new VfxInstance(playingVfxObject);
        }
        
        /// <summary>
        /// Despite the parameter name, the effect does not follow: the target's position and layer
        /// are copied once, at call time.
        /// </summary>
        public VfxInstance PlayVfxPersistentAtPosition(string vfxId, ISceneObject followSceneObject) {
            
            var vfxObject = _vfxPool.GetVfxInstance(vfxId);
            
            var followerComponent = vfxObject.GetSceneComponentOfType<IFollowerComponent>();
            followerComponent.SetDefaultHelper(null);
            followerComponent.SetTargetHelper(null);
            
            vfxObject.GameObject.transform.position = followSceneObject.GameObject.transform.position;
            
            GameObjectUtils.SetLayerRecursive(vfxObject.GameObject, followSceneObject.GameObject.layer);
            
            var playingVfxObject = vfxObject.PlayPersistent(RecycleVfx);

            return new VfxInstance(playingVfxObject);
        }
        #endregion


        #region Funciones auxiliares

        /// <summary>
        /// Completion callback passed to every PlayOneShot and PlayPersistent call; it reattaches
        /// the follower to the hidden helper and deactivates the object.
        /// </summary>
        private void RecycleVfx(IVfxSceneObject vfxObject) {
            var followerComponent = vfxObject.GetSceneComponentOfType<IFollowerComponent>();
            followerComponent.SetDefaultHelper(_hiddenHelper);
            followerComponent.ResetToDefault();
            
            vfxObject.GameObject.SetActive(false);
        }
        
        /// <summary>
        /// Appends to the given list without clearing it, skipping null scene objects and objects
        /// that have no IHelperComponent.
        /// </summary>
        private void GetHelpers(string helperId, ICollection<IHelperComponent> list) {
            using (var helpers = PooledList<ISceneObject>.Get()) {
                _sceneView.GetSceneObjects(helperId, false, helpers);
        
                for (int i = 0; i < helpers.Count; i++) {
                    if (helpers[i] == null) {
                        continue;
                    }
                    var helper = helpers[i].GetSceneComponentOfType<IHelperComponent>();
                    if (helper != null) {
                        list.Add(helper);
                    }
                }
            }
        }

        #endregion
    }
}

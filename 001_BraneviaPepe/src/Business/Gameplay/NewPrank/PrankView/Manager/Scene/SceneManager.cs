/*
 * Places the scene's helper objects for the current stage, attacker and defenders. SetStage resets
 * all helpers to their defaults and registers the chosen stage object as the current stage. It
 * then copies that stage's child transforms onto helpers with matching names, re-applies attacker
 * and defender placement, refreshes followers and raises a StageChangeMessage. SetAttacker and
 * SetDefenders store ids and update the matching helpers, and how they do so depends on
 * _currentStage. The class also holds region data, caches the Attacker helper position, and turns
 * objects to face one another.
 */
using System.Collections.Generic;
using System.Linq;
using Branevia.DataStructures;
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.NewPrank.Messages;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Components;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Helpers;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Spawners;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Stages;
using UnityEngine;
using Branevia.Pepe.Battle.Common;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager.Scene
{
    using Exceptions.PrankView;
    using Loader.Data;
    using PrankView.Scene;

    public class SceneManager : ISceneManager
    {
        /// <summary>
        /// Degrees added to the yaw computed in AimObject; it is negated for sources on the
        /// defender layer.
        /// </summary>
        private const float _aimAngularFix = 90f;

        private readonly ISceneView _sceneView;
        /// <summary>
        /// Stays null until SetRegion receives a non-null value; a null argument never clears it.
        /// </summary>
        private RegionData _regionData;

        /// <summary>
        /// Refreshed only in UpdateStagePositions, so GetAttackerPosition returns Vector3.zero
        /// until the first SetStage.
        /// </summary>
        private Vector3 _attackerPosition;
        private string _currentAttacker;
        private readonly IList<string> _currentDefenders;
        /// <summary>
        /// Starts at Stage1. Only SetStage changes it, and passing EStage.CurrentStage keeps the
        /// previous value.
        /// </summary>
        private EStage _currentStage;

        public SceneManager(ISceneView sceneView)
        {
            _sceneView = sceneView;
            _currentStage = EStage.Stage1;
            _currentDefenders = new List<string>();
        }

        /// <summary>
        /// Copies world rotation and position but local scale, so the world scale matches only when
        /// both parents are scaled alike.
        /// </summary>
        private void CopyTransform(Transform from, Transform to)
        {
            to.rotation = from.rotation;
            to.position = from.position;
            to.localScale = from.localScale;
        }


        /// <summary>
        /// Attacker and defenders are updated first, because the Attacker helper position read
        /// afterwards may have been moved by that update.
        /// </summary>
        private void UpdateStagePositions()
        {
            UpdateAttackerSceneObject();
            UpdateDefenderSceneObjects();
            _attackerPosition = _sceneView.GetSceneObject(EHelper.Attacker.ToString(), false).GameObject.transform.position;
        }

        /// <summary>
        /// Stage children are matched to helpers by GameObject name. A child without a matching
        /// helper is skipped, and when several helpers share a name List.Find takes the first.
        /// </summary>
        private void ResetStagePositions(IStageComponent stage)
        {
            Transform currentStageTransform = stage.SceneObject.GameObject.transform;
            GameObject helpersParent = _sceneView.MaestroSceneObject.HelpersParent;
            List<IHelperComponent> currentHelpersComponents = helpersParent.GetComponentsInChildren<IHelperComponent>().ToList();

            for (int index = 0; index < currentStageTransform.childCount; index++)
            {
                Transform transform = currentStageTransform.GetChild(index);
                string transformId = transform.name;

                IHelperComponent currentHelper = currentHelpersComponents.Find(j => j.SceneObject.GameObject.name == transformId);

                if (currentHelper != null)
                {
                    CopyTransform(transform, currentHelper.SceneObject.GameObject.transform);
                }
            }
        }


        /// <summary>
        /// Order matters. Helpers are reset to their defaults before stage transforms are copied
        /// onto them, attacker and defender placement runs after that, and followers update last so
        /// they follow the final positions.
        /// </summary>
        public void SetStage(EStage stageValue, bool shouldMirrorImage = false)
        {
            // Passing EStage.CurrentStage re-applies the stage without changing which layout rule
            // UpdateSceneObject uses.
            if (stageValue != EStage.CurrentStage)
            {
                _currentStage = stageValue;
            }

            var helperComponents = _sceneView.GetSceneComponentsOfType<IHelperComponent>();

            for (int x = 0; x < helperComponents.Count; x++)
            {
                helperComponents[x].ResetToDefaultTransform();
            }

            ISceneObject stageSceneObject = _sceneView.GetSceneObject(stageValue.ToString(), true);
            IStageComponent stageComponent = stageSceneObject.GetSceneComponentOfType<IStageComponent>();

            // Makes the chosen stage object the one registered under the CurrentStage name.
            _sceneView.ReplaceSceneObject(EStage.CurrentStage.ToString(), stageComponent.SceneObject);

            ResetStagePositions(stageComponent);

            UpdateStagePositions();

            var followerComponents = _sceneView.GetSceneComponentsOfType<IFollowerComponent>();

            for (int x = 0; x < followerComponents.Count; x++)
            {
                followerComponents[x].UpdatePosition();
            }

            // Raised only after every helper and follower has been placed.
            MessageRouter.RaiseMessage(new StageChangeMessage {Stage = stageValue, ShouldMirrorImage = shouldMirrorImage});
        }

        public void ResetFollowers()
        {
            var followerComponents = _sceneView.GetSceneComponentsOfType<IFollowerComponent>();

            for (int x = 0; x < followerComponents.Count; x++)
            {
                followerComponents[x].ResetToDefault();
            }
        }

        public Vector3 GetAttackerPosition()
        {
            return _attackerPosition;
        }

        public void SetRegion(RegionData regionData)
        {
            if (regionData != null)
            {
                _regionData = regionData;
            }
        }

        public RegionData GetRegion()
        {
            return _regionData;
        }

        /// <summary>
        /// Rotates the source about Y to face the target in the XZ plane, using render positions,
        /// and does nothing if either object is missing. Example: for a source not on the defender
        /// layer, dx=0 and dz=1 give atan2(-1,0) = -90°, plus 90 = yaw 0. For a source on the
        /// defender layer, dx=1 and dz=0 give 0° - 90 = yaw -90.
        /// </summary>
        public void AimObject(string srcName, string targetName)
        {
            ISceneObject srcObj = _sceneView.GetSceneObject(srcName, false);
            ISceneObject targetObj = _sceneView.GetSceneObject(targetName, false);
            if (srcObj == null || targetObj == null)
            {
                return;
            }

            Vector3 srcPosition = srcObj.RenderPosition;
            Vector3 targetPosition = targetObj.RenderPosition;
            GameObject targetGo = srcObj.GameObject;

            float dotX = targetPosition.x - srcPosition.x;
            float dotZ = targetPosition.z - srcPosition.z;
            float fix = _aimAngularFix;

            // Checks the layer of the source object, which is the object being rotated.
            if (targetGo.layer == PrankViewConstants.DefenderSceneLayer)
            {
                dotZ *= -1;
                fix *= -1;
            }

            var dotAngle = Mathf.Atan2(-dotZ, dotX) * Mathf.Rad2Deg;
            targetGo.transform.rotation = Quaternion.Euler(0, dotAngle + fix, 0);
        }

        private void UpdateSceneObject(ISceneObject sceneObject, ISceneObject helperSceneObject, int layer)
        {
            // The restore source is set only when an object is given and it is not the helper
            // itself. In that case it becomes the default helper of that object's follower
            // component.
            IHelperComponent helperComponentToRestore = null;
            IHelperComponent helperComponent = helperSceneObject.GetSceneComponentOfType<IHelperComponent>();

            if (sceneObject != null && sceneObject.Identifier != helperComponent.SceneObject.Identifier)
            {
                IFollowerComponent followerComponent = sceneObject.GetSceneComponentOfType<IFollowerComponent>();
                helperComponentToRestore = followerComponent.GetDefaultHelper();
            }

            switch (_currentStage)
            {
                // In Stage1 the helper copies the transform and layer of the object's default
                // helper; it is left unchanged when there is nothing to restore.
                case EStage.Stage1:

                    if (helperComponentToRestore != null)
                    {
                        CopyTransform(helperComponentToRestore.SceneObject.GameObject.transform, helperComponent.SceneObject.GameObject.transform);
                        helperComponent.SceneObject.Layer = helperComponentToRestore.SceneObject.Layer;
                    }

                    break;
                // In Stage2 the helper takes its own current transform as reference and the given
                // layer, whatever the object is.
                case EStage.Stage2:
                    helperComponent.SetReferenceTransform(helperComponent.SceneObject.GameObject.transform);
                    helperComponent.SceneObject.Layer = layer;
                    break;
                // Any other stage throws, which also propagates from SetAttacker and SetDefenders.
                // The constructor and SetStage keep _currentStage from becoming CurrentStage.
                default:
                    throw new PrankViewException("Trying to setup invalid stage");
            }
        }

        public void SetAttacker(string attackerIdentifier)
        {
            _currentAttacker = attackerIdentifier;
            UpdateAttackerSceneObject();
        }

        /// <summary>
        /// Copies the ids, so later changes to the caller's list have no effect. Passing null
        /// clears the defenders.
        /// </summary>
        public void SetDefenders(IList<string> defenderIdentifiers)
        {
            _currentDefenders.Clear();

            if (defenderIdentifiers != null)
            {
                for (int x = 0; x < defenderIdentifiers.Count; x++)
                {
                    _currentDefenders.Add(defenderIdentifiers[x]);
                }
            }

            UpdateDefenderSceneObjects();
        }

        private void UpdateAttackerSceneObject()
        {
            ISceneObject attackerSceneObject = _sceneView.GetSceneObject(_currentAttacker, true);
            ISceneObject attackerHelper = _sceneView.GetSceneObject(EHelper.Attacker.ToString(), false);

            UpdateSceneObject(attackerSceneObject, attackerHelper, PrankViewConstants.AttackerSceneLayer);
            UpdateAttackerAreaStage(attackerSceneObject);
        }

        /// <summary>
        /// The attack area goes to the centre of the attacker spawner when the attacker is on the
        /// attacker layer, and to the defender spawner otherwise. It also takes the attacker's
        /// layer.
        /// </summary>
        private void UpdateAttackerAreaStage(ISceneObject attackerSceneObject)
        {
            if (attackerSceneObject == null)
            {
                return;
            }

            int attackerSceneObjectLayer = attackerSceneObject.Layer;
            ISceneObjectSpawner sceneObjectSpawner = attackerSceneObjectLayer == PrankViewConstants.AttackerSceneLayer
                ? _sceneView.MaestroSceneObject.AttackerSpawner
                : _sceneView.MaestroSceneObject.DefenderSpawner;
            ISceneObject attackerAreaStage = _sceneView.GetSceneObject(EHelper.Atk_Area_Stage.ToString(), false);

            Vector3 position = sceneObjectSpawner.SpawnCenterPosition;

            attackerAreaStage.GameObject.transform.position = position;
            attackerAreaStage.Layer = attackerSceneObjectLayer;
        }

        private void UpdateDefenderSceneObjects()
        {
            // The pooled list is handed back when the using block ends, so it must not be kept
            // beyond it.
            using (PooledList<ISceneObject> remodeledDefenders = PooledList<ISceneObject>.Get())
            {
                _sceneView.GetSceneObjects(EHelper.Defender.ToString(), false, remodeledDefenders);

                // Defenders and Defender helpers are paired by index, and extras on either side
                // are ignored. Example: with 3 defenders and 2 helpers, only the first two
                // defenders are applied.
                for (int x = 0; x < _currentDefenders.Count && x < remodeledDefenders.Count; x++)
                {
                    ISceneObject defenderSceneObject = _sceneView.GetSceneObject(_currentDefenders[x], true);
                    ISceneObject remodel = remodeledDefenders[x];

                    UpdateSceneObject(defenderSceneObject, remodel, PrankViewConstants.DefenderSceneLayer);
                }

                // The defender area is placed from the helpers' layers, not from the defender
                // objects.
                UpdateDefenderAreaStage(remodeledDefenders);
            }
        }

        private void UpdateDefenderAreaStage(IList<ISceneObject> defenderSceneObjects)
        {
            // A null or empty list leaves the defender area where it is.
            if (!(defenderSceneObjects?.Count > 0))
            {
                return;
            }

            ISceneObject firstDefenderSceneObject = defenderSceneObjects[0];
            int firstDefenderSceneObjectLayer = firstDefenderSceneObject.Layer;
            ISceneObjectSpawner sceneObjectSpawner = firstDefenderSceneObjectLayer == PrankViewConstants.DefenderSceneLayer
                ? _sceneView.MaestroSceneObject.DefenderSpawner
                : _sceneView.MaestroSceneObject.AttackerSpawner;
            ISceneObject defenderAreaStage = _sceneView.GetSceneObject(EHelper.Def_Area_Stage.ToString(), false);

            Vector3 position = sceneObjectSpawner.SpawnCenterPosition;

            defenderAreaStage.GameObject.transform.position = position;
            defenderAreaStage.Layer = firstDefenderSceneObjectLayer;
        }
    }
}

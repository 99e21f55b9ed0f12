/*
 * Drives the on-screen attacker and defender selectors and the target ping markers from router
 * messages. Awake creates one attacker selector and one defender selector and sets up a pool of
 * ping markers. While the component is enabled, the handlers move, show or hide the selectors and
 * place pooled pings. Each selector deactivates its own GameObject when it raises its hidden
 * event. Each ping returns itself to the pool when it hides. Awake must build these objects before
 * any message arrives, and Unity runs Awake before OnEnable, where the listeners are added.
 */
using System;
using System.Collections.Generic;
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.UI;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Components;
using Branevia.Util;
using JetBrains.Annotations;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Input
{
    /// <summary>
    /// The maestro of inputs and targeting
    /// </summary>
    public class MaestroInputComponent : MonoBehaviour
    {
        #region Unity Settings

        /// <summary>
        /// Easing curve for normal defender-selector moves between targets.
        /// </summary>
        [SerializeField, UsedImplicitly]
        private AnimationCurve _targetTransitionCurve;
        /// <summary>
        /// Easing curve for the short bump played when an invalid defender is chosen.
        /// </summary>
        [SerializeField, UsedImplicitly]
        private AnimationCurve _invalidTargetTransitionCurve;

        /// <summary>
        /// Passed as the speed argument of animated defender moves. The Range attribute only limits
        /// the inspector, so Awake also clamps the value to at least 0.01.
        /// </summary>
        [SerializeField, UsedImplicitly]
        [Range(0.01f, 1f)]
        private float _targetMoveSpeed = 0.3f;
        [SerializeField, UsedImplicitly]
        private float _invalidTargetMoveSpeed = 0.7f;
        /// <summary>
        /// Distance of the invalid-target bump, in units along the normalized direction toward the
        /// invalid target.
        /// </summary>
        [SerializeField, UsedImplicitly]
        private float _invalidTargetMoveScale = 3f;

        [SerializeField, UsedImplicitly]
        private PrankSource _attackerSelectorPrefab;
        [SerializeField, UsedImplicitly]
        private PrankTarget _defenderSelectorPrefab;

        [SerializeField, UsedImplicitly]
        private PrankTarget _targetPingPrefab;

        #endregion

        #region Private Members

        private PrankSource _newAttackerSelector;
        private PrankTarget _newDefenderSelector;

        /// <summary>
        /// Pool of ping markers. Markers are fetched in SetupPingTargets and returned in
        /// RecyclePrankTarget.
        /// </summary>
        private ObjectPool<PrankTarget> _prankTargetPool;
        /// <summary>
        /// Suffix for names of pooled instances. It grows by one per instantiation and is never
        /// reset, so names stay unique.
        /// </summary>
        private int _prankTargetCount;

        #endregion

        #region Object Pooling

        /// <summary>
        /// Pool factory: each new marker is parented under this object and named with a counter
        /// suffix (e.g. "…_0", "…_1"). It starts inactive until it is fetched.
        /// </summary>
        private PrankTarget InstantiatePrankTarget()
        {
            var instance = Instantiate(_targetPingPrefab);
            // Assigning parent this way keeps the instance's world position.
            instance.transform.parent = transform;
            instance.gameObject.name += "_" + _prankTargetCount++;

            instance.gameObject.SetActive(false);

            return instance;
        }

        /// <summary>
        /// Pool fetch hook: a fetched marker is activated.
        /// </summary>
        private static void OnFetchPrankTarget(PrankTarget prankTarget)
        {
            prankTarget.gameObject.SetActive(true);
        }

        /// <summary>
        /// Pool recycle hook: a recycled marker is deactivated.
        /// </summary>
        private static void OnRecyclePrankTarget(PrankTarget prankTarget)
        {
            prankTarget.gameObject.SetActive(false);
        }

        #endregion

        #region Unity Events

        [UsedImplicitly]
        private void Awake()
        {
            _prankTargetPool = new ObjectPool<PrankTarget>(InstantiatePrankTarget,
                OnFetchPrankTarget,
                OnRecyclePrankTarget,
                2);

            // Passing false instantiates in the parent's local space. Subscribing to the hidden
            // event means that once the selector finishes hiding, its GameObject is turned off.
            _newAttackerSelector = Instantiate(_attackerSelectorPrefab, transform, false);
            _newAttackerSelector.PrankSourceHidden += DeactivateSender<PrankSource>;
            _newAttackerSelector.gameObject.name = "AttackerSelector";

            _newDefenderSelector = Instantiate(_defenderSelectorPrefab, transform, false);
            _newDefenderSelector.PrankTargetHidden += DeactivateSender<PrankTarget>;
            _newDefenderSelector.gameObject.name = "DefenderSelector";

            _targetMoveSpeed = Mathf.Max(0.01f, _targetMoveSpeed);
        }

        [UsedImplicitly]
        private void OnEnable()
        {
            // Every listener added here has a matching removal in OnDisable, so a disabled
            // component receives no selection messages.
            MessageRouter.AddListener<SetSelectedAttacker>(OnSetSelectedAttacker);
            MessageRouter.AddListener<ShowAttackerSelection>(OnShowAttackerSelector);
            MessageRouter.AddListener<HideAttackerSelection>(OnHideAttackerSelector);
            MessageRouter.AddListener<SetSelectedDefender>(OnSetSelectedDefender);
            MessageRouter.AddListener<ShowDefenderSelection>(OnShowDefenderSelection);
            MessageRouter.AddListener<HideDefenderSelection>(OnHideDefenderSelection);
            MessageRouter.AddListener<PingPrankTargets>(OnPingPrankTargets);
            MessageRouter.AddListener<InvalidDefenderSelection>(OnInvalidDefenderSelection);
        }

        [UsedImplicitly]
        private void OnDisable()
        {
            MessageRouter.RemoveListener<SetSelectedAttacker>(OnSetSelectedAttacker);
            MessageRouter.RemoveListener<ShowAttackerSelection>(OnShowAttackerSelector);
            MessageRouter.RemoveListener<HideAttackerSelection>(OnHideAttackerSelector);
            MessageRouter.RemoveListener<SetSelectedDefender>(OnSetSelectedDefender);
            MessageRouter.RemoveListener<ShowDefenderSelection>(OnShowDefenderSelection);
            MessageRouter.RemoveListener<HideDefenderSelection>(OnHideDefenderSelection);
            MessageRouter.RemoveListener<PingPrankTargets>(OnPingPrankTargets);
            MessageRouter.RemoveListener<InvalidDefenderSelection>(OnInvalidDefenderSelection);
        }

        #endregion

        #region Private Methods

        private void OnSetSelectedAttacker(SetSelectedAttacker msg)
        {
            // Moves the attacker selector with no transition arguments, unlike the defender path.
            _newAttackerSelector.Translate(msg.SelectedAttacker.RenderPosition);
        }

        private void OnShowAttackerSelector(ShowAttackerSelection msg)
        {
            // Reactivation comes first, because hiding turned the GameObject off through
            // DeactivateSender.
            _newAttackerSelector.gameObject.SetActive(true);
            _newAttackerSelector.Show();
        }

        private void OnHideAttackerSelector(HideAttackerSelection msg)
        {
            // Only starts hiding. The GameObject is deactivated later, when the selector raises
            // PrankSourceHidden.
            _newAttackerSelector.Hide();
        }

        /// <summary>
        /// Shared hidden-event handler. It casts the sender to T, so a sender of another type
        /// throws InvalidCastException.
        /// </summary>
        private static void DeactivateSender<T>(object sender, EventArgs e) where T : Component
        {
            var newGo = (T)sender;
            newGo.gameObject.SetActive(false);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Removes its own subscription before recycling. SetupPingTargets subscribes again on
        /// every fetch, so without this a reused marker would hold several handlers and be recycled
        /// more than once per hide.
        /// </summary>
        private void RecyclePrankTarget(object sender, EventArgs e)
        {
            var target = sender as PrankTarget;
            if (target != null)
            {
                target.PrankTargetHidden -= RecyclePrankTarget;
                _prankTargetPool.RecycleInstance(target);
            }
        }

        private void OnSetSelectedDefender(SetSelectedDefender msg)
        {
            // SkipTransition snaps the selector to the defender. Otherwise the move is animated
            // with the configured speed and curve.
            if (msg.SkipTransition)
            {
                Vector3 target = msg.SelectedDefender.RenderPosition;
                _newDefenderSelector.Translate(target);
            }
            else
            {
                Vector3 target = msg.SelectedDefender.RenderPosition;
                _newDefenderSelector.Translate(target, _targetMoveSpeed, _targetTransitionCurve);
            }

            // Nemesis defenders pass 1 and all others pass 0, along with the same SkipTransition
            // flag.
            int characterType = msg.IsNemesis ? 1 : 0;
            _newDefenderSelector.ChangeCharacterType(msg.SkipTransition, characterType);
        }

        private void OnShowDefenderSelection(ShowDefenderSelection msg)
        {
            _newDefenderSelector.gameObject.SetActive(true);
            _newDefenderSelector.Show();
        }

        private void OnHideDefenderSelection(HideDefenderSelection msg)
        {
            _newDefenderSelector.Hide();
        }

        private void OnPingPrankTargets(PingPrankTargets msg)
        {
            // Allied targets are pinged with type 2. Enemy and nemesis targets both use 1.
            SetupPingTargets(msg.AlliedTargets, 2);
            SetupPingTargets(msg.EnemyTargets, 1);
            SetupPingTargets(msg.NemesisTargets, 1);
        }

        /// <summary>
        /// Fetches one pooled marker per scene object. An empty list places nothing.
        /// </summary>
        private void SetupPingTargets(IList<ISceneObject> sceneObjectList, int characterType)
        {
            for (int i = 0; i < sceneObjectList.Count; ++i)
            {
                var sceneObject = sceneObjectList[i];
                var prankTarget = _prankTargetPool.FetchInstance();
                prankTarget.PrankTargetHidden += RecyclePrankTarget;
                prankTarget.Translate(sceneObject.RenderPosition);
                // New pings copy the defender selector's current rotation so they start aligned
                // with it.
                prankTarget.InitialRotation(_newDefenderSelector.RotatingTransform.rotation);
                prankTarget.Ping(characterType);
            }
        }

        private void OnInvalidDefenderSelection(InvalidDefenderSelection msg)
        {
            Vector3 oldTarget = msg.SelectedTarget.RenderPosition;
            Vector3 newTarget = msg.InvalidTarget.RenderPosition;
            // For example, selected (0,0,0) and invalid (10,0,0) give direction (1,0,0), so with
            // scale 3 the bump ends at (3,0,0) rather than at the invalid target. If both
            // positions coincide, normalized returns zero and the selector stays put.
            Vector3 dirNormal = (newTarget - oldTarget).normalized;

            _newDefenderSelector.Translate(oldTarget,
                oldTarget + dirNormal * _invalidTargetMoveScale,
                _invalidTargetMoveSpeed,
                _invalidTargetTransitionCurve);
        }

        #endregion
    }
}

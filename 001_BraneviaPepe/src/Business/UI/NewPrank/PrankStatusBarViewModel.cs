/*
 * Keeps one UI status bar per scene object and updates it from messages received between OnShow
 * and OnHide. An add message creates a bar from the prefab under _statusBarParent, stores it in
 * the map keyed by the scene object, positions it and sets it up. Later messages for health,
 * action timer, buffs, status effects, personality and visibility look up the bar by scene object
 * and are ignored when no bar exists. A remove message or OnHide destroys bars and drops their
 * entries, so the map and the spawned bars must stay in step.
 */
using System.Collections.Generic;
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.UI;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Battle.Skills;
using JetBrains.Annotations;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.NewPrank {

    public class PrankStatusBarViewModel : ViewModel {

        /// <summary>
        /// Scene object to its bar; the add handler refuses duplicates, so each object has at most
        /// one bar.
        /// </summary>
        readonly Dictionary<ISceneObject, CharacterStatusBarViewModel> _statusBarMap;

        [SerializeField]
        [UsedImplicitly]
        RectTransform _statusBarParent;

        [SerializeField]
        [UsedImplicitly]
        Camera _uiCamera;

        [SerializeField]
        [UsedImplicitly]
        CharacterStatusBarViewModel _statusBarPrefab;

        [SerializeField]
        [UsedImplicitly]
        CharacterHealthBarSetup _healthBarSetup;

        protected PrankStatusBarViewModel() {
            _statusBarMap = new Dictionary<ISceneObject, CharacterStatusBarViewModel>();
        }

        public override void OnHide() {
            base.OnHide();
            // Listeners are removed before the bars are destroyed, so no handler runs against a
            // bar that is being torn down. Each removal must match a registration in OnShow.
            MessageRouter.RemoveListener<AddStatusBarMessage>(HandleAddStatusBarMessage);
            MessageRouter.RemoveListener<RemoveStatusBarMessage>(HandleRemoveStatusBarMessage);
            MessageRouter.RemoveListener<HealthStatusBarMessage>(HandleHealthStatusBarMessage);
            MessageRouter.RemoveListener<ActionTimerStatusBarMessage>(HandleSpeedStatusBarMessage);
            MessageRouter.RemoveListener<ActionTimerPingMessage>(HandleActionTimerPingMessage);
            MessageRouter.RemoveListener<ShowStatusBarMessage>(HandleShowStatusBarMessage);
            MessageRouter.RemoveListener<StatusEffectStatusBarMessage>(HandleStatusEffectStatusBarMessage);
            MessageRouter.RemoveListener<PersonalityStatusBarMessage>(HandlePersonalityStatusBarMessage);
            MessageRouter.RemoveListener<BossBuffStatusBarMessage>(HandleBossBuffStatusBarMessage);
            MessageRouter.RemoveListener<SpecialBuffStatusBarMessage>(HandleSpecialBuffStatusBarMessage);
            MessageRouter.RemoveListener<PingStatusEffectStatusBarMessage>(HandlePingStatusEffectStatusBarMessage);
            // The bar objects are destroyed and the map entries dropped here. A later Add
            // for the same scene object will create a fresh bar.
            foreach (var statusBar in _statusBarMap.Values)
                Destroy(statusBar.gameObject);
            _statusBarMap.Clear();
        }

        public override void OnShow() {
            base.OnShow();
            MessageRouter.AddListener<AddStatusBarMessage>(HandleAddStatusBarMessage);
            MessageRouter.AddListener<RemoveStatusBarMessage>(HandleRemoveStatusBarMessage);
            MessageRouter.AddListener<HealthStatusBarMessage>(HandleHealthStatusBarMessage);
            MessageRouter.AddListener<ActionTimerStatusBarMessage>(HandleSpeedStatusBarMessage);
            MessageRouter.AddListener<ActionTimerPingMessage>(HandleActionTimerPingMessage);
            MessageRouter.AddListener<ShowStatusBarMessage>(HandleShowStatusBarMessage);
            MessageRouter.AddListener<StatusEffectStatusBarMessage>(HandleStatusEffectStatusBarMessage);
            MessageRouter.AddListener<PersonalityStatusBarMessage>(HandlePersonalityStatusBarMessage);
            MessageRouter.AddListener<BossBuffStatusBarMessage>(HandleBossBuffStatusBarMessage);
            MessageRouter.AddListener<SpecialBuffStatusBarMessage>(HandleSpecialBuffStatusBarMessage);
            MessageRouter.AddListener<PingStatusEffectStatusBarMessage>(HandlePingStatusEffectStatusBarMessage);
        }

        void HandleActionTimerPingMessage(ActionTimerPingMessage message) {
            if (!_statusBarMap.TryGetValue(message.SceneObject, out var statusBar))
                return;
            
            statusBar.PingActionTimerBar();
        }

        void HandleAddStatusBarMessage(AddStatusBarMessage message) {
            // A second add for the same object is ignored, and the existing bar keeps its position
            // and setup.
            if (_statusBarMap.TryGetValue(message.SceneObject, out var statusBar))
                return;

            // Passing false keeps the prefab's local layout instead of preserving its world
            // position under the new parent.
            statusBar = Instantiate(_statusBarPrefab, _statusBarParent, false);
            _statusBarMap.Add(message.SceneObject, statusBar);
            // This class positions the bar only here, at creation, from the object's screen
            // position at that moment.
            SetStatusBarPosition(statusBar, message.SceneObject);
            statusBar.Setup(message.CharacterId, message.TutorialMarkerPrefix,
                _healthBarSetup.HealthGradient);
        }

        void HandleHealthStatusBarMessage(HealthStatusBarMessage message) {
            if (!_statusBarMap.TryGetValue(message.SceneObject, out var statusBar))
                return;
            // Max 120 and Current 30 give 0.25; a Max of 0 or less gives 0 instead of dividing by
            // zero. Divisions are rebuilt from Max on every message.
            var newValue = message.Max <= 0 ? 0 : message.Current / (float) message.Max;
            statusBar.SetupHealthDivisions(message.Max, _healthBarSetup.HealthPerPip);
            // The flag is the inverse of AnimateTransition, so the bar receives true when no
            // animated transition is requested.
            statusBar.UpdateHealthValue(newValue, !message.AnimateTransition);
        }
        
        void HandlePersonalityStatusBarMessage(PersonalityStatusBarMessage message){
            if (!_statusBarMap.TryGetValue(message.SceneObject, out var statusBar))
                return;
            // The Rivalry default is always overwritten or abandoned: any skill type other than
            // Rivalry or Friendship returns without touching the bar.
            var personalityType =  EPersonalityBuffType.Rivalry;
            switch (message.RelatedSkill.SkillType)
            {
                case ESkillType.Rivalry:
                    personalityType = EPersonalityBuffType.Rivalry;
                    break;
                
                case ESkillType.Friendship:
                    personalityType = EPersonalityBuffType.Friendship;
                    break;
                
                default:
                    return;
            }
            
            // ToggleValue chooses between adding and removing the buff tied to this skill.
            if(message.ToggleValue)
                statusBar.AddPersonalityBuff(personalityType, message.RelatedSkill);
            else
                statusBar.RemovePersonalityBuff(personalityType, message.RelatedSkill);
        }

        void HandleRemoveStatusBarMessage(RemoveStatusBarMessage message) {
            if (!_statusBarMap.TryGetValue(message.SceneObject, out var statusBar))
                return;

            // The bar object is destroyed and its entry removed, so a later add for the same
            // object builds a new bar.
            Destroy(statusBar.gameObject);
            _statusBarMap.Remove(message.SceneObject);

            // The tooltip clear is only raised when a bar was actually removed.
            MessageRouter.RaiseMessage(new ClearStatsToolTipMessage());
        }

        void HandleShowStatusBarMessage(ShowStatusBarMessage message) {
            if (!_statusBarMap.TryGetValue(message.SceneObject, out var statusBar))
                return;

            statusBar.UpdateVisibility(message.Visibility);
        }

        void HandleBossBuffStatusBarMessage(BossBuffStatusBarMessage message) {
            if (!_statusBarMap.TryGetValue(message.SceneObject, out var statusBar))
                return;

            // The sign of Count picks add or remove and its magnitude sets the number of repeats:
            // Count -2 removes the buff twice. Count 0 falls into the remove branch with zero
            // iterations and changes nothing.
            var changeCount = Mathf.Abs(message.Count);

            if (message.Count > 0) {
                for (var i = 0; i < changeCount; i++)
                    statusBar.AddBossBuff(message.BossBuffSkillId);
            }
            else {
                for (var i = 0; i < changeCount; i++)
                    statusBar.RemoveBossBuff(message.BossBuffSkillId);
            }
        }

        void HandleSpecialBuffStatusBarMessage(SpecialBuffStatusBarMessage message) {
            if (!_statusBarMap.TryGetValue(message.SceneObject, out var statusBar))
                return;

            // Same sign-and-magnitude rule as boss buffs: Count 3 adds the special buff three
            // times.
            var changeCount = Mathf.Abs(message.Count);

            if (message.Count > 0) {
                for (var i = 0; i < changeCount; i++) {
                    statusBar.AddSpecialBuff(message.SpecialBuffSkillId);
                }
            }
            else {
                for (var i = 0; i < changeCount; i++) {
                    statusBar.RemoveSpecialBuff(message.SpecialBuffSkillId);
                }
            }
        }

        void HandlePingStatusEffectStatusBarMessage(PingStatusEffectStatusBarMessage message) {
            if (!_statusBarMap.TryGetValue(message.SceneObject, out var statusBar))
                return;

            statusBar.PingStatusEffect(message.StatusEffectType);
        }

        void HandleSpeedStatusBarMessage(ActionTimerStatusBarMessage message) {
            if (!_statusBarMap.TryGetValue(message.SceneObject, out var statusBar))
                return;

            // Values arrive on a 0 to 100 scale and are mapped to 0 to 1 and clamped: 40 gives
            // 0.4, 150 gives 1, and -10 gives 0.
            var from = Mathf.Clamp01(message.FromValue / 100f);
            var to = Mathf.Clamp01(message.ToValue / 100f);

            statusBar.UpdateSpeedValue(from, to, message.Duration);
        }

        void HandleStatusEffectStatusBarMessage(StatusEffectStatusBarMessage message) {
            if (!_statusBarMap.TryGetValue(message.SceneObject, out var statusBar))
                return;

            // ChangeCount follows the same sign-and-magnitude rule as the buff handlers, with the
            // polarity passed through on each call.
            var changeCount = Mathf.Abs(message.ChangeCount);
            if (message.ChangeCount > 0) {
                for (var i = 0; i < changeCount; i++) {
                    statusBar.AddStatusEffectBuff(message.StatusEffectType, message.BuffPolarity);
                }
            }
            else {
                for (var i = 0; i < changeCount; i++) {
                    statusBar.RemoveStatusEffectBuff(message.StatusEffectType, message.BuffPolarity);
                }
            }
        }

        void SetStatusBarPosition(Component statusBar, ISceneObject sceneObject) {
            var rectTransform = (RectTransform) statusBar.transform;
            // The screen point is taken for the object offset 1.25 units along the up axis, so the
            // bar sits above it.
            var screenPointPosition = sceneObject.GetScreenPosition(Vector3.up * 1.25f);
            Vector2 localPoint;
            // The screen point is converted into the parent's local space through the UI camera;
            // if the conversion fails, the bar keeps the anchored position it was instantiated
            // with.
            if (RectTransformUtility.ScreenPointToLocalPointInRectangle(_statusBarParent,
                screenPointPosition, _uiCamera, out localPoint))
                rectTransform.anchoredPosition = localPoint;
        }
    }
}

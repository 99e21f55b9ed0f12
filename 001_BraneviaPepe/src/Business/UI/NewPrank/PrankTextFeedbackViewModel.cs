/*
 * Turns battle feedback messages into floating text above characters. Each scene object gets one
 * CharacterTextFeedbackViewModel, created from a prefab when an initialize message arrives and
 * kept in a map until a reset message destroys them all. Damage, heal, status, counter, cooldown
 * and resistance messages look up that entry, build a localized label and add it to the entry's
 * upper or lower slot with a prefab chosen per case. Messages for objects that have no entry are
 * dropped. Listeners exist only between OnShow and OnHide, so messages sent while the view is
 * hidden are never seen.
 */
using System;
using System.Collections.Generic;
using Branevia.Messaging;
using Branevia.Pepe.Battle.Model;
using Branevia.Pepe.Battle.Skills.Enumeration;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager.Feedback.Payload;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.UI;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects;
using Branevia.Pepe.Business.UI.NewPrank.TextFeedback;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.MVVM;
using Frictionless;
using JetBrains.Annotations;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.NewPrank {
    public class PrankTextFeedbackViewModel : ViewModel {
        private const string _flatValueText = "{0}\n{1:#}";
        /// <summary>
        /// Format for resistance labels: the name, a line break, then the power as a percentage, so
        /// "#%" scales by 100 and a power of 0.25 prints as "25%".
        /// </summary>
        private const string _percentValueText = "{0}\n{1:#%}";

        /// <summary>
        /// One feedback view per scene object. A key is added only by
        /// HandleInitializeTextFeedbackMsg, and entries are removed only all at once by
        /// HandleResetTextFeedbackSystemMsg.
        /// </summary>
        private readonly Dictionary<ISceneObject, CharacterTextFeedbackViewModel> _feedbackMap;

        private LocalizationService _localeService;
        
        [UsedImplicitly] 
        [SerializeField] private CharacterTextFeedbackViewModel _feedbackPrefab;

        [UsedImplicitly] 
        [SerializeField] private RectTransform _feedbackParentTransform;

        [UsedImplicitly]
        [SerializeField] private Camera _uiCamera;

        [UsedImplicitly]
        [SerializeField] private PrankTextFeedback _damageFeedbackPrefab;
        
        [UsedImplicitly]
        [SerializeField] private PrankTextFeedback _healFeedbackPrefab;
        
        [UsedImplicitly]
        [SerializeField] private PrankTextFeedback _singleLineNeutralFeedbackPrefab;
        
        [UsedImplicitly]
        [SerializeField] private PrankTextFeedback _doubleLineNeutralFeedbackPrefab;

        /// <summary>
        /// The map is built here rather than in Awake, so it exists before any Unity callback runs.
        /// </summary>
        protected PrankTextFeedbackViewModel() {
            _feedbackMap = new Dictionary<ISceneObject, CharacterTextFeedbackViewModel>();
        }

        /// <summary>
        /// Every handler that builds a label reads _localeService, so it is resolved here, before
        /// the view can be shown and begin listening.
        /// </summary>
        protected override void Awake() {
            _localeService = ServiceFactory.Instance.Resolve<LocalizationService>();
            base.Awake();
        }

        /// <summary>
        /// Subscriptions are paired one for one with the removals in OnHide. Any handler added here
        /// must be removed there as well, or it keeps receiving messages after the view is hidden.
        /// </summary>
        public override void OnShow() {
            base.OnShow();

            MessageRouter.AddListener<InitializeTextFeedbackMessage>(HandleInitializeTextFeedbackMsg);
            MessageRouter.AddListener<TextFeedbackMessageDamageFeedbackPayload>(HandleDamageTextFeedbackMsg);
            MessageRouter.AddListener<TextFeedbackMessageHealFeedbackPayload>(HandleHealTextFeedbackMsg);
            MessageRouter.AddListener<TextFeedbackMessageApplyStatusEffectFeedbackPayload>(HandleApplyStatusEffectMsg);
            MessageRouter.AddListener<TextFeedbackMessageCounterFeedbackPayload>(HandleCounterTextFeedbackMsg);
            MessageRouter.AddListener<TextFeedbackMessageCooldownFeedbackPayload>(HandleCooldownTextFeedbackMsg);
            MessageRouter.AddListener<TextFeedbackMessageGrantPrankEffectResistancePayload>(HandleGrantResist);
            // Both resistance-grant message types share the name HandleGrantResist. The generic
            // type argument picks the matching overload.
            MessageRouter.AddListener<TextFeedbackMessageGrantStatusEffectResistancePayload>(HandleGrantResist);
            MessageRouter.AddListener<TextFeedbackMessagePrankEffectResistedPayload>(HandleResistPrankEffect);
            MessageRouter.AddListener<TextFeedbackMessageStatusEffectResistedPayload>(HandleResistStatusEffect);
            MessageRouter.AddListener<HideAllTextFeedbackMessage>(HandleHideAllTextFeedbackMsg);
            MessageRouter.AddListener<ResetTextFeedbackSystemMessage>(HandleResetTextFeedbackSystemMsg);
        }

        public override void OnHide() {
            base.OnHide();

            MessageRouter.RemoveListener<InitializeTextFeedbackMessage>(HandleInitializeTextFeedbackMsg);
            MessageRouter.RemoveListener<TextFeedbackMessageDamageFeedbackPayload>(HandleDamageTextFeedbackMsg);
            MessageRouter.RemoveListener<TextFeedbackMessageHealFeedbackPayload>(HandleHealTextFeedbackMsg);
            MessageRouter.RemoveListener<TextFeedbackMessageApplyStatusEffectFeedbackPayload>(HandleApplyStatusEffectMsg);
            MessageRouter.RemoveListener<TextFeedbackMessageCounterFeedbackPayload>(HandleCounterTextFeedbackMsg);
            MessageRouter.RemoveListener<TextFeedbackMessageCooldownFeedbackPayload>(HandleCooldownTextFeedbackMsg);
            MessageRouter.RemoveListener<TextFeedbackMessageGrantPrankEffectResistancePayload>(HandleGrantResist);
            MessageRouter.RemoveListener<TextFeedbackMessageGrantStatusEffectResistancePayload>(HandleGrantResist);
            MessageRouter.RemoveListener<TextFeedbackMessagePrankEffectResistedPayload>(HandleResistPrankEffect);
            MessageRouter.RemoveListener<TextFeedbackMessageStatusEffectResistedPayload>(HandleResistStatusEffect);
            MessageRouter.RemoveListener<HideAllTextFeedbackMessage>(HandleHideAllTextFeedbackMsg);
            MessageRouter.RemoveListener<ResetTextFeedbackSystemMessage>(HandleResetTextFeedbackSystemMsg);
        }

        /// <summary>
        /// Places the view at the character's origin in the parent's space. It then sets the upper
        /// slot one unit and the lower slot half a unit above the origin, both in the view's own
        /// local space, so they act as offsets from the view.
        /// </summary>
        private void SetFeedbackPositions(CharacterTextFeedbackViewModel feedback, ISceneObject sceneObject) {
            var feedbackTransform = feedback.transform as RectTransform;
            Vector2 characterScreenPosition = sceneObject.GetScreenPosition(Vector3.zero);
            Vector2 characterScreenPositionUpper = sceneObject.GetScreenPosition(Vector3.up * 1.0f);
            Vector2 characterScreenPositionLower = sceneObject.GetScreenPosition(Vector3.up * 0.5f);

            // This anchoredPosition must be set before the two conversions below, because they
            // measure against feedbackTransform and would otherwise use its old position. When a
            // conversion returns false, that position keeps its previous value.
            if (RectTransformUtility.ScreenPointToLocalPointInRectangle(_feedbackParentTransform, characterScreenPosition, _uiCamera, out var localPoint)) {
                feedbackTransform.anchoredPosition = localPoint;
            }

            if (RectTransformUtility.ScreenPointToLocalPointInRectangle(feedbackTransform, characterScreenPositionUpper, _uiCamera, out localPoint)) {
                feedback.SetUpperFeedbackPosition(localPoint);
            }

            if (RectTransformUtility.ScreenPointToLocalPointInRectangle(feedbackTransform, characterScreenPositionLower, _uiCamera, out localPoint)) {
                feedback.SetLowerFeedbackPosition(localPoint);
            }
        }
        
        /// <summary>
        /// Only hides what is showing. The views stay in the map and still accept new feedback.
        /// </summary>
        private void HandleHideAllTextFeedbackMsg(HideAllTextFeedbackMessage message) {
            foreach (var feedback in _feedbackMap.Values) {
                feedback.HideAllFeedbacks();
            }
        }
        
        /// <summary>
        /// Destroy in Unity takes effect at the end of the frame, so indexing the map while looping
        /// over its keys still works. The map is cleared afterward so later messages find no entry
        /// until they are initialized again.
        /// </summary>
        private void HandleResetTextFeedbackSystemMsg(ResetTextFeedbackSystemMessage message) {
            foreach (var sceneObject in _feedbackMap.Keys) {
                Destroy(_feedbackMap[sceneObject].gameObject);
            }
            
            _feedbackMap.Clear();
        }

        /// <summary>
        /// Duplicate initialize messages for an object already in the map are ignored, so the first
        /// view stays. A new view is activated and positioned at once, so it tracks the character
        /// before any feedback arrives.
        /// </summary>
        private void HandleInitializeTextFeedbackMsg(InitializeTextFeedbackMessage message) {
            if (_feedbackMap.TryGetValue(message.SceneObject, out var feedbackViewModel)) {
                return;
            }
            
            var newFeedbackViewModel = Instantiate(_feedbackPrefab, _feedbackParentTransform);
            newFeedbackViewModel.gameObject.SetActive(true);
            SetFeedbackPositions(newFeedbackViewModel, message.SceneObject);
            _feedbackMap.Add(message.SceneObject, newFeedbackViewModel);
        }

        /// <summary>
        /// The damage, heal and apply-status handlers move the view to the character's current
        /// screen position before adding text. The counter, cooldown and resistance handlers reuse
        /// whatever position was last computed.
        /// </summary>
        private void HandleDamageTextFeedbackMsg(TextFeedbackMessageDamageFeedbackPayload message) {
            if (!_feedbackMap.TryGetValue(message.SceneObject, out CharacterTextFeedbackViewModel feedbackViewModel)) {
                return;
            }
            
            SetFeedbackPositions(feedbackViewModel, message.SceneObject);
            
            DamageFeedbackPayload feedbackPayload = message.FeedbackPayload;
            // A zero amount shows as "0" and any other value gets a minus sign: 12 becomes "-12".
            var damageAmountText = (feedbackPayload.DamageAmount == 0 ? string.Empty + feedbackPayload.DamageAmount : "-" + feedbackPayload.DamageAmount);
            // Hit shows only the amount in the upper slot. CriticalHit shows the amount plus the
            // uppercase modifier label below it. Miss and Dodge show only the label in the lower
            // slot, with Miss using the damage prefab and Dodge the neutral one. Any other
            // modifier adds nothing.
            switch (feedbackPayload.OutcomeModifier) {
                case EOutcomeModifier.Hit:
                    feedbackViewModel.AddUpperFeedback(_damageFeedbackPrefab, damageAmountText);
                    break;
                case EOutcomeModifier.CriticalHit:
                    feedbackViewModel.AddUpperFeedback(_damageFeedbackPrefab, damageAmountText);
                    feedbackViewModel.AddLowerFeedback(_singleLineNeutralFeedbackPrefab, GetEffectOutcomeModifierLabel(feedbackPayload.OutcomeModifier));
                    break;
                case EOutcomeModifier.Miss:
                    feedbackViewModel.AddLowerFeedback(_damageFeedbackPrefab, GetEffectOutcomeModifierLabel(feedbackPayload.OutcomeModifier));
                    break;
                case EOutcomeModifier.Dodge:
                    feedbackViewModel.AddLowerFeedback(_singleLineNeutralFeedbackPrefab, GetEffectOutcomeModifierLabel(feedbackPayload.OutcomeModifier));
                    break;
            }
        }
        
        private void HandleHealTextFeedbackMsg(TextFeedbackMessageHealFeedbackPayload message) {
            if (!_feedbackMap.TryGetValue(message.SceneObject, out CharacterTextFeedbackViewModel feedbackViewModel)) {
                return;
            }
            
            SetFeedbackPositions(feedbackViewModel, message.SceneObject);

            HealFeedbackPayload feedbackPayload = message.FeedbackPayload;
            // A missed heal shows the modifier label in the lower slot. Every other outcome shows
            // the amount in the upper slot with a plus sign, so 30 becomes "+30".
            if (feedbackPayload.OutcomeModifier == EOutcomeModifier.Miss) {
                feedbackViewModel.AddLowerFeedback(_healFeedbackPrefab, GetEffectOutcomeModifierLabel(feedbackPayload.OutcomeModifier));
            } else {
                feedbackViewModel.AddUpperFeedback(_healFeedbackPrefab, "+" +  feedbackPayload.HealAmount);
            }
        }
        
        private void HandleApplyStatusEffectMsg(TextFeedbackMessageApplyStatusEffectFeedbackPayload message) {
            if (!_feedbackMap.TryGetValue(message.SceneObject, out CharacterTextFeedbackViewModel feedbackViewModel)) {
                return;
            }
            
            SetFeedbackPositions(feedbackViewModel, message.SceneObject);
            
            ApplyStatusEffectFeedbackPayload feedbackPayload = message.FeedbackPayload;
            // On a miss the label is the outcome modifier. Otherwise it is the localized name of
            // the status effect applied. Both use the single-line neutral prefab in the lower
            // slot.
            if (feedbackPayload.OutcomeModifier == EOutcomeModifier.Miss) {
                feedbackViewModel.AddLowerFeedback(_singleLineNeutralFeedbackPrefab, GetEffectOutcomeModifierLabel(feedbackPayload.OutcomeModifier));
            } else {
                var statusEffectLabel = GetStatusEffectLabel(feedbackPayload.StatusEffectType);
                feedbackViewModel.AddLowerFeedback(_singleLineNeutralFeedbackPrefab, statusEffectLabel);
            }
        }

        /// <summary>
        /// Shows a fixed localized label and does not read the payload.
        /// </summary>
        private void HandleCounterTextFeedbackMsg(TextFeedbackMessageCounterFeedbackPayload message) {
            if (!_feedbackMap.TryGetValue(message.SceneObject, out CharacterTextFeedbackViewModel feedbackViewModel)) {
                return;
            }
            
            var counterLabel = _localeService.GetCounterLabel();
            feedbackViewModel.AddLowerFeedback(_singleLineNeutralFeedbackPrefab, counterLabel);
        }
        
        private void HandleCooldownTextFeedbackMsg(TextFeedbackMessageCooldownFeedbackPayload message) {
            if (!_feedbackMap.TryGetValue(message.SceneObject, out CharacterTextFeedbackViewModel feedbackViewModel)) {
                return;
            }
            
            var cooldownLabel = _localeService.GetCooldownReducedLabel();
            feedbackViewModel.AddLowerFeedback(_singleLineNeutralFeedbackPrefab, cooldownLabel);
        }

        /// <summary>
        /// Resistance grants use the double-line prefab because _percentValueText puts the
        /// resistance name and its percentage on two lines.
        /// </summary>
        private void HandleGrantResist(TextFeedbackMessageGrantPrankEffectResistancePayload message) {
            if (!_feedbackMap.TryGetValue(message.SceneObject, out CharacterTextFeedbackViewModel feedbackViewModel)) return;
            feedbackViewModel.AddLowerFeedback(_doubleLineNeutralFeedbackPrefab, GetGrantResistLabel(message.FeedbackPayload.ResistanceType, message.FeedbackPayload.Power));
        }
        
        private void HandleGrantResist(TextFeedbackMessageGrantStatusEffectResistancePayload message) {
            if (!_feedbackMap.TryGetValue(message.SceneObject, out CharacterTextFeedbackViewModel feedbackViewModel)) return;
            feedbackViewModel.AddLowerFeedback(_doubleLineNeutralFeedbackPrefab, GetGrantResistLabel(message.FeedbackPayload.ResistanceType, message.FeedbackPayload.Power));
        }

        /// <summary>
        /// The resisted-effect handlers differ only in the payload's effect type, which selects the
        /// matching GetResistLabel overload.
        /// </summary>
        private void HandleResistStatusEffect(TextFeedbackMessageStatusEffectResistedPayload message) {
            if (!_feedbackMap.TryGetValue(message.SceneObject, out CharacterTextFeedbackViewModel feedbackViewModel)) return;
            feedbackViewModel.AddLowerFeedback(_singleLineNeutralFeedbackPrefab, GetResistLabel(message.FeedbackPayload.ResistedEffect));
        }

        private void HandleResistPrankEffect(TextFeedbackMessagePrankEffectResistedPayload message) {
            if (!_feedbackMap.TryGetValue(message.SceneObject, out CharacterTextFeedbackViewModel feedbackViewModel)) return;
            feedbackViewModel.AddLowerFeedback(_singleLineNeutralFeedbackPrefab, GetResistLabel(message.FeedbackPayload.ResistedEffect));
        }

        private string GetStatusEffectLabel(EStatusEffectType statusEffectType) {
            return _localeService.GetLocalizedStatusEffectName(statusEffectType);
        }

        /// <summary>
        /// Modifier labels are uppercased with invariant culture, so casing does not depend on the
        /// device's locale.
        /// </summary>
        private string GetEffectOutcomeModifierLabel(EOutcomeModifier outcomeModifier) {
            return _localeService.GetLocalizedOutcomeModifier(outcomeModifier).ToUpperInvariant();
        }
        
        /// <summary>
        /// The overloads are picked by the type of the payload's ResistanceType. Both put the same
        /// two-line percentage format around the localized name.
        /// </summary>
        private string GetGrantResistLabel(EPrankEffectResist prankEffectResist, float power) {
            return string.Format(_percentValueText, _localeService.GetGrantResistTypeName(prankEffectResist), power);
        }
        
        private string GetGrantResistLabel(EStatusEffectType statusEffectType, float power) {
            return string.Format(_percentValueText, _localeService.GetGrantResistTypeName(statusEffectType), power);
        }
        
        private string GetResistLabel(EStatusEffectType statusEffectType) {
            return _localeService.GetResistEffectDescription(statusEffectType);
        }
        
        private string GetResistLabel(EPrankEffectResist prankEffectResist) {
            return _localeService.GetResistEffectDescription(prankEffectResist);
        }
    }
}

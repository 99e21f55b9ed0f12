/*
 * Describes one status-effect change on a scene object as feedback. An applied effect becomes a +1
 * change and an ended effect a −1 change. Payloads with the same type, polarity and sign merge
 * into one whose ChangeCount is the sum. DispatchFeedback passes the result to the UI, the stun
 * animation and the battle effect feedback manager.
 */
using Branevia.Pepe.Battle.Model.ActiveEffects;
using Branevia.Pepe.Battle.Skills;
using Branevia.Pepe.Battle.Skills.Effect.Outcome;
using Branevia.Pepe.Battle.Skills.Enumeration;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager.Feedback.Payload
{
    public class ApplyStatusEffectFeedbackPayload : FeedbackPayload,
        IFeedbackPayloadMerger<ApplyStatusEffectFeedbackPayload>,
        IFeedbackPayloadMerger<ApplyStatusEffectFeedbackPayload, ApplyStatusEffectFeedbackPayload>
    {
        /// <summary>
        /// Set only by the add-outcome constructor. The other two constructors leave it at the
        /// enum's default value.
        /// </summary>
        private readonly EActiveEffectEvent _sourceEvent;

        public ApplyStatusEffectFeedbackPayload(ISceneObject sceneObject, StatusEffectAddOutcome statusEffectAddOutcome) :
            base(sceneObject, statusEffectAddOutcome.FeedbackStep)
        {
            StatusEffectType = statusEffectAddOutcome.StatusEffectType;
            BuffPolarity = GetBuffPolarity(StatusEffectType);
            OutcomeModifier = EOutcomeModifier.None;
            ChangeCount = 1;
            _sourceEvent = statusEffectAddOutcome.SourceEvent;
        }

        public ApplyStatusEffectFeedbackPayload(ISceneObject sceneObject, StatusEffectEndedOutcome statusEffectRemoveOutcome) :
            base(sceneObject, statusEffectRemoveOutcome.FeedbackStep)
        {
            StatusEffectType = statusEffectRemoveOutcome.StatusEffectType;
            BuffPolarity = GetBuffPolarity(StatusEffectType);
            OutcomeModifier = EOutcomeModifier.None;
            ChangeCount = -1;
        }

        /// <summary>
        /// Used only by Merge, to build the combined payload.
        /// </summary>
        private ApplyStatusEffectFeedbackPayload(EStatusEffectType statusEffectType, EBuffPolarity buffPolarity, EOutcomeModifier outcomeModifier, int changeCount,
            ISceneObject sceneObject, int feedbackStep) : base(sceneObject, feedbackStep)
        {
            StatusEffectType = statusEffectType;
            BuffPolarity = buffPolarity;
            OutcomeModifier = outcomeModifier;
            ChangeCount = changeCount;
        }

        public EStatusEffectType StatusEffectType { get; private set; }
        public EBuffPolarity BuffPolarity { get; private set; }
        public EOutcomeModifier OutcomeModifier { get; private set; }
        public int ChangeCount { get; private set; }

        public ApplyStatusEffectFeedbackPayload Merge(ApplyStatusEffectFeedbackPayload other)
        {
            // The relational operators bind tighter than !=, so this compares signs, with zero
            // counting as non-positive. Example: +1 and +1 of the same type merge; +1 and −1
            // return null.
            if (!MayBeMergedWith(other)
                || StatusEffectType != other.StatusEffectType
                || BuffPolarity != other.BuffPolarity
                || ChangeCount > 0 != other.ChangeCount > 0)
            {
                return null;
            }

            // The merged payload keeps this payload's scene object and step and resets the
            // modifier to None.
            return new ApplyStatusEffectFeedbackPayload(StatusEffectType, BuffPolarity, EOutcomeModifier.None, ChangeCount + other.ChangeCount, SceneObject, FeedbackStep);
        }

        public override void DispatchFeedback(DispatcherData dispatcherData)
        {
            dispatcherData.UIView.UpdateStatusEffect(SceneObject, this);
            // The status text and stun animation play only for a positive change, so an ended
            // effect only updates the status display.
            if (ChangeCount > 0)
            {
                dispatcherData.UIView.ShowStatusEffectText(SceneObject, this);
                // "stunned" matches the state name that IdleAnimationFeedbackPlayer treats as a
                // stun.
                if (StatusEffectType == EStatusEffectType.Stun)
                    dispatcherData.AnimationManager.PlayAnimation(SceneObject.Identifier, "stunned", true, false);
            }

            // The signed ChangeCount is passed through, so the receiver can add or remove the
            // effect feedback.
            if (_sourceEvent == EActiveEffectEvent.Apply)
                dispatcherData.BattleEffectFeedbackManager.PlayEffectFeedback(StatusEffectType.ToString(), SceneObject, ChangeCount);
        }

        /// <summary>
        /// Any type in the positive set counts as a buff; every other type counts as a debuff.
        /// </summary>
        private static EBuffPolarity GetBuffPolarity(EStatusEffectType statusEffectType)
        {
            return EStatusEffectSetExtensionMethods.Contains(EStatusEffectSet.PositiveStatusEffects, statusEffectType)
                ? EBuffPolarity.Buff : EBuffPolarity.Debuff;
        }
    }
}

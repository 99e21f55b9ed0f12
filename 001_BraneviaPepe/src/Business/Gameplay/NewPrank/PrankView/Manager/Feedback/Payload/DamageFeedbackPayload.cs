/*
 * Builds damage-text feedback for one scene object from hit, critical, miss, dodge and
 * damage-over-time outcomes, keeping an amount, a modifier and the perpetrator and target names.
 * Two payloads of the same object and step merge only when both are damage over time or both are
 * not; the amounts are summed. Dispatch shows the damage text, plays an extra effect only for
 * damage over time, and raises a DamageOutcomeMessage through MessageRouter. A merged payload
 * therefore raises one message where the separate payloads would have raised one each.
 */
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Audio;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects;
using Branevia.Pepe.Battle.Skills.Effect.Outcome;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager.Feedback.Payload
{
    public class DamageFeedbackPayload : FeedbackPayload, IFeedbackPayloadMerger<DamageFeedbackPayload>
    {
        #region Private Fields

        private readonly string _perpetratorId;
        private readonly string _perpetratorName;
        private readonly string _targetName;
        /// <summary>
        /// Set only by the damage-over-time constructor or by the explicit argument. It adds the
        /// damage-over-time effect on dispatch and stops merging with a payload of the other kind.
        /// </summary>
        private readonly bool _isDot;

        #endregion Private Fields

        #region Constructor

        /// <summary>
        /// Builds a payload from raw values. Merge uses it for the combined result, and
        /// MissFeedbackPayload uses it for its zero-damage text.
        /// </summary>
        public DamageFeedbackPayload(int damageAmount, EOutcomeModifier outcomeModifier, string perpetratorId,
            string perpetratorName, string targetName, ISceneObject sceneObject, int feedbackStep, bool isDot = false) : base(sceneObject, feedbackStep)
        {
            DamageAmount = damageAmount;
            OutcomeModifier = outcomeModifier;
            _perpetratorId = perpetratorId;
            _perpetratorName = perpetratorName;
            _targetName = targetName;
            _isDot = isDot;
        }

        public DamageFeedbackPayload(ISceneObject sceneObject, DamageOutcome damageOutcome) :
            base(sceneObject, damageOutcome.FeedbackStep)
        {
            DamageAmount = damageOutcome.Delta;
            // This constructor reads only the critical flag, so it yields CriticalHit or Hit;
            // _isDot keeps its default of false.
            OutcomeModifier = damageOutcome.IsCriticalHit ? EOutcomeModifier.CriticalHit : EOutcomeModifier.Hit;
            _perpetratorId = damageOutcome.Perpetrator.UniqueId;
            _perpetratorName = damageOutcome.Perpetrator.Name;
            _targetName = damageOutcome.Target.Name;
        }

        public DamageFeedbackPayload(ISceneObject sceneObject, MissOutcome missOutcome) :
            base(sceneObject, missOutcome.FeedbackStep)
        {
            // Misses and dodges carry no damage, so the modifier alone tells the view what to
            // show.
            DamageAmount = 0;
            OutcomeModifier = EOutcomeModifier.Miss;
            _perpetratorId = missOutcome.Perpetrator.UniqueId;
            _perpetratorName = missOutcome.Perpetrator.Name;
            _targetName = missOutcome.Target.Name;
        }

        public DamageFeedbackPayload(ISceneObject sceneObject, DodgeOutcome dodgeOutcome) :
            base(sceneObject, dodgeOutcome.FeedbackStep)
        {
            DamageAmount = 0;
            OutcomeModifier = EOutcomeModifier.Dodge;
            _perpetratorId = dodgeOutcome.Perpetrator.UniqueId;
            _perpetratorName = dodgeOutcome.Perpetrator.Name;
            _targetName = dodgeOutcome.Target.Name;
        }

        public DamageFeedbackPayload(ISceneObject sceneObject, DamageOverTimeOutcome damageOverTimeOutcome) :
            base(sceneObject, damageOverTimeOutcome.FeedbackStep)
        {
            _isDot = true;
            DamageAmount = damageOverTimeOutcome.Damage;
            // Damage over time always uses the Hit modifier and is never shown as critical.
            OutcomeModifier = EOutcomeModifier.Hit;
            _perpetratorId = damageOverTimeOutcome.Perpetrator.UniqueId;
            _perpetratorName = damageOverTimeOutcome.Perpetrator.Name;
            _targetName = damageOverTimeOutcome.Target.Name;
        }

        #endregion Constructor

        #region Properties

        public int DamageAmount { get; private set; }

        #endregion Properties

        #region IFeedbackPayload Implementation

        public EOutcomeModifier OutcomeModifier { get; private set; }

        #endregion IFeedbackPayload Implementation

        public override void DispatchFeedback(DispatcherData dispatcherData)
        {
            dispatcherData.UIView.ShowDamageText(SceneObject, this);
            if (_isDot)
            {
                dispatcherData.BattleEffectFeedbackManager.PlayEffectFeedback(EffectVfxConfig.FeedbackType.DamageFromDot.ToString(), SceneObject, 0);
            }
            // One message is raised per dispatch. It carries the names and the critical flag but
            // not the amount.
            MessageRouter.RaiseMessage(new DamageOutcomeMessage
            {
                IsCriticalHit = OutcomeModifier == EOutcomeModifier.CriticalHit,
                PerpetratorId = _perpetratorId,
                PerpetratorName = _perpetratorName,
                TargetName = _targetName
            });
        }

        #region IFeedbackPayloadMerger Implementation

        public DamageFeedbackPayload Merge(DamageFeedbackPayload other)
        {
            if (!MayBeMergedWith(other) || _isDot != other._isDot)
            {
                return null;
            }
            
            int mergedDamageAmount = DamageAmount + other.DamageAmount;
            // The modifier with the smaller underlying enum value wins, and the perpetrator and
            // target names come from this payload. Example: hits of 30 and 45 at one step merge
            // into 75.
            EOutcomeModifier mergedOutcomeModifier = (EOutcomeModifier)Mathf.Min((int)OutcomeModifier, (int)other.OutcomeModifier);

            return new DamageFeedbackPayload(mergedDamageAmount, mergedOutcomeModifier, _perpetratorId,
                _perpetratorName, _targetName, SceneObject, FeedbackStep, _isDot);
        }

        #endregion IFeedbackPayloadMerger Implementation
    }
}

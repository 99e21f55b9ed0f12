/*
 * Turns heal and heal-over-time outcomes into heal text for one scene object. Both public
 * constructors store the amount with the modifier None. Heals at the same object and step merge by
 * summing their amounts. Dispatch shows the text, then plays the heal effect through the battle
 * effect feedback manager.
 */
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects;
using Branevia.Pepe.Battle.Skills.Effect.Outcome;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager.Feedback.Payload
{
    public class HealFeedbackPayload : FeedbackPayload, IFeedbackPayloadMerger<HealFeedbackPayload>
    {
        #region Constructor

        public HealFeedbackPayload(ISceneObject sceneObject, HealOutcome healOutcome) :
            base(sceneObject, healOutcome.FeedbackStep)
        {
            HealAmount = healOutcome.HealAmount;
            OutcomeModifier = EOutcomeModifier.None;
        }

        /// <summary>
        /// A heal over time builds the same payload as a direct heal, so the two kinds can merge
        /// with each other.
        /// </summary>
        public HealFeedbackPayload(ISceneObject sceneObject, HealOverTimeOutcome healOverTimeOutcome) :
            base(sceneObject, healOverTimeOutcome.FeedbackStep)
        {
            HealAmount = healOverTimeOutcome.HealAmount;
            OutcomeModifier = EOutcomeModifier.None;
        }

        /// <summary>
        /// Used only by Merge to carry the summed amount and the chosen modifier.
        /// </summary>
        private HealFeedbackPayload(int healAmount, EOutcomeModifier outcomeModifier, ISceneObject sceneObject, int feedbackStep) :
            base(sceneObject, feedbackStep)
        {
            HealAmount = healAmount;
            OutcomeModifier = outcomeModifier;
        }

        #endregion Constructor

        #region Properties

        public int HealAmount { get; private set; }

        #endregion Properties

        #region IFeedbackPayload Implementation

        public EOutcomeModifier OutcomeModifier { get; private set; }

        #endregion IFeedbackPayload Implementation

        #region IFeedbackPayloadMerger Implementation

        public HealFeedbackPayload Merge(HealFeedbackPayload other)
        {
            if (!MayBeMergedWith(other))
            {
                return null;
            }

            int mergedHealAmount = HealAmount + other.HealAmount;
            // Keeps the modifier with the smaller underlying enum value. Both public constructors
            // set None, so payloads merged from them stay None. Example: heals of 40 and 25 give
            // 65.
            EOutcomeModifier mergedOutcomeModifier = (EOutcomeModifier)Mathf.Min((int)OutcomeModifier, (int)other.OutcomeModifier);

            return new HealFeedbackPayload(mergedHealAmount, mergedOutcomeModifier, SceneObject, FeedbackStep);
        }

        #endregion IFeedbackPayloadMerger Implementation

        public override void DispatchFeedback(DispatcherData dispatcherData)
        {
            dispatcherData.UIView.ShowHealText(SceneObject, this);
            dispatcherData.BattleEffectFeedbackManager.PlayEffectFeedback(EffectVfxConfig.FeedbackType.HealEffect.ToString(), SceneObject, 0);
        }
    }
}

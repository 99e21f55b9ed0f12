/*
 * Turns a turn-meter change outcome into feedback for one scene object, keeping the start value,
 * the end value and an ordering key. Payloads of the same object and step fold into one move that
 * runs from the earliest start to the latest end. On dispatch the payload moves the action timer,
 * then plays an up or down effect.
 */
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects;
using Branevia.Pepe.Battle.Skills.Effect.Outcome;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager.Feedback.Payload
{
    public class ChangeTurnMeterFeedbackPayload : FeedbackPayload, IFeedbackPayloadMerger<ChangeTurnMeterFeedbackPayload>
    {
        #region Constructor

        public ChangeTurnMeterFeedbackPayload(ISceneObject sceneObject, ChangeTurnMeterOutcome changeTurnMeterOutcome) :
            base(sceneObject, changeTurnMeterOutcome.FeedbackStep)
        {
            From = changeTurnMeterOutcome.From;
            To = changeTurnMeterOutcome.To;
            Order = changeTurnMeterOutcome.Order;
        }

        private ChangeTurnMeterFeedbackPayload(ISceneObject sceneObject, int feedbackStep, float from, float to, uint order) :
            base(sceneObject, feedbackStep)
        {
            From = from;
            To = to;
            Order = order;
        }

        #endregion Constructor

        #region Properties

        public float From { get; private set; }

        public float To { get; private set; }

        public uint Order { get; private set; }

        #endregion Properties

        public ChangeTurnMeterFeedbackPayload Merge(ChangeTurnMeterFeedbackPayload other)
        {
            if (!MayBeMergedWith(other))
            {
                return null;
            }

            // Order decides which payload's From survives and which payload's To survives. When
            // both Order values are equal, the argument counts as first and this payload as last.
            // Example: this (Order 2, 50→70) merged with other (Order 1, 20→50) gives 20→70 with
            // Order 1.
            ChangeTurnMeterFeedbackPayload First = Order < other.Order ? this : other;
            ChangeTurnMeterFeedbackPayload Last = Order < other.Order ? other : this;

            float mergedFrom = First.From;
            float mergedTo = Last.To;

            return new ChangeTurnMeterFeedbackPayload(SceneObject, FeedbackStep, mergedFrom, mergedTo, First.Order);
        }

        public override void DispatchFeedback(DispatcherData dispatcherData)
        {
            float delta = To - From;
            float actionMeterValue = Mathf.Abs(delta);
            // The timer step is the absolute change divided by 100; for example, From 30 and To 80
            // give 0.5. A change of zero counts as not negative, so it plays the up effect.
            float movementTarget = 1.0f * actionMeterValue / 100f;

            dispatcherData.UIView.UpdateActionTimer(SceneObject, From, To, movementTarget);

            string feedbackType = delta < 0 ? EffectVfxConfig.FeedbackType.ChangeTurnMeterDown.ToString() : EffectVfxConfig.FeedbackType.ChangeTurnMeterUp.ToString();
            dispatcherData.BattleEffectFeedbackManager.PlayEffectFeedback(feedbackType, SceneObject, 0);
        }
    }
}

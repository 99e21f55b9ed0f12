/*
 * Carries a target's current health and base maximum health to the UI view's health display for
 * one scene object. It also carries a flag that says whether the change should animate.
 */
using Branevia.Pepe.Battle.Skills.Effect.Outcome;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager.Feedback.Payload
{
    public class HealthChangeFeedbackPayload : FeedbackPayload, IFeedbackPayloadMerger<HealthChangeFeedbackPayload>
    {
        #region Constructor

        public HealthChangeFeedbackPayload(ISceneObject sceneObject,
            IHealthChangeOutcome healthChangeOutcome) : base(sceneObject, healthChangeOutcome.FeedbackStep)
        {
            CurrentHealth = healthChangeOutcome.CurrentHealth;
            // The maximum is the base value of the target's health stat, read from the outcome
            // when the payload is built.
            MaxHealth = healthChangeOutcome.Target.Stats.Health.BaseValue;
            // Animation is off only when the outcome is a ChangeStatOutcome; every other health
            // change animates.
            AnimateTransition = healthChangeOutcome as ChangeStatOutcome == null;
        }

        #endregion Constructor

        #region Properties

        public int CurrentHealth { get; private set; }

        public int MaxHealth { get; private set; }

        public bool AnimateTransition { get; private set; }

        #endregion Properties

        #region IFeedbackPayloadMerger Implementation

        /// <summary>
        /// Always returns null, so each health update is dispatched on its own.
        /// </summary>
        public HealthChangeFeedbackPayload Merge(HealthChangeFeedbackPayload other)
        {
            return null;
        }

        public override void DispatchFeedback(DispatcherData dispatcherData)
        {
            dispatcherData.UIView.UpdateHealth(SceneObject, CurrentHealth, MaxHealth, AnimateTransition);
        }

        #endregion IFeedbackPayloadMerger Implementation
    }
}

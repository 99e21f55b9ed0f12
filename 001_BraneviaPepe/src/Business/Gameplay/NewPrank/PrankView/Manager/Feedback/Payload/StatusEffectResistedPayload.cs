/*
 * Shows resist text when a scene object resists a status effect. Resists of the same status type
 * at the same object and step merge into one payload, so the text appears only once. Different
 * status types stay separate and each shows its own text.
 */
using Branevia.Pepe.Battle.Skills.Enumeration;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects;
using Branevia.Pepe.Battle.Skills.Effect.Outcome;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.UI;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager.Feedback.Payload
{
    public class StatusEffectResistedPayload : FeedbackPayload, IFeedbackPayloadMerger<StatusEffectResistedPayload>
    {
        #region Constructor

        public StatusEffectResistedPayload(ISceneObject sceneObject, ResistStatusEffectOutcome resistStatusEffectOutcome) :
            base(sceneObject, resistStatusEffectOutcome.FeedbackStep)
        {
            ResistedEffect = resistStatusEffectOutcome.ResistedStatusEffect;
        }

        /// <summary>
        /// Used only by Merge to build the collapsed payload.
        /// </summary>
        private StatusEffectResistedPayload(EStatusEffectType resistedEffect, ISceneObject sceneObject, int feedbackStep) :
            base(sceneObject, feedbackStep)
        {
            ResistedEffect = resistedEffect;
        }

        #endregion Constructor

        #region Properties

        public EStatusEffectType ResistedEffect { get; private set; }

        #endregion Properties

        #region IFeedbackPayloadMerger Implementation

        public StatusEffectResistedPayload Merge(StatusEffectResistedPayload other)
        {
            if (!MayBeMergedWith(other) || ResistedEffect != other.ResistedEffect)
            {
                return null;
            }
            // The result copies this payload's values. Nothing is summed, because a resist carries
            // only its status type, object and step.
            return new StatusEffectResistedPayload(ResistedEffect, SceneObject, FeedbackStep);
        }

        #endregion IFeedbackPayloadMerger Implementation

        /// <summary>
        /// UIView must also implement ICharacterTextFeedbackController; if it does not, the cast
        /// throws InvalidCastException when the payload is dispatched.
        /// </summary>
        public override void DispatchFeedback(DispatcherData dispatcherData)
        {
            ((ICharacterTextFeedbackController)dispatcherData.UIView).ShowResistText(SceneObject, this);
        }
    }
}

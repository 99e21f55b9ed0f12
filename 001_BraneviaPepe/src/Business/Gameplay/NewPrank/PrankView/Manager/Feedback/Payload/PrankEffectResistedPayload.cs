/*
 * Shows resist text when a scene object resists a prank effect. Resists of the same effect at the
 * same object and step merge into one payload, so the text appears only once. Resists of different
 * effects stay separate and each shows its own text.
 */
using Branevia.Pepe.Battle.Model;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects;
using Branevia.Pepe.Battle.Skills.Effect.Outcome;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.UI;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager.Feedback.Payload
{
    public class PrankEffectResistedPayload : FeedbackPayload, IFeedbackPayloadMerger<PrankEffectResistedPayload>
    {
        #region Constructor

        public PrankEffectResistedPayload(ISceneObject sceneObject, ResistPrankEffectOutcome resistPrankEffectOutcome) :
            base(sceneObject, resistPrankEffectOutcome.FeedbackStep)
        {
            ResistedEffect = resistPrankEffectOutcome.ResistedPrankEffect;
        }

        /// <summary>
        /// Used only by Merge to build the collapsed payload.
        /// </summary>
        private PrankEffectResistedPayload(EPrankEffectResist resistedEffect, ISceneObject sceneObject, int feedbackStep) :
            base(sceneObject, feedbackStep)
        {
            ResistedEffect = resistedEffect;
        }

        #endregion Constructor

        #region Properties

        public EPrankEffectResist ResistedEffect { get; private set; }

        #endregion Properties

        #region IFeedbackPayloadMerger Implementation

        public PrankEffectResistedPayload Merge(PrankEffectResistedPayload other)
        {
            if (!MayBeMergedWith(other) || ResistedEffect != other.ResistedEffect)
            {
                return null;
            }
            // The result copies this payload's values. Nothing is summed, because a resist carries
            // only its effect type, object and step.
            return new PrankEffectResistedPayload(ResistedEffect, SceneObject, FeedbackStep);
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

/*
 * Turns a granted status-effect resistance into text feedback for one scene object, keeping the
 * status effect type and the resistance power. Grants of the same type at the same object and step
 * merge into one payload whose power is the sum of the two. The view then shows a single
 * resistance text instead of one text per grant.
 */
using Branevia.Pepe.Battle.Skills.Enumeration;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects;
using Branevia.Pepe.Battle.Skills.Effect.Outcome;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.UI;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager.Feedback.Payload
{
    public class GrantStatusEffectResistancePayload : FeedbackPayload, IFeedbackPayloadMerger<GrantStatusEffectResistancePayload>
    {
        #region Constructor

        public GrantStatusEffectResistancePayload(ISceneObject sceneObject, GrantStatusEffectResistanceOutcome grantStatusEffectResistanceOutcome) :
            base(sceneObject, grantStatusEffectResistanceOutcome.FeedbackStep)
        {
            ResistanceType = grantStatusEffectResistanceOutcome.StatusEffectType;
            Power = grantStatusEffectResistanceOutcome.ResistPower;
        }

        /// <summary>
        /// Used only by Merge to build the combined payload with the summed power.
        /// </summary>
        private GrantStatusEffectResistancePayload(EStatusEffectType resistanceType, float power, ISceneObject sceneObject, int feedbackStep) :
            base(sceneObject, feedbackStep)
        {
            ResistanceType = resistanceType;
            Power = power;
        }

        #endregion Constructor

        #region Properties

        public EStatusEffectType ResistanceType { get; private set; }

        public float Power { get; private set; }

        #endregion Properties

        #region IFeedbackPayloadMerger Implementation

        public GrantStatusEffectResistancePayload Merge(GrantStatusEffectResistancePayload other)
        {
            if (!MayBeMergedWith(other) || ResistanceType != other.ResistanceType)
            {
                return null;
            }
            // Example: powers 20 and 5 for one status type give one payload with power 25. Grants
            // for different types stay separate.
            return new GrantStatusEffectResistancePayload(ResistanceType, Power + other.Power, SceneObject, FeedbackStep);
        }

        #endregion IFeedbackPayloadMerger Implementation

        /// <summary>
        /// UIView must also implement ICharacterTextFeedbackController; if it does not, the cast
        /// throws InvalidCastException when the payload is dispatched.
        /// </summary>
        public override void DispatchFeedback(DispatcherData dispatcherData)
        {
            ((ICharacterTextFeedbackController)dispatcherData.UIView).ShowGrantResistanceText(SceneObject, this);
        }
    }
}

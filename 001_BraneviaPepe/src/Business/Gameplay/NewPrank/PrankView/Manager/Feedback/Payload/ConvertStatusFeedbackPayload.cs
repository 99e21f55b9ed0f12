/*
 * Feedback for a status-conversion outcome on one scene object. It carries only the object and the
 * feedback step from its base. Dispatch plays the ConvertStatusEffect feedback with a change count
 * of 0, so the count-based paths of the effect feedback manager neither raise nor lower anything.
 */
using Branevia.Pepe.Battle.Skills.Effect.Outcome;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager.Feedback.Payload
{
    public class ConvertStatusFeedbackPayload : FeedbackPayload, 
            IFeedbackPayloadMerger<ConvertStatusFeedbackPayload>,
            IFeedbackPayloadMerger<ConvertStatusFeedbackPayload, ConvertStatusFeedbackPayload>
    {
        /// <summary>
        /// Only the outcome's FeedbackStep is read; nothing else from the conversion is kept.
        /// </summary>
        public ConvertStatusFeedbackPayload(ISceneObject sceneObject, ConvertStatusOutcome convertStatusOutcome) :
            base(sceneObject, convertStatusOutcome.FeedbackStep)
        {
        }

        public ConvertStatusFeedbackPayload Merge(ConvertStatusFeedbackPayload other)
        {
            // Two payloads of the same scene object and step are interchangeable, so merging keeps
            // one and drops the other.
            return MayBeMergedWith(other) ? this : null;
        }

        public override void DispatchFeedback(DispatcherData dispatcherData)
        {
            // The feedback key is the enum member's name, obtained with ToString.
            dispatcherData.BattleEffectFeedbackManager.PlayEffectFeedback(EffectVfxConfig.FeedbackType.ConvertStatusEffect.ToString(), SceneObject, 0);
        }
        
    }
}

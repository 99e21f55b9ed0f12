using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects;
using Branevia.Pepe.Battle.Skills.Effect.Outcome;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager.Feedback.Payload
{
    /// <summary>
    /// Plays the steal-status effect on the scene object.
    /// </summary>
    public class StealStatusFeedbackPayload : FeedbackPayload, IFeedbackPayloadMerger<StealStatusFeedbackPayload>
    {
        #region Constructor

        public StealStatusFeedbackPayload(ISceneObject sceneObject, StealStatusOutcome stealStatusOutcome) :
            base(sceneObject, stealStatusOutcome.FeedbackStep)
        {
        }

        #endregion Constructor

        #region IFeedbackPayloadMerger

        public StealStatusFeedbackPayload Merge(StealStatusFeedbackPayload other)
        {
            // A steal of the same scene object and step is absorbed, so the effect plays once
            // there; null means the two stay separate events.
            return MayBeMergedWith(other) ? this : null;
        }

        #endregion IFeedbackPayloadMerger

        public override void DispatchFeedback(DispatcherData dispatcherData)
        {
            dispatcherData.BattleEffectFeedbackManager.PlayEffectFeedback(EffectVfxConfig.FeedbackType.StealStatusEffect.ToString(), SceneObject, 0);
        }
    }
}

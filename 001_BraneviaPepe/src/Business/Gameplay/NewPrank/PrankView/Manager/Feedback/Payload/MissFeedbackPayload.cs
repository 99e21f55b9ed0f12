/*
 * Shows miss text for one scene object by handing the view a zero-damage DamageFeedbackPayload
 * with the Miss modifier and empty names. It plays no effect and raises no message.
 */
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager.Feedback.Payload
{
    public class MissFeedbackPayload : FeedbackPayload, IFeedbackPayloadMerger<MissFeedbackPayload>
    {
        #region Private Fields

        private readonly DamageFeedbackPayload _bogusFeedbackPayload;

        #endregion Private Fields

        #region Constructor

        public MissFeedbackPayload(ISceneObject sceneObject, int feedbackStep) : base(sceneObject, feedbackStep)
        {
            // SceneObject and FeedbackStep are already set at this point, because the base
            // constructor runs first.
            _bogusFeedbackPayload = new DamageFeedbackPayload(0, EOutcomeModifier.Miss, string.Empty, string.Empty,
                string.Empty, SceneObject, FeedbackStep, false);
        }
        #endregion Constructor
        
        public override FeedbackPayload Merge(FeedbackPayload other)
        {
            // Any payload of the same object and step replaces this miss. For example, a miss
            // merged with a damage payload yields the damage payload.
            return MayBeMergedWith(other) ? other : null;
        }

        public MissFeedbackPayload Merge(MissFeedbackPayload other)
        {
            return MayBeMergedWith(other) ? other : null;
        }

        public override void DispatchFeedback(DispatcherData dispatcherData)
        {
            dispatcherData.UIView.ShowDamageText(SceneObject, _bogusFeedbackPayload);
        }
    }
}

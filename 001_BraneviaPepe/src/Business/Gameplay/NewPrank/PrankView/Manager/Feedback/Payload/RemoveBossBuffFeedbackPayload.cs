/*
 * Carries the skill id of a boss buff removed from a scene object. On dispatch it first removes
 * the buff from the UI view, then removes the buff effect through the boss buff manager in
 * DispatcherData.
 */
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects;
using Branevia.Pepe.Battle.Skills.Effect.Outcome;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager.Feedback.Payload
{
    public class RemoveBossBuffFeedbackPayload : FeedbackPayload, IFeedbackPayloadMerger<RemoveBossBuffFeedbackPayload>
    {
        #region Constructor

        public RemoveBossBuffFeedbackPayload(ISceneObject sceneObject, RemoveBossBuffOutcome removeBossBuffOutcome) :
            base(sceneObject, removeBossBuffOutcome.FeedbackStep)
        {
            BossBuffSkillId = removeBossBuffOutcome.SkillId;
        }

        #endregion Constructor

        #region Properties

        public string BossBuffSkillId { get; private set; }

        #endregion Properties

        public override void DispatchFeedback(DispatcherData dispatcherData)
        {
            dispatcherData.UIView.RemoveBossBuff(SceneObject, this);
            dispatcherData.BossBuffManager.RemoveBuffVfx(SceneObject);
        }

        #region IFeedbackPayloadMerger

        /// <summary>
        /// Always returns null, so each removal stays its own payload and is dispatched on its own,
        /// even when two removals share the same object and step.
        /// </summary>
        public RemoveBossBuffFeedbackPayload Merge(RemoveBossBuffFeedbackPayload other)
        {
            return null;
        }

        #endregion IFeedbackPayloadMerger
    }
}

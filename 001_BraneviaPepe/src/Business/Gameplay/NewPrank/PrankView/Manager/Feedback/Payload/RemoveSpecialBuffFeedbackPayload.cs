/*
 * Carries the skill id of a special buff removed from a scene object. On dispatch it first removes
 * the buff from the UI view, then removes the buff effect through the special buff manager in
 * DispatcherData.
 */
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects;
using Branevia.Pepe.Battle.Skills.Effect.Outcome;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager.Feedback.Payload
{
    public class RemoveSpecialBuffFeedbackPayload : FeedbackPayload, IFeedbackPayloadMerger<RemoveSpecialBuffFeedbackPayload>
    {
        #region Constructor

        public RemoveSpecialBuffFeedbackPayload(ISceneObject sceneObject, RemoveSpecialBuffOutcome removeSpecialBuffOutcome) :
            base(sceneObject, removeSpecialBuffOutcome.FeedbackStep)
        {
            SpecialBuffSkillId = removeSpecialBuffOutcome.SkillId;
        }

        #endregion Constructor

        #region Properties

        public string SpecialBuffSkillId { get; private set; }

        #endregion Properties

        public override void DispatchFeedback(DispatcherData dispatcherData)
        {
            dispatcherData.UIView.RemoveSpecialBuff(SceneObject, this);
            dispatcherData.SpecialBuffManager.RemoveBuffVfx(SceneObject);
        }

        #region IFeedbackPayloadMerger

        /// <summary>
        /// Always returns null, so each special buff removal stays its own payload and is
        /// dispatched on its own, even when two removals share the same object and step.
        /// </summary>
        public RemoveSpecialBuffFeedbackPayload Merge(RemoveSpecialBuffFeedbackPayload other)
        {
            return null;
        }

        #endregion IFeedbackPayloadMerger
    }
}

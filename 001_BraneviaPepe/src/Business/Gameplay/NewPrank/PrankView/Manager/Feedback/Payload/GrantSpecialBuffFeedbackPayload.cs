/*
 * Carries the skill id of a special buff granted to a scene object. On dispatch it first adds the
 * buff to the UI view, then attaches the buff effect through the special buff manager in
 * DispatcherData.
 */
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects;
using Branevia.Pepe.Battle.Skills.Effect.Outcome;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager.Feedback.Payload
{
    public class GrantSpecialBuffFeedbackPayload : FeedbackPayload, IFeedbackPayloadMerger<GrantSpecialBuffFeedbackPayload>
    {
        #region Constructor

        public GrantSpecialBuffFeedbackPayload(ISceneObject sceneObject, GrantSpecialBuffOutcome grantSpecialBuffOutcome) :
            base(sceneObject, grantSpecialBuffOutcome.FeedbackStep)
        {
            SpecialBuffSkillId = grantSpecialBuffOutcome.SkillId;
        }

        #endregion Constructor

        #region Properties

        public string SpecialBuffSkillId { get; private set; }

        #endregion Properties

        public override void DispatchFeedback(DispatcherData dispatcherData)
        {
            dispatcherData.UIView.AddSpecialBuff(SceneObject, this);
            dispatcherData.SpecialBuffManager.AddBuffVfx(SceneObject);
        }

        #region IFeedbackPayloadMerger

        /// <summary>
        /// Always returns null, so each special buff grant stays its own payload and is dispatched
        /// on its own, even when two grants share the same object and step.
        /// </summary>
        public GrantSpecialBuffFeedbackPayload Merge(GrantSpecialBuffFeedbackPayload other)
        {
            return null;
        }

        #endregion IFeedbackPayloadMerger
    }
}

/*
 * Carries the skill id of a boss buff granted to a scene object. On dispatch it first adds the
 * buff to the UI view, then attaches the buff effect through the boss buff manager in
 * DispatcherData.
 */
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects;
using Branevia.Pepe.Battle.Skills.Effect.Outcome;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager.Feedback.Payload
{
    public class GrantBossBuffFeedbackPayload : FeedbackPayload, IFeedbackPayloadMerger<GrantBossBuffFeedbackPayload>
    {
        #region Constructor

        public GrantBossBuffFeedbackPayload(ISceneObject sceneObject, GrantBossBuffOutcome grantBossBuffOutcome) :
            base(sceneObject, grantBossBuffOutcome.FeedbackStep)
        {
            BossBuffSkillId = grantBossBuffOutcome.SkillId;
        }

        #endregion Constructor

        #region Properties

        public string BossBuffSkillId { get; private set; }

        #endregion Properties

        public override void DispatchFeedback(DispatcherData dispatcherData)
        {
            dispatcherData.UIView.AddBossBuff(SceneObject, this);
            dispatcherData.BossBuffManager.AddBuffVfx(SceneObject);
        }

        #region IFeedbackPayloadMerger

        /// <summary>
        /// Always returns null, so each grant stays its own payload and is dispatched on its own,
        /// even when two grants share the same object and step.
        /// </summary>
        public GrantBossBuffFeedbackPayload Merge(GrantBossBuffFeedbackPayload other)
        {
            return null;
        }

        #endregion IFeedbackPayloadMerger
    }
}

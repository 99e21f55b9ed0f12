/*
 * Plays the status-removal effect on a scene object. The status type is stored, but Merge and
 * dispatch here do not read it. Removals of different statuses at the same object and step
 * therefore collapse into one effect.
 */
using Branevia.Pepe.Battle.Skills.Enumeration;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects;
using Branevia.Pepe.Battle.Skills.Effect.Outcome;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager.Feedback.Payload
{
    public class RemoveStatusFeedbackPayload : FeedbackPayload, IFeedbackPayloadMerger<RemoveStatusFeedbackPayload>
    {
        #region Constructor

        public RemoveStatusFeedbackPayload(ISceneObject sceneObject, RemoveStatusOutcome removeStatusOutcome) :
            base(sceneObject, removeStatusOutcome.FeedbackStep)
        {
            StatusEffectType = removeStatusOutcome.StatusEffectType;
        }

        #endregion Constructor

        #region Properties

        public EStatusEffectType StatusEffectType { get; private set; }

        #endregion Properties

        #region IFeedbackPayloadMerger

        public RemoveStatusFeedbackPayload Merge(RemoveStatusFeedbackPayload other)
        {
            // A removal of the same scene object and step is absorbed, so the effect plays once
            // there; null means the two stay separate events.
            return MayBeMergedWith(other) ? this : null;
        }

        #endregion IFeedbackPayloadMerger

        public override void DispatchFeedback(DispatcherData dispatcherData)
        {
            // The feedback type is passed as the enum member's name string, the same form the
            // other payloads pass to PlayEffectFeedback.
            dispatcherData.BattleEffectFeedbackManager.PlayEffectFeedback(EffectVfxConfig.FeedbackType.RemoveStatusEffect.ToString(), SceneObject, 0);
        }
    }
}

/*
 * Feedback payloads for a scene object, one for a cooldown reduction and one for a counter, each
 * able to merge with another payload of its own type and to dispatch its feedback through the UI
 * view.
 */
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager.Feedback.Payload
{
    public class CooldownFeedbackPayload : FeedbackPayload, IFeedbackPayloadMerger<CooldownFeedbackPayload>, IFeedbackPayloadMerger<CooldownFeedbackPayload, CooldownFeedbackPayload>
    {
        public CooldownFeedbackPayload(ISceneObject sceneObject, int feedbackStep) : base(sceneObject, feedbackStep)
        {
        }

        public CooldownFeedbackPayload Merge(CooldownFeedbackPayload other)
        {
            // When the base check allows a merge, this instance stands for both and nothing from
            // the other payload is copied in; null means the pair cannot merge.
            return MayBeMergedWith(other) ? this : null;
        }

        public override void DispatchFeedback(DispatcherData dispatcherData)
        {
            dispatcherData.UIView.ShowCooldownReducedText(SceneObject, this);
            // The effect key is the enum member's name as a string, so renaming that member
            // changes which effect is played.
            dispatcherData.BattleEffectFeedbackManager.PlayEffectFeedback(EffectVfxConfig.FeedbackType.DecreaseCooldown.ToString(), SceneObject, 0);
        }
    }

    public class CounterFeedbackPayload : FeedbackPayload, IFeedbackPayloadMerger<CounterFeedbackPayload>, IFeedbackPayloadMerger<CounterFeedbackPayload, CounterFeedbackPayload>
    {
        public CounterFeedbackPayload(ISceneObject sceneObject, int feedbackStep) : base(sceneObject, feedbackStep)
        {
        }
        public CounterFeedbackPayload Merge(CounterFeedbackPayload other)
        {
            // Same rule as the cooldown payload: this instance or null.
            return MayBeMergedWith(other) ? this : null;
        }
        public override void DispatchFeedback(DispatcherData dispatcherData)
        {
            // Only text is shown here, with no battle effect played.
            dispatcherData.UIView.ShowCounterText(SceneObject, this);
        }
    }
}

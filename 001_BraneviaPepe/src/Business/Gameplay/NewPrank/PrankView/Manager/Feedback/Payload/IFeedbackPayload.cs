/*
 * Defines the base for feedback payloads: each one targets a scene object at a numbered feedback
 * step, can be merged with another payload, and dispatches its feedback through the services
 * bundled in DispatcherData.
 */
using Branevia.Pepe.Battle.Model;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager.Animation;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager.Vfx;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.UI;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager.Feedback.Payload
{
    /// <summary>
    /// Bundle of view and effect services passed to DispatchFeedback. Each payload reads only the
    /// fields it needs.
    /// </summary>
    public class DispatcherData
    {
        #region Fields

        public IUIView UIView;
        public IVfxManager VfxManager;
        public IAnimationManager AnimationManager;
        public IBuffVfxManager SpecialBuffManager;
        public IBuffVfxManager BossBuffManager;
        public BattleEffectFeedbackManager BattleEffectFeedbackManager;

        #endregion Fields
    }

    public abstract class FeedbackPayload : IFeedbackPayload, IFeedbackPayloadDispatcher, IFeedbackPayloadMerger<FeedbackPayload>
    {
        protected FeedbackPayload(ISceneObject sceneObject, int feedbackStep)
        {
            SceneObject = sceneObject;
            FeedbackStep = feedbackStep;
        }

        public ISceneObject SceneObject { get; private set; }

        public int FeedbackStep { get; private set; }

        /// <summary>
        /// A subclass Merge that takes its own type is an overload, not an override. A call through
        /// a FeedbackPayload reference therefore lands here unless the subclass overrides this
        /// method, as MissFeedbackPayload does.
        /// </summary>
        public virtual FeedbackPayload Merge(FeedbackPayload other)
        {
            return null;
        }

        protected bool MayBeMergedWith(IFeedbackPayload other)
        {
            // The scene objects are compared with == on the interface type, which is reference
            // equality.
            return other != null && SceneObject == other.SceneObject && FeedbackStep == other.FeedbackStep;
        }

        public abstract void DispatchFeedback(DispatcherData dispatcherData);
    }
}

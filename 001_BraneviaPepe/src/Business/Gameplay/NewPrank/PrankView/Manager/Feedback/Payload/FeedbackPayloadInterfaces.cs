/*
 * Building blocks for feedback payloads: an outcome modifier enum and a payload tied to a scene
 * object and feedback step. There is also a dispatcher for dispatcher data and a merger,
 * contravariant in input and covariant in output.
 */
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager.Feedback.Payload
{
    public enum EOutcomeModifier
    {
        None,
        CriticalHit,
        Hit,
        Dodge,
        Miss,
    }

    public interface IFeedbackPayload
    {
        ISceneObject SceneObject { get; }
        int FeedbackStep { get; }
    }

    public interface IFeedbackPayloadDispatcher
    {
        void DispatchFeedback(DispatcherData dispatcherData);
    }

    public interface IFeedbackPayloadMerger<in TFrom, out TTo>
    {
        TTo Merge(TFrom other);
    }
}

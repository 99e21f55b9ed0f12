namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager.Feedback.Payload
{
    /// <summary>
    /// Merges a payload with another one of its own type into one feedback; null when the two stay
    /// separate feedbacks.
    /// </summary>
    public interface IFeedbackPayloadMerger<T>
    {
        T Merge(T other);
    }
}

/*
 * Tracks retry delays, with an attempt count, the current wait, a step that increases it, and a
 * reset.
 */
namespace Branevia.Pepe.Common.AssetFileSystem
{
    public interface IFibonacciBackoff
    {
        int AttemptCount { get; }
        float CurrentWaitingTime { get; }

        void IncrementWaitingTime();
        void Reset();
    }
}

/*
 * Holds the first and last item index and the step that a pooled scroll strategy uses to lay out
 * the visible items; the index-centered vertical strategy always returns a step of 1.
 */
namespace Branevia.Pepe.Common.MVVM.Bindings.PooledScroll
{
    public struct BoundIndices
    {
        public readonly int StartItemIndex;
        public readonly int EndItemIndex;
        public readonly int Increment;

        public BoundIndices(int startItemIndex, int endItemIndex, int increment)
        {
            StartItemIndex = startItemIndex;
            EndItemIndex = endItemIndex;
            Increment = increment;
        }
    }
}

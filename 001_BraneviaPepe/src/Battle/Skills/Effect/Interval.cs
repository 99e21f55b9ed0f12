/*
 * Holds a lower and upper bound of any type and turns them into one value through a generator
 * supplied by the caller. The struct neither orders nor checks the bounds and passes them to the
 * generator as stored.
 */
namespace Branevia.Pepe.Battle.Skills.Effect
{
    public struct Interval<T>
    {
        public delegate T RandomRangeGenerator(T lowerBound, T upperBound);

        public T LowerBound;
        public T UpperBound;

        /// <summary>
        /// Creates a single-point interval; for example, Interval&lt;int&gt;(3) has both bounds 3.
        /// </summary>
        public Interval(T singleBound)
        {
            this.LowerBound = singleBound;
            this.UpperBound = singleBound;
        }

        public Interval(T lowerBound, T upperBound)
        {
            this.LowerBound = lowerBound;
            this.UpperBound = upperBound;
        }

        /// <summary>
        /// Whether the upper bound is inclusive depends entirely on the generator passed in.
        /// </summary>
        public T GetValueInInterval(RandomRangeGenerator generator)
        {
            return generator(this.LowerBound, this.UpperBound);
        }
    }
}

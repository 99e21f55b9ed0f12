/*
 * Picks a random value inside an Interval, with one overload for int bounds and one for float
 * bounds.
 */
using Branevia.Pepe.Battle.Skills.Effect;

namespace Branevia.Pepe.Battle.Flow.Validator
{
    public interface IPrankIntervalValidator
    {
        int GetRandomValueInInterval(Interval<int> interval);
        float GetRandomValueInInterval(Interval<float> interval);
    }
}

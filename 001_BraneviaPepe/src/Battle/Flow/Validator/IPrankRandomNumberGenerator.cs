/*
 * Random number source for battles; the parameter names mark float maxima as inclusive and int
 * maxima as exclusive.
 */
namespace Branevia.Pepe.Battle.Flow.Validator
{
    public interface IPrankRandomNumberGenerator
    {
        float GetRandomFloat();
        float GetRandomFloat(float maxValueInclusive);
        float GetRandomFloat(float minValue, float maxValueInclusive);

        int GetRandomInt();
        int GetRandomInt(int maxValueExclusive);
        int GetRandomInt(int minValue, int maxValueExclusive);
    }
}

/*
 * Comparison operators for conditions, with None first as the default.
 */
namespace Branevia.Pepe.Battle.Skills
{
    public enum EComparisonOperator
    {
        None,
        Equals,
        GreaterThan,
        LessThan,
        GreaterOrEqual,
        LessOrEqual,
        NotEqual
    }
}

/*
 * Fluent builders that join two logical parameters into a composite node; chaining nests to the
 * left, so a.And(b).Or(c) evaluates as (a and b) or c.
 */
using Branevia.Pepe.Battle.Skills.Parameter.Model;

namespace Branevia.Pepe.Battle.Skills.Parameter
{
    public static class LogicalParameterExtensions
    {
        public static ILogicalParameter And(this ILogicalParameter left, ILogicalParameter right)
        {
            return new CompositeLogicalParameter(left, ELogicalOperator.And, right);
        }

        public static ILogicalParameter Or(this ILogicalParameter left, ILogicalParameter right)
        {
            return new CompositeLogicalParameter(left, ELogicalOperator.Or, right);
        }
    }
}

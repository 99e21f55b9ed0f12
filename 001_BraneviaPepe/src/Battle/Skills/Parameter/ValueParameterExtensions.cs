/*
 * Fluent builders that turn two value parameters into a comparison condition, one method per
 * operator, so a condition reads as left.GreaterThan(right). Every result is a
 * ComparisonParameter, so all of them use its 0.001 tolerance.
 */
using Branevia.Pepe.Battle.Skills.Parameter.Model;

namespace Branevia.Pepe.Battle.Skills.Parameter
{
    public static class ValueParameterExtensions
    {
        /// <summary>
        /// Named Equal, not Equals, so that left.Equal(right) binds here and not to the instance
        /// method object.Equals, which returns bool.
        /// </summary>
        public static ILogicalParameter Equal(this IValueParameter left, IValueParameter right)
        {
            return new ComparisonParameter(left, EComparisonOperator.Equals, right);
        }

        public static ILogicalParameter NotEqual(this IValueParameter left, IValueParameter right)
        {
            return new ComparisonParameter(left, EComparisonOperator.NotEqual, right);
        }

        public static ILogicalParameter GreaterOrEqual(this IValueParameter left, IValueParameter right)
        {
            // Values just under the right side still pass: 0.9995 GreaterOrEqual 1.0 is true.
            return new ComparisonParameter(left, EComparisonOperator.GreaterOrEqual, right);
        }

        public static ILogicalParameter GreaterThan(this IValueParameter left, IValueParameter right)
        {
            // The strict form fails inside the tolerance: 1.0005 GreaterThan 1.0 is false.
            return new ComparisonParameter(left, EComparisonOperator.GreaterThan, right);
        }

        public static ILogicalParameter LessOrEqual(this IValueParameter left, IValueParameter right)
        {
            return new ComparisonParameter(left, EComparisonOperator.LessOrEqual, right);
        }

        public static ILogicalParameter LessThan(this IValueParameter left, IValueParameter right)
        {
            return new ComparisonParameter(left, EComparisonOperator.LessThan, right);
        }
    }
}

using Branevia.Pepe.Battle.Skills.Parameter.Model;

namespace Branevia.Pepe.Battle.Skills.Parameter
{
    /// <summary>
    /// Builds comparison nodes between two value parameters.
    /// </summary>
    public static class ValueParameterExtensions
    {
        /// <summary>
        /// Written as left.Equals(right), this binds to the instance method object.Equals, which
        /// returns bool. Call ValueParameterExtensions.Equals(left, right) to get the comparison
        /// node.
        /// </summary>
        public static ILogicalParameter Equals(this IValueParameter left, IValueParameter right)
        {
            return new ComparisonParameter(left, EComparisonOperator.Equals, right);
        }

        public static ILogicalParameter NotEqual(this IValueParameter left, IValueParameter right)
        {
            return new ComparisonParameter(left, EComparisonOperator.NotEqual, right);
        }

        public static ILogicalParameter GreaterOrEqual(this IValueParameter left, IValueParameter right)
        {
            return new ComparisonParameter(left, EComparisonOperator.GreaterOrEqual, right);
        }

        public static ILogicalParameter GreaterThan(this IValueParameter left, IValueParameter right)
        {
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

using Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Parameter.Model;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Parameter
{
    /// <summary>
    /// Builds comparisons from value parameters. Equality uses the 0.001 float tolerance of
    /// ComparisonParameter, not exact ==.
    /// </summary>
    public static class ValueParameterExtensions
    {
        /// <summary>
        /// Generates a comparison logical parameter with the results from comparing both inputs.
        /// </summary>
        /// <param name="left">Left hand side of the logical expression</param>
        /// <param name="right">Right hand side of the logical expression</param>
        /// <returns>A parameter equivalent to (left == right)</returns>
        public static ILogicalParameter Equal(this IValueParameter left, IValueParameter right)
        {
            // Named Equal, not Equals, so that left.Equal(right) binds here and not to the
            // instance method object.Equals, which returns bool.
            return new ComparisonParameter(left, EComparisonOperator.Equals, right);
        }

        /// <summary>
        /// Generates a comparison logical parameter with the results from comparing both inputs.
        /// </summary>
        /// <param name="left">Left hand side of the logical expression</param>
        /// <param name="right">Right hand side of the logical expression</param>
        /// <returns>A parameter equivalent to (left != right)</returns>
        public static ILogicalParameter NotEqual(this IValueParameter left, IValueParameter right)
        {
            return new ComparisonParameter(left, EComparisonOperator.NotEqual, right);
        }

        /// <summary>
        /// Generates a comparison logical parameter with the results from comparing both inputs.
        /// </summary>
        /// <param name="left">Left hand side of the logical expression</param>
        /// <param name="right">Right hand side of the logical expression</param>
        /// <returns>A parameter equivalent to (left >= right)</returns>
        public static ILogicalParameter GreaterOrEqual(this IValueParameter left, IValueParameter right)
        {
            return new ComparisonParameter(left, EComparisonOperator.GreaterOrEqual, right);
        }

        /// <summary>
        /// Generates a comparison logical parameter with the results from comparing both inputs.
        /// </summary>
        /// <param name="left">Left hand side of the logical expression</param>
        /// <param name="right">Right hand side of the logical expression</param>
        /// <returns>A parameter equivalent to (left > right)</returns>
        public static ILogicalParameter GreaterThan(this IValueParameter left, IValueParameter right)
        {
            return new ComparisonParameter(left, EComparisonOperator.GreaterThan, right);
        }

        /// <summary>
        /// Generates a comparison logical parameter with the results from comparing both inputs.
        /// </summary>
        /// <param name="left">Left hand side of the logical expression</param>
        /// <param name="right">Right hand side of the logical expression</param>
        /// <returns>A parameter equivalent to (left &lt;= right)</returns>
        public static ILogicalParameter LessOrEqual(this IValueParameter left, IValueParameter right)
        {
            return new ComparisonParameter(left, EComparisonOperator.LessOrEqual, right);
        }

        /// <summary>
        /// Generates a comparison logical parameter with the results from comparing both inputs.
        /// </summary>
        /// <param name="left">Left hand side of the logical expression</param>
        /// <param name="right">Right hand side of the logical expression</param>
        /// <returns>A parameter equivalent to (left &lt; right)</returns>
        public static ILogicalParameter LessThan(this IValueParameter left, IValueParameter right)
        {
            return new ComparisonParameter(left, EComparisonOperator.LessThan, right);
        }
    }
}

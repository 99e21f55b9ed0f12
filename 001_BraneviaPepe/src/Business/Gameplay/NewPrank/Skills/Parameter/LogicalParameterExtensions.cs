using Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Parameter.Model;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Parameter
{
    /// <summary>
    /// Composite conditions are built by chaining, e.g. a.And(b).Or(c) groups as ((a AND b) OR c).
    /// </summary>
    public static class LogicalParameterExtensions
    {
        /// <summary>
        /// Generates a composite logical parameter with the boolean logic from both inputs.
        /// </summary>
        /// <param name="left">Left hand side of the logical expression</param>
        /// <param name="right">Right hand side of the logical expression</param>
        /// <returns>A parameter equivalent to (left AND right)</returns>
        public static ILogicalParameter And(this ILogicalParameter left, ILogicalParameter right)
        {
            // Both sides are always evaluated; there is no short-circuit.
            return new CompositeLogicalParameter(left, ELogicalOperator.And, right);
        }

        /// <summary>
        /// Generates a composite logical parameter with the boolean logic from both inputs.
        /// </summary>
        /// <param name="left">Left hand side of the logical expression</param>
        /// <param name="right">Right hand side of the logical expression</param>
        /// <returns>A parameter equivalent to (left OR right)</returns>
        public static ILogicalParameter Or(this ILogicalParameter left, ILogicalParameter right)
        {
            return new CompositeLogicalParameter(left, ELogicalOperator.Or, right);
        }
    }
}

/*
 * Compares two value parameters, each evaluated against the same perpetrator and target, and
 * returns a yes or no answer for skill conditions, with a fixed tolerance for equality.
 */
using Branevia.Pepe.Battle.Common;
using Branevia.Pepe.Battle.Model;

namespace Branevia.Pepe.Battle.Skills.Parameter.Model
{
    public class ComparisonParameter : ILogicalParameter
    {
        public ComparisonParameter(IValueParameter leftParameter, EComparisonOperator comparisonOperator, IValueParameter rightParameter)
        {
            ComparisonOperator = comparisonOperator;
            LeftParameter = leftParameter;
            RightParameter = rightParameter;
        }

        public EComparisonOperator ComparisonOperator { get; private set; }
        public IValueParameter LeftParameter { get; private set; }
        public IValueParameter RightParameter { get; private set; }

        /// <summary>
        /// Two floats count as equal when they differ by less than 0.001; 1.0005 against 1.0 is
        /// equal, 1.002 against 1.0 is not.
        /// </summary>
        private static bool FloatEquals(float lhs, float rhs)
        {
            const float floatDiffTolerance = 0.001f;
            return BattleMath.Abs(lhs - rhs) < floatDiffTolerance;
        }

        public bool Evaluate(PrankCharacter perpetrator, PrankCharacter target)
        {
            // Both sides are evaluated on every call, before the operator is looked at.
            var leftValue = LeftParameter.Evaluate(perpetrator, target);
            var rightValue = RightParameter.Evaluate(perpetrator, target);

            switch (ComparisonOperator)
            {
                case EComparisonOperator.Equals: return FloatEquals(leftValue, rightValue);
                case EComparisonOperator.NotEqual: return !FloatEquals(leftValue, rightValue);
                // Strict comparisons exclude values within the tolerance and inclusive ones admit
                // them: with 1.0005 against 1.0, GreaterThan is false, while GreaterOrEqual and
                // LessOrEqual are both true.
                case EComparisonOperator.GreaterOrEqual: return (leftValue > rightValue) || FloatEquals(leftValue, rightValue);
                case EComparisonOperator.GreaterThan: return (leftValue > rightValue) && !FloatEquals(leftValue, rightValue);
                case EComparisonOperator.LessOrEqual: return (leftValue < rightValue) || FloatEquals(leftValue, rightValue);
                case EComparisonOperator.LessThan: return (leftValue < rightValue) && !FloatEquals(leftValue, rightValue);
            }
            // An operator not handled above yields false rather than throwing.
            return false;
        }
    }
}

/*
 * Compares two value parameters evaluated for the same character. It uses an absolute tolerance of
 * 0.001, so near-equal floats count as equal, and builds the strict and non-strict orderings from
 * that tolerant equality.
 */
using Branevia.Pepe.Business.Gameplay.NewPrank.Model;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Parameter.Model
{
    public class ComparisonParameter: ILogicalParameter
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
        /// The tolerance is absolute, not relative: 0.5 and 0.5004 are equal, while 0.5 and 0.502
        /// are not.
        /// </summary>
        private static bool FloatEquals(float lhs, float rhs)
        {
            return Mathf.Abs(lhs - rhs) < 0.001f;
        }

        public bool Evaluate(PrankCharacter targetCharacter)
        {
            var left = LeftParameter.Evaluate(targetCharacter);
            var right = RightParameter.Evaluate(targetCharacter);
            switch (ComparisonOperator)
            {
                case EComparisonOperator.Equals:
                    return FloatEquals(left, right);
                case EComparisonOperator.NotEqual:
                    return !FloatEquals(left, right);
                case EComparisonOperator.GreaterOrEqual:
                    // Because of the tolerance, 0.9995 >= 1 is true even though the left side is
                    // smaller.
                    return (left > right) || FloatEquals(left, right);
                case EComparisonOperator.GreaterThan:
                    // The strict comparison excludes the tolerance band, so 1.0005 > 1 is false.
                    return (left > right) && !FloatEquals(left, right);
                case EComparisonOperator.LessOrEqual:
                    return (left < right) || FloatEquals(left, right);
                case EComparisonOperator.LessThan:
                    return (left < right) && !FloatEquals(left, right);
                // An operator not listed here makes the condition false rather than throwing.
                default:
                    return false;
            }
        }
    }
}

/*
 * Combines two logical parameters with And or Or for one target character; any other operator
 * gives false.
 */
using Branevia.Pepe.Business.Gameplay.NewPrank.Model;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Parameter.Model
{
    public class CompositeLogicalParameter : ILogicalParameter
    {
        public CompositeLogicalParameter(ILogicalParameter leftParameter, ELogicalOperator logicalOperator, ILogicalParameter rightParameter)
        {
            LogicalOperator = logicalOperator;
            LeftParameter = leftParameter;
            RightParameter = rightParameter;
        }

        public ELogicalOperator LogicalOperator { get; private set; }

        public ILogicalParameter LeftParameter { get; private set; }

        public ILogicalParameter RightParameter { get; private set; }

        public bool Evaluate(PrankCharacter targetCharacter)
        {
            // Both sides are always evaluated before the operator is checked, so there is no
            // short-circuit. An exception from the right side, such as a StatParameter with an
            // unlisted stat, surfaces even when the left side already decides the result.
            var leftBool = LeftParameter.Evaluate(targetCharacter);
            var rightBool = RightParameter.Evaluate(targetCharacter);
            switch (LogicalOperator)
            {
                case ELogicalOperator.And:
                    return leftBool && rightBool;
                case ELogicalOperator.Or:
                    return leftBool || rightBool;
                default:
                    return false;
            }
        }
    }
}

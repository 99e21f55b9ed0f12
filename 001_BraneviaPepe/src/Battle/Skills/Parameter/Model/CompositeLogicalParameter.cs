/*
 * Combines two logical parameters with And or Or, so conditions can be built as trees whose leaves
 * are comparisons or constants.
 */
using Branevia.Pepe.Battle.Model;

namespace Branevia.Pepe.Battle.Skills.Parameter.Model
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

        public bool Evaluate(PrankCharacter perpetrator, PrankCharacter target)
        {
            // Both children are evaluated before they are combined, so the right side runs even
            // when the left already decides the result; there is no short-circuit.
            var leftValue = LeftParameter.Evaluate(perpetrator, target);
            var rightValue = RightParameter.Evaluate(perpetrator, target);

            switch (LogicalOperator)
            {
                case ELogicalOperator.And: return leftValue && rightValue;
                case ELogicalOperator.Or: return leftValue || rightValue;
            }
            // Any operator other than And or Or gives false.
            return false;
        }
    }
}

/*
 * Character constraint that keeps only the characters for which the wrapped logical parameter
 * evaluates true; it does not use self or the model.
 */
using System.Collections.Generic;
using System.Linq;
using Branevia.Pepe.Business.Gameplay.NewPrank.Model;
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Parameter;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Condition.Constraint.Character
{
    public class LogicalConstraint : ICharacterConstraint
    {
        private readonly ILogicalParameter _logicalParameter;

        public LogicalConstraint(ILogicalParameter logicalParameter)
        {
            _logicalParameter = logicalParameter;
        }

        public IEnumerable<PrankCharacter> Constrain(PrankCharacter self, PrankModel model, IEnumerable<PrankCharacter> characters)
        {
            // Where is deferred, so the parameter is evaluated when the result is enumerated, not
            // when Constrain is called.
            return characters.Where(_logicalParameter.Evaluate);
        }
    }
}

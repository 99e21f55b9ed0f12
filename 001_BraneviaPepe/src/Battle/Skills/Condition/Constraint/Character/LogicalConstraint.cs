/*
 * Adapts an ILogicalParameter into a character filter.
 */
using System.Collections.Generic;
using System.Linq;
using Branevia.Pepe.Battle.Model;
using Branevia.Pepe.Battle.Skills.Parameter;

namespace Branevia.Pepe.Battle.Skills.Condition.Constraint.Character
{
    public class LogicalConstraint : ICharacterConstraint
    {
        private readonly ILogicalParameter _logicalParameter;

        public LogicalConstraint(ILogicalParameter logicalParameter)
        {
            _logicalParameter = logicalParameter;
        }

        public IEnumerable<PrankCharacter> Constrain(PrankCharacter self, PrankModel model,
            IEnumerable<PrankCharacter> characters)
        {
            // The perpetrator is the first argument and each candidate the second. The query is
            // deferred, so the parameter runs only when the result is enumerated.
            return characters.Where(c => _logicalParameter.Evaluate(self, c));
        }
    }
}

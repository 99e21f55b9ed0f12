/*
 * Uses effect outcomes to rework the X and Z character sets, which it receives by ref and may
 * replace outright.
 */
using System.Collections.Generic;

using Branevia.Pepe.Battle.Model;
using Branevia.Pepe.Battle.Skills.Effect;


namespace Branevia.Pepe.Battle.Skills.Condition.Constraint
{
    public interface IOutcomeConstraint
    {
        void Constrain(IList<BaseEffectOutcome> outcomes, ref IEnumerable<PrankCharacter> xCharacters, ref IEnumerable<PrankCharacter> zCharacters);
    }
}

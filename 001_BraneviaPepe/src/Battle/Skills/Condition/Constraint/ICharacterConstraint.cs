/*
 * Narrows a sequence of characters, given the evaluating character and the battle model, and
 * returns the characters that remain.
 */
using System.Collections.Generic;

using Branevia.Pepe.Battle.Model;
using Branevia.Pepe.Battle.Skills.Effect;

namespace Branevia.Pepe.Battle.Skills.Condition.Constraint
{
    public interface ICharacterConstraint
    {
        IEnumerable<PrankCharacter> Constrain(PrankCharacter self, PrankModel model,
            IEnumerable<PrankCharacter> characters);
    }
}

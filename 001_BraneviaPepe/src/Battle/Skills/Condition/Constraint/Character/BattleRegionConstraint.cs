/*
 * Keeps only characters whose RegionId matches the model's RegionId.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Branevia.Pepe.Battle.Model;

namespace Branevia.Pepe.Battle.Skills.Condition.Constraint.Character
{
    public class BattleRegionConstraint : ICharacterConstraint
    {
        public BattleRegionConstraint()
        {
        }

        public IEnumerable<PrankCharacter> Constrain(PrankCharacter self, PrankModel model,
            IEnumerable<PrankCharacter> characters)
        {
            // The ordinal comparison is case-sensitive, so ids differing only in case fail. Two
            // null ids compare equal.
            return characters.Where(character =>
                string.Equals(character.RegionId, model.RegionId, StringComparison.Ordinal));
        }
    }
}

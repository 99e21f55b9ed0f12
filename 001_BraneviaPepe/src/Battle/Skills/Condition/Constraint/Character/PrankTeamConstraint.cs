/*
 * Narrows characters to one fixed team, ignoring the perpetrator and the model.
 */
using System.Collections.Generic;
using System.Linq;
using Branevia.Pepe.Battle.Model;

namespace Branevia.Pepe.Battle.Skills.Condition.Constraint.Character
{
    public class PrankTeamConstraint : ICharacterConstraint
    {
        private readonly EPrankTeam _team;

        public PrankTeamConstraint(EPrankTeam team)
        {
            _team = team;
        }

        public IEnumerable<PrankCharacter> Constrain(PrankCharacter self, PrankModel model,
            IEnumerable<PrankCharacter> characters)
        {
            // Deferred Where: the team test runs when the caller enumerates the result.
            return characters.Where(character => character.Team == _team);
        }
    }
}

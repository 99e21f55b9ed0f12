/*
 * Answers whether a character may act as an attacker and whether its passive skills may run.
 */
using Branevia.Pepe.Battle.Model;

namespace Branevia.Pepe.Battle.Flow.Validator
{
    public interface IPrankActionValidator
    {
        bool IsValidAttacker(PrankCharacter character);

        bool CanUsePassiveSkills(PrankCharacter character);
    }
}

/*
 * Checks whether a character may act as an attacker and may use passive skills.
 */
using Branevia.Pepe.Business.Gameplay.NewPrank.Model;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Flow.Validator
{
  public interface IPrankActionValidator
  {
    bool IsValidAttacker(PrankCharacter character);
    bool CanUsePassiveSkills(PrankCharacter character);
  }
}

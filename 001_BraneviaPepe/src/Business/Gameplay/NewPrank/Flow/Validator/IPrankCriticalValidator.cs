/*
 * Decides whether a damage effect from one character against a target counts as critical, as a
 * true or false result.
 */
using Branevia.Pepe.Business.Gameplay.NewPrank.Model;
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect.Model;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Flow.Validator
{
  public interface IPrankCriticalValidator
  {
    bool IsCritical(DealDamageEffect effect, PrankCharacter perpetrator, PrankCharacter target);
  }
}

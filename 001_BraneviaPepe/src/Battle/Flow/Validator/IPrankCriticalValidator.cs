/*
 * Decides whether a damage effect from a perpetrator on a target lands as a critical hit.
 */
using Branevia.Pepe.Battle.Model;
using Branevia.Pepe.Battle.Skills.Effect.Model;

namespace Branevia.Pepe.Battle.Flow.Validator
{
    public interface IPrankCriticalValidator
    {
        bool IsCritical(DamageEffect effect, PrankCharacter perpetrator, PrankCharacter target);
    }
}

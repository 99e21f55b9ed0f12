/*
 * Decides whether a target dodged an effect coming from a perpetrator.
 */
using Branevia.Pepe.Battle.Model;
using Branevia.Pepe.Battle.Skills.Effect;

namespace Branevia.Pepe.Battle.Flow.Validator
{
    public interface IPrankDodgeValidator
    {
        bool WasDodged(BaseEffect effect, PrankCharacter perpetrator, PrankCharacter target);
    }
}

/*
 * Decides whether a character resists an effect, checked either by status effect type or by a
 * resist category from EPrankEffectResist.
 */
using Branevia.Pepe.Battle.Model;
using Branevia.Pepe.Battle.Skills.Enumeration;
using Branevia.Pepe.Battle.Skills.Effect.Model;

namespace Branevia.Pepe.Battle.Flow.Validator
{
    public interface IPrankResistanceValidator
    {
        bool HasResisted(PrankCharacter character, EStatusEffectType statusEffectType);
        bool HasResisted(PrankCharacter character, EPrankEffectResist resistanceType);
    }
}

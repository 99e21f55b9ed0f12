/*
 * Groups of status effects that an effect can act on; AllStatusEffects is 0, so an unset value
 * selects every status effect.
 */
namespace Branevia.Pepe.Battle.Skills.Enumeration
{
    /// <summary>
    /// Enumerates the different types of statusEffectsSets.
    /// </summary>
    public enum EStatusEffectSet
    {
        AllStatusEffects,
        PositiveStatusEffects,
        NegativeStatusEffects,
        ConvertibleStatusEffects,
        StatUpStatusEffects,
        StatDownStatusEffects,
        SpecialStatUpStatusEffects,
        SpecialStatDownStatusEffects,
    }
}

/*
 * Kinds of effect a character can resist; None, the first member, is the default value.
 */
namespace Branevia.Pepe.Battle.Model
{
    public enum EPrankEffectResist
    {
        None,
        IgnoreDefense,
        ActionTimerUp,
        ActionTimerDown,
        StealStatusEffect,
        CriticalHit,
        RemovePositiveStatusEffect,
        RemoveNegativeStatusEffect,
        Lifesteal,

    }
}

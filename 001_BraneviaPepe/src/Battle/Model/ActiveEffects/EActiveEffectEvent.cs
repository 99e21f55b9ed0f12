/*
 * Lifecycle events an active effect is told about, from Apply through Convert.
 */
namespace Branevia.Pepe.Battle.Model.ActiveEffects
{
    public enum EActiveEffectEvent
    {
        Apply,
        Remove,
        TurnStart,
        TurnEnd,
        Convert
    }
}

/*
 * Whose stats a heal draws on: perpetrator, the default, or target.
 */
namespace Branevia.Pepe.Battle.Skills.Effect.Model
{
    public enum EHealEffectStatSource
    {
        Perpetrator,
        Target
    }
}

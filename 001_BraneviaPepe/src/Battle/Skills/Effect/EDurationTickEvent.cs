/*
 * Events that can tick an effect's duration; TurnEnd is 0 and so the default.
 */
namespace Branevia.Pepe.Battle.Skills.Effect
{
    public enum EDurationTickEvent
    {
        TurnEnd,
        TurnStart,
        Skill,
        Damage,
        Instant,
        Permanent,
        Toggle
    }
}

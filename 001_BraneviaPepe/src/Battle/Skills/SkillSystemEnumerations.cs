/*
 * Maps a skill's target type to how many characters it reaches, as an extension method on
 * ETargetType. It groups the All, Any and Each variants for team members, allies, enemies and
 * characters.
 */
namespace Branevia.Pepe.Battle.Skills
{
    public static class SkillSystemEnumerations
    {
        /// <summary>
        /// How many characters a target type addresses; any type not listed counts as one.
        /// </summary>
        public static ETargetCardinality GetTargetTypeCardinality(this ETargetType targetType)
        {
            switch (targetType)
            {
                case ETargetType.AllTeamMembers:
                case ETargetType.AllAllies:
                case ETargetType.AllEnemies:
                case ETargetType.AllCharacters:
                    return ETargetCardinality.All;

                case ETargetType.AnyTeamMember:
                case ETargetType.AnyAlly:
                case ETargetType.AnyEnemy:
                case ETargetType.AnyCharacter:
                    return ETargetCardinality.Any;

                case ETargetType.EachTeamMember:
                case ETargetType.EachAlly:
                case ETargetType.EachEnemy:
                case ETargetType.EachCharacter:
                    return ETargetCardinality.Each;

                // Every target type not named above falls here and counts as a single target.
                default:
                    return ETargetCardinality.One;
            }
        }
    }
}

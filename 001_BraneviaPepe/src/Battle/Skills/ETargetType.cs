/*
 * Target selectors: fixed roles first, then team members, allies, enemies or all characters
 * combined with All, Any, Each or Random, then the previous target and the conditional X and Z
 * sets.
 */
namespace Branevia.Pepe.Battle.Skills
{
    public enum ETargetType
    {
        None,
        SelectedTarget,
        TurnOwner,
        Self,
        AllTeamMembers,
        AllAllies,
        AllEnemies,
        AllCharacters,
        AnyTeamMember,
        AnyAlly,
        AnyEnemy,
        AnyCharacter,
        EachTeamMember,
        EachAlly,
        EachEnemy,
        EachCharacter,
        RandomTeamMember,
        RandomAlly,
        RandomEnemy,
        RandomCharacter,
        PreviousTarget,
        ConditionalTargetX,
        ConditionalTargetZ,
    }
}

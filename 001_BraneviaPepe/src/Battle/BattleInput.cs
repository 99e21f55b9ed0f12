using Branevia.Pepe.Battle.Model;

namespace Branevia.Pepe.Battle
{
    /// <summary>
    /// One choice a player made in a battle: the target character, by game item id and team, and
    /// the skill used on it.
    /// </summary>
    public class BattleInput
    {
        public BattleInput(string characterId, string skillId, EPrankTeam team)
        {
            CharacterId = characterId;
            SkillId = skillId;
            Team = team;
        }

        public string CharacterId { get; private set; }
        public string SkillId { get; private set; }
        public EPrankTeam Team { get; private set; }
    }
}

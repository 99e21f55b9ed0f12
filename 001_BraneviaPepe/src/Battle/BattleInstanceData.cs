using Branevia.Pepe.Battle.DataImport;

namespace Branevia.Pepe.Battle
{
    /// <summary>
    /// One team of a battle. The arrays are read by the same index, one entry per character.
    /// </summary>
    public class BattleTeam
    {
        public string[] CharacterIds;
        public string[] CharacterNames;
        public string[] Regions;
        public int[] Levels;
        public int[] Qualities;
        public int[] Evolutions;
    }

    /// <summary>
    /// What a battle is built from: both teams, the random seed, the skill injected into the left
    /// team, the battle's region and the data the characters are read from.
    /// </summary>
    public class BattleInstanceData
    {
        public BattleInstanceData(BattleTeam leftTeam, BattleTeam rightTeam, int seed, string injectedSkill, string regionId, IPrankDataProvider dataProvider)
        {
            LeftTeam = leftTeam;
            RightTeam = rightTeam;
            Seed = seed;
            InjectedSkill = injectedSkill;
            RegionId = regionId;
            DataProvider = dataProvider;
        }

        public BattleTeam LeftTeam { get; private set; }
        public BattleTeam RightTeam { get; private set; }
        public int Seed { get; private set; }
        public string InjectedSkill { get; private set; }
        public string RegionId { get; private set; }
        public IPrankDataProvider DataProvider { get; private set; }
    }
}

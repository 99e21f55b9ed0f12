/*
 * Builds a battle model from instance data: the left team becomes Team1 and the right team Team2,
 * each character is made by PrankCharacterFactory from parallel per-character arrays, and the
 * model gets the seed, region and providers from the same data.
 */
using System.Collections.Generic;
using Branevia.Pepe.Battle.DataImport;

namespace Branevia.Pepe.Battle.Model {
  public class PrankModelFactory {
    public static PrankModel CreatePrankModel(BattleInstanceData battleData) {
      var team1Data = new List<PrankCharacter>(battleData.LeftTeam.CharacterIds.Length);
      // Only the left team receives the injected skill; the right team is passed null.
      CreateTeam(battleData.LeftTeam, EPrankTeam.Team1, battleData.InjectedSkill, battleData.DataProvider, team1Data);

      var team2Data = new List<PrankCharacter>();
      CreateTeam(battleData.RightTeam, EPrankTeam.Team2, null, battleData.DataProvider, team2Data);

      var model = new PrankModel(team1Data, team2Data, battleData.Seed, battleData.RegionId, battleData.DataProvider.GetGlobalDataProvider(), battleData.DataProvider.GetSkillDataProvider());
      return model;
    }

    private static void CreateTeam(BattleTeam battleTeam, EPrankTeam team, string injectedSkill, IPrankDataProvider dataProvider, List<PrankCharacter> list) {
      for (int i = 0; i < battleTeam.CharacterIds.Length; i++) {
        // All per-team arrays are read at index i, so each must be at least as long as
        // CharacterIds; only the first character gets the injected skill.
        var creationData = new PrankCharacterCtorData {
          CharacterId = battleTeam.CharacterIds[i],
          CharacterName = battleTeam.CharacterNames[i],
          RegionId = battleTeam.Regions[i],
          Team = team,
          Level = battleTeam.Levels[i],
          Quality = battleTeam.Qualities[i],
          Evolution = battleTeam.Evolutions[i],
          InjectedSkill = (i == 0) ? injectedSkill : null,
        };

        list.Add(PrankCharacterFactory.CreateCharacter(creationData, dataProvider));
      }
    }
  }
}

/*
 * Supplies one character's data: name, id, tags, stats computed from quality, level and evolution,
 * evolution bonuses, and skill id lists for the start, evolution unlocks, a given evolution or all
 * unlockables.
 */
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.DataImport
{
  public interface ICharacterDataProvider
  {
    string CharacterName { get; }
    string CharacterId { get; }
    IEnumerable<string> Tags { get; }
    int GetStat(ECharacterStat attribute, int quality, int level, int evolution);
    int GetEvolutionBonus(ECharacterStat attribute, int evolution);
    IList<string> GetStartingSkills();
    IList<string> GetEvolutionSkillUnlocks();
    IList<string> GetSkillsAtEvolution(int evolution);
    IList<string> GetAllUnlockableSkills();
  }
}

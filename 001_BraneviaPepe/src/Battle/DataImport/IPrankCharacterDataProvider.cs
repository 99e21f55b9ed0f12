/*
 * Supplies one character's identity, tags and nemesis list, computes its stats from quality, level
 * and evolution, and reports which skills evolution unlocks. The skill queries fill a list the
 * caller passes in instead of returning a new one.
 */
using System;
using System.Collections.Generic;

using Branevia.Pepe.Battle.Skills;


namespace Branevia.Pepe.Battle.DataImport
{
    public interface IPrankCharacterDataProvider
    {
        string CharacterName { get; }
        string CharacterId { get; }
        List<string> Tags { get; }
        List<string> StatsTags { get; }
        List<string> Nemesis { get; }

        int GetStat(ECharacterStat attribute, int quality, int level, int evolution);
        int GetEvolutionBonus(ECharacterStat attribute, int evolution);

        void GetEvolutionSkillUnlocks(List<string> skillUnlocks);

        void GetSkillsAtEvolution(int evolution, List<string> skills);
        /// <summary>
        /// Same query as the synchronous form, but completion is signalled through the callback.
        /// </summary>
        void GetSkillsAtEvolutionAsync(int evolution, List<string> skills, Action callback);

        void GetAllUnlockableSkills(List<string> unlockableSkills);
    }
}

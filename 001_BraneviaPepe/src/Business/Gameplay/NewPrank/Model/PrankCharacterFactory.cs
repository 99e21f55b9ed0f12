/*
 * Builds PrankCharacter instances from data providers. Both public entry points resolve a
 * character id and a list of skill ids, then share one builder. The builder reads per-character
 * stats for the given quality, level and evolution, reads global chances and bound percentages,
 * resolves skill ids into active and passive skill wrappers, assembles stat infos, and passes
 * everything to PrankCharacter.Create.
 */
using System.Collections.Generic;
using System.Linq;
using Branevia.Pepe.Business.Gameplay.NewPrank.Code;
using Branevia.Pepe.Business.Gameplay.NewPrank.DataImport;
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills;
using UnityEngine;
using ISkill = Branevia.Pepe.Business.Gameplay.NewPrank.Skills.ISkill;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Model
{
    public class PrankCharacterFactory : IPrankCharacterFactory
    {
        /// <summary>
        /// Normal path: the skill ids come from the character's data at the given evolution level.
        /// </summary>
        public PrankCharacter CreateCharacter(EPrankTeam team, string characterId, int quality, int level, int evoLevel)
        {
            var prankDataProviderFactory = PrankDataProviderFactory.GetFactory();
            var characterProvider = prankDataProviderFactory.GetCharacterDataProviderById(characterId);
            var activeSkills = characterProvider.GetSkillsAtEvolution(evoLevel);
            return CreateCharacter(characterId, team, quality, level, evoLevel, activeSkills);
        }

        /// <summary>
        /// Test path: finds the character by name, then builds it by id with caller-chosen skill
        /// ids instead of the evolution's list.
        /// </summary>
        public PrankCharacter CreateTestCharacter(EPrankTeam team, string characterName, int quality, int level, int evolution, IEnumerable<string> skillIds)
        {
            var dataProviderFactory = PrankDataProviderFactory.GetFactory();
            var characterProvider = dataProviderFactory.GetCharacterDataProviderByName(characterName);
            return CreateCharacter(characterProvider.CharacterId, team, quality, level, evolution, skillIds);
        }
        
        private static PrankCharacter CreateCharacter(string characterId, EPrankTeam team, int quality, int level, int evolution, IEnumerable<string> skillIds)
        {
            var dataProviderFactory = PrankDataProviderFactory.GetFactory();
            var characterProvider = dataProviderFactory.GetCharacterDataProviderById(characterId);
            var baseHealth = characterProvider.GetStat(ECharacterStat.MaxHealth, quality, level, evolution);
            var baseAttack = characterProvider.GetStat(ECharacterStat.Attack, quality, level, evolution);
            var baseDefense = characterProvider.GetStat(ECharacterStat.Defense, quality, level, evolution);
            var baseSpeed = characterProvider.GetStat(ECharacterStat.ActionTimerSpeed, quality, level, evolution);
            // Only the critical chance is divided by 100 here, so 25 becomes 0.25; the counter,
            // dodge and lifesteal globals are used as read.
            var baseCriticalChance = characterProvider.GetStat(ECharacterStat.Critical, quality, level, evolution) / 100.0f;
            var globalDataProvider = dataProviderFactory.GetGlobalDataProvider();
            var baseCounterChance = globalDataProvider.GetGlobalVariableValue(EGlobalPrankVariable.BaseCounterChance);
            var baseDodge = globalDataProvider.GetGlobalVariableValue(EGlobalPrankVariable.BaseDodgeChance);
            var baseLifesteal = globalDataProvider.GetGlobalVariableValue(EGlobalPrankVariable.BaseLifestealPercentage);
            var skillDataProvider = dataProviderFactory.GetSkillDataProvider();
            // Ids whose lookup yields null are dropped, and ToList resolves the ids once so both
            // filters below read the same skill objects.
            var skillUpdaters = skillIds.Select(id => skillDataProvider.GetSkill(id))
                .Where(skill => skill != null).ToList();
            // Only OnTap skills become active skills and only Passive ones become passive skills;
            // any other type is left out. These queries are lazy and build new skill wrappers when
            // the character's constructor copies them into its lists.
            var activeSkillUpdaters = skillUpdaters.Where(skill => skill.SkillType == ESkillType.OnTap)
                .Select(skill => new PrankActiveSkill(skill));
            var initialPassives = skillUpdaters.Where(skill => skill.SkillType == ESkillType.Passive)
                .Select(skill => new PrankPassiveSkill(skill));
            var baseStats = CreateStats(globalDataProvider, baseHealth, baseAttack, baseDefense, baseSpeed, baseCriticalChance, baseCounterChance, baseDodge, baseLifesteal);
            var baseTags = new PrankCharacterTags(characterProvider.Tags);
            return PrankCharacter.Create(characterId, characterProvider.CharacterName, team, baseStats, baseTags, activeSkillUpdaters, initialPassives);
        }

        private static PrankCharacterStats CreateStats(IGlobalPrankDataProvider prankDataProvider, int baseHealth, float baseAttack, float baseDefense, float baseSpeed, float baseCriticalChance, float baseCounterChance, float baseDodge, float baseLifesteal)
        {
            // Health takes fixed arguments instead of global percentages.
            var healthInfo = new PrankCharacterStatInfo(baseHealth, 1.0f, 0.0f, 1.0f);
            var minAttackPercent = prankDataProvider.GetGlobalVariableValue(EGlobalPrankVariable.AttackMinPercentage);
            var maxAttackPercent = prankDataProvider.GetGlobalVariableValue(EGlobalPrankVariable.AttackMaxPercentage);
            // Attack, defense and speed get a floor of 1 and min and max percentages from global
            // variables. The argument order matches BasicCharacterStat's two-argument constructor,
            // which passes base, floor, 0 and float.MaxValue.
            var attackInfo = new PrankCharacterStatInfo(baseAttack, 1.0f, minAttackPercent, maxAttackPercent);
            var minDefensePercent = prankDataProvider.GetGlobalVariableValue(EGlobalPrankVariable.DefenseMinPercentage);
            var maxDefensePercent = prankDataProvider.GetGlobalVariableValue(EGlobalPrankVariable.DefenseMaxPercentage);
            var defenseInfo = new PrankCharacterStatInfo(baseDefense, 1.0f, minDefensePercent, maxDefensePercent);
            var minSpeedPercent = prankDataProvider.GetGlobalVariableValue(EGlobalPrankVariable.SpeedMinPercentage);
            var maxSpeedPercent = prankDataProvider.GetGlobalVariableValue(EGlobalPrankVariable.SpeedMaxPercentage);
            var speedInfo = new PrankCharacterStatInfo(baseSpeed, 1.0f, minSpeedPercent, maxSpeedPercent);
            // The four chance stats get a floor of 0 and the same 0 and float.MaxValue arguments
            // that constructor passes.
            var criticalInfo = new PrankCharacterStatInfo(baseCriticalChance, 0.0f, 0.0f, float.MaxValue);
            var counterInfo = new PrankCharacterStatInfo(baseCounterChance, 0.0f, 0.0f, float.MaxValue);
            var dodgeInfo = new PrankCharacterStatInfo(baseDodge, 0.0f, 0.0f, float.MaxValue);
            var lifestealInfo = new PrankCharacterStatInfo(baseLifesteal, 0.0f, 0.0f, float.MaxValue);
            return new PrankCharacterStats(healthInfo, attackInfo, defenseInfo, speedInfo, criticalInfo, counterInfo,
                dodgeInfo, lifestealInfo);
        }
    }
}

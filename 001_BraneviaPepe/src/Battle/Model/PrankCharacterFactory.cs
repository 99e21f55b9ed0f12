/*
 * Builds a PrankCharacter from construction data and a data provider. Per-character stats come
 * from the character data for the given quality, level and evolution. The counter, dodge,
 * lifesteal, ignore-defense and ignore-dodge bases come from global data, which also supplies the
 * min and max percentages that bound attack, defense and speed. Skills are looked up by id and
 * split into active and passive lists, with toggle skills wrapped in their own passive type. The
 * pieces are then passed to the PrankCharacter constructor.
 */
using System.Collections.Generic;
using Branevia.Pepe.Battle.Common;
using Branevia.Pepe.Battle.DataImport;
using Branevia.Pepe.Battle.Model.Stat;
using Branevia.Pepe.Battle.Skills;

namespace Branevia.Pepe.Battle.Model
{
    public static class PrankCharacterFactory
    {
        public static PrankCharacter CreateCharacter(PrankCharacterCtorData ctorData, IPrankDataProvider dataProvider)
        {
            IPrankCharacterDataProvider charData = dataProvider.GetCharacterDataProvider(ctorData.CharacterId);
            
            string gameItemId = ctorData.CharacterId;
            string regionId = ctorData.RegionId;
            int quality = ctorData.Quality;
            int level = ctorData.Level;
            int evolution = ctorData.Evolution;
            EPrankTeam team = ctorData.Team;

            int baseHealth = charData.GetStat(ECharacterStat.MaxHealth, quality, level, evolution);
            float baseAttack = charData.GetStat(ECharacterStat.Attack, quality, level, evolution);
            float baseDefense = charData.GetStat(ECharacterStat.Defense, quality, level, evolution);
            float baseSpeed = charData.GetStat(ECharacterStat.Speed, quality, level, evolution);
            // Critical chance is read as a whole percent and turned into a fraction, so 15 becomes
            // 0.15. The global chances below are used as they come.
            float baseCriticalChance = charData.GetStat(ECharacterStat.CriticalChance, quality, level, evolution) / 100f;
            
            IGlobalPrankDataProvider globalData = dataProvider.GetGlobalDataProvider();
            float baseCounterChance = globalData[EGlobalPrankVariable.BaseCounterChance];
            float baseDodge = globalData[EGlobalPrankVariable.BaseDodgeChance];
            float baseLifesteal = globalData[EGlobalPrankVariable.BaseLifestealPercentage];
            float baseIgnoreDefense = globalData[EGlobalPrankVariable.BaseIgnoreDefense];
            float baseIgnoreDodge = globalData[EGlobalPrankVariable.BaseIgnoreDodge];

            PrankCharacterStats stats = CreateStats(globalData, baseHealth, baseAttack, baseDefense, baseSpeed, baseCriticalChance, baseCounterChance, baseDodge, baseLifesteal, baseIgnoreDefense, baseIgnoreDodge);

            PrankCharacterTags tags = new PrankCharacterTags(charData.Tags);
            string[] nemesisTags = charData.Nemesis.ToArray();
            List<string> characterSkillIds = new List<string>();
            charData.GetSkillsAtEvolution(ctorData.Evolution, characterSkillIds);
            List<PrankActiveSkill> activeSkills = new List<PrankActiveSkill>();
            List<PrankPassiveSkill> passiveSkills = new List<PrankPassiveSkill>();
            // The injected skill is added before the evolution skills, so it comes first in
            // whichever list it joins.
            if (!string.IsNullOrEmpty(ctorData.InjectedSkill))
            {
                GetCharacterSkill(dataProvider.GetSkillDataProvider(), ctorData.InjectedSkill, activeSkills, passiveSkills);
            }
            GetCharacterSkills(dataProvider.GetSkillDataProvider(), characterSkillIds, activeSkills, passiveSkills);

            activeSkills.RemoveAll(x => x == null);
            passiveSkills.RemoveAll(x => x == null);

            PrankCharacter character = new PrankCharacter(gameItemId, charData.CharacterName, regionId, level, quality, evolution, team, stats, tags, activeSkills, passiveSkills, nemesisTags);

            return character;
        }

        private static void GetCharacterSkills(IPrankSkillDataProvider skillProvider, IList<string> skillIds, ICollection<PrankActiveSkill> activeSkills, ICollection<PrankPassiveSkill> passiveSkills)
        {
            for (int i = 0; i < skillIds.Count; i++)
            {
                GetCharacterSkill(skillProvider, skillIds[i], activeSkills, passiveSkills);
            }
        }

        /// <summary>
        /// Every non-active skill type goes to the passive list. Passive skills that are
        /// ToggleSkill instances get the toggle wrapper, and
        /// PrankCharacterActiveEffects.HandleToggle later matches effects against that wrapper by
        /// reference.
        /// </summary>
        private static void GetCharacterSkill(IPrankSkillDataProvider skillProvider, string skillId, ICollection<PrankActiveSkill> activeSkills, ICollection<PrankPassiveSkill> passiveSkills)
        {
            ISkill skill = skillProvider.GetSkill(skillId);
            if (skill.SkillType == ESkillType.Active)
            {
                activeSkills.Add(new PrankActiveSkill(skill));
            }
            else
            {
                var toggleSkill = skill as ToggleSkill;
                var passiveSkill = toggleSkill == null ? new PrankPassiveSkill(skill) : new PrankPassiveToggleSkill(toggleSkill);
                passiveSkills.Add(passiveSkill);
            }
        }

        private static PrankCharacterStats CreateStats(IGlobalPrankDataProvider data, int baseHealth, float baseAttack, float baseDefense, float baseSpeed, float baseCriticalChance, float baseCounterChance, float baseDodge, float baseLifesteal, float baseIgnoreDefense, float baseIgnoreDodge)
        {
            // Health range is 1 to 100000 times base (at most int.MaxValue), e.g. base 500 gives a cap of 50,000,000.
            HealthStat health = new HealthStat(baseHealth, 1, (int)System.Math.Min(100000L * baseHealth, int.MaxValue));
            
            // Each bound is base times the global percentage, floored at 1. With base attack 200,
            // min 0.5 and max 3, the range is 100 to 600. With base 1 and min 0.5, the min becomes
            // 1, not 0.5.
            float attackMin = baseAttack * data[EGlobalPrankVariable.AttackMinPercentage];
            float attackMax = baseAttack * data[EGlobalPrankVariable.AttackMaxPercentage];
            FloatRangeStat attack = new FloatRangeStat(baseAttack, BattleMath.Max(1f, attackMin), BattleMath.Max(1f, attackMax));

            float defenseMin = baseDefense * data[EGlobalPrankVariable.DefenseMinPercentage];
            float defenseMax = baseDefense * data[EGlobalPrankVariable.DefenseMaxPercentage];
            FloatRangeStat defense = new FloatRangeStat(baseDefense, BattleMath.Max(1f, defenseMin), BattleMath.Max(1f, defenseMax));

            float speedMin = baseSpeed * data[EGlobalPrankVariable.SpeedMinPercentage];
            float speedMax = baseSpeed * data[EGlobalPrankVariable.SpeedMaxPercentage];
            FloatRangeStat speed = new FloatRangeStat(baseSpeed, BattleMath.Max(1f, speedMin), BattleMath.Max(1f, speedMax));

            // Percent stats take only a base value; no range from global data is applied to them.
            PercentStat criticalChance = new PercentStat(baseCriticalChance);
            PercentStat counterChance = new PercentStat(baseCounterChance);
            PercentStat dodgeChance = new PercentStat(baseDodge);
            PercentStat lifestealPercent = new PercentStat(baseLifesteal);
            PercentStat ignoreDefense = new PercentStat(baseIgnoreDefense);
            PercentStat ignoreDodge = new PercentStat(baseIgnoreDodge);

            return new PrankCharacterStats(health, attack, defense, speed, criticalChance, counterChance, dodgeChance, lifestealPercent, ignoreDefense, ignoreDodge);
        }
    }
}

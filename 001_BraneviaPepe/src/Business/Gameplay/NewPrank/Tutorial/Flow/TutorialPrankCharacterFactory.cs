/*
 * Builds battle characters for the tutorial by combining the tutorial battle setup with game data.
 * The first CreateCharacter gathers stats from three places: health and speed from the setup
 * entry, attack, defense and critical chance from the character's attributes, and the other
 * chances from global variables. It then passes the setup's skill names to the second overload.
 * That overload keeps only on-tap skills and gives each the cooldown from the setup. Setup entries
 * are matched by character name within the team's list, so each name must appear once per team.
 */
namespace Branevia.Pepe.Business.Gameplay.NewPrank.Tutorial.Flow
{
    using System.Collections.Generic;
    using System.Linq;
    using Branevia.Pepe.Business.Gameplay.NewPrank.DataImport;
    using Branevia.Pepe.Business.Gameplay.NewPrank.Maestro;
    using Branevia.Pepe.Business.Gameplay.NewPrank.Model;
    using Branevia.Pepe.Business.Gameplay.TutorialV2.Battle;
    using Branevia.Pepe.Core.PepePlatform.Facade;
    using Frictionless;

    public class TutorialPrankCharacterFactory : IPrankCharacterFactory
    {
        /// <summary>
        /// Tutorial roster; every character created must have an entry for its team and name here.
        /// </summary>
        private readonly TutorialBattleSetup _battleSetup;
        private readonly GameItemFacade _gameItemFacade;
        private readonly ISkillDataProvider _skillProvider;

        public TutorialPrankCharacterFactory(TutorialBattleSetup battleSetup)
        {
            _battleSetup = battleSetup;
            _gameItemFacade = ServiceFactory.Instance.Resolve<GameItemFacade>();
            _skillProvider = PrankDataProviderFactory.GetFactory().GetSkillDataProvider();
        }

        /// <summary>
        /// Picks the attacker or defender list by team and returns the first entry with that name.
        /// First throws if no entry matches.
        /// </summary>
        private TutorialBattleCharacterSetup GetCharacterSetup(TutorialBattleSetup battleSetup, EPrankTeam team, string characterName)
        {
            return team == EPrankTeam.Attacker ? 
                battleSetup.AttackersSetup.First(i => i.Name == characterName) :
                battleSetup.DefendersSetup.First(i => i.Name == characterName);
        }

        public PrankCharacter CreateCharacter(EPrankTeam team, string characterId, int quality, int level, int evoLevel)
        {
            var gameItem = _gameItemFacade.GetGameItemById(characterId);
            var characterName = gameItem.Name;
            // Matched by the game item's name, not by characterId.
            var characterSetup = GetCharacterSetup(_battleSetup, team, characterName);
            var provider = PrankDataProviderFactory.GetFactory();
            var characterDataProvider = provider.GetCharacterDataProviderByName(characterName);
            var globalDataProvider = provider.GetGlobalDataProvider();

            var dodgeChance = globalDataProvider.GetGlobalVariableValue(EGlobalPrankVariable.BaseDodgeChance);
            var counterChance = globalDataProvider.GetGlobalVariableValue(EGlobalPrankVariable.BaseCounterChance);
            var lifestealPercentage = globalDataProvider.GetGlobalVariableValue(EGlobalPrankVariable.BaseLifestealPercentage);
            
            // Skill names come from the setup entry, not from the character's own data, so the
            // second overload will find a cooldown for each of them.
            var passiveSkillsId = characterSetup.PrankSkills.Select(i => i.SkillName).ToList();
            
            var characterFacade = ServiceFactory.Instance.Resolve<Branevia.Pepe.Business.Gameplay.IntegrationFacade.CharacterFacade>();
            var characterById = characterFacade.GetCharacterByGameItemId(characterId);
            // Attackers use the player's own attributes and ignore quality, level and evoLevel.
            // Defenders are scaled by the values passed in.
            var attributes = team == EPrankTeam.Attacker ?
                characterById.GetPlayerAttributes() :
                characterById.GetAttributes(quality, level, evoLevel);

            var stats = new PrankCharacterStats(
                characterSetup.Stats.Health,
                attributes.Attack,
                attributes.Defense,
                characterSetup.Stats.Speed,
                attributes.CriticalChance / 100.0f,
                counterChance,
                dodgeChance,
                lifestealPercentage
            );
            
            var tags = new PrankCharacterTags(characterDataProvider.Tags);
            return CreateCharacter(team, characterId, characterName, stats, tags, passiveSkillsId);
        }

        /// <summary>
        /// Builds active skills from the given ids and attaches them to a new character, then
        /// snapshots it.
        /// </summary>
        public PrankCharacter CreateCharacter(EPrankTeam team, string characterId, string characterName, PrankCharacterStats stats, PrankCharacterTags tags, IEnumerable<string> skillIds)
        {
            var characterSetup = GetCharacterSetup(_battleSetup, team, characterName);
            
            if (characterSetup == null)
            {
                throw new System.NullReferenceException("tutorial character data not found");
            }
            
            var skills = new List<PrankActiveSkill>();

            // Copied to a list so the sequence is enumerated only once.
            var skillIdList = skillIds.ToList();
            
            for (int i = 0; i < skillIdList.Count; i++)
            {
                var skillId = skillIdList[i];
                var skill = _skillProvider.GetSkill(skillId);
                // First throws if a skill id has no entry in the setup, even when the provider has
                // no such skill.
                var cooldown = characterSetup.PrankSkills.First(skillSetup => skillSetup.SkillName == skillId).Cooldown;
                
                // Unknown skills are skipped without error.
                if (skill == null)
                {
                    continue;
                }

                // Only on-tap skills become active skills; other types are dropped.
                if (skill.SkillType == Pepe.Business.Gameplay.NewPrank.Skills.ESkillType.OnTap)
                {
                    // Rebuilt with the setup's cooldown in place of the data-driven one, keeping
                    // every other field.
                    skill = new Pepe.Business.Gameplay.NewPrank.Skills.Model.GenericSkill(skill.Id, skill.Name, skill.Icon, skill.Animation, skill.Dependency, skill.Warmup, cooldown, skill.SkillType, skill.Triggers);
                    skills.Add(new PrankActiveSkill(skill));
                }
            }

            var character = PrankCharacter.Create(characterId, characterName, team, stats, tags);
            character.ActiveSkills.AddRange(skills);
            // The snapshot is taken only after the active skills are attached.
            character.SaveSnapshot();

            return character;
        }
    }
}

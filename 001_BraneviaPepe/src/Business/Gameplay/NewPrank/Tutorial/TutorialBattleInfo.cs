/*
 * Builds a per-character script for a tutorial battle from a TutorialBattleSetup and serves it one
 * turn at a time. The constructor matches each character in both teams to a setup entry by Name.
 * For each character it fills a list of scripted turns, each a skill plus a target, and a map of
 * skill powers. Callers read GetTurnInfo for the character's current index and advance it with
 * IncrementTurn. Turn indices live in a separate dictionary and start at 0 on first use.
 */
using System.Collections.Generic;
using System.Linq;
using Branevia.Pepe.Business.Gameplay.NewPrank.Model;
using Branevia.Pepe.Business.Gameplay.TutorialV2.Battle;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Tutorial
{
    public class TutorialBattleInfo
    {
        /// <summary>
        /// Scripted turns per character, filled once by the constructor; a null Skill or Target in
        /// an entry means the setup left it unset.
        /// </summary>
        private readonly Dictionary<PrankCharacter, List<CharacterTurnInfo>> _battleTurnInfo;
        /// <summary>
        /// Turn index per character; a missing entry reads as 0.
        /// </summary>
        private readonly Dictionary<PrankCharacter, int> _currentTurnDictionary;
        /// <summary>
        /// Power per resolved skill for each character, read by GetSkillPower.
        /// </summary>
        private readonly Dictionary<PrankCharacter, Dictionary<PrankActiveSkill, int>> _characterSkillPower;

        public TutorialBattleInfo(PrankModel model, TutorialBattleSetup battleSetup)
        {
            _currentTurnDictionary = new Dictionary<PrankCharacter, int>();
            _battleTurnInfo = new Dictionary<PrankCharacter, List<CharacterTurnInfo>>();
            _characterSkillPower = new Dictionary<PrankCharacter, Dictionary<PrankActiveSkill, int>>();

            SetCharactersTurns(model.Team1, model.Team2, battleSetup);
        }

        private PrankActiveSkill GetSkillByName(PrankCharacter character, string name)
        {
            // Falls back to the character's first active skill when no Id matches the setup name;
            // First throws if the character has no active skills at all.
            return character.ActiveSkills.FirstOrDefault(i => i.Id == name) ?? character.ActiveSkills.First();
        }

        public int GetCurrentTurnIndex(PrankCharacter character)
        {
            int currentTurn;
            if (_currentTurnDictionary.TryGetValue(character, out currentTurn))
            {
                return currentTurn;
            }

            // Reading also stores the 0, so the character has an entry from now on.
            _currentTurnDictionary[character] = 0;
            return 0;
        }

        public void IncrementTurn(PrankCharacter character)
        {
            int currentTurn;
            if (_currentTurnDictionary.TryGetValue(character, out currentTurn))
            {
                _currentTurnDictionary[character] = currentTurn + 1;
                return;
            }
        
            // A character never read or incremented goes straight to 1, the same as incrementing
            // from an implicit 0.
            _currentTurnDictionary[character] = 1;
        }

        private void AddTurns(PrankCharacter prankCharacter, TutorialBattleCharacterSetup setupCharacterInfo, IList<TutorialBattleCharacterSetup> enemiesSetupList, IList<PrankCharacter> enemies)
        {
            var skillPowerDictionary = new Dictionary<PrankActiveSkill, int>();
            _characterSkillPower[prankCharacter] = skillPowerDictionary;

            foreach (var skillSetupInfo in setupCharacterInfo.PrankSkills)
            {
                var prankSkill = GetSkillByName(prankCharacter, skillSetupInfo.SkillName);
                // If two setup names resolve to the same skill, for instance when both fall back
                // to the first, the later entry's power wins.
                skillPowerDictionary[prankSkill] = skillSetupInfo.Power;
            }

            foreach (var turnInfo in setupCharacterInfo.TurnsSetup)
            {
                var skills = setupCharacterInfo.PrankSkills;
                // An out-of-range SkillIndex, negative or past the end, gives a turn with no
                // skill; with 2 setup skills, SkillIndex 2 yields null.
                var skillSetup = skills.Count > turnInfo.SkillIndex && turnInfo.SkillIndex >= 0 ? skills[turnInfo.SkillIndex] : null;
                var skill = skillSetup != null ? GetSkillByName(prankCharacter, skillSetup.SkillName) : null;

                TutorialBattleCharacterSetup turnTarget;
                // A negative TargetIndex means no target; TargetIndex 5 with 3 enemy setups uses
                // enemy setup 0, and First throws if the opposing setup list is empty.
                if (turnInfo.TargetIndex >= 0)
                {
                    // Select the first if the defender chosen is out of range
                    turnTarget = enemiesSetupList.Count > turnInfo.TargetIndex ? enemiesSetupList[turnInfo.TargetIndex] : enemiesSetupList.First();
                }
                else
                {
                    turnTarget = null;
                }
                
                // The chosen setup entry is mapped back to a live character by Name; no match
                // leaves Target null.
                var target = turnTarget != null ? enemies.FirstOrDefault(i => i.Name == turnTarget.Name) : null;
                _battleTurnInfo[prankCharacter].Add(new CharacterTurnInfo { Skill = skill, Target = target });
            }
        }

        private void SetCharactersTurns(IList<PrankCharacter> team1, IList<PrankCharacter> team2, TutorialBattleSetup battleSetup)
        {
            foreach (var prankCharacter in team1)
            {
                // A team1 character with no setup of the same Name borrows the first attacker
                // setup.
                var setupCharacterInfo = battleSetup.AttackersSetup.FirstOrDefault(i => i.Name == prankCharacter.Name) ?? battleSetup.AttackersSetup.First();
                // Must exist before AddTurns, which appends to this list and would throw
                // KeyNotFoundException otherwise.
                _battleTurnInfo[prankCharacter] = new List<CharacterTurnInfo>();
            
                AddTurns(prankCharacter, setupCharacterInfo, battleSetup.DefendersSetup, team2);
            }

            foreach (var prankCharacter in team2)
            {
                var setupCharacterInfo = battleSetup.DefendersSetup.FirstOrDefault(i => i.Name == prankCharacter.Name) ?? battleSetup.DefendersSetup.First();
                _battleTurnInfo[prankCharacter] = new List<CharacterTurnInfo>();
            
                // Defenders take their targets from team1 through indices into AttackersSetup,
                // mirroring the attacker loop.
                AddTurns(prankCharacter, setupCharacterInfo, battleSetup.AttackersSetup, team1);
            }
        }

        public int GetSkillPower(PrankCharacter character, PrankActiveSkill skill)
        {
            Dictionary<PrankActiveSkill, int> skillDictionary;
            int power;
            // Returns 1 when the character or the skill has no configured power.
            return _characterSkillPower.TryGetValue(character, out skillDictionary) && skillDictionary.TryGetValue(skill, out power) ? power : 1;
        }

        public CharacterTurnInfo GetTurnInfo(PrankCharacter character)
        {
            var turnIndex = GetCurrentTurnIndex(character);
            // Throws KeyNotFoundException for a character that was in neither team at
            // construction.
            var list = _battleTurnInfo[character];

            // Once the index passes the end, the last scripted turn repeats: with 3 turns, index 5
            // returns list[2]. Last throws when the character has no turns.
            return turnIndex < list.Count ? list[turnIndex] : list.Last();
        }
    }
}

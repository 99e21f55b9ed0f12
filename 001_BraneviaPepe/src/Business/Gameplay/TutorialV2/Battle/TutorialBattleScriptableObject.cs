/*
 * Unity asset data for scripted tutorial battles: a ScriptableObject listing battle setups, each
 * with attacker and defender entries that carry a name, stats, skills and an ordered list of
 * turns. In each turn, SkillIndex points into the same character's PrankSkills and TargetIndex
 * into the opposing side's setup list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.TutorialV2.Battle
{
    public class TutorialBattleScriptableObject : ScriptableObject
    {
        public List<TutorialBattleSetup> BattleSetups;
    }

    [System.Serializable]
    public class TutorialBattleSetup
    {
        public List<TutorialBattleCharacterSetup> AttackersSetup = new List<TutorialBattleCharacterSetup>();
        public List<TutorialBattleCharacterSetup> DefendersSetup = new List<TutorialBattleCharacterSetup>();
    }

    [System.Serializable]
    public class TutorialBattleCharacterSetup
    {
        public string Name;
        public CharacterStatsSetup Stats = default(CharacterStatsSetup);
        public List<TutorialBattleSkillSetup> PrankSkills = new List<TutorialBattleSkillSetup>();
        public List<CharacterTurnSetup> TurnsSetup = new List<CharacterTurnSetup>();
    }

    [System.Serializable]
    public class TutorialBattleSkillSetup
    {
        public string SkillName;
        public int Cooldown;
        public int Power;
    }
    
    [System.Serializable]
    public class CharacterTurnSetup
    {
        public int SkillIndex;
        public int TargetIndex;
    }
}

/*
 * Holds the battle state of one combatant: identity, stats, tags, active effects, resistances,
 * skills and an action timer that fills with speed. PrankActiveSkill tracks each skill's warmup
 * and cooldown in turns, and OnTurnStart lowers every cooldown by one before effects react. Damage
 * and Heal change health only for characters still standing. Stat lookups map ECharacterStat
 * values onto the stats object and throw on values they don't handle. The constructor takes its
 * own copies of the base stats, tags, skill lists and nemesis tags, and works out the archetype
 * from the tags last.
 */
using System;
using System.Collections.Generic;
using Branevia.Pepe.Battle.Common;
using Branevia.Pepe.Battle.Model.Stat;
using Branevia.Pepe.Battle.Skills;
using Branevia.Pepe.Battle.Model.ActiveEffects;
using Branevia.Pepe.Battle.Skills.Effect;

namespace Branevia.Pepe.Battle.Model
{
    /// <summary>
    /// Input for building a character through the factory; InjectedSkill, when not null or empty,
    /// is added ahead of the skills granted at the given evolution.
    /// </summary>
    public class PrankCharacterCtorData
    {
        public EPrankTeam Team;
        public string CharacterId;
        public string CharacterName;
        public string RegionId;
        public int Level;
        public int Quality;
        public int Evolution;
        public string InjectedSkill;
    }

    public class PrankTestCharacterCtorData : PrankCharacterCtorData
    {
        public IList<string> SkillIds;
    }

    /// <summary>
    /// Counts cooldown and warmup in turns. Each OnTurnStart of the owning character lowers the
    /// count by one, and a skill can be used once it reaches zero.
    /// </summary>
    public class PrankActiveSkill : SkillImpl
    {
        public PrankActiveSkill(ISkill skill) : base(skill)
        {
            // The extra 1 is used up by the first turn-start reduction. Warmup 0 gives 1, so
            // HasWarmedUp is true and the skill is ready on the first turn. Warmup 2 gives 3,
            // which reaches 0 on the third turn.
            CurrentCooldown = Warmup + 1;
            HasWarmedUp = CurrentCooldown <= 1;
        }

        public int CurrentCooldown { get; private set; }
        public bool HasWarmedUp { get; private set; }

        public bool IsOnCooldown { get { return CurrentCooldown > 0; } }

        public void StartCooldown()
        {
            // With Cooldown 2 this sets 3. The next turn starts lower it to 2, then 1, then 0, so
            // the skill sits out two of its owner's turns before it is usable again.
            CurrentCooldown = Cooldown + 1;
        }

        public void ReduceCooldown(int amount)
        {
            // Negative amounts throw instead of lengthening the cooldown.
            if (amount < 0)
            {
                throw new ArgumentException("Cooldown reduction amount must be greater or equal to 0", "amount");
            }

            // Clamped at 0, so over-reducing never leaves a negative count. HasWarmedUp is only
            // ever set, never cleared, so it stays true after later cooldowns start.
            CurrentCooldown = BattleMath.Max(0, CurrentCooldown - amount);
            HasWarmedUp |= CurrentCooldown < 1;
        }

        /// <summary>
        /// A silenced character can still use a skill whose Cooldown is 0; only skills with a real
        /// cooldown are blocked.
        /// </summary>
        public bool IsAvailable(bool isAttackerSilenced)
        {
            return !IsOnCooldown && !(isAttackerSilenced && Cooldown > 0);
        }
    }

    public class PrankCharacter
    {
        /// <summary>
        /// Static counter shared by every character in the process and never reset here, so
        /// suffixes keep rising across battles.
        /// </summary>
        private static int _uniqueIdIndex;

        public readonly string UniqueId;
        public readonly string GameItemId;
        public readonly string Name;
        public readonly int Level;
        public readonly int Quality;
        public readonly int Evolution;
        public readonly string RegionId;
        public readonly EPrankTeam Team;
        public readonly ECharacterArchetype Archetype;
        public readonly PrankCharacterStats Stats;
        public readonly PrankCharacterTags Tags;
        public readonly PrankCharacterActiveEffects ActiveEffects;
        public readonly PrankCharacterResistances Resistances;
        public readonly List<PrankActiveSkill> ActiveSkills;
        public readonly List<PrankPassiveSkill> PassiveSkills;
        public readonly string[] NemesisTags;

        public PrankCharacter(string gameItemId, string gameItemName, string regionId, int level, int quality, int evolution, EPrankTeam team, PrankCharacterStats baseStats, PrankCharacterTags initialTags, IEnumerable<PrankActiveSkill> initialActiveSkills, IEnumerable<PrankPassiveSkill> initialPassiveSkills, IList<string> nemesisTags)
        {
            // For example, name "Bob", counter 3 and Team1 give "bob3_l". Every other team gets
            // "_r".
            UniqueId = (gameItemName + _uniqueIdIndex++ + (team == EPrankTeam.Team1 ? "_L" : "_R")).ToLowerInvariant();
            GameItemId = gameItemId;
            Name = gameItemName;
            Level = level;
            Quality = quality;
            Evolution = evolution;
            RegionId = regionId;
            Team = team;
            // The character keeps its own Clone() of the stats and tags and its own skill lists,
            // so adding or removing skills doesn't touch the caller's collections. The skill
            // objects themselves are the same instances that were passed in.
            Stats = baseStats.Clone();
            Tags = initialTags.Clone();
            ActiveEffects = new PrankCharacterActiveEffects();
            Resistances = new PrankCharacterResistances();
            ActiveSkills = new List<PrankActiveSkill>(initialActiveSkills);
            PassiveSkills = new List<PrankPassiveSkill>(initialPassiveSkills);
            NemesisTags = new string[nemesisTags.Count];
            for (int i = 0; i < nemesisTags.Count; i++)
            {
                NemesisTags[i] = nemesisTags[i];
            }
            // Must run after Tags is assigned, because GetArchetype reads it.
            Archetype = GetArchetype();
        }

        /// <summary>
        /// Appends to the caller's list without clearing it, so the caller has to empty it first
        /// when reusing a buffer. Silence is read once per skill through IsSilenced.
        /// </summary>
        public void GetAvailableSkills(List<PrankActiveSkill> availableSkills)
        {
            for (int i = 0; i < ActiveSkills.Count; i++)
            {
                PrankActiveSkill skill = ActiveSkills[i];
                if (skill.IsAvailable(IsSilenced))
                {
                    availableSkills.Add(skill);
                }
            }
        }

        public float ActionTimer { get; private set; }

        public bool IsKnockedOut
        {
            // Zero or below counts as knocked out, which also blocks Damage and Heal.
            get { return Stats.Health.CurrentValue <= 0; }
        }

        public bool IsSilenced
        {
            get { return Tags.HasTag("status_silence"); }
        }

        public void Damage(int damageAmount)
        {
            // Non-positive amounts are ignored, and so is a character already at 0 health. Heal
            // has the same guard, so healing never revives a knocked-out character.
            if (damageAmount <= 0 || Stats.Health.CurrentValue <= 0)
            {
                return;
            }

            Stats.Health.ModifyCurrentHealth(-damageAmount);
        }

        public void Heal(int healAmount)
        {
            if (healAmount <= 0 || Stats.Health.CurrentValue <= 0)
            {
                return;
            }

            Stats.Health.ModifyCurrentHealth(healAmount);
        }

        public void TickActionTimer(float speedMultiplier)
        {
            // For example, speed 100 with multiplier 0.5 adds 50 per tick. No cap is applied here.
            ActionTimer += Stats.Speed.CurrentValue * speedMultiplier;
        }

        /// <summary>
        /// amount is a fraction of maxActionTimer. A negative shift first caps the timer at the
        /// maximum and then subtracts; a positive shift adds with no upper cap. Both results are
        /// floored at 0. The return value is the change between the two values clamped to 0..max.
        /// With max 1000, timer 1200 and amount -0.25, the timer becomes 750 and the method returns
        /// -250. With timer 900 and amount 0.25, the timer becomes 1150 and the method returns 100.
        /// </summary>
        public float ShiftActionTimer(float amount, float maxActionTimer)
        {
            var prevActionTimer = ActionTimer;
            var newActionTimer = amount < 0f
                ? BattleMath.Max(0f, BattleMath.Min(ActionTimer, maxActionTimer) + maxActionTimer * amount)
                : BattleMath.Max(0f, ActionTimer + maxActionTimer * amount);

            ActionTimer = newActionTimer;

            return BattleMath.Clamp(newActionTimer, 0f, maxActionTimer) - BattleMath.Clamp(prevActionTimer, 0f, maxActionTimer);
        }

        /// <summary>
        /// Order: cooldowns drop first, then the timer resets, then effects get the TurnStart event
        /// before their TurnStart duration tick. Skills that finish cooling down are therefore
        /// ready on this same turn.
        /// </summary>
        public void OnTurnStart(PrankContext context)
        {
            for (int i = 0; i < ActiveSkills.Count; i++)
            {
                PrankActiveSkill skillToCoolDown = ActiveSkills[i];
                skillToCoolDown.ReduceCooldown(1);
            }

            ActionTimer = 0f;
            ActiveEffects.HandleEvent(context, EActiveEffectEvent.TurnStart);
            ActiveEffects.HandleTick(context, EDurationTickEvent.TurnStart);
        }

        /// <summary>
        /// Effects react to TurnEnd before their durations tick, so an effect that expires on this
        /// tick still gets its TurnEnd handling.
        /// </summary>
        public void OnTurnEnd(PrankContext context)
        {
            ActiveEffects.HandleEvent(context, EActiveEffectEvent.TurnEnd);
            ActiveEffects.HandleTick(context, EDurationTickEvent.TurnEnd);
        }

        /// <summary>
        /// MaxHealth and CurrentHealth both return the same health stat. ActionTimer is not a stat
        /// object, so it falls to the default branch and throws.
        /// </summary>
        public IApplyStatBonus GetApplyStatBonus(ECharacterStat stat)
        {
            switch (stat)
            {
                case ECharacterStat.MaxHealth:
                case ECharacterStat.CurrentHealth:
                    return Stats.Health;
                case ECharacterStat.Attack:
                    return Stats.Attack;
                case ECharacterStat.Defense:
                    return Stats.Defense;
                case ECharacterStat.Speed:
                    return Stats.Speed;
                case ECharacterStat.CounterChance:
                    return Stats.CounterChance;
                case ECharacterStat.CriticalChance:
                    return Stats.CriticalChance;
                case ECharacterStat.DodgeChance:
                    return Stats.DodgeChance;
                case ECharacterStat.Lifesteal:
                    return Stats.LifestealPercent;
                case ECharacterStat.IgnoreDefense:
                    return Stats.IgnoreDefense;
                case ECharacterStat.IgnoreDodge:
                    return Stats.IgnoreDodge;
                default:
                    throw new ArgumentException(string.Format("[PrankCharacter::GetStat] Invalid stat value: {0}", stat));
            }
        }

        public IStat GetStat(ECharacterStat stat)
        {
            switch (stat)
            {
                case ECharacterStat.MaxHealth:
                case ECharacterStat.CurrentHealth:
                    return Stats.Health;
                case ECharacterStat.Attack:
                    return Stats.Attack;
                case ECharacterStat.Defense:
                    return Stats.Defense;
                case ECharacterStat.Speed:
                    return Stats.Speed;
                case ECharacterStat.CounterChance:
                    return Stats.CounterChance;
                case ECharacterStat.CriticalChance:
                    return Stats.CriticalChance;
                case ECharacterStat.DodgeChance:
                    return Stats.DodgeChance;
                case ECharacterStat.Lifesteal:
                    return Stats.LifestealPercent;
                case ECharacterStat.IgnoreDefense:
                    return Stats.IgnoreDefense;
                case ECharacterStat.IgnoreDodge:
                    return Stats.IgnoreDodge;
                default:
                    throw new ArgumentException(string.Format("[PrankCharacter::GetStat] Invalid stat value: {0}", stat));
            }
        }

        /// <summary>
        /// Unlike GetStat, this supports ActionTimer. It reports MaxHealth as the health BaseValue
        /// and CurrentHealth as its CurrentValue.
        /// </summary>
        public float GetStatValue(ECharacterStat stat)
        {
            switch (stat)
            {
                case ECharacterStat.CurrentHealth:
                    return Stats.Health.CurrentValue;
                case ECharacterStat.MaxHealth:
                    return Stats.Health.BaseValue;
                case ECharacterStat.Attack:
                    return Stats.Attack.CurrentValue;
                case ECharacterStat.Defense:
                    return Stats.Defense.CurrentValue;
                case ECharacterStat.Speed:
                    return Stats.Speed.CurrentValue;
                case ECharacterStat.CounterChance:
                    return Stats.CounterChance.CurrentValue;
                case ECharacterStat.CriticalChance:
                    return Stats.CriticalChance.CurrentValue;
                case ECharacterStat.DodgeChance:
                    return Stats.DodgeChance.CurrentValue;
                case ECharacterStat.Lifesteal:
                    return Stats.LifestealPercent.CurrentValue;
                case ECharacterStat.IgnoreDefense:
                    return Stats.IgnoreDefense.CurrentValue;
                case ECharacterStat.IgnoreDodge:
                    return Stats.IgnoreDodge.CurrentValue;
                case ECharacterStat.ActionTimer:
                    return ActionTimer;
                default:
                    throw new ArgumentException(string.Format("[PrankCharacter::GetStatValue] Invalid stat value: {0}", stat));
            }
        }


        /// <summary>
        /// Returns on the first skill whose Available member is true, and returns false for an
        /// empty skill list. It reads Available rather than calling IsAvailable.
        /// </summary>
        public bool HasAvailableSkills()
        {
            for (int i = 0; i < ActiveSkills.Count; i++)
            {
                PrankActiveSkill skill = ActiveSkills[i];
                if (skill.Available)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Checks tags in a fixed priority, so a character tagged both attacker and defender counts
        /// as Attacker.
        /// </summary>
        private ECharacterArchetype GetArchetype()
        {
            if (Tags.HasTag("tag_archetype_attacker"))
            {
                return ECharacterArchetype.Attacker;
            }
            if (Tags.HasTag("tag_archetype_defender"))
            {
                return ECharacterArchetype.Defender;
            }
            if (Tags.HasTag("tag_archetype_support"))
            {
                return ECharacterArchetype.Support;
            }
            return ECharacterArchetype.None;
        }

        /// <summary>
        /// Builds a rich-text debug summary showing current/base values. The 0.##% format shows a
        /// fraction 0.125 as "12.5%". Team1 is labelled PLAYER and every other team CPU.
        /// </summary>
        public override string ToString()
        {
            return string.Format("<color=orange><b><i><{0}></i></b></color>"
                                 + "\n<color=orange><b>Team:</b> {1}"
                                 + "\n<b>Health:</b> {2}/{3}"
                                 + "\n<b>Attack:</b> {4}/{5}"
                                 + "\n<b>Defense:</b> {6}/{7}"
                                 + "\n<b>Speed:</b> {8}/{9}"
                                 + "\n<b>Critical Chance:</b> {10:0.##%}/{11:0.##%}"
                                 + "\n<b>Dodge Chance:</b> {12:0.##%}/{13:0.##%}"
                                 + "\n<b>Counter Chance:</b> {14:0.##%}/{15:0.##%}"
                                 + "\n<b>Lifesteal %:</b> {16:0.##%}/{17:0.##%}"
                                 + "\n{18}</color>",
                Name,
                Team == EPrankTeam.Team1 ? "PLAYER" : "CPU",
                Stats.Health.CurrentValue,
                Stats.Health.BaseValue,
                Stats.Attack.CurrentValue,
                Stats.Attack.BaseValue,
                Stats.Defense.CurrentValue,
                Stats.Defense.BaseValue,
                Stats.Speed.CurrentValue,
                Stats.Speed.BaseValue,
                Stats.CriticalChance.CurrentValue,
                Stats.CriticalChance.BaseValue,
                Stats.DodgeChance.CurrentValue,
                Stats.DodgeChance.BaseValue,
                Stats.CounterChance.CurrentValue,
                Stats.CounterChance.BaseValue,
                Stats.LifestealPercent.CurrentValue,
                Stats.LifestealPercent.BaseValue,
                Tags);
        }
    }
}

/*
 * Represents one combatant: identity, team, cloned stats and tags, active and passive skill lists,
 * an action timer and knockout flags. Characters are built through Create, which runs the private
 * constructor and then SaveSnapshot, so PreviousData holds a copy of the starting state. During
 * play TickActionTimer and ShiftActionTimer move the timer, OnTurnStart steps skill cooldowns and
 * clears it, and later SaveSnapshot calls overwrite the same snapshot object through Copy. The
 * knocked-out setter keeps the flag and the knocked-out tag in step.
 */
using System;
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.NewPrank.Code;
using Branevia.Pepe.Business.Gameplay.NewPrank.Security;
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Model
{
    /// <summary>
    /// The main class representing a character during an Action RPG.
    /// This class defines all values of an active character
    /// Example: Attack, Defense, Speed, etc
    /// It also defines the character team (ally/enemy)
    /// And its skills (active/passive)
    /// </summary>
    public class PrankCharacter
    {
        /// <summary>
        /// Shared by every instance and only incremented in the main constructor, so characters
        /// with the same name still get distinct UniqueIds: name Hero with counter 3 gives Hero3,
        /// and the next Hero gets Hero4.
        /// </summary>
        private static int _uniqueIdIndex;

        private readonly EncryptedData<bool> _isKnockedOutEncrypted = new XorEncryptedData<bool>();
        private readonly EncryptedData<bool> _wasKnockedOutEncrypted = new XorEncryptedData<bool>();
        
        /// <summary>
        /// Creates a new instance of PrankCharacter.
        /// Always use this method to create new instances
        /// Do not use the construtor or the copy constructor.
        /// </summary>
        public static PrankCharacter Create(string gameItemId,
        string gameItemName,
        EPrankTeam team,
        PrankCharacterStats baseStats,
        PrankCharacterTags initialTags,
        IEnumerable<PrankActiveSkill> initialActiveSkills = null,
        IEnumerable<PrankPassiveSkill> initialPassiveSkills = null)
        {
            // Taking the snapshot at once means PreviousData is non-null for every character
            // obtained through Create.
            PrankCharacter newCharacter = new PrankCharacter(gameItemId, gameItemName, team, baseStats, initialTags, initialActiveSkills, initialPassiveSkills);
            newCharacter.SaveSnapshot();
            return newCharacter;
        }

        private PrankCharacter(
            string gameItemId,
            string gameItemName,
            EPrankTeam team,
            PrankCharacterStats baseStats,
            PrankCharacterTags initialTags,
            IEnumerable<PrankActiveSkill> initialActiveSkills = null,
            IEnumerable<PrankPassiveSkill> initialPassiveSkills = null)
        {
            UniqueId = gameItemName + (_uniqueIdIndex++);
            GameItemId = gameItemId;
            Name = gameItemName;
            Team = team;
            // Stats and tags are cloned and the skill sequences copied into new lists, so later
            // changes to the caller's objects or lists do not reach this character; a null skill
            // sequence becomes an empty list.
            Stats = baseStats.Clone();
            Tags = initialTags.Clone();
            ActiveSkills = initialActiveSkills == null ? new List<PrankActiveSkill>() : new List<PrankActiveSkill>(initialActiveSkills);
            PassiveSkills = initialPassiveSkills == null ? new List<PrankPassiveSkill>() : new List<PrankPassiveSkill>(initialPassiveSkills);
        }

        private PrankCharacter(PrankCharacter other)
        {
            UniqueId = other.UniqueId;
            GameItemId = other.GameItemId;
            Name = other.Name;
            Team = other.Team;
            ActionTimer = other.ActionTimer;
            WasKnockedDownOnce = other.WasKnockedDownOnce;
            IsKnockedOut = other.IsKnockedOut;
            ActionTimer = other.ActionTimer;

            // Stats and tags are cloned, but the new lists hold the same skill objects, so a
            // cooldown change on a skill shows in both characters.
            Stats = other.Stats.Clone();
            Tags = other.Tags.Clone();
            ActiveSkills = new List<PrankActiveSkill>(other.ActiveSkills);
            PassiveSkills = new List<PrankPassiveSkill>(other.PassiveSkills);
        }

        /// <summary>
        /// Empty holder used only by SaveSnapshot; its identity fields stay null until Copy fills
        /// them.
        /// </summary>
        private PrankCharacter()
        {
            Stats = new PrankCharacterStats();
            Tags = new PrankCharacterTags();
            ActiveSkills = new List<PrankActiveSkill>();
            PassiveSkills = new List<PrankPassiveSkill>();
        }
        
        public string GameItemId { get; private set; }
        public string UniqueId { get; private set; }
        public string Name { get; private set; }
        public EPrankTeam Team { get; private set; }
        public float ActionTimer { get; private set; }

        public PrankCharacterStats Stats { get; private set; }
        public PrankCharacterTags Tags { get; private set; }
        public PrankCharacter PreviousData { get; private set; }

        public List<PrankActiveSkill> ActiveSkills { get; private set; }
        public List<PrankPassiveSkill> PassiveSkills { get; private set; }

        public bool IsKnockedOut
        {
            get => _isKnockedOutEncrypted.Get();
            set
            {
                // An unchanged assignment returns early, so the knocked-out tag is added once per
                // transition and a repeated false does not purge it again.
                if (_isKnockedOutEncrypted.Get() == value)
                    return;
                _isKnockedOutEncrypted.Set(value);
                if (value)
                {
                    // Latches: this setter only ever sets it true, and the copy routines only take
                    // the source's value.
                    WasKnockedDownOnce = true;
                    Tags.AddTag(TagManager.GetKnockedOutTag());
                }
                else
                {
                    Tags.PurgeTag(TagManager.GetKnockedOutTag());
                }
            }
        }

        public bool WasKnockedDownOnce
        {
            get => _wasKnockedOutEncrypted.Get();
            private set => _wasKnockedOutEncrypted.Set(value);
        }
        
        /// <summary>
        /// Overwrites this instance in place from other and reuses its Stats, Tags and list
        /// objects, so SaveSnapshot can refresh one snapshot without building a new character.
        /// PreviousData is not copied, so a snapshot never holds a snapshot of its own.
        /// </summary>
        private void Copy(PrankCharacter other)
        {
            UniqueId = other.UniqueId;
            GameItemId = other.GameItemId;
            Name = other.Name;
            Team = other.Team;
            ActionTimer = other.ActionTimer;
            WasKnockedDownOnce = other.WasKnockedDownOnce;
            // Goes through the setter, so this snapshot's Tags may gain or lose the knocked-out
            // tag here before Tags.Copy runs below.
            IsKnockedOut = other.IsKnockedOut;
            
            Stats.Copy(other.Stats);
            Tags.Copy(other.Tags);
            // The lists are refilled with the same skill objects as other, not copies of them.
            ActiveSkills.Clear();
            ActiveSkills.AddRange(other.ActiveSkills);
            PassiveSkills.Clear();
            PassiveSkills.AddRange(other.PassiveSkills);
        }

        public void TickActionTimer(float speedMultiplier)
        {
            // Adds the current Speed scaled by the caller's multiplier on each call, with no cap
            // here.
            ActionTimer += Stats.Speed.CurrentValue * speedMultiplier;
        }

        /// <returns>Clamped delta between 0 and maxActionTimer.</returns>
        public float ShiftActionTimer(float amount, float maxActionTimer)
        {
            var oldTimerValue = ActionTimer;
            float newTimerValue;
            // The shift is amount times maxActionTimer. Shifting down first caps an overfull
            // timer: timer 130, max 100, amount -0.25 gives 100 - 25 = 75. Shifting up is
            // uncapped: timer 90, amount 0.5 stores 140.
            if (amount < 0)
            {
                // If action timer is already over maxActionTimer, curb action timer value
                // before shifting it down.
                newTimerValue = Mathf.Max(0, Mathf.Min(ActionTimer, maxActionTimer) + maxActionTimer * amount);
            }
            else
            {
                // Otherwise, simply shift it up.
                newTimerValue = Mathf.Max(0, ActionTimer + maxActionTimer * amount);
            }

            ActionTimer = newTimerValue;

            // The change is measured inside [0, maxActionTimer]: from 130 to 75 it is 75 - 100 =
            // -25, and from 90 to 140 it is 100 - 90 = 10.
            return Mathf.Clamp(newTimerValue, 0, maxActionTimer) - Mathf.Clamp(oldTimerValue, 0, maxActionTimer);
        }

        public void OnTurnStart()
        {
            // Reduce skill cooldowns.
            foreach (var skill in ActiveSkills)
            {
                // Each active skill loses one cooldown step when its owner starts a turn.
                skill.ReduceCooldown(1);
            }

            // Reset Action Bar.
            ActionTimer = 0;
        }

        public void OnTurnEnd()
        {
        }

        public void SaveSnapshot()
        {
            // The snapshot object is created once and overwritten on later calls, so any reference
            // to PreviousData sees each new snapshot.
            if (PreviousData == null)
            {
                PreviousData = new PrankCharacter();
            }
            PreviousData.Copy(this);
        }

        /// <summary>
        /// Returns the stat object itself so callers can add or remove multipliers and modifiers.
        /// Health requests throw, and ActionTimer has no case here, so it reaches the default
        /// branch and throws as invalid.
        /// </summary>
        public BasicCharacterStat GetStat(ECharacterStat stat)
        {
            switch (stat)
            {
                case ECharacterStat.Attack:
                    return Stats.Attack;
                case ECharacterStat.Defense:
                    return Stats.Defense;
                case ECharacterStat.Critical:
                    return Stats.CriticalChance;
                case ECharacterStat.ActionTimerSpeed:
                    return Stats.Speed;
                case ECharacterStat.DodgeChance:
                    return Stats.DodgeChance;
                case ECharacterStat.Lifesteal:
                    return Stats.LifestealPercent;
                case ECharacterStat.CounterChance:
                    return Stats.CounterChance;
                case ECharacterStat.MaxHealth:
                case ECharacterStat.CurrentHealth:
                    throw new ArgumentException("[PrankCharacter::GetStat] Health not supported yet.");
                default:
                    throw new ArgumentException($"[PrankCharacter::GetStat] Invalid stat value: {stat}");
            }
        }

        /// <summary>
        /// Value-only counterpart of GetStat that also covers health from Stats.Health and
        /// ActionTimer, which is read from this character rather than Stats.
        /// </summary>
        public float GetStatValue(ECharacterStat stat)
        {
            switch (stat)
            {
                case ECharacterStat.Attack:
                    return Stats.Attack.CurrentValue;
                case ECharacterStat.Defense:
                    return Stats.Defense.CurrentValue;
                case ECharacterStat.MaxHealth:
                    return Stats.Health.BaseValue;
                case ECharacterStat.CurrentHealth:
                    return Stats.Health.CurrentValue;
                case ECharacterStat.Critical:
                    return Stats.CriticalChance.CurrentValue;
                case ECharacterStat.ActionTimer:
                    return ActionTimer;
                case ECharacterStat.ActionTimerSpeed:
                    return Stats.Speed.CurrentValue;
                case ECharacterStat.DodgeChance:
                    return Stats.DodgeChance.CurrentValue;
                case ECharacterStat.Lifesteal:
                    return Stats.LifestealPercent.CurrentValue;
                case ECharacterStat.CounterChance:
                    return Stats.CounterChance.CurrentValue;
                default:
                    throw new ArgumentException($"[PrankCharacter::GetStatValue] Invalid stat value: {stat}");
            }
        }

        public bool HasAvailableSkills()
        {
            // False on an empty skill list; otherwise true when any active skill reports
            // Available.
            return ActiveSkills.Exists(item => item.Available);
        }

        public override string ToString()
        {
            // Uses Unity rich-text tags; the 0.##% format multiplies by 100, so a chance of 0.125
            // prints as 12.5%.
            return $"<b><i><Character></i></b>\n" +
                   $"<b>Name:</b> {Name}\n" +
                   $"<b>Health:</b> {Stats.Health.CurrentValue}/{Stats.Health.BaseValue}\n" +
                   $"<b>Attack:</b> {Stats.Attack.CurrentValue}/{Stats.Attack.BaseValue}\n" +
                   $"<b>Defense:</b> {Stats.Defense.CurrentValue}/{Stats.Defense.BaseValue}\n" +
                   $"<b>Speed:</b> {Stats.Speed.CurrentValue}/{Stats.Speed.BaseValue}\n" +
                   $"<b>Critical Chance:</b> {Stats.CriticalChance.CurrentValue:0.##%}/{Stats.CriticalChance.BaseValue:0.##%}\n" +
                   $"<b>Dodge Chance:</b> {Stats.DodgeChance.CurrentValue:0.##%}/{Stats.DodgeChance.BaseValue:0.##%}\n" +
                   $"<b>Counter Chance:</b> {Stats.CounterChance.CurrentValue:0.##%}/{Stats.CounterChance.BaseValue:0.##%}\n" +
                   $"<b>Lifesteal %:</b> {Stats.LifestealPercent.CurrentValue:0.##%}/{Stats.LifestealPercent.BaseValue:0.##%}";
        }
    }
}

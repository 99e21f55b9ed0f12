/*
 * Answers the battle's rule questions for one PrankModel: whether the fight is over, who may act,
 * whom a character may target, and whether crits, counters, dodges and resistances succeed. Every
 * chance roll in this class draws from one Xorshift32 generator seeded from the model, so results
 * repeat for the same seed and call order. The chance checks share one pattern: sure and deny tags
 * override the stat, and when both are present sure wins only if its age is strictly greater. A
 * chance of 1 or more succeeds whatever the draw. Targeting keeps state between calls in a shared
 * result list, a previous-target list and stacks that Save/Restore and Push/Pop calls manage in
 * pairs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Branevia.Pepe.Battle.Common;
using Branevia.Pepe.Battle.Common.Rng;
using Branevia.Pepe.Battle.Model;
using Branevia.Pepe.Battle.Skills;
using Branevia.Pepe.Battle.Skills.Effect;
using Branevia.Pepe.Battle.Skills.Effect.Model;
using Branevia.Pepe.Battle.Skills.Effect.Outcome;
using Branevia.Pepe.Battle.Skills.Enumeration;

namespace Branevia.Pepe.Battle.Flow.Validator
{
    /// <summary>
    /// Pairs a character that will strike back with the skill it uses and the character it hits.
    /// GetCounterSkills builds these.
    /// </summary>
    public struct CounterSkillData
    {
        /// <summary>
        /// Calling this() first zero-initialises the struct, which older C# versions require before
        /// a struct constructor may call the auto-property setters below.
        /// </summary>
        public CounterSkillData(ISkill skill, PrankCharacter owner, PrankCharacter target) : this()
        {
            Skill = skill;
            Owner = owner;
            Target = target;
        }

        public PrankCharacter Owner { get; private set; }
        public PrankCharacter Target { get; private set; }
        public ISkill Skill { get; private set; }
    }

    public class PrankValidator : IPrankFlowValidator, IPrankActionValidator, IPrankTargetValidator,
        IPrankCriticalValidator, IPrankCounterValidator, IPrankDodgeValidator, IPrankResistanceValidator,
        IPrankIntervalValidator, IPrankRandomNumberGenerator
    {
        private readonly PrankModel _prankModel;
        private readonly IRngProvider _rngProvider;
        // To support the use of previousTarget in skill  
        private readonly List<PrankCharacter> _previousCharacterList;
        // To avoid memory allocation while still being able to keep a previous character list
        private readonly List<PrankCharacter> _cachedCharacterList;
        /// <summary>
        /// Draws random targets. It is built once over every character, and each draw is filtered
        /// by a predicate instead of building a new bag per team.
        /// </summary>
        private readonly ShuffleBag<PrankCharacter> _shuffleBagCharacterList;
        /// <summary>
        /// Stacks of conditional target sets, always pushed in X/Z pairs by PushConditionalTargets.
        /// GetTargets reads only the top of each.
        /// </summary>
        private readonly Stack<IEnumerable<PrankCharacter>> _conditionalTargetXStack;
        private readonly Stack<IEnumerable<PrankCharacter>> _conditionalTargetZStack;
        private readonly Stack<List<PrankCharacter>> _previousTargetStack;
        /// <summary>
        /// The most recently popped X and Z sets, used once the matching stack is empty. Both start
        /// as all characters, so before any push the conditional targets are everyone.
        /// </summary>
        private IEnumerable<PrankCharacter> _lastPoppedXFromStack;
        private IEnumerable<PrankCharacter> _lastPoppedZFromStack;

        public PrankValidator(PrankModel prankModel)
        {
            _prankModel = prankModel;
            // Seeding from the model makes every roll below reproducible for a given seed, as long
            // as the calls come in the same order.
            _rngProvider = new Xorshift32Random(prankModel.Seed);
            _previousCharacterList = new List<PrankCharacter>();
            _cachedCharacterList = new List<PrankCharacter>();
            _shuffleBagCharacterList = new ShuffleBag<PrankCharacter>(prankModel.AllCharacters);
            _conditionalTargetXStack = new Stack<IEnumerable<PrankCharacter>>();
            _conditionalTargetZStack = new Stack<IEnumerable<PrankCharacter>>();
            _previousTargetStack = new Stack<List<PrankCharacter>>();
            _lastPoppedXFromStack = prankModel.AllCharacters;
            _lastPoppedZFromStack = prankModel.AllCharacters;
        }

        #region IPrankFlowValidator Implementation

        /// <summary>
        /// Enumerable.All is true for an empty sequence, so a team with no members counts as
        /// defeated.
        /// </summary>
        public bool IsBattleOver => _prankModel.Team1.All(x => x.IsKnockedOut) || _prankModel.Team2.All(x => x.IsKnockedOut);

        #endregion

        #region IPrankActionValidator Implementation

        public bool IsValidAttacker(PrankCharacter character)
        {
            if (character.IsKnockedOut)
            {
                return false;
            }

            using (var stunTags = PooledList<string>.Get())
            {
                TagManager.GetStatusEffectTags(EStatusEffectType.Stun, stunTags);
                for (var i = 0; i < stunTags.Count; ++i)
                {
                    if (!character.Tags.HasTag(stunTags[i]))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Stun tags are not checked here, so a stunned character that is still up keeps its
        /// passive skills.
        /// </summary>
        public bool CanUsePassiveSkills(PrankCharacter character) => !character.IsKnockedOut;

        #endregion

        #region IPrankTargetValidator Implementation

        /// <summary>
        /// Fills the caller's three lists without clearing them, after dropping knocked-out
        /// opponents. If any opponent has status_taunt, only the taunters become valid, and hidden
        /// non-taunters are listed as stealthed. Otherwise hidden opponents go to stealthTargets
        /// and the rest become valid; if every opponent is hidden, the hidden ones are valid as
        /// well. Example: opponents A (hidden) and B give valid [B] and stealth [A]; with only A
        /// left, the result is valid [A] and stealth [A].
        /// </summary>
        public void GetTargetsFor(PrankCharacter attacker, IList<PrankCharacter> validTargets, IList<PrankCharacter> tauntTargets, IList<PrankCharacter> stealthTargets)
        {
            var opposingTeam = PooledList<PrankCharacter>.Get();
            opposingTeam.AddRange(_prankModel.GetOpposingTeam(attacker.Team).Where(x => !x.IsKnockedOut));

            var taunters = PooledList<PrankCharacter>.Get();
            taunters.AddRange(opposingTeam.Where(target => target.Tags.HasTag("status_taunt")));

            if (taunters.Count > 0)
            {
                for (var i = 0; i < taunters.Count; ++i)
                {
                    validTargets.Add(taunters[i]);
                    tauntTargets.Add(taunters[i]);
                }
                
                // Handle stealthed characters
                var stealthedTargets = PooledList<PrankCharacter>.Get();
                // By this point validTargets holds the taunters, so a hidden taunter appears only
                // as valid and taunt, never as stealthed.
                stealthedTargets.AddRange(opposingTeam.Except(validTargets)
                    .Where(target => target.Tags.HasTag("status_hidden")));
                for (var i = 0; i < stealthedTargets.Count; ++i)
                {
                    stealthTargets.Add(stealthedTargets[i]);
                }
                
                stealthedTargets.Dispose();
            }
            else
            {
                // Handle stealthed characters
                var stealthedTargets = PooledList<PrankCharacter>.Get();
                stealthedTargets.AddRange(opposingTeam.Except(validTargets)
                    .Where(target => target.Tags.HasTag("status_hidden")));
                for (var i = 0; i < stealthedTargets.Count; ++i)
                {
                    stealthTargets.Add(stealthedTargets[i]);
                }

                var remainingTargets = PooledList<PrankCharacter>.Get();
                remainingTargets.AddRange(opposingTeam.Except(stealthedTargets));
                var targets = remainingTargets.Count > 0 ? remainingTargets : stealthedTargets;

                for (var i = 0; i < targets.Count; ++i)
                {
                    validTargets.Add(targets[i]);
                }

                remainingTargets.Dispose();
                stealthedTargets.Dispose();
            }

            taunters.Dispose();
            opposingTeam.Dispose();
        }

        /// <summary>
        /// Resolves a target type into the shared _cachedCharacterList and returns that same list.
        /// A later call therefore clears and refills what an earlier caller still holds, so copy
        /// the result before calling again. Only the random types skip knocked-out characters; the
        /// team and all-character types include them. Every call, PreviousTarget included,
        /// overwrites _previousCharacterList with the result.
        /// </summary>
        public IEnumerable<PrankCharacter> GetTargets(ETargetType targetType, PrankCharacter self)
        {
            _cachedCharacterList.Clear();
            switch (targetType)
            {
                case ETargetType.SelectedTarget:
                    _cachedCharacterList.Add(_prankModel.SelectedTarget);
                    break;
                case ETargetType.TurnOwner:
                    _cachedCharacterList.Add(_prankModel.TurnOwner);
                    break;
                case ETargetType.Self:
                    _cachedCharacterList.Add(self);
                    break;
                case ETargetType.AllTeamMembers:
                case ETargetType.AnyTeamMember:
                case ETargetType.EachTeamMember:
                    _cachedCharacterList.AddRange(_prankModel.GetTeam(self.Team));
                    break;
                case ETargetType.AllAllies:
                case ETargetType.AnyAlly:
                case ETargetType.EachAlly:
                    _cachedCharacterList.AddRange(_prankModel.GetTeam(self.Team));
                    // Removes self, leaving the rest of the team.
                    _cachedCharacterList.Remove(self);
                    break;
                case ETargetType.AllEnemies:
                case ETargetType.AnyEnemy:
                case ETargetType.EachEnemy:
                    _cachedCharacterList.AddRange(_prankModel.GetOpposingTeam(self.Team));
                    break;
                case ETargetType.AllCharacters:
                case ETargetType.AnyCharacter:
                case ETargetType.EachCharacter:
                    _cachedCharacterList.AddRange(_prankModel.AllCharacters);
                    break;
                case ETargetType.RandomTeamMember:
                case ETargetType.RandomAlly:
                case ETargetType.RandomEnemy:
                case ETargetType.RandomCharacter:
                    // Candidates are narrowed to living characters. The shuffle bag is then asked
                    // for its next character that passes the membership test, with this validator
                    // passed in as well. If null comes back, the result stays empty.
                    var aliveTargetList = GetInitialRandomTargets(targetType, self).Where(x => !x.IsKnockedOut).ToList();
                    var selectedTarget = _shuffleBagCharacterList.Next(this, x => aliveTargetList.Contains(x));
                    if (selectedTarget != null)
                    {
                        _cachedCharacterList.Add(selectedTarget);
                    }
                    break;
                case ETargetType.PreviousTarget:
                    // The list is copied into the cache first, so rewriting _previousCharacterList
                    // below yields the same set again.
                    _cachedCharacterList.AddRange(_previousCharacterList);
                    break;
                case ETargetType.ConditionalTargetX:
                    // An empty stack falls back to the last popped set, so the most recent
                    // conditional targets stay available after they are popped.
                    _cachedCharacterList.AddRange(_conditionalTargetXStack.Count > 0 ? _conditionalTargetXStack.Peek() : _lastPoppedXFromStack);
                    break;
                case ETargetType.ConditionalTargetZ:
                    _cachedCharacterList.AddRange(_conditionalTargetZStack.Count > 0 ? _conditionalTargetZStack.Peek() : _lastPoppedZFromStack);
                    break;
            }

            _previousCharacterList.Clear();
            _previousCharacterList.AddRange(_cachedCharacterList);
            return _cachedCharacterList;
        }

        /// <summary>
        /// Builds the candidate pools for the random types. RandomAlly and RandomCharacter leave
        /// out self, while RandomTeamMember and RandomEnemy keep the whole team. Any other type
        /// gives no candidates.
        /// </summary>
        private IEnumerable<PrankCharacter> GetInitialRandomTargets(ETargetType targetType, PrankCharacter self)
        {
            switch (targetType)
            {
                case ETargetType.RandomTeamMember:
                    return _prankModel.GetTeam(self.Team);
                case ETargetType.RandomAlly:
                    return _prankModel.GetTeam(self.Team).Where(x => x != self);
                case ETargetType.RandomEnemy:
                    return _prankModel.GetOpposingTeam(self.Team);
                case ETargetType.RandomCharacter:
                    return _prankModel.AllCharacters.Where(x => x != self);
                default:
                    return Enumerable.Empty<PrankCharacter>();
            }
        }

        /// <summary>
        /// Pushes a copy of the current previous targets and empties the live list, so
        /// PreviousTarget finds nothing until GetTargets runs again. RestorePreviousTargetList
        /// brings the copy back.
        /// </summary>
        public void SavePreviousTargetList()
        {
            _previousTargetStack.Push(new List<PrankCharacter>(_previousCharacterList));
            _previousCharacterList.Clear();
        }

        public void RestorePreviousTargetList()
        {
            // With nothing saved, the current list is left as it is.
            if (_previousTargetStack.Count <= 0)
            {
                return;
            }

            var lastList = _previousTargetStack.Pop();
            _previousCharacterList.Clear();
            _previousCharacterList.AddRange(lastList);
        }

        /// <summary>
        /// The sequences are stored as given and enumerated only when GetTargets reads them, so a
        /// lazy query reflects the characters' state at that moment.
        /// </summary>
        public void PushConditionalTargets(IEnumerable<PrankCharacter> xTargets, IEnumerable<PrankCharacter> zTargets)
        {
            _conditionalTargetXStack.Push(xTargets);
            _conditionalTargetZStack.Push(zTargets);
        }

        /// <summary>
        /// Each stack is checked on its own. Pushes always pair them, so their counts match unless
        /// something else changes them.
        /// </summary>
        public void PopConditionalTargets()
        {
            if(_conditionalTargetXStack.Count > 0)
            {
                _lastPoppedXFromStack = _conditionalTargetXStack.Pop();
            }
            if(_conditionalTargetZStack.Count > 0)
            {
                _lastPoppedZFromStack = _conditionalTargetZStack.Pop();
            }
        }
        
        public void ResetRandomTargets() => _shuffleBagCharacterList.ResetCursor();
        
        #endregion

        #region IPrankCriticalValidator Implementation

        /// <summary>
        /// The crit chance comes from the stat unless sure/deny tags override it. No number is
        /// drawn when the effect cannot crit. Otherwise one is drawn on every call, even for a
        /// chance of 0 or 1, which keeps the seeded sequence in step.
        /// </summary>
        public bool IsCritical(DamageEffect effect, PrankCharacter perpetrator, PrankCharacter target)
        {
            // If effect cannot be critical, return immediately
            if (!effect.CanDealCriticalDamage)
            {
                return false;
            }
            
            var critChance = perpetrator.Stats.CriticalChance.CurrentValue;
            var hasSureCrit = perpetrator.Tags.HasTag("status_sure_critical");
            var hasDenyCrit = perpetrator.Tags.HasTag("status_deny_critical");
            
            // If both status effect applied, the latest will be applied
            if (hasSureCrit && hasDenyCrit)
            {
                var sureCritAge = perpetrator.Tags.GetTagAge("status_sure_critical");
                var denyCritAge = perpetrator.Tags.GetTagAge("status_deny_critical");

                // Example: ages 3 and 1 give 1.0, and equal ages give 0.0.
                critChance = sureCritAge > denyCritAge ? 1.0f : 0.0f;
            }
            else if (hasSureCrit)
            {
                critChance = 1.0f;
            }
            else if (hasDenyCrit)
            {
                critChance = 0.0f;
            }
            
            var randomValue = GetRandomFloat();
            // Example: a chance of 0.25 succeeds only for draws below 0.25.
            return critChance >= 1.0f || randomValue < critChance;
        }

        #endregion

        #region IPrankCounterValidator Implementation

        /// <summary>
        /// Only damage outcomes can provoke a counter.
        /// </summary>
        private static bool CanBeCountered(BaseEffectOutcome outcome) => outcome is DamageOutcome;

        /// <summary>
        /// Applies the same override rules as IsCritical to the counter stat and tags. A
        /// knocked-out character returns before any number is drawn.
        /// </summary>
        private bool ShouldCounterattack(PrankCharacter character)
        {
            // If character is out, it cannot counteract
            if (character.IsKnockedOut)
            {
                return false;
            }

            var counterChance = character.Stats.CounterChance.CurrentValue;
            var hasSureCounter = character.Tags.HasTag("status_sure_counter");
            var hasDenyCounter = character.Tags.HasTag("status_deny_counter");
            
            // If both status effect applied, the latest will be applied
            if (hasSureCounter && hasDenyCounter)
            {
                var sureCounterAge = character.Tags.GetTagAge("status_sure_counter");
                var denyCounterAge = character.Tags.GetTagAge("status_deny_counter");

                counterChance = sureCounterAge > denyCounterAge ? 1.0f : 0.0f;
            }
            else if (hasSureCounter)
            {
                counterChance = 1.0f;
            }
            else if (hasDenyCounter)
            {
                counterChance = 0.0f;
            }
            
            var randomValue = GetRandomFloat();
            
            var isCounterPossible = counterChance >= 1.0f || randomValue < counterChance;
            return isCounterPossible;
        }

        /// <summary>
        /// Reverses each outcome: its target becomes the character striking back and its
        /// perpetrator the one hit in return. An outcome qualifies when it is damage, its target
        /// passes IsValidAttacker and its perpetrator is still up. Only one counter is kept per
        /// owner/target pair, so two hits from A on B give at most one counter from B on A. The
        /// counter always uses the first of that character's active skills.
        /// </summary>
        public List<CounterSkillData> GetCounterSkills(IList<BaseEffectOutcome> outcomes)
        {
            var counterSkillDataList = new List<CounterSkillData>();
            
            for (var i = 0; i < outcomes.Count; ++i)
            {
                var outcome = outcomes[i];
            
                var counterattacker = outcome.Target;
                var defender = outcome.Perpetrator;
            
                // Short-circuiting means IsValidAttacker runs only for damage outcomes.
                if (!CanBeCountered(outcome) || !IsValidAttacker(counterattacker) || defender.IsKnockedOut)
                {
                    continue;
                }
            
                var shouldCounterAttack = ShouldCounterattack(counterattacker);
                // The roll happens before the duplicate check, so a repeated pair still uses up a
                // random number.
                if (shouldCounterAttack && !counterSkillDataList.Exists(c => c.Owner == counterattacker && c.Target == defender))
                {
                    counterSkillDataList.Add(new CounterSkillData(counterattacker.ActiveSkills[0], counterattacker, defender));
                }
            }

            return counterSkillDataList;
        }

        #endregion

        #region  IPrankDodgeValidator Implementation

        /// <summary>
        /// The target's dodge stat, with the same sure/deny overrides as IsCritical, is scaled by
        /// the perpetrator's IgnoreDodge. Example: dodge 0.4 with IgnoreDodge 0.25 gives 0.3. A
        /// sure dodge against IgnoreDodge 0.5 becomes 0.5, so it is no longer certain.
        /// </summary>
        public bool WasDodged(BaseEffect effect, PrankCharacter perpetrator, PrankCharacter target)
        {
            var dodgeChance = target.Stats.DodgeChance.CurrentValue;
            var hasSureDodge = target.Tags.HasTag("status_sure_dodge");
            var hasDenyDodge = target.Tags.HasTag("status_deny_dodge");
            
            // If both status effect applied, the latest will be applied
            if (hasSureDodge && hasDenyDodge)
            {
                var sureDodgeAge = target.Tags.GetTagAge("status_sure_dodge");
                var denyDodgeAge = target.Tags.GetTagAge("status_deny_dodge");

                dodgeChance = sureDodgeAge > denyDodgeAge ? 1.0f : 0.0f;
            }
            else if (hasSureDodge)
            {
                dodgeChance = 1.0f;
            }
            else if (hasDenyDodge)
            {
                dodgeChance = 0.0f;
            }
            
            // A number is drawn on every call, before the final chance is worked out.
            var randomValue = GetRandomFloat();
            
            // formula: (1 - ignoreDodgePercentage) * target.Stats.DodgeChance;
            float finalDodgeValue = (1 - perpetrator.Stats.IgnoreDodge.CurrentValue) * dodgeChance;
            
            var hasDodged = finalDodgeValue >= 1.0f || randomValue < finalDodgeValue;
            return hasDodged;
        }

        #endregion

        #region IPrankResistanceValidator Implementation

        /// <summary>
        /// Resistance is looked up by status effect type. A value of 1 or more always resists;
        /// otherwise the draw must fall below it, so 0.2 resists only on draws under 0.2. The draw
        /// comes first, so each call uses up one number.
        /// </summary>
        public bool HasResisted(PrankCharacter character, EStatusEffectType statusEffectType)
        {
            var randomRatio = GetRandomFloat();
            var resistance = character.Resistances[statusEffectType].CurrentValue;
            var hasResisted = resistance >= 1.0f || randomRatio < resistance;
            return hasResisted;
        }

        /// <summary>
        /// Follows the same rule, but looks resistance up by resistance category instead of status
        /// effect type.
        /// </summary>
        public bool HasResisted(PrankCharacter character, EPrankEffectResist resistanceType)
        {
            var randomRatio = GetRandomFloat();
            var resistance = character.Resistances[resistanceType].CurrentValue;
            var hasResisted = resistance >= 1.0f || randomRatio < resistance;
            return hasResisted;
        }

        #endregion

        #region IPrankIntervalValidator Implementation

        /// <summary>
        /// The upper bound is raised by one before sampling, so the interval 2..5 is passed on as
        /// 2..6, with GetRandomInt as the source.
        /// </summary>
        public int GetRandomValueInInterval(Interval<int> interval)
        {
            var range = new Interval<int>(interval.LowerBound, interval.UpperBound + 1);
            
            return range.GetValueInInterval(GetRandomInt);
        }

        /// <summary>
        /// The float interval is passed on unchanged, with GetRandomFloat as the source.
        /// </summary>
        public float GetRandomValueInInterval(Interval<float> interval)
        {
            return interval.GetValueInInterval(GetRandomFloat);
        }
        
        #endregion

        #region IPrankRandomNumberGenerator Implementation

        public float GetRandomFloat() => GetRandomFloat(0.0f, 1.0f);
        public float GetRandomFloat(float maxValueInclusive) => GetRandomFloat(0.0f, maxValueInclusive);
        /// <summary>
        /// Scales NextDouble into the range. Example: min 2, max 4 and a draw of 0.25 give 2 + 0.25
        /// * 2 = 2.5.
        /// </summary>
        public float GetRandomFloat(float minValue, float maxValueInclusive)
        {
            return (float)(_rngProvider.NextDouble() * (maxValueInclusive - minValue) + minValue);
        }
        
        /// <summary>
        /// Integer draws go straight to the Xorshift provider and share its sequence with the float
        /// rolls above.
        /// </summary>
        public int GetRandomInt() => _rngProvider.Next();
        public int GetRandomInt(int maxValueExclusive) => _rngProvider.Next(maxValueExclusive);
        public int GetRandomInt(int minValue, int maxValueExclusive) => _rngProvider.Next(minValue, maxValueExclusive);

        #endregion
    }
}

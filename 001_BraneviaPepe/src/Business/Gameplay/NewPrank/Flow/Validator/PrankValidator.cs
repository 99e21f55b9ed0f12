/*
 * Answers the battle flow's questions about who may act and whom, all from one shared PrankModel:
 * whether the battle is over, whether a character may attack or use passives, which enemies are
 * legal picks, and which characters a skill's target type resolves to. Random picks come from a
 * shuffle bag built from all characters. Two parallel stacks hold the conditional X and Z target
 * sets, which PushConditionalTargets and PopConditionalTargets bracket. Critical and counter rolls
 * draw Random.value against the character's current stat, and a sure-critical tag skips the
 * critical roll.
 */
using System.Collections.Generic;
using System.Linq;
using Branevia.Pepe.Business.Gameplay.NewPrank.Model;
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills;
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect;
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect.Model;
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect.Outcome;
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills.StatusEffect;
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills.StatusEffect.Impl;
using Branevia.Pepe.Common.Scripts;
using UnityEngine;
namespace Branevia.Pepe.Business.Gameplay.NewPrank.Flow.Validator
{
    public class PrankValidator : IPrankFlowValidator, IPrankActionValidator, IPrankTargetValidator, IPrankCriticalValidator,
        IPrankCounterValidator
    {
        private readonly PrankModel _prankModel;
        /// <summary>
        /// Reused result buffer for GetTargets. Each call clears it, so a returned sequence changes
        /// on the next call and must be copied if it is kept.
        /// </summary>
        private readonly List<PrankCharacter> _cachedCharacterList;
        private readonly ShuffleBag<PrankCharacter> _shuffleBagCharacterList;
        private readonly Stack<IEnumerable<PrankCharacter>> _conditionalTargetXStack;
        private readonly Stack<IEnumerable<PrankCharacter>> _conditionalTargetZStack;
        /// <summary>
        /// Holds the set popped last from each stack, so conditional targets still resolve after
        /// the stack empties. Before any pop, both default to all characters.
        /// </summary>
        private IEnumerable<PrankCharacter> _lastPoppedXFromStack;
        private IEnumerable<PrankCharacter> _lastPoppedZFromStack;
        /// <summary>
        /// Tag lists are fetched once in the constructor, so target and critical checks don't query
        /// TagManager on each call.
        /// </summary>
        private readonly IList<string> _cachedTauntTags;
        private readonly IList<string> _cachedHiddenTags;
        private readonly IList<string> _cachedSureCriticalTags;
        public PrankValidator(PrankModel prankModel)
        {
            _prankModel = prankModel;
            _cachedCharacterList = new List<PrankCharacter>();
            _shuffleBagCharacterList = new ShuffleBag<PrankCharacter>(prankModel.AllCharacters);
            _conditionalTargetXStack = new Stack<IEnumerable<PrankCharacter>>();
            _conditionalTargetZStack = new Stack<IEnumerable<PrankCharacter>>();
            _lastPoppedXFromStack = prankModel.AllCharacters;
            _lastPoppedZFromStack = prankModel.AllCharacters;
            _cachedTauntTags = new List<string>(TagManager.GetStatusEffectTags(EStatusEffectType.Taunt));
            _cachedHiddenTags = new List<string>(TagManager.GetStatusEffectTags(EStatusEffectType.Hidden));
            _cachedSureCriticalTags = new List<string>(TagManager.GetStatusEffectTags(EStatusEffectType.SureCritical));
        }
        public bool IsBattleOver
        {
            get
            {
                // The battle ends when either team has every member knocked out. Enumerable.All
                // returns true on an empty sequence, so an empty team counts as defeated.
                return _prankModel.Team1.All(x => x.IsKnockedOut) ||
                       _prankModel.Team2.All(x => x.IsKnockedOut);
            }
        }
        public bool IsValidAttacker(PrankCharacter character)
        {
            // A knocked out character can't attack, whatever tags it carries.
            if (character.IsKnockedOut) return false;
            var stunTags = TagManager.GetStatusEffectTags(EStatusEffectType.Stun);
            foreach (var tag in stunTags)
            {
                if (!character.Tags.HasTag(tag))
                {
                    return true;
                }
            }

            return false;
        }
        public bool CanUsePassiveSkills(PrankCharacter character)
        {
            return !character.IsKnockedOut;
        }
        /// <summary>
        /// Considers alive enemies only. If any enemy is taunting, the choice narrows to the
        /// taunters alone. Otherwise hidden enemies are removed, unless all of them are hidden, in
        /// which case all stay pickable. Example: three alive enemies, one hidden and none
        /// taunting, gives two targets; three hidden gives all three.
        /// </summary>
        public IEnumerable<PrankCharacter> GetValidTargetsFor(PrankCharacter attacker)
        {
            var allTargets =
                _prankModel.GetOpposingTeam(attacker.Team).AsEnumerable()
                    .Where(x => !x.IsKnockedOut)
                    .ToList();
            var tauntTargets = allTargets.Where(target => target.Tags.HasTag(_cachedTauntTags)).ToList();
            if (tauntTargets.Count > 0)
            {
                return tauntTargets;
            }
            var hiddenTargets = allTargets.Where(target => target.Tags.HasTag(_cachedHiddenTags)).ToList();
            return hiddenTargets.Count == allTargets.Count ? allTargets : allTargets.Except(hiddenTargets);
        }
        /// <summary>
        /// Resolves a target type to characters relative to self. The All, Any and Each variants of
        /// one side yield the same list here, and knocked out characters are kept except for the
        /// random types. An unhandled type gives an empty list.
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
                case ETargetType.AllAllies:
                case ETargetType.AnyAlly:
                case ETargetType.EachAlly:
                    _cachedCharacterList.AddRange(_prankModel.GetTeam(self.Team));
                    _cachedCharacterList.Remove(self); // You can't target yourself!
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
                case ETargetType.RandomAlly:
                case ETargetType.RandomEnemy:
                case ETargetType.RandomCharacter:
                    // Only alive candidates are kept; for ally and character picks, self was
                    // already excluded by GetInitialRandomTargets.
                    var aliveTargetList = GetInitialRandomTargets(targetType, self).Where(x => !x.IsKnockedOut).ToList();
                    // The bag is asked for its next character that is in the alive list. When none
                    // matches, null comes back and the result stays empty.
                    var target = _shuffleBagCharacterList.Next(x => aliveTargetList.Contains(x), false);
                    if (target != null)
                    {
                        _cachedCharacterList.Add(target);
                    }
                    break;
                case ETargetType.ConditionalTargetX:
                    // Uses the innermost pushed set if there is one, else the set popped last,
                    // else all characters.
                    _cachedCharacterList.AddRange(_conditionalTargetXStack.Count > 0
                        ? _conditionalTargetXStack.Peek()
                        : _lastPoppedXFromStack);
                    break;
                case ETargetType.ConditionalTargetZ:
                    _cachedCharacterList.AddRange(_conditionalTargetZStack.Count > 0
                        ? _conditionalTargetZStack.Peek()
                        : _lastPoppedZFromStack);
                    break;
            }
            return _cachedCharacterList;
        }
        private IEnumerable<PrankCharacter> GetInitialRandomTargets(ETargetType targetType, PrankCharacter self)
        {
            switch (targetType)
            {
                case ETargetType.RandomAlly:
                    return _prankModel.GetTeam(self.Team).Where(x => x != self);
                case ETargetType.RandomEnemy:
                    return _prankModel.GetOpposingTeam(self.Team);
                case ETargetType.RandomCharacter:
                    return _prankModel.AllCharacters.Where(x => x != self);
            }
            // Non-random types fall back to no candidates.
            return Enumerable.Empty<PrankCharacter>();
        }
        public void PushConditionalTargets(
            IEnumerable<PrankCharacter> xTargets,
            IEnumerable<PrankCharacter> zTargets)
        {
            // X and Z are pushed together and popped together, which keeps both stacks at equal
            // depth.
            _conditionalTargetXStack.Push(xTargets);
            _conditionalTargetZStack.Push(zTargets);
        }

        public void PopConditionalTargets()
        {
            // The count checks turn an unmatched pop into a no-op instead of a throw, and leave
            // the last popped set in place.
            if (_conditionalTargetXStack.Count > 0)
            {
                _lastPoppedXFromStack = _conditionalTargetXStack.Pop();
            }
            if (_conditionalTargetZStack.Count > 0)
            {
                _lastPoppedZFromStack = _conditionalTargetZStack.Pop();
            }
        }
        public void ResetRandomTargets()
        {
            // Calls ResetCursor on the shuffle bag that random target picks draw from.
            _shuffleBagCharacterList.ResetCursor();
        }
        public bool IsCritical(DealDamageEffect effect, PrankCharacter perpetrator, PrankCharacter target)
        {
            // Checks run in order: the effect flag first, then the sure-critical tag, then the
            // roll.
            if (!effect.CanDealCriticalDamage)
            {
                return false;
            }
            if (perpetrator.Tags.HasTag(_cachedSureCriticalTags))
            {
                return true;
            }
            var rand = Random.value;
            var chance = perpetrator.Stats.CriticalChance.CurrentValue;
            // Random.value can return exactly 1, so rand < 1 could fail; a chance of 1 or more
            // always passes through rand >= 0. Example: a chance of 0.25 succeeds for rolls below
            // 0.25.
            return chance >= 1.0f ? rand >= 0 : rand < chance;
        }
        private static bool CanBeCountered(IEffectOutcome outcome)
        {
            // Only damage outcomes can be countered, and only from effects whose target
            // cardinality isn't All.
            if (!(outcome is DamageOutcome))
            {
                return false;
            }
            if (outcome.OriginatingEffect.Target.GetTargetTypeCardinality() == ETargetCardinality.All)
            {
                return false;
            }
            return true;
        }
        private static bool CanCounter(PrankCharacter target)
        {
            return !(target.IsKnockedOut);
        }
        private static bool CanBeCountered(PrankCharacter perpetrator)
        {
            return !perpetrator.IsKnockedOut;
        }
        /// <summary>
        /// For each counterable outcome where neither perpetrator nor target is knocked out, rolls
        /// the target's counter chance the same way as criticals. A success queues the target's
        /// first active skill, aimed back at the perpetrator. One outcome list can yield several
        /// counters, at most one per outcome.
        /// </summary>
        public IEnumerable<CounterSkillData> GetCounterSkills(IList<IEffectOutcome> outcomes)
        {
            var counterSkillList = new List<CounterSkillData>();
            for (var i = 0; i < outcomes.Count; i++)
            {
                var currentOutcome = outcomes[i];
                if (!CanBeCountered(currentOutcome) ||
                    !CanBeCountered(currentOutcome.Perpetrator) ||
                    !CanCounter(currentOutcome.Target))
                {
                    continue;
                }
                var rand = Random.value;
                var chance = currentOutcome.Target.Stats.CounterChance.CurrentValue;
                var willCounter = chance >= 1.0f ? rand >= 0 : rand < chance;
                if (willCounter)
                {
                    // ActiveSkills[0] is taken as the counter skill, so a countering target needs
                    // at least one active skill.
                    counterSkillList.Add(new CounterSkillData(currentOutcome.Target.ActiveSkills[0],
                        currentOutcome.Target,
                        currentOutcome.Perpetrator));
                }
            }
            return counterSkillList;
        }
    }
}

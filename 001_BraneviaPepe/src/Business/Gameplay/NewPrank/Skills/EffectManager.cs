/*
 * Keeps the timed effects that land on prank characters and drives them through turn and skill
 * events. Each effect becomes outcomes from a handler that the handler factory builds on every
 * call. HandleEffect rolls the effect's chance and asks the handler for a miss or an apply
 * outcome. On a hit it stores a timed effect under its target, or puts a zero-duration,
 * target-stacked effect in a separate list. NotifyTurnStarted, NotifyTurnEnded and
 * NotifySkillEnded walk the list stored for one character, applying, ticking or removing effects,
 * while NotifyTargetChanged removes every target-based effect at once. Every Notify method fills
 * and returns one shared outcome list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Branevia.Pepe.Business.Gameplay.NewPrank.Model;
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect;
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect.Handler;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Skills
{
    public class EffectManager : IEffectManager
    {
        /// <summary>
        /// Shared buffer returned by every Notify method. Each call clears it first, so a caller
        /// must read or copy the outcomes before the next Notify call.
        /// </summary>
        private readonly List<IEffectOutcome> _cachedOutcomeList;

        /// <summary>
        /// Effects stored per target character. Entries include zero-duration effects that start
        /// out finished and are dropped at the next turn end or skill end.
        /// </summary>
        private readonly Dictionary<PrankCharacter, List<ManagedEffect>> _effectManagement;

        /// <summary>
        /// Zero-duration effects registered with the Target stack. They never tick and stay here
        /// until NotifyTargetChanged.
        /// </summary>
        private readonly List<ManagedEffect> _targetBasedEffectList;

        protected IEffectHandlerFactory _effectHandlerFactory;

        protected PrankModel _prankModel;

        /// <summary>
        /// Always builds its own EffectHandlerFactory; since the factory and model fields are
        /// protected and writable, subclasses can replace them afterwards.
        /// </summary>
        public EffectManager(PrankModel prankModel)
        {
            _prankModel = prankModel;
            _effectHandlerFactory = new EffectHandlerFactory();
            _cachedOutcomeList = new List<IEffectOutcome>();
            _effectManagement = new Dictionary<PrankCharacter, List<ManagedEffect>>();
            _targetBasedEffectList = new List<ManagedEffect>();
        }

        /// <summary>
        /// Drops the model and factory references, so no effect can be handled after this call. The
        /// stored per-character effects are discarded without asking handlers for removal outcomes.
        /// </summary>
        public void Clear()
        {
            _prankModel = null;
            _effectHandlerFactory = null;
            _cachedOutcomeList.Clear();
            _effectManagement.Clear();
        }

        /// <summary>
        /// Collects ApplyOnTurnStart outcomes for every unfinished effect on the character without
        /// ticking durations. A character with no stored list gets an empty sequence, not the
        /// shared buffer.
        /// </summary>
        public IEnumerable<IEffectOutcome> NotifyTurnStarted(PrankCharacter character)
        {
            List<ManagedEffect> targetedBasedEffect;
            if (!_effectManagement.TryGetValue(character, out targetedBasedEffect))
            {
                return Enumerable.Empty<IEffectOutcome>();
            }
            _cachedOutcomeList.Clear();
            for (var i = 0; i < targetedBasedEffect.Count; i++)
            {
                var managedEffect = targetedBasedEffect[i];
                if (managedEffect.IsFinished) continue;
                var effectHandler = _effectHandlerFactory.GetEffectHandler(managedEffect.Effect, managedEffect.EffectOwner, _prankModel);
                _cachedOutcomeList.AddRange(effectHandler.ApplyOnTurnStart(character));
            }
            return _cachedOutcomeList;
        }

        public IEnumerable<IEffectOutcome> NotifyTurnEnded(PrankCharacter character)
        {
            List<ManagedEffect> targetedBasedEffect;
            if (!_effectManagement.TryGetValue(character, out targetedBasedEffect))
            {
                return Enumerable.Empty<IEffectOutcome>();
            }
            _cachedOutcomeList.Clear();
            for (var i = 0; i < targetedBasedEffect.Count; i++)
            {
                // Ticking before the finished check means an effect with one turn left ends here:
                // a duration of 1 ticks to 0, so Remove runs instead of ApplyOnTurnEnd.
                targetedBasedEffect[i].TickDuration();
                var managedEffect = targetedBasedEffect[i];
                var effectHandler = _effectHandlerFactory.GetEffectHandler(managedEffect.Effect, managedEffect.EffectOwner, _prankModel);
                if (targetedBasedEffect[i].IsFinished)
                {
                    _cachedOutcomeList.AddRange(effectHandler.Remove(character));
                }
                else
                {
                    _cachedOutcomeList.AddRange(effectHandler.ApplyOnTurnEnd(character));
                }
            }
            // Finished entries are pruned only after the loop, so the indexes stay valid while
            // iterating.
            targetedBasedEffect.RemoveAll(managedEffect => managedEffect.IsFinished);
            return _cachedOutcomeList;
        }

        /// <summary>
        /// Removes effects that are already finished, without ticking. Turn ends prune their own
        /// finished entries, so what remains here are zero-duration effects stored per target,
        /// which start finished; they last only until the end of the skill that applied them.
        /// </summary>
        public IEnumerable<IEffectOutcome> NotifySkillEnded(PrankCharacter character)
        {
            List<ManagedEffect> targetedBasedEffect;
            if (!_effectManagement.TryGetValue(character, out targetedBasedEffect))
            {
                return Enumerable.Empty<IEffectOutcome>();
            }
            _cachedOutcomeList.Clear();
            for (var i = 0; i < targetedBasedEffect.Count; i++)
            {
                var managedEffect = targetedBasedEffect[i];
                var effectHandler = _effectHandlerFactory.GetEffectHandler(managedEffect.Effect, managedEffect.EffectOwner, _prankModel);
                if (targetedBasedEffect[i].IsFinished)
                {
                    _cachedOutcomeList.AddRange(effectHandler.Remove(character));
                }
            }
            targetedBasedEffect.RemoveAll(managedEffect => managedEffect.IsFinished);
            return _cachedOutcomeList;
        }

        /// <summary>
        /// Removes every target-based effect, passing the given character to each handler's Remove,
        /// then empties the list so each such effect is removed once.
        /// </summary>
        public IEnumerable<IEffectOutcome> NotifyTargetChanged(PrankCharacter character)
        {
            _cachedOutcomeList.Clear();
            for (var i = 0; i < _targetBasedEffectList.Count; i++)
            {
                var managedEffect = _targetBasedEffectList[i];
                var effectHandler = _effectHandlerFactory.GetEffectHandler(managedEffect.Effect, managedEffect.EffectOwner, _prankModel);
                _cachedOutcomeList.AddRange(effectHandler.Remove(character));
            }
            _targetBasedEffectList.Clear();
            return _cachedOutcomeList;
        }

        /// <summary>
        /// A chance of 1 or more always hits. Otherwise Random.value, which is drawn even when the
        /// chance is certain, must fall below the chance: 0.3 hits on a roll of 0.25 and misses on
        /// 0.3, and a chance of 0 never hits. The method is virtual so subclasses can replace the
        /// roll.
        /// </summary>
        protected virtual bool CheckEffectHit(IEffect effect, PrankCharacter effectOwner)
        {
            var randomValue = UnityEngine.Random.value;
            return effect.Chance >= 1 || (randomValue < effect.Chance);
        }

        public IEnumerable<IEffectOutcome> HandleEffect(IEffect effect, PrankCharacter owner, PrankCharacter target, EEffectStack stack)
        {
            // Knocked-out targets get no roll, no miss outcome and no stored effect.
            if (target.IsKnockedOut)
            {
                return Enumerable.Empty<IEffectOutcome>();
            }
            var effectHandler = _effectHandlerFactory.GetEffectHandler(effect, owner, _prankModel);
            var success = CheckEffectHit(effect, owner);
            if (!success)
            {
                return effectHandler.Miss(target);
            }
            // Only timed effects are stored, and they are registered before Apply is asked for
            // outcomes. Other effects yield their Apply outcomes once and are not tracked.
            var timedEffect = effect as ITimedEffect;
            if (timedEffect != null)
            {
                ManageTimedEffect(timedEffect, owner, target, stack);
            }
            return effectHandler.Apply(target);
        }

        private void ManageTimedEffect(ITimedEffect timedEffect, PrankCharacter effectOwner, PrankCharacter target, EEffectStack stack)
        {
            // An effect with a nonzero duration placed on the character whose turn it is gets one
            // extra turn, so the first tick only spends that extra turn. For example, a duration
            // of 2 becomes 3 and is back at 2 after one tick.
            var isBuffingAttacker = _prankModel.TurnOwner != null && _prankModel.TurnOwner == target && timedEffect.Duration != 0;
            // Only zero-duration effects with the Target stack go to the target-based list; any
            // other stack or duration is stored under the target.
            if (stack == EEffectStack.Target && timedEffect.Duration == 0)
            {
                var managedEffect = new ManagedEffect(timedEffect, effectOwner, isBuffingAttacker);
                _targetBasedEffectList.Add(managedEffect);
            }
            else
            {
                var managedEffect = new ManagedEffect(timedEffect, effectOwner, isBuffingAttacker);
                List<ManagedEffect> managedEffectList;
                if (_effectManagement.TryGetValue(target, out managedEffectList))
                {
                    managedEffectList.Add(managedEffect);
                }
                else
                {
                    _effectManagement.Add(target, new List<ManagedEffect> {managedEffect});
                }
            }
        }

        /// <summary>
        /// Tracks the remaining turns of one stored effect. A negative duration means permanent and
        /// never finishes. Zero means finished at creation. A positive duration finishes when ticks
        /// bring it to zero or below.
        /// </summary>
        protected class ManagedEffect
        {
            private readonly bool _isPermanent;
            private int _duration;
            public ManagedEffect(ITimedEffect effect, PrankCharacter effectOwner, bool isBuffingAttacker)
            {
                Effect = effect;
                EffectOwner = effectOwner;
                // For a permanent effect on the turn owner this adds one to a negative duration,
                // which has no effect because permanent effects skip ticking.
                _duration = effect.Duration + (isBuffingAttacker ? 1 : 0);
                _isPermanent = effect.Duration < 0;
                IsFinished = !_isPermanent && !(effect.Duration > 0);
            }

            public ITimedEffect Effect { get; private set; }

            public PrankCharacter EffectOwner { get; private set; }

            public bool IsFinished { get; private set; }

            /// <summary>
            /// Permanent and finished effects ignore ticks, so a finished effect stays finished.
            /// </summary>
            public void TickDuration()
            {
                if (_isPermanent || IsFinished)
                {
                    return;
                }
                _duration--;
                IsFinished = _duration <= 0;
            }
        }
    }
}

/*
 * Runs characters' skills against the shared prank model and collects the resulting flow events
 * and effect outcomes. Initialize stores the model and effect manager that every other method
 * reads. RunSkill must not be re-entered: it puts the starting skill on three parallel queues and
 * works through them, and effects may add more skills through QueueUseSkill while it runs. For
 * each skill, RunSkill evaluates every trigger and applies the ones that pass through
 * ApplyTrigger, ApplyEffect and HandleTargetBasedEffects, then turns the skill's outcomes into
 * events. Scratch lists come from object pools and are recycled once their contents are copied
 * elsewhere.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Branevia.Util;
using Branevia.Pepe.Business.Gameplay.NewPrank.Model;
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Condition;
using Branevia.Pepe.Business.Gameplay.NewPrank.Flow.Events;
using Branevia.Pepe.Business.Gameplay.NewPrank.Flow.Messages.Present;
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect;
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect.Outcome;
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect.Model;
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Trigger;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Skills
{
    public static class SkillHandler
    {
        /// <summary>
        /// Passed as the outcome list for on-damage passive checks, so those checks see no earlier
        /// outcomes.
        /// </summary>
        private static readonly IEffectOutcome[] _emptyOutcomeArray = new IEffectOutcome[0];

        /// <summary>
        /// Set only by Initialize and nulled by Clear, so every skill method must run between those
        /// two calls.
        /// </summary>
        private static PrankModel _prankModel;
        private static IEffectManager _effectManager;

        /// <summary>
        /// The pool is given a callback that clears a list, so every fetched list starts empty; any
        /// list fetched here must be handed back with RecycleInstance after its contents are
        /// copied.
        /// </summary>
        private static readonly ObjectPool<List<IEffectOutcome>> _outcomeListPool = 
            new ObjectPool<List<IEffectOutcome>>(() => new List<IEffectOutcome>(), null, (List<IEffectOutcome> list) => list.Clear(), 8);

        /// <summary>
        /// Holds the passive skill lists gathered in HandleTargetBasedEffects for one damage effect
        /// at a time.
        /// </summary>
        private static readonly ObjectPool<List<SkillExecutionInfo>> _executionInfoPool = 
            new ObjectPool<List<SkillExecutionInfo>>(() => new List<SkillExecutionInfo>(), null, (List<SkillExecutionInfo> list) => list.Clear(), 2);

        /// <summary>
        /// Scratch buffer for GetSkillExecutionInfo, emptied both before and after each use.
        /// </summary>
        private static readonly List<ConditionEvaluation> _cachedEvaluations = new List<ConditionEvaluation>();

        /// <summary>
        /// These queues run in lockstep: each queued skill has one matching owner and one matching
        /// entry of initial evaluations, null when none were checked.
        /// </summary>
        private static readonly Queue<ISkill> _runningSkills = new Queue<ISkill>();
        private static readonly Queue<PrankCharacter> _runningOwners = new Queue<PrankCharacter>();
        private static readonly Queue<IList<ConditionEvaluation>> _runningEvaluations = 
            new Queue<IList<ConditionEvaluation>>();

        /// <summary>
        /// These two lists are returned directly by RunSkill and cleared at the start of the next
        /// RunSkill, so callers must consume them before running another skill.
        /// </summary>
        private static readonly List<BasePrankFlowEvent> _newEvents = new List<BasePrankFlowEvent>();
        private static readonly List<IEffectOutcome> _newOutcomes = new List<IEffectOutcome>();

        /// <summary>
        /// True only while RunSkill is looping; it blocks nested RunSkill calls and permits
        /// QueueUseSkill.
        /// </summary>
        private static bool _resolvingSkill;

        public static void Initialize(PrankModel prankModel, IEffectManager effectManager)
        {
            // Clear only nulls the model and manager; the queues, pools and result lists are left
            // as they are.
            Clear();

            _prankModel = prankModel;
            _effectManager = effectManager;
        }

        public static void Clear()
        {
            _prankModel = null;
            _effectManager = null;
        }

        /// <summary>
        /// DOES NOT CHECK IF CHARACTER HAS SKILL
        /// </summary>
        public static bool GetSkillExecutionInfo(
            ISkill skill, 
            PrankCharacter owner, 
            EActivationMoment moment, 
            IList<IEffectOutcome> outcomes, 
            out SkillExecutionInfo skillInfo)
        {
            _cachedEvaluations.Clear();
            // Select is lazy, so the conditions are evaluated by the AddRange on the next line,
            // one per trigger and in trigger order.
            var evaluations = skill.Triggers.Select(trigger => trigger.Condition.Evaluate(owner, _prankModel, moment, outcomes));
            _cachedEvaluations.AddRange(evaluations);

            // One passing trigger is enough to report the skill as usable, but the evaluations for
            // all triggers are handed on, in order, so RunSkill can line them up by index later.
            var anyTriggerPassed = false;
            for (var i = 0; i < _cachedEvaluations.Count; i++)
            {
                if (_cachedEvaluations[i].HasPassed)
                {
                    anyTriggerPassed = true;
                    break;
                }
            }

            if (anyTriggerPassed)
            {
                skillInfo = new SkillExecutionInfo(skill, _cachedEvaluations, owner, outcomes);
                _cachedEvaluations.Clear();
                return true;
            }

            _cachedEvaluations.Clear();

            skillInfo = null;
            return false;
        }

        /// <summary>
        /// Only use this method when in the middle of the execution of a skill (in the Effect level)
        /// </summary>
        public static void QueueUseSkill(ISkill skill, PrankCharacter owner)
        {
            // Calling this outside RunSkill throws instead of leaving a skill on the queue that
            // nothing would run.
            if (!_resolvingSkill)
            {
                throw new InvalidOperationException("Cannot queue UseSkill while not resolving a skill.");
            }

            _runningSkills.Enqueue(skill);
            _runningOwners.Enqueue(owner);
            _runningEvaluations.Enqueue(null); // no conditions verified in this case
        }
        
        /// <summary>
        /// Runs the skill plus any skills queued while it resolves, and returns true when at least
        /// one event was produced; on false, both out values are null.
        /// </summary>
        public static bool RunSkill(
            ISkill skill, 
            PrankCharacter owner,
            EActivationMoment moment,
            IList<ConditionEvaluation> initialEvaluations,
            IList<IEffectOutcome> initialOutcomes,
            out IEnumerable<BasePrankFlowEvent> events,
            out IList<IEffectOutcome> outcomes)
        {
            if (_resolvingSkill)
            {
                throw new InvalidOperationException("RunSkill cannot be called while resolving a previous skill");
            }

            _resolvingSkill = true;

            _newEvents.Clear();
            _newOutcomes.Clear();

            // A counter always produces an event, so RunSkill returns true even if no trigger
            // passes.
            if (moment == EActivationMoment.Counter)
            {
                _newEvents.Add(new CounterPrankFlowEvent
                    {
                        Outcome = new CounterOutcome(owner, _prankModel.SelectedTarget)
                    });
            }

            // Seeded with the caller's outcomes and extended with every outcome produced in this
            // run, so later triggers and queued skills evaluate against everything that happened
            // before them.
            List<IEffectOutcome> allOutcomes = _outcomeListPool.FetchInstance();
            allOutcomes.AddRange(initialOutcomes);

            // Worked out once from the starting skill and used for every skill dequeued in this
            // run, including skills added through QueueUseSkill.
            var isActiveSkill = (skill.SkillType == ESkillType.OnTap);

            _runningSkills.Enqueue(skill);
            _runningOwners.Enqueue(owner);
            _runningEvaluations.Enqueue(initialEvaluations);
            // The loop runs until the queue is empty, and effects applied inside it can enqueue
            // more skills.
            while (_runningSkills.Count > 0)
            {
                // Random target picks are reset before each skill, so each dequeued skill makes
                // its own picks.
                _prankModel.GetTargetValidator().ResetRandomTargets();

                var currentSkill = _runningSkills.Dequeue();
                var currentInitialEvaluations = _runningEvaluations.Dequeue();
                var currentOwner = _runningOwners.Dequeue();
                var skillOutcomes = _outcomeListPool.FetchInstance();
                for (var i = 0; i < currentSkill.Triggers.Count; i++)
                {
                    ITrigger trigger = currentSkill.Triggers[i];

                    // we still have to evaluate everything in case effects must me applied in the Global stack,
                    // but we check the initial evaluations in order to not re-evaluate conditions that already passed
                    // before (the condition would be false anyway, because of the new bonus achieved by the skill active state)
                    ConditionEvaluation newEvaluation = trigger.Condition.Evaluate(currentOwner, _prankModel, moment, allOutcomes);
                    // Example: with two initial evaluations and three triggers, the third trigger
                    // is combined with ConditionEvaluation.Failed; a skill from QueueUseSkill has
                    // null here, so every one of its triggers uses Failed.
                    ConditionEvaluation initialEvaluation = 
                        currentInitialEvaluations != null && currentInitialEvaluations.Count > i ? currentInitialEvaluations[i] : ConditionEvaluation.Failed;
                    ConditionEvaluation evaluation = ConditionEvaluation.Union(newEvaluation, initialEvaluation);

                    if (evaluation.HasPassed)
                    {
                        // Passing triggers of the main skill are applied on the Global stack;
                        // on-damage passives use the Target stack instead.
                        var triggerOutcomes = ApplyTrigger(evaluation, trigger, currentOwner, EEffectStack.Global);
                        _newOutcomes.AddRange(triggerOutcomes);

                        skillOutcomes.AddRange(triggerOutcomes);
                        allOutcomes.AddRange(triggerOutcomes);

                        _outcomeListPool.RecycleInstance(triggerOutcomes);
                    }

                    // Called once for each trigger, whether or not it passed; its outcomes are
                    // copied into a pooled list before being merged.
                    var effManOutcomes = _effectManager.NotifySkillEnded(currentOwner);
                    var effManHCleanUpOutcomes = _outcomeListPool.FetchInstance();
                    effManHCleanUpOutcomes.AddRange(effManOutcomes);

                    if (effManHCleanUpOutcomes.Count > 0)
                    {
                        _newOutcomes.AddRange(effManHCleanUpOutcomes);
                        allOutcomes.AddRange(effManHCleanUpOutcomes);
                        skillOutcomes.AddRange(effManHCleanUpOutcomes);
                    }

                    _outcomeListPool.RecycleInstance(effManHCleanUpOutcomes);
                }

                // skillOutcomes is copied into the event before the recycle on the next line
                // clears it.
                CreateSkillEvents(isActiveSkill, currentSkill, currentOwner, skillOutcomes);
                _outcomeListPool.RecycleInstance(skillOutcomes);
            }

            _outcomeListPool.RecycleInstance(allOutcomes);

            _resolvingSkill = false;

            // Only the events decide the result: outcomes produced by skills that raised no event
            // are not returned.
            var anyEvent = _newEvents.Count > 0;

            events = anyEvent ? _newEvents : null;
            outcomes = anyEvent ? _newOutcomes : null;
            return anyEvent;
        }

        private static void CreateSkillEvents(
            bool isActiveSkill,
            ISkill skill, PrankCharacter owner, 
            List<IEffectOutcome> skillOutcomes)
        {
            // Tap-activated skills always raise an event; passive skills do only when
            // IsSuccessfulPassiveSkill accepts their outcomes.
            if(!isActiveSkill && !IsSuccessfulPassiveSkill(skillOutcomes))
                return;

            _newEvents.Add(new CharacterSkillPrankFlowEvent
            {
                EffectOutcomes = skillOutcomes.ToArray(),
                Source = owner,
                UsedSkill = skill
            });

            // A single KO event lists the targets of all knockout outcomes from this skill.
            if (skillOutcomes.Any(x => x is KnockoutOutcome))
            {
                _newEvents.Add(new KOPrankFlowEvent
                {
                    Targets = skillOutcomes.OfType<KnockoutOutcome>().Select(x => x.Target).ToArray()
                });
            }
        }

        private static List<IEffectOutcome> ApplyTrigger(ConditionEvaluation evaluation, ITrigger trigger, PrankCharacter owner, 
            EEffectStack stack)
        {
            // The caller owns the returned pooled list and must recycle it.
            var outcomes = _outcomeListPool.FetchInstance();

            // Each push is paired with the pop below, so conditional targets apply only while this
            // trigger's effects run.
            if (trigger.Condition.OverwriteConditionalTargets)
            {
                _prankModel.GetTargetValidator().PushConditionalTargets(evaluation.XTargets, evaluation.ZTargets);
            }

            // With Each cardinality and three X targets, every effect is handled three times per
            // target; any other cardinality handles it once.
            int repeatCount = trigger.Condition.TargetCardinality == ETargetCardinality.Each ? evaluation.XTargets.Count() : 1;

            for (int i = 0; i < trigger.Effects.Count; i++)
            {
                var effectOutcomes = ApplyEffect(owner, trigger.Effects[i], repeatCount, stack);
                outcomes.AddRange(effectOutcomes);
                _outcomeListPool.RecycleInstance(effectOutcomes);
            }

            if (trigger.Condition.OverwriteConditionalTargets)
            {
                _prankModel.GetTargetValidator().PopConditionalTargets();
            }

            return outcomes;
        }

        /// <summary>
        /// Applies the effect to the targets specified by the effect (TargetType)
        /// The returned EffectOutcomes are in the same order, shuffled or not as the targets.
        /// </summary>
        /// <param name="repeatCount">The number of times that the effect must be repeated for each target.
        /// This is primarily useful with individual effects (such as AnyAlly, EachEnemy, etc)</param>
        private static List<IEffectOutcome> ApplyEffect(PrankCharacter owner, IEffect effect, int repeatCount, EEffectStack stack)
        {
            var outcomes = _outcomeListPool.FetchInstance();

            // The targets are copied into a list once, so the loop below works through a fixed
            // set.
            var targets = _prankModel.GetTargetValidator().GetTargets(effect.Target, owner).ToList();
            for (var i = 0; i < targets.Count; i++)
            {
                PrankCharacter trueTarget = targets[i];

                // On-damage passives are applied for this target before the effect itself, so
                // their outcomes come first.
                var firstRepeatOutcomes = HandleTargetBasedEffects(effect, owner, trueTarget);
                outcomes.AddRange(firstRepeatOutcomes);
                _outcomeListPool.RecycleInstance(firstRepeatOutcomes);

                for (var repetition = 0; repetition < repeatCount; repetition++)
                {
                    var effectOutcomes = _effectManager.HandleEffect(effect, owner, trueTarget, stack);
                    outcomes.AddRange(effectOutcomes);
                }

                // After each target, the effect manager is told the target changed, and the
                // outcomes it returns follow that target's effect outcomes.
                var effectOutcomess = RemoveTargetBasedEffects(owner);
                outcomes.AddRange(effectOutcomess);
            }
            return outcomes;
        }

        private static List<IEffectOutcome> HandleTargetBasedEffects(IEffect currentEffect, PrankCharacter owner, PrankCharacter target)
        {
            var outcomes = _outcomeListPool.FetchInstance();

            // Only damage effects start on-damage passives; any other effect gets an empty pooled
            // list.
            if (currentEffect is DealDamageEffect)
            {
                // SelectedTarget is set to the current target so passive conditions see it, and is
                // restored after the loop.
                var previousTarget = _prankModel.SelectedTarget;
                _prankModel.SelectedTarget = target;
                var executionInfos = _executionInfoPool.FetchInstance();
                PassiveManager.GetOwnActivatedPassiveSkills(executionInfos, EActivationMoment.OnDamageActivation, _emptyOutcomeArray, owner);
                var triggers = executionInfos.SelectMany(info => info.Skill.Triggers);
                // This query is lazy: conditions are evaluated while the foreach runs, which is
                // while SelectedTarget is still changed.
                var activeTriggers = triggers.Select(trigger => new { trig = trigger, eval = trigger.Condition.Evaluate(owner, 
                    _prankModel, EActivationMoment.OnDamageActivation, _emptyOutcomeArray) })
                    .Where(trigEval => trigEval.eval.HasPassed);
                foreach (var activeTrigger in activeTriggers)
                {
                    List<IEffectOutcome> triggerOutcomes = ApplyTrigger(activeTrigger.eval, activeTrigger.trig, owner,
                        EEffectStack.Target);
                    outcomes.AddRange(triggerOutcomes);
                    _outcomeListPool.RecycleInstance(triggerOutcomes);
                }
                _prankModel.SelectedTarget = previousTarget;
                _executionInfoPool.RecycleInstance(executionInfos);
            }

            return outcomes;
        }

        private static IEnumerable<IEffectOutcome> RemoveTargetBasedEffects(PrankCharacter buffOwner)
        {
            return _effectManager.NotifyTargetChanged(buffOwner);
        }

        /// <summary>
        /// Returns true when any outcome is not a miss, or is a miss of a DamageOutcome. For
        /// example, a single MissOutcome of a DamageOutcome gives true, while an empty list or only
        /// misses of other outcomes gives false.
        /// </summary>
        private static bool IsSuccessfulPassiveSkill(IList<IEffectOutcome> effectOutcomes)
        {
            for (var i = 0; i < effectOutcomes.Count; i++)
            {
                MissOutcome miss = effectOutcomes[i] as MissOutcome;
                if (miss == null || miss.MissedOutcome is DamageOutcome) return true;
            }
            return false;
        }
    }
}

using System.Collections.Generic;
using System.Linq;
using Branevia.Pepe.Battle.Common;
using Branevia.Pepe.Battle.Flow.Events;
using Branevia.Pepe.Battle.Model;
using Branevia.Pepe.Battle.Skills.Effect;
using Branevia.Pepe.Battle.Skills.Effect.Model;
using Branevia.Pepe.Battle.Skills.Effect.Outcome;

namespace Branevia.Pepe.Battle.Skills
{
    /// <summary>
    /// Runs a skill for its owner: its triggers in order, then the skills its effects queued, breadth
    /// first. Conditions see the caller's current outcomes plus everything produced so far. Each
    /// skill's outcomes and events are appended to the caller's context.
    /// </summary>
    internal class SkillHandler
    {
        private readonly Queue<ISkill> _queuedSkills = new Queue<ISkill>();

        /// <summary>
        /// Queues a skill to run, for the same owner, after the skill being resolved.
        /// </summary>
        public void QueueSkill(ISkill skill)
        {
            _queuedSkills.Enqueue(skill);
        }

        public void RunSkill(ISkill skill, EActivationMoment moment, PrankContext context, PrankCharacter owner)
        {
            PrankModel model = context.PrankModel;

            // Passives belong to characters who can still use them; an active skill is only ever
            // run for a character the flow let act.
            if (!(skill is PrankActiveSkill) && !model.ActionValidator.CanUsePassiveSkills(owner))
            {
                return;
            }

            using (PooledList<BaseEffectOutcome> outcomesSoFar = PooledList<BaseEffectOutcome>.Get(context.CurrentOutcomes))
            {
                _queuedSkills.Enqueue(skill);
                while (_queuedSkills.Count > 0)
                {
                    ISkill currentSkill = _queuedSkills.Dequeue();
                    using (PrankSkillContext skillContext = new PrankSkillContext(currentSkill, model))
                    {
                        skillContext.CurrentOutcomes.AddRange(outcomesSoFar);

                        // Random targets are drawn afresh for each skill.
                        model.TargetValidator.ResetRandomTargets();

                        var toggleSkill = currentSkill as PrankPassiveToggleSkill;
                        if (toggleSkill != null)
                        {
                            RunToggleSkill(toggleSkill, moment, skillContext, owner);
                        }
                        else
                        {
                            RunTriggers(currentSkill, moment, skillContext, owner);
                        }

                        // The skill the owner used counts down the owner's effects that last a
                        // number of skills; the skills it queued do not count again.
                        if (moment == EActivationMoment.ActiveSkillExecution && ReferenceEquals(currentSkill, skill))
                        {
                            owner.ActiveEffects.HandleTick(skillContext, EDurationTickEvent.Skill);
                        }

                        AddSkillEvents(currentSkill, owner, skillContext);

                        outcomesSoFar.AddRange(skillContext.NewOutcomes);
                        context.NewOutcomes.AddRange(skillContext.NewOutcomes);
                        context.Events.AddRange(skillContext.Events);
                    }
                }
            }
        }

        private static void RunTriggers(ISkill skill, EActivationMoment moment, PrankSkillContext skillContext, PrankCharacter owner)
        {
            for (int i = 0; i < skill.Triggers.Count; i++)
            {
                int firstOutcome = skillContext.NewOutcomes.Count;
                skillContext.PrankModel.TriggerHandler.RunTrigger(skill.Triggers[i], moment, skillContext, owner);

                // Later triggers react to what the earlier ones did.
                for (int j = firstOutcome; j < skillContext.NewOutcomes.Count; j++)
                {
                    skillContext.CurrentOutcomes.Add(skillContext.NewOutcomes[j]);
                }
            }
        }

        /// <summary>
        /// A toggle skill runs its triggers when its condition starts to hold, and takes back the
        /// effects it made when the condition stops holding; while nothing changes it does nothing.
        /// </summary>
        private static void RunToggleSkill(PrankPassiveToggleSkill toggleSkill, EActivationMoment moment, PrankSkillContext skillContext, PrankCharacter owner)
        {
            bool conditionHolds = toggleSkill.Condition.Evaluate(moment, skillContext, owner).HasPassed;
            if (conditionHolds == toggleSkill.IsTurnedOn)
            {
                return;
            }

            toggleSkill.Toggle(conditionHolds);
            skillContext.Events.Add(new CharacterToggleSkillFlowEvent(owner, toggleSkill, conditionHolds));

            if (conditionHolds)
            {
                RunTriggers(toggleSkill, moment, skillContext, owner);
                return;
            }

            IList<PrankCharacter> characters = skillContext.PrankModel.AllCharacters;
            for (int i = 0; i < characters.Count; i++)
            {
                characters[i].ActiveEffects.HandleToggle(skillContext, toggleSkill);
            }
        }

        /// <summary>
        /// An active skill is always shown; another skill only when it did something other than
        /// miss, a missed attack counting as something.
        /// </summary>
        private static void AddSkillEvents(ISkill skill, PrankCharacter owner, PrankSkillContext skillContext)
        {
            BaseEffectOutcome[] outcomes = skillContext.NewOutcomes.ToArray();

            bool isActiveSkill = skill.SkillType == ESkillType.Active;
            if (!isActiveSkill && !outcomes.Any(x => !(x is MissOutcome) || x is MissOutcome<DamageEffect>))
            {
                return;
            }

            skillContext.Events.Add(new CharacterSkillPrankFlowEvent
            {
                UsedSkill = skill,
                Source = owner,
                EffectOutcomes = outcomes
            });

            if (outcomes.Any(x => x is KnockoutOutcome))
            {
                skillContext.Events.Add(new KOPrankFlowEvent
                {
                    Targets = outcomes.OfType<KnockoutOutcome>().Select(x => x.Target).ToArray()
                });
            }
        }
    }
}

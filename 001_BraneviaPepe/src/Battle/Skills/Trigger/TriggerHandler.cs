using Branevia.Pepe.Battle.Flow.Validator;
using Branevia.Pepe.Battle.Model;
using Branevia.Pepe.Battle.Skills.Condition;
using Branevia.Pepe.Battle.Skills.Effect;

namespace Branevia.Pepe.Battle.Skills.Trigger
{
    /// <summary>
    /// Runs one trigger of a skill: evaluates its condition and, when it passes, runs every effect
    /// once per activation. The outcomes and events land in the skill context that was passed in.
    /// </summary>
    internal class TriggerHandler
    {
        public void RunTrigger(ITrigger trigger, EActivationMoment moment, PrankSkillContext skillContext, PrankCharacter owner)
        {
            ConditionEvaluation evaluation = trigger.Condition.Evaluate(moment, skillContext, owner);
            if (!evaluation.HasPassed)
            {
                return;
            }

            PrankModel model = skillContext.PrankModel;
            IPrankTargetValidator targetValidator = model.TargetValidator;

            // The condition's X and Z characters are what the ConditionalTarget target types
            // read while the effects run.
            if (evaluation.OverwritesConditionalTargets)
            {
                targetValidator.PushConditionalTargets(evaluation.XTargets, evaluation.ZTargets);
            }

            using (PrankTriggerContext triggerContext = new PrankTriggerContext(trigger, skillContext.Skill, model))
            {
                triggerContext.CurrentOutcomes.AddRange(skillContext.CurrentOutcomes);

                for (int activation = 0; activation < evaluation.RepeatCount; activation++)
                {
                    for (int i = 0; i < trigger.Effects.Count; i++)
                    {
                        BaseEffect effect = trigger.Effects[i];
                        if (effect == null)
                        {
                            continue;
                        }

                        model.EffectHandler.RunEffect(effect, triggerContext, owner);
                    }
                }

                skillContext.NewOutcomes.AddRange(triggerContext.NewOutcomes);
                skillContext.Events.AddRange(triggerContext.Events);
            }

            if (evaluation.OverwritesConditionalTargets)
            {
                targetValidator.PopConditionalTargets();
            }
        }
    }
}

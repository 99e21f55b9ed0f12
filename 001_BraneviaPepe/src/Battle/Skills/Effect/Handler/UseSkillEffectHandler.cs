/*
 * Queues the skill named by the effect's id with the battle's skill handler and records a
 * UseSkillOutcome. If the skill data provider returns null for that id, it writes an error to
 * standard error and returns without queueing anything or recording an outcome.
 */
using System;
using Branevia.Pepe.Battle.Common;
using Branevia.Pepe.Battle.Model;
using Branevia.Pepe.Battle.Skills.Effect.Model;
using Branevia.Pepe.Battle.Skills.Effect.Outcome;

namespace Branevia.Pepe.Battle.Skills.Effect.Handler
{
    public class UseSkillEffectHandler : PerTargetEffectHandler<UseSkillEffect>
    {
        public override void Hit(PrankTriggerContext triggerContext, EffectHandlerPayload<UseSkillEffect> payload)
        {
            string skillId = payload.Effect.SkillId;
            ISkill skill = triggerContext.PrankModel.SkillDataProvider.GetSkill(skillId);

            if (skill == null)
            {
                Console.Error.WriteLine($"[UseSkillEffectHandler::Hit] Skill not found or preloaded: {payload.Effect.SkillId}");
                return;
            }

            // The outcome is added only after the skill has been queued, so the outcome list never
            // reports a skill that was not queued.
            triggerContext.PrankModel.SkillHandler.QueueSkill(skill);

            // Register the outcome
            UseSkillOutcome outcome = new UseSkillOutcome(payload.Effect, payload.Perpetrator, payload.Target, skillId);
            triggerContext.NewOutcomes.Add(outcome);
        }
    }
}

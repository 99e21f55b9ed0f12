/*
 * Generic handler that strips a target of a skill named by the effect, checking passive skills
 * first and then active skills. Subclasses supply the skill id and the outcome, which is recorded
 * only when something was removed.
 */
using System;
using Branevia.Pepe.Battle.Model;

namespace Branevia.Pepe.Battle.Skills.Effect.Handler
{
    public abstract class BaseRemoveSkillEffectHandler<T> : PerTargetEffectHandler<T> where T : BaseEffect
    {
        protected abstract BaseEffectOutcome CreateRemovalOutcome(T effect, PrankCharacter perpetrator, PrankCharacter target);
        protected abstract string GetSkillId(T effect);

        protected BaseRemoveSkillEffectHandler()
            : base()
        {
        }
        
        public override void Hit(PrankTriggerContext triggerContext, EffectHandlerPayload<T> payload)
        {
            T effect = payload.Effect;
            PrankCharacter perpetrator = payload.Perpetrator;
            PrankCharacter target = payload.Target;

            // Matching ignores case and takes the first hit in each list, so a passive and an
            // active with the same id are both removed in one hit.
            PrankPassiveSkill passiveSkill = target.PassiveSkills.Find(x => string.Equals(x.Id, GetSkillId(effect), StringComparison.OrdinalIgnoreCase));

            if (passiveSkill != null)
            {
                target.PassiveSkills.Remove(passiveSkill);
                // Also drops the passive from the passive handler's list, matching
                // AddPassiveToList when a skill is granted.
                triggerContext.PrankModel.PassiveHandler.RemovePassiveFromList(passiveSkill, target);
            }

            PrankActiveSkill activeSkill = target.ActiveSkills.Find(x => string.Equals(x.Id, GetSkillId(effect), StringComparison.OrdinalIgnoreCase));

            if (activeSkill != null)
            {
                target.ActiveSkills.Remove(activeSkill);
            }

            if (passiveSkill == null && activeSkill == null)
            {
                return;
            }

            triggerContext.NewOutcomes.Add(CreateRemovalOutcome(effect, perpetrator, target));
        }
    }
}

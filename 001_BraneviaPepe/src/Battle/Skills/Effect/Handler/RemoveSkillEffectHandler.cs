/*
 * Supplies the hooks of BaseRemoveSkillEffectHandler for RemoveSkillEffect. It builds the same
 * RemoveSkillOutcome type that GrantSkillEffectHandler returns from its removal hook, with the
 * skill named by the effect's SkillId.
 */
using Branevia.Pepe.Battle.Model;
using Branevia.Pepe.Battle.Skills.Effect.Model;
using Branevia.Pepe.Battle.Skills.Effect.Outcome;

namespace Branevia.Pepe.Battle.Skills.Effect.Handler
{
    public class RemoveSkillEffectHandler : BaseRemoveSkillEffectHandler<RemoveSkillEffect>
    {
        protected override BaseEffectOutcome CreateRemovalOutcome(RemoveSkillEffect effect, PrankCharacter perpetrator, PrankCharacter target)
        {
            return new RemoveSkillOutcome(effect, perpetrator, target);
        }
        
        protected override string GetSkillId(RemoveSkillEffect effect)
        {
            return effect.SkillId;
        }
    }
}

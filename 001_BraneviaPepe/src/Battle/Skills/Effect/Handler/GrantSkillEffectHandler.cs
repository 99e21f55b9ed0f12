/*
 * Supplies the hooks of BaseGrantSkillEffectHandler for GrantSkillEffect: the application hook
 * builds a GrantSkillOutcome, the removal hook builds a RemoveSkillOutcome, and the skill to work
 * with is read from the effect's SkillId.
 */
using Branevia.Pepe.Battle.Model;
using Branevia.Pepe.Battle.Skills.Effect.Model;
using Branevia.Pepe.Battle.Skills.Effect.Outcome;

namespace Branevia.Pepe.Battle.Skills.Effect.Handler
{
    public class GrantSkillEffectHandler : BaseGrantSkillEffectHandler<GrantSkillEffect>
    {
        protected override BaseEffectOutcome CreateApplicationOutcome(GrantSkillEffect effect, PrankCharacter perpetrator, PrankCharacter target)
        {
            return new GrantSkillOutcome(effect, perpetrator, target);
        }

        /// <summary>
        /// Returns the same RemoveSkillOutcome type that RemoveSkillEffectHandler produces.
        /// </summary>
        protected override BaseEffectOutcome CreateRemovalOutcome(GrantSkillEffect effect, PrankCharacter perpetrator, PrankCharacter target)
        {
            return new RemoveSkillOutcome(effect, perpetrator, target);
        }

        protected override string GetSkillId(GrantSkillEffect effect)
        {
            return effect.SkillId;
        }
    }
}

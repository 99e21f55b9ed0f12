/*
 * Supplies the hooks of BaseRemoveSkillEffectHandler for RemoveSpecialBuffEffect. It builds a
 * RemoveSpecialBuffOutcome, the same type GrantSpecialBuffEffectHandler returns from its removal
 * hook, with the skill named by the effect's SkillId.
 */
using Branevia.Pepe.Battle.Model;
using Branevia.Pepe.Battle.Skills.Effect.Model;
using Branevia.Pepe.Battle.Skills.Effect.Outcome;

namespace Branevia.Pepe.Battle.Skills.Effect.Handler
{
    public class RemoveSpecialBuffEffectHandler : BaseRemoveSkillEffectHandler<RemoveSpecialBuffEffect>
    {
        protected override BaseEffectOutcome CreateRemovalOutcome(RemoveSpecialBuffEffect effect, PrankCharacter perpetrator, PrankCharacter target)
        {
            return new RemoveSpecialBuffOutcome(effect, perpetrator, target);
        }
        
        protected override string GetSkillId(RemoveSpecialBuffEffect effect)
        {
            return effect.SkillId;
        }
    }
}

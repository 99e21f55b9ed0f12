/*
 * Supplies the hooks of BaseRemoveSkillEffectHandler for RemoveBossBuffEffect: removal yields a
 * RemoveBossBuffOutcome, and the skill to remove is the effect's SkillId.
 */
using Branevia.Pepe.Battle.Model;
using Branevia.Pepe.Battle.Skills.Effect.Model;
using Branevia.Pepe.Battle.Skills.Effect.Outcome;

namespace Branevia.Pepe.Battle.Skills.Effect.Handler
{
    public class RemoveBossBuffEffectHandler : BaseRemoveSkillEffectHandler<RemoveBossBuffEffect>
    {
        /// <summary>
        /// Only a removal hook is overridden here; the grant handlers override both hooks.
        /// </summary>
        protected override BaseEffectOutcome CreateRemovalOutcome(RemoveBossBuffEffect effect, PrankCharacter perpetrator, PrankCharacter target)
        {
            return new RemoveBossBuffOutcome(effect, perpetrator, target);
        }
        
        protected override string GetSkillId(RemoveBossBuffEffect effect)
        {
            return effect.SkillId;
        }
    }
}

/*
 * Supplies the hooks of BaseGrantSkillEffectHandler for GrantSpecialBuffEffect: the application
 * hook builds a GrantSpecialBuffOutcome, the removal hook builds a RemoveSpecialBuffOutcome, and
 * the skill to work with is the effect's SkillId.
 */
using Branevia.Pepe.Battle.Model;
using Branevia.Pepe.Battle.Skills.Effect.Model;
using Branevia.Pepe.Battle.Skills.Effect.Outcome;

namespace Branevia.Pepe.Battle.Skills.Effect.Handler
{
    public class GrantSpecialBuffEffectHandler : BaseGrantSkillEffectHandler<GrantSpecialBuffEffect>
    {
        protected override BaseEffectOutcome CreateApplicationOutcome(GrantSpecialBuffEffect effect, PrankCharacter perpetrator, PrankCharacter target)
        {
            return new GrantSpecialBuffOutcome(effect, perpetrator, target);
        }

        /// <summary>
        /// Returns the same outcome type that RemoveSpecialBuffEffectHandler produces for an
        /// explicit removal.
        /// </summary>
        protected override BaseEffectOutcome CreateRemovalOutcome(GrantSpecialBuffEffect effect, PrankCharacter perpetrator, PrankCharacter target)
        {
            return new RemoveSpecialBuffOutcome(effect, perpetrator, target);
        }

        protected override string GetSkillId(GrantSpecialBuffEffect effect)
        {
            return effect.SkillId;
        }
    }
}

/*
 * Records that a perpetrator gave the skill SkillId to a target. ToString dereferences both
 * characters, so neither may be null when it is printed.
 */
using Branevia.Pepe.Business.Gameplay.NewPrank.Model;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect.Outcome
{
    public class GrantSkillOutcome : BaseEffectOutcome
    {
        public GrantSkillOutcome(IEffect effect, PrankCharacter perpetrator, PrankCharacter target, string skillId) : base(effect, perpetrator, target)
        {
            SkillId = skillId;
        }

        public string SkillId { get; private set; }

        public override string ToString()
        {
            return string.Format("Grant skill: Perp: {0} - Target: {1} - Skill: {2}", Perpetrator.UniqueId, Target.UniqueId, SkillId);
        }
    }
}

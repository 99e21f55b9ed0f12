/*
 * Records that a perpetrator used the skill with the given id under an effect. ToString prints
 * only the perpetrator's UniqueId and that id; it does not print the target.
 */
using System;
using Branevia.Pepe.Battle.Model;

namespace Branevia.Pepe.Battle.Skills.Effect.Outcome
{
    public class UseSkillOutcome : BaseEffectOutcome
    {
        public UseSkillOutcome(BaseEffect effect, PrankCharacter perpetrator, PrankCharacter target, String skillId)
        : base(effect, perpetrator, target)
        {
            SkillId = skillId;
        }

        public String SkillId { get; private set; }

        public override String ToString()
        {
            return String.Format("Use skill: Perpetrator: {0} - Skill: {1}", Perpetrator.UniqueId, SkillId);
        }
    }
}

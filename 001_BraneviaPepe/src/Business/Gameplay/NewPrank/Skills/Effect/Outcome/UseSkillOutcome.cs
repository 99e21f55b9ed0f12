/*
 * Records that the perpetrator used the skill SkillId, as reported by UseSkillEffectHandler.Apply
 * and wrapped by its Miss. Target is stored, but ToString logs only the perpetrator and the skill
 * id.
 */
using Branevia.Pepe.Business.Gameplay.NewPrank.Model;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect.Outcome
{
    public class UseSkillOutcome : BaseEffectOutcome
    {
        public UseSkillOutcome(IEffect effect, PrankCharacter perpetrator, PrankCharacter target, string skillId) : base(effect, perpetrator, target)
        {
            SkillId = skillId;
        }

        public string SkillId { get; private set; }

        public override string ToString()
        {
            return string.Format("Use skill: Perpetrator: {0} - Skill: {1}", Perpetrator.UniqueId, SkillId);
        }
    }
}

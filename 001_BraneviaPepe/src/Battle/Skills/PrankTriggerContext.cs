/*
 * A skill context that also records the trigger in play, so that code handling it can reach both
 * the trigger and the skill.
 */
using Branevia.Pepe.Battle.Model;
using Branevia.Pepe.Battle.Skills.Trigger;

namespace Branevia.Pepe.Battle.Skills
{
    public class PrankTriggerContext : PrankSkillContext
    {
        public PrankTriggerContext(ITrigger trigger, ISkill skill, PrankModel prankModel)
            : base(skill, prankModel)
        {
            Trigger = trigger;
        }
            
        public ITrigger Trigger { get; private set; }
    }
}
